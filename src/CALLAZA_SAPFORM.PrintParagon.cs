/*
 * Prints a receipt through one of two print routines and, for delivery or return notes, closes the
 * matching SAP Business One document once printing succeeds. CALLAZA_m_PrintParagon first calls
 * CALLAZA_m_OtvorSuplik when the fiscal module setting asks for it. It then picks
 * CALLAZA_m_PrintParagonDOD or CALLAZA_m_PrintParagonFAKT from the form's table and the DPUZ flag.
 * After a successful print it runs CALLAZA_m_PripomienkaDU with two configured values, and it
 * reports every problem through the add-on message box.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using CALLAZA.Base;
using CALLAZA.Base.Form;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_SAPFORM : CALLAZA_Form
    {
        /// <summary>
        /// Returns true only when the chosen print routine succeeds. A failure to close the SAP
        /// document is shown to the user but does not change the result, and callaza_a_sDocID is
        /// used only for that closing step.
        /// </summary>
        private bool CALLAZA_m_PrintParagon(string callaza_a_sFormTypeEx, string callaza_a_sFormUID, string callaza_a_sIsICT, Hashtable callaza_a_htSercisSarze, 
            string callaza_a_sDocID, string callaza_a_sMaxID, out string callaza_a_sFM_UID, ArrayList callaza_a_alKodFiskalu, decimal callaza_a_dCiastkaCash, decimal callaza_a_dCiastkaCard, decimal callaza_a_dCiastkaCashK)
        {
            bool callaza_l_bResult = false;
            // An out parameter must be assigned on every path, so it starts empty until a print
            // routine sets it.
            callaza_a_sFM_UID = "";

            // This runs before any branch, so it happens even when printing later fails.
            if (FiskalnyModul.CALLAZA_Mng_FM.SuplikPredDokladom)
            {
                CALLAZA_p_Bussiness.CALLAZA_m_OtvorSuplik();
            }
            if (CALLAZA_sTabulka == "ODLN" || CALLAZA_sTabulka == "ORDN")
            {
                // Only the exact string "Y" selects the DOD routine; any other value, including
                // "y" or empty, prints through FAKT.
                if (CALLAZA_p_Bussiness.CALLAZA_p_DPUZ == "Y")
                {
                    callaza_l_bResult = CALLAZA_m_PrintParagonDOD(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, callaza_a_htSercisSarze, callaza_a_sMaxID, out callaza_a_sFM_UID, callaza_a_alKodFiskalu, callaza_a_dCiastkaCash, callaza_a_dCiastkaCard, callaza_a_dCiastkaCashK);
                }
                else
                {
                    callaza_l_bResult = CALLAZA_m_PrintParagonFAKT(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, callaza_a_htSercisSarze, callaza_a_sMaxID, out callaza_a_sFM_UID, callaza_a_alKodFiskalu, callaza_a_dCiastkaCash, callaza_a_dCiastkaCard, callaza_a_dCiastkaCashK);
                }
                if (callaza_l_bResult)
                {
                    // The ID is expected as "table;key", for example "ODLN;125", which gives the
                    // table "ODLN" and the key 125.
                    string[] callaza_l_asDocID = callaza_a_sDocID.Split(';');
                    if (callaza_l_asDocID.Length == 2)
                    {
                        SAPbobsCOM.Documents callaza_l_oDoc = null;

                        try
                        {
                            // Any prefix other than "ODLN" opens a return note, not only "ORDN".
                            if (callaza_l_asDocID[0] == "ODLN")
                            {
                                callaza_l_oDoc = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oDeliveryNotes);
                            }
                            else
                            {
                                callaza_l_oDoc = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oReturnNotes);
                            }
                            // A false result means the key was not found, which leads to the "_02"
                            // or "_03" message below.
                            if (callaza_l_oDoc.GetByKey(CALLAZA_m_ParseInt(callaza_l_asDocID[1])))
                            {
                                // Close returns 0 on success; on any other value, GetLastError
                                // replaces the return code and fills callaza_i_sErrMsg with SAP's
                                // text.
                                int callaza_l_iRetVal = callaza_l_oDoc.Close();
                                if (callaza_l_iRetVal != 0)
                                {
                                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetLastError(out callaza_l_iRetVal, out callaza_i_sErrMsg);
                                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                }
                                else
                                {
                                    // The document is read again so that its status reflects the
                                    // close. If it is still not closed, the "_04" or "_05" message
                                    // is shown with %par1% replaced by the key.
                                    callaza_l_oDoc.GetByKey(CALLAZA_m_ParseInt(callaza_l_asDocID[1]));
                                    if (callaza_l_oDoc.DocumentStatus != SAPbobsCOM.BoStatus.bost_Close)
                                    {
                                        if (callaza_l_asDocID[0] == "ODLN")
                                        {
                                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagon_04");
                                        }
                                        else
                                        {
                                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagon_05");
                                        }
                                        // For "ODLN;125", %par1% becomes "125".
                                        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_l_asDocID[1]);
                                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                    }
                                }
                            }
                            else  /* Doklad nie je v SAPe k dispozicii */
                            {
                                if (callaza_l_asDocID[0] == "ODLN")
                                {
                                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagon_02");
                                }
                                else
                                {
                                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagon_03");
                                }
                                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_l_asDocID[1]);
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from the COM calls or key parsing are only shown; the
                            // print result stays true.
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
                        }
                        finally
                        {
                            // The COM object is released in finally, so it is freed after a
                            // success, a message or an exception.
                            if (callaza_l_oDoc != null)
                            {
                                Marshal.ReleaseComObject(callaza_l_oDoc);
                                callaza_l_oDoc = null;
                            }
                        }
                    }
                    else
                    {
                        // Reached when the ID does not split into exactly two parts, for example
                        // an empty string or "ODLN;1;2".
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagon_01");
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
            }
            else   // faktura
            {
                // For other tables the FAKT routine prints, and no document is closed afterwards.
                callaza_l_bResult = CALLAZA_m_PrintParagonFAKT(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, callaza_a_htSercisSarze, callaza_a_sMaxID, out callaza_a_sFM_UID, callaza_a_alKodFiskalu, callaza_a_dCiastkaCash, callaza_a_dCiastkaCard, callaza_a_dCiastkaCashK);
            }

            if (callaza_l_bResult)
            {
                // Runs only after a successful print, with false and the U_CALLAZA_MDU value and
                // trimmed U_CALLAZA_MDUT value from the settings.
                CALLAZA_p_Bussiness.CALLAZA_m_PripomienkaDU(false, CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_MDU"].ToString(), CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_MDUT"].ToString().Trim());
            }
            return callaza_l_bResult;
        }
    }
}
