/*
 * Handles down payment documents, fiscal receipt printing and form state for a set of sales
 * document forms. CALLAZA_m_SignActiveFormHD tracks which supported form is active and resets
 * shared flags and HD values when one closes. The FISKAL button and the down payment check both
 * depend on items 31 and 33 being visible. CALLAZA_m_PrintParagonThread receives one Hashtable of
 * arguments. It checks that the receipt rows were stored before it prints the receipt and any
 * card-payment copies. Results are shown through the add-on's message box or log, and errors go
 * into the shared callaza_i_sErrMsg field.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Linq;
using SAPbobsCOM;
using SAPbouiCOM;
using CALLAZA.Base;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_SAPFORM : CALLAZA.Base.Form.CALLAZA_Form
    {
        #region Funkcie
        /// <summary>
        /// Loads the down payment whose DocEntry is callaza_a_sKey and adds a new invoice-type down
        /// payment based on it. The new document copies header values and links each line back to
        /// the source line. Only subtotal and non-empty text special lines are copied. Every
        /// outcome ends in a message box: no permission (_01), source not found (_02), success
        /// (_03), the DI error text on a failed Add, or the exception message.
        /// </summary>
        private void CALLAZA_m_CreateDownPayment(string callaza_a_sKey)
        {
            try
            {
                // The permission check comes first, so no business object is created when the user
                // lacks rights to down payments.
                if (CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oDownPayments", true))
                {
                    // The source object is always created once permission is granted, so the
                    // finally block below always has it to release. The destination is released
                    // only if it was created.
                    Documents callaza_l_oSboDocSrc = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oDownPayments);
                    Documents callaza_l_oSboDocDest = null;
                    try
                    {
                        // A key that parses to a DocEntry that does not exist makes GetByKey
                        // return false and leads to message _02.
                        if (callaza_l_oSboDocSrc.GetByKey(CALLAZA_m_ParseInt(callaza_a_sKey)))
                        {
                            callaza_l_oSboDocDest = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oDownPayments);

                            callaza_l_oSboDocDest.BPL_IDAssignedToInvoice = callaza_l_oSboDocSrc.BPL_IDAssignedToInvoice;
                            // The type is always set to invoice, whatever type the source has.
                            callaza_l_oSboDocDest.DownPaymentType = DownPaymentTypeEnum.dptInvoice;
                            callaza_l_oSboDocDest.CardCode = callaza_l_oSboDocSrc.CardCode;
                            callaza_l_oSboDocDest.DocType = callaza_l_oSboDocSrc.DocType;
                            // All four dates are set to the current time and are not taken from
                            // the source.
                            callaza_l_oSboDocDest.DocDate = DateTime.Now;
                            callaza_l_oSboDocDest.TaxDate = DateTime.Now;
                            callaza_l_oSboDocDest.VatDate = DateTime.Now;
                            callaza_l_oSboDocDest.DocDueDate = DateTime.Now;
                            callaza_l_oSboDocDest.DownPaymentPercentage = callaza_l_oSboDocSrc.DownPaymentPercentage;
                            callaza_l_oSboDocDest.DownPaymentAmount = callaza_l_oSboDocSrc.DownPaymentAmount;
                            callaza_l_oSboDocDest.DocTotal = callaza_l_oSboDocSrc.DocTotal;
                            callaza_l_oSboDocDest.Rounding = callaza_l_oSboDocSrc.Rounding;
                            callaza_l_oSboDocDest.RoundingDiffAmount = callaza_l_oSboDocSrc.RoundingDiffAmount;

                            for (int l = 0; l < callaza_l_oSboDocSrc.Lines.Count; l++)
                            {
                                if (l > 0)
                                {
                                    callaza_l_oSboDocDest.Lines.Add();
                                }
                                callaza_l_oSboDocSrc.Lines.SetCurrentLine(l);
                                callaza_l_oSboDocDest.Lines.SetCurrentLine(l);
                                // Each line is based on the source document: BaseType is the
                                // source's object code parsed as an int, BaseEntry is its DocEntry
                                // and BaseLine is the source line's LineNum.
                                callaza_l_oSboDocDest.Lines.BaseType = CALLAZA_m_ParseInt(callaza_l_oSboDocSrc.DocObjectCodeEx);
                                callaza_l_oSboDocDest.Lines.BaseEntry = callaza_l_oSboDocSrc.DocEntry;
                                callaza_l_oSboDocDest.Lines.BaseLine = callaza_l_oSboDocSrc.Lines.LineNum;
                                callaza_l_oSboDocDest.Lines.Rate = callaza_l_oSboDocSrc.Lines.Rate;
                            }

                            SAPbobsCOM.Document_SpecialLines callaza_l_oSpecLinesSrc = callaza_l_oSboDocSrc.SpecialLines;
                            // The destination index counts only copied special lines. Skipped
                            // source lines therefore leave no gaps.
                            int callaza_l_iSpecDest = 0;
                            for (int l = 0; l < callaza_l_oSpecLinesSrc.Count; l++)
                            {
                                callaza_l_oSpecLinesSrc.SetCurrentLine(l);
                                if (callaza_l_oSpecLinesSrc.LineType == SAPbobsCOM.BoDocSpecialLineType.dslt_Subtotal || (callaza_l_oSpecLinesSrc.LineType == SAPbobsCOM.BoDocSpecialLineType.dslt_Text && callaza_l_oSpecLinesSrc.LineText != ""))
                                {
                                    callaza_l_oSboDocDest.SpecialLines.Add();
                                    callaza_l_oSboDocDest.SpecialLines.SetCurrentLine(callaza_l_iSpecDest);
                                    callaza_l_iSpecDest++;
                                    callaza_l_oSboDocDest.SpecialLines.LineType = callaza_l_oSpecLinesSrc.LineType;
                                    callaza_l_oSboDocDest.SpecialLines.LineText = callaza_l_oSpecLinesSrc.LineText;
                                    callaza_l_oSboDocDest.SpecialLines.AfterLineNumber = callaza_l_oSpecLinesSrc.AfterLineNumber;
                                }
                            }
                            // The rounding values are written again after all lines and special
                            // lines are set, so the values in place at Add are the source's.
                            callaza_l_oSboDocDest.Rounding = callaza_l_oSboDocSrc.Rounding;
                            callaza_l_oSboDocDest.RoundingDiffAmount = callaza_l_oSboDocSrc.RoundingDiffAmount;

                            // Add returns 0 on success. On any other value GetLastError replaces
                            // the code and supplies the text that is shown.
                            int lRetCode = callaza_l_oSboDocDest.Add();
                            if (lRetCode != 0)
                            {
                                string sMsg = "";
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetLastError(out lRetCode, out sMsg);
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, sMsg);
                            }
                            else
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_CreateDownPayment_03");
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg);
                            }
                        }
                        else
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_CreateDownPayment_02");
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg);
                        }
                    }
                    finally
                    {
                        if (callaza_l_oSboDocSrc != null)
                        {
                            Marshal.ReleaseComObject(callaza_l_oSboDocSrc);
                            callaza_l_oSboDocSrc = null;
                        }
                        if (callaza_l_oSboDocDest != null)
                        {
                            Marshal.ReleaseComObject(callaza_l_oSboDocDest);
                            callaza_l_oSboDocDest = null;
                        }
                        
                    }
                }
                else
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_CreateDownPayment_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg);
                }
            }
            catch (System.Exception exc)
            {
                // Any exception, including one from the permission check, is shown as a message
                // and not passed to the caller.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, exc.Message);
            }
        }

        /// <summary>
        /// Returns true when items 31 and 33 are both visible on the form, which this add-on treats
        /// as a down payment request. The result is always false when CALLAZA_p_RezimBezFM is set.
        /// </summary>
        private bool CALLAZA_m_IsDownPaymentRequest(SAPbouiCOM.ItemEvent pVal)
        {
            bool callaza_l_bResult = false;
            if(!this.CALLAZA_p_AddOn.CALLAZA_p_RezimBezFM)
            {
                try
                {
                    // Forms.Item or Items.Item throws when the form or an item is missing. The
                    // exception reaches the caller, unlike CALLAZA_m_ResetDownPaymentFISKAL, which
                    // ignores it.
                    SAPbouiCOM.Form callaza_l_oSboForm = CALLAZA_p_SboApplication.Forms.Item(pVal.FormUID);

                    if (callaza_l_oSboForm.Items.Item("31").Visible && callaza_l_oSboForm.Items.Item("33").Visible)
                    {
                        callaza_l_bResult = true;
                    }
                }
                catch (System.Exception exc)
                {
                    throw exc;
                }
            }
            return callaza_l_bResult;
        }
        /// <summary>
        /// Enables the FISKAL button while items 31 and 33 are both visible and disables it
        /// otherwise. This is the same visibility test as CALLAZA_m_IsDownPaymentRequest, but
        /// without the CALLAZA_p_RezimBezFM check. A form without a FISKAL item is left unchanged,
        /// and every error is ignored.
        /// </summary>
        private void CALLAZA_m_ResetDownPaymentFISKAL(string callaza_a_sFormUID)
        {
            try
            {
                SAPbouiCOM.Form callaza_l_oSboForm = CALLAZA_p_SboApplication.Forms.Item(callaza_a_sFormUID);

                SAPbouiCOM.Item callaza_l_oBtnFiskal = null;
                bool callaza_l_bExist = false;
                // The button's existence is probed by catching the exception Items.Item throws for
                // an unknown item.
                try
                {
                    callaza_l_oBtnFiskal = callaza_l_oSboForm.Items.Item("FISKAL");
                    callaza_l_bExist = true;
                }
                catch
                { }

                if (callaza_l_bExist)
                {
                    if (callaza_l_oSboForm.Items.Item("31").Visible && callaza_l_oSboForm.Items.Item("33").Visible)
                    {
                        // Enabled is written only when it differs from the wanted state.
                        if (!callaza_l_oBtnFiskal.Enabled)
                        {
                            callaza_l_oBtnFiskal.Enabled = true;
                        }
                    }
                    else
                    {
                        if (callaza_l_oBtnFiskal.Enabled)
                        {
                            callaza_l_oBtnFiskal.Enabled = false;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// callaza_a_sMode "L" is a load event, "A" is activate and "C" is close. Only the seven
        /// listed form types are acted on, and any other mode or form type does nothing. Load and
        /// activate record the form as active. Load also creates the fiscal button. Activate clears
        /// callaza_FDSPR_bUlozitParagon when CALLAZA_p_paragonZrusenie is set.
        /// </summary>
        private void CALLAZA_m_SignActiveFormHD(SAPbouiCOM.ItemEvent pVal, string callaza_a_sMode)
        {
            bool callaza_l_bOk = false;

            if (callaza_a_sMode == "L" || callaza_a_sMode == "A")
            {
                // The same seven form types are listed again for the close event. A type added to
                // only one list would be tracked on open but never reset on close, or the other
                // way round.
                switch (pVal.FormTypeEx)
                {
                    case "140":
                    case "133":
                    case "60090":
                    case "60091":
                    case "179":
                    case "180":
                    case "65308":
                        callaza_l_bOk = true;
                        break;
                }

                if (callaza_l_bOk)
                {
                    // Only one UID is kept, so activating another supported form replaces the
                    // previous one.
                    callaza_i_sActiveFormUID = pVal.FormUID;

                    if (callaza_a_sMode == "L") //LOAD EVENT
                    {
                        CALLAZA_m_CreateFiskalButton(pVal);
                    }
                    else //ACTIVATE 
                    {
                        if (CALLAZA_p_AddOn.CALLAZA_p_paragonZrusenie)
                            callaza_FDSPR_bUlozitParagon = false;
                    }
                }
            }
            else if (callaza_a_sMode == "C") //CLOSE EVENT
            {
                switch (pVal.FormTypeEx)
                {
                    case "140":
                    case "133":
                    case "60090":
                    case "60091":
                    case "179":
                    case "180":
                    case "65308":
                        callaza_l_bOk = true;
                        break;
                }

                if (callaza_l_bOk)
                {
                    // The reset runs for any closing form of a supported type. The closing form's
                    // UID is not compared with the stored active UID.
                    callaza_i_sActiveFormUID = "";
                    callaza_i_bFiskal = false;

                    callaza_i_bHDzExistDokl = false;
                    // The HD values kept for the current cash register number are cleared together
                    // with the flags. Any HESA validation started by CALLAZA_m_SetHESA ends here.
                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_ClearHDValues(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
                    callaza_i_bValidateHESA = false;
                }
            }
        }

        /// <summary>
        /// Loads the document from the table named by callaza_a_sTab, applies Indicator and
        /// TransportationCode when the hashtable has them, and saves it. An unknown table name
        /// leaves the document null; the resulting exception is swallowed. Errors are collected
        /// locally and not reported.
        /// </summary>
        private void CALLAZA_m_UpdateDoc(string callaza_a_sTab, string callaza_a_sKey, System.Collections.Hashtable callaza_a_htProperties)
        {
            int callaza_l_iRetCode = 0;
            string callaza_l_sErrMsg = "";
            Documents callaza_l_oSboDoc = null;

            try
            {
                // Only these five table names map to document types. Any other name leaves the
                // document null, and the later GetByKey then throws.
                switch (callaza_a_sTab)
                {
                    case "OINV":
                        callaza_l_oSboDoc = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oInvoices);
                        break;
                    case "ORIN":
                        callaza_l_oSboDoc = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oCreditNotes);
                        break;
                    case "ODPI":
                        callaza_l_oSboDoc = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oDownPayments);
                        break;
                    case "ODLN":
                        callaza_l_oSboDoc = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oDeliveryNotes);
                        break;
                    case "ORDN":
                        callaza_l_oSboDoc = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oReturns);
                        break;
                }
            }
            catch
            {
                // A failing GetBusinessObject sets the code to 1, which skips loading and updating
                // entirely.
                callaza_l_iRetCode = 1;
            }

            if (callaza_l_iRetCode == 0)
            {
                try
                {
                    // When the key is not found nothing is changed and the method returns.
                    if (callaza_l_oSboDoc.GetByKey(CALLAZA_m_ParseInt(callaza_a_sKey)))
                    {
                        if (callaza_a_htProperties.ContainsKey("Indicator") == true)
                        {
                            callaza_l_oSboDoc.Indicator = callaza_a_htProperties["Indicator"].ToString();
                        }

                        if (callaza_a_htProperties.ContainsKey("TransportationCode") == true)
                        {
                            // The stored value must be a boxed int. Any other type throws an
                            // InvalidCastException that is caught below, and the document is not
                            // updated.
                            callaza_l_oSboDoc.TransportationCode = (int)callaza_a_htProperties["TransportationCode"];
                        }

                        string callaza_l_sValueDoc = callaza_l_oSboDoc.DocumentStatus.ToString();

                        // Update returns 0 on success. Otherwise GetLastError overwrites the local
                        // code and text, which are then discarded.
                        callaza_l_iRetCode = callaza_l_oSboDoc.Update();

                        if (callaza_l_iRetCode != 0)
                        {
                            CALLAZA_p_SboCompany.GetLastError(out callaza_l_iRetCode, out callaza_l_sErrMsg);
                        }
                    }
                    return;
                }
                catch
                {
                    return;
                }
                finally
                {
                    // The finally block runs on both returns, so the COM object is released
                    // whether the update succeeded or not.
                    if (callaza_l_oSboDoc != null)
                    {
                        Marshal.ReleaseComObject(callaza_l_oSboDoc);
                        callaza_l_oSboDoc = null;
                    }
                }
            }
        }

        private void CALLAZA_m_SetHESA()
        {
            // HESA is asked for only once, while callaza_i_bHESA is false. The label and field are
            // shown and the field is focused only when a value is obtained.
            if (!callaza_i_bHESA && CALLAZA_p_Bussiness.CALLAZA_m_GetHESA(out callaza_i_sHESA, true))
            {
                // The flag stays set until CALLAZA_m_SignActiveFormHD clears it when a supported
                // form closes.
                callaza_i_bValidateHESA = true;

                callaza_i_sboFormHESA.Items.Item("CALLAZA_LHESA").Visible = true;
                callaza_i_sboFormHESA.Items.Item("CALLAZA_EHESA").Visible = true;

                callaza_i_sboFormHESA.ActiveItem = "CALLAZA_EHESA";
            }
        }

        /// <summary>
        /// Moves focus back to the item stored in callaza_i_sActiveItemHESA on the form
        /// CALLAZA_m_SetHESA uses. It then clicks FISKAL on that form and writes message _01 to the
        /// log. callaza_i_sboFormHESA must already refer to a form that has a FISKAL item, or
        /// Items.Item throws here.
        /// </summary>
        private void CALLAZA_m_PrivilegedSetup()
        {
            callaza_i_sboFormHESA.ActiveItem = callaza_i_sActiveItemHESA;
            callaza_i_sboFormHESA.Items.Item("FISKAL").Click(BoCellClickType.ct_Regular);

            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrivilegedSetup_01");
            CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, callaza_i_sErrMsg);
        }

        /// <summary>
        /// Reads its arguments from one Hashtable and checks that the receipt with id MaxID was
        /// fully written to the header table and the four detail tables. Only then does it print
        /// through CALLAZA_m_PrintParagon. For card payments it afterwards prints the number of
        /// copies given in the settings. Exceptions are not caught here.
        /// </summary>
        private void CALLAZA_m_PrintParagonThread(object callaza_a_oThreadPar)
        {
            Hashtable callaza_l_htPar = (Hashtable)callaza_a_oThreadPar;

            // Every key read here must be present. A missing key gives null, and ToString then
            // throws NullReferenceException. The three amounts must be boxed decimals, or the
            // casts throw.
            string callaza_m_sFormTypeEx = callaza_l_htPar["FormTypeEx"].ToString();
            string callaza_m_sFormUID = callaza_l_htPar["FormUID"].ToString();
            string callaza_m_sIsICT = callaza_l_htPar["IsICT"].ToString();
            System.Collections.Hashtable callaza_m_oSercis = (System.Collections.Hashtable)callaza_l_htPar["SercisSarze"];
            string callaza_m_oDocID = callaza_l_htPar["DocID"].ToString();
            string callaza_m_oMaxID = callaza_l_htPar["MaxID"].ToString();
            // This value is replaced by the out parameter of CALLAZA_m_PrintParagon before the
            // copy loop reads it.
            string callaza_m_sFM_UID = callaza_l_htPar["FM_UID"].ToString();
            ArrayList callaza_m_sKodFiskalu = (ArrayList)callaza_l_htPar["KodFiskalu"];
            decimal callaza_m_ciastkaCash = (decimal)callaza_l_htPar["CiastkaCash"];
            decimal callaza_m_ciastkaCard = (decimal)callaza_l_htPar["CiastkaCard"];
            decimal callaza_m_ciastkaCashK = (decimal)callaza_l_htPar["CiastkaCashK"];
            System.Data.DataTable callaza_m_dtRowsData = (System.Data.DataTable)callaza_l_htPar["RowsData"];

            bool callaza_m_bLogData = false;

            #region overenie zápisu do tabuliek PPRG1- - PPRG4 kopia pôvodných riadkov
            // Each branch counts one table, so the query returns five rows tagged typr '0' to '4',
            // each with its count in column ok. "order by 1" sorts them by typr.
            string callaza_m_sSQL = "";
            callaza_m_sSQL += "select '0' typr,COUNT(*) ok from [@CALLAZA_POPRG] where U_CALLAZA_OPRG=@OPRG and isnull(U_CALLAZA_OINV,'')!=''";
            callaza_m_sSQL += " union ";
            callaza_m_sSQL += "select '1' typr,COUNT(*) ok from [@CALLAZA_PPRG1] where U_CALLAZA_OPRG=@OPRG and isnull(U_CALLAZA_DSCR,'')!=''";
            callaza_m_sSQL += " union ";
            callaza_m_sSQL += "select '2' typr,COUNT(*) ok from [@CALLAZA_PPRG2] where U_CALLAZA_OPRG=@OPRG and isnull(U_CALLAZA_DSCR,'')!=''";
            callaza_m_sSQL += " union ";
            callaza_m_sSQL += "select '3' typr,COUNT(*) ok from [@CALLAZA_PPRG3] where U_CALLAZA_OPRG=@OPRG and isnull(U_CALLAZA_DSCR,'')!=''";
            callaza_m_sSQL += " union ";
            callaza_m_sSQL += "select '4' typr,COUNT(*) ok from [@CALLAZA_PPRG4] where U_CALLAZA_OPRG=@OPRG and isnull(U_CALLAZA_DSCR,'')!=''";
            callaza_m_sSQL += " order by 1";
            // The receipt id is passed through CALLAZA_m_ParseInt before being put into the SQL
            // text, so only an integer reaches the query.
            callaza_m_sSQL = callaza_m_sSQL.Replace("@OPRG", CALLAZA_m_ParseInt(callaza_m_oMaxID).ToString());

            System.Data.DataTable callaza_l_dtChck = null;
            // A direct SQL connection is used when one exists. Otherwise the query goes through
            // CALLAZA_m_GetDataTable.
            if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
            {
                callaza_l_dtChck = CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(callaza_m_sSQL);
            }
            else
            {
                callaza_l_dtChck = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_m_sSQL);
            }

            if (callaza_l_dtChck != null && callaza_l_dtChck.Rows.Count > 0)
            {
                System.Data.DataRow[] callaza_l_drChck = callaza_l_dtChck.Select("typr='0'");
                // The header table must hold exactly one row for this receipt with a non-empty
                // U_CALLAZA_OINV; zero or duplicate header rows both fail the check.
                callaza_m_bLogData = callaza_l_drChck[0]["ok"].ToString() == "1";

                callaza_l_drChck = callaza_l_dtChck.Select("typr='1'");
                // Each detail table is matched against the rows of the given type in RowsData. For
                // example, 3 rows of type 'T' need exactly 3 non-empty U_CALLAZA_DSCR rows in
                // PPRG1. Any mismatch stops printing.
                callaza_m_bLogData = callaza_m_bLogData && callaza_l_drChck[0]["ok"].ToString() == callaza_m_dtRowsData.Select("TYPR='T'").Length.ToString();

                callaza_l_drChck = callaza_l_dtChck.Select("typr='2'");
                // PPRG2 is checked against the P and V rows together. For example, 2 rows of type
                // 'P' and 1 of type 'V' need exactly 3 non-empty rows.
                callaza_m_bLogData = callaza_m_bLogData && callaza_l_drChck[0]["ok"].ToString() == (callaza_m_dtRowsData.Select("TYPR='P'").Length + callaza_m_dtRowsData.Select("TYPR='V'").Length).ToString();

                callaza_l_drChck = callaza_l_dtChck.Select("typr='3'");
                // PPRG3 must match the rows of type 'R', and PPRG4 below the rows of type 'Z'.
                callaza_m_bLogData = callaza_m_bLogData && callaza_l_drChck[0]["ok"].ToString() == callaza_m_dtRowsData.Select("TYPR='R'").Length.ToString();

                callaza_l_drChck = callaza_l_dtChck.Select("typr='4'");
                callaza_m_bLogData = callaza_m_bLogData && callaza_l_drChck[0]["ok"].ToString() == callaza_m_dtRowsData.Select("TYPR='Z'").Length.ToString();
            }

            // The check table is released whether or not the check passed.
            CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dtChck);

            #endregion

            if (!callaza_m_bLogData)
            {
                // A failed check prints nothing, so no copies are printed either.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "CHYBA ZAPISU PARAGONU");
            }
            else
            {
                bool callaza_l_bOk = CALLAZA_m_PrintParagon(callaza_m_sFormTypeEx, callaza_m_sFormUID, callaza_m_sIsICT, callaza_m_oSercis, callaza_m_oDocID, callaza_m_oMaxID, out callaza_m_sFM_UID, callaza_m_sKodFiskalu, callaza_m_ciastkaCash, callaza_m_ciastkaCard, callaza_m_ciastkaCashK);
                // Copies are printed only after a successful print with a non-zero card amount. A
                // cash-only receipt gets none.
                if (callaza_l_bOk && callaza_m_ciastkaCard != 0)
                {
                    // The number of copies comes from the setting U_CALLAZA_PKK. Zero, a negative
                    // value or an unparsable value yields no copies.
                    int callaza_l_iCopyCount = CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PKK"].ToString());
                    if (callaza_l_iCopyCount > 0)
                    {
                        bool callaza_l_bPrintCopy;
                        // One Hashtable is reused for every copy. It is cleared at the end of each
                        // pass so that the next Add of the same key does not throw a duplicate key
                        // error.
                        Hashtable callaza_l_oHTExt = new System.Collections.Hashtable();
                        for (int i = 0; i < callaza_l_iCopyCount; i++)
                        {
                            // A non-empty FM_UID, set by CALLAZA_m_PrintParagon through its out
                            // parameter, selects the "CQ" command of CALLAZA_m_FM_OB. Otherwise
                            // the older module interfaces are used.
                            if (callaza_m_sFM_UID != "")
                            {
                                callaza_l_oHTExt.Add("FM_Err", "");
                                CALLAZA_p_Bussiness.CALLAZA_m_FM_OB("OB", "CQ;" + callaza_m_sFM_UID, ref callaza_l_oHTExt);

                                // An FM_Err value of "0" means the copy was printed.
                                callaza_l_bPrintCopy = callaza_l_oHTExt["FM_Err"].ToString() == "0";
                            }
                            else //stará verzia FM pred JULOM_2010
                            {
                                // Both module types first print the last receipt under "PB_" plus
                                // the cash register number. They then read the module's result
                                // into key "0", where "0" means success. Under a terminal services
                                // session the _TS variants are used, with the path, wait loop and
                                // attempt count from the add-on.
                                if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa == true)
                                {
                                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacPoslednyParagonFM("PB_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
                                    }
                                    else
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacPoslednyParagonFM_TS("PB_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                                    }

                                    // Key "0" is added before the read so that the module has an
                                    // entry to fill in.
                                    callaza_l_oHTExt.Add("0", "");
                                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref callaza_l_oHTExt);
                                    }
                                    else
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref callaza_l_oHTExt, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "er_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                                    }

                                    callaza_l_bPrintCopy = callaza_l_oHTExt["0"].ToString() == "0";
                                }
                                else
                                {
                                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacPoslednyParagonFM("PB_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
                                    }
                                    else
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacPoslednyParagonFM_TS("PB_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                                    }

                                    callaza_l_oHTExt.Add("0", "");
                                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref callaza_l_oHTExt);
                                    }
                                    else
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref callaza_l_oHTExt, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "er_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                                    }

                                    callaza_l_bPrintCopy = callaza_l_oHTExt["0"].ToString() == "0";
                                }
                            }
                            callaza_l_oHTExt.Clear();
                            if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                            {
                                // A copy counts as printed only when the print succeeded and
                                // U_CALLAZA_COPY was incremented. A failed print skips the update.
                                // For example, with U_CALLAZA_PKK = 3 and the second print
                                // failing, the counter rises by 1 and the loop stops.
                                callaza_l_bPrintCopy = callaza_l_bPrintCopy && CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery("UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_COPY=U_CALLAZA_COPY+1 WHERE U_CALLAZA_OPRG=" + CALLAZA_m_ParseInt(callaza_m_oMaxID).ToString(), out callaza_i_sErrMsg);
                            }
                            else
                            {
                                callaza_l_bPrintCopy = callaza_l_bPrintCopy && CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand("UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_COPY=U_CALLAZA_COPY+1 WHERE U_CALLAZA_OPRG=" + CALLAZA_m_ParseInt(callaza_m_oMaxID).ToString(), out callaza_i_sErrMsg);
                            }
                            if (!callaza_l_bPrintCopy)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks a document with a POPRG reference and flags the receipt header with
        /// U_CALLAZA_OKPL='1' in a single batch of two statements. Failures are swallowed.
        /// </summary>
        private void CALLAZA_m_ZapisChybovyLink(string callaza_a_sTable, string callaza_a_sTableID, string callaza_a_sKey)
        {
            try
            {
                //SAVE ORG            
                string sSQLSaveERR = "";
                // Both ids pass through CALLAZA_m_ParseInt. For example, key "15" and table id
                // "230" set U_CALLAZA_REF to 'POPRG-15' on DocEntry 230, and OKPL on receipt 15.
                // The table name is placed into the text as given.
                sSQLSaveERR = "UPDATE " + callaza_a_sTable + " SET U_CALLAZA_REF='POPRG-" + CALLAZA_m_ParseInt(callaza_a_sKey).ToString() + "' WHERE DocEntry=" + CALLAZA_m_ParseInt(callaza_a_sTableID).ToString() + ";";

                sSQLSaveERR = sSQLSaveERR + "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_OKPL='1' WHERE U_CALLAZA_OPRG=" + CALLAZA_m_ParseInt(callaza_a_sKey).ToString();

                // Both UPDATE statements go out as one command text, separated by a semicolon.
                CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSQLSaveERR);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true, and shows message m_ExistsZalohaZakazka_01, when any row of matrix 38 is
        /// based on an order line (base type 17) that a down payment line in DPI1 already
        /// references. When p_DOZOZ is set the check is skipped and the result is false.
        /// </summary>
        private bool m_ExistsZalohaZakazka(string a_sFormUID)
        {
            bool l_bResult = false;

            if (!CALLAZA_p_Bussiness.p_DOZOZ)
            {
                Matrix l_oMatItems = null;
                try
                {
                    SAPbouiCOM.Form l_oForm = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(a_sFormUID);

                    l_oMatItems = (Matrix)l_oForm.Items.Item("38").Specific;

                    string l_sBSql = "SELECT COUNT(1) FROM DPI1 WHERE BaseType='17' AND BaseEntry=@BaseEntry AND BaseLine=@BaseLine";
                    string l_sSql;
                    string l_sBaseType;
                    string l_sBaseEntry;
                    string l_sBaseLine;
                    // Matrix rows are numbered from 1, so the loop runs from 1 through RowCount.
                    for (int i = 1; i <= l_oMatItems.RowCount; i++)
                    {
                        l_sBaseType = CALLAZA_p_Bussiness.CALLAZA_m_GetMatrixCellValue(l_oMatItems, "43", i);
                        // Rows with any other base type, or none, are not queried.
                        if (l_sBaseType != "" && l_sBaseType == "17")
                        {
                            l_sBaseEntry = CALLAZA_p_Bussiness.CALLAZA_m_GetMatrixCellValue(l_oMatItems, "45", i);
                            l_sBaseLine = CALLAZA_p_Bussiness.CALLAZA_m_GetMatrixCellValue(l_oMatItems, "46", i);
                            // Base entry and line are parsed to integers before they are placed
                            // into the query text. A value that cannot be parsed becomes whatever
                            // CALLAZA_m_ParseInt returns for it.
                            l_sSql = l_sBSql.Replace("@BaseEntry", CALLAZA_m_ParseInt(l_sBaseEntry).ToString()).Replace("@BaseLine", CALLAZA_m_ParseInt(l_sBaseLine).ToString());
                            // COUNT returns one value. Anything other than "0" counts as an
                            // existing down payment, and the loop stops at the first such row.
                            if (CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(l_sSql) != "0")
                            {
                                l_bResult = true;
                                break;
                            }
                        }
                    }
                    if (l_bResult)
                    {
                        //DOZOZ-4: Cannot create a delivery with refference to Order with Downpayment request
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "m_ExistsZalohaZakazka_01");
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg);
                    }
                }
                catch (System.Exception exc)
                {
                    throw exc;
                }
                finally
                {
                    // The matrix COM object is released on every path, including when the
                    // exception is passed on.
                    if (l_oMatItems != null)
                    {
                        Marshal.ReleaseComObject(l_oMatItems);
                        l_oMatItems = null;
                    }
                }
            }

            return l_bResult;
        }

        #endregion
    }
}
