using System;
using System.Collections;
using System.Threading;

using SAPbouiCOM;

using CALLAZA.Base;
using CALLAZA.Base.Form;
using CALLAZA.Base.Events;
using CALLAZA.FiskalnyModul;

using SAPbobsCOM;

#pragma warning disable CS1591 // Chýbajúci komentár XML pre viditeľný verejný typ alebo člen

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_SAPFORM : CALLAZA_Form
    {
        #region Functions

        #region CALLAZA_m_HandleFormHD

        /// <summary>
        /// Funkcia pre handle úloh formulára.
        /// </summary>
        /// <param name="callaza_a_sFormTypeEx">Rozšírený typ formulára.</param>
        /// <param name="callaza_a_sFormUID">UID formulára.</param>
        /// <param name="callaza_a_sIsICT">IsICT.</param>
        /// <param name="pVal">Aktuálny objekt udalosti.</param>
        /// <param name="BubbleEvent">Vlajka pre povolenie šírenia udalosti aj pre ostatné subjekty.</param>
        /// <returns>Kontrola uskutočnená/neuskutočnená.</returns>
        private bool CALLAZA_m_HandleFormHD(string callaza_a_sFormTypeEx, string callaza_a_sFormUID, string callaza_a_sIsICT, ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;

            // Both message lists are rebuilt for each event. They are read in the finally block as
            // parallel lists: the same index refers to the same message.
            callaza_i_alErrMsg.Clear();
            callaza_i_alErrMsg2.Clear();

            bool callaza_l_bPrint = false;

            try
            {
                # region ACTION_SUCCESS

                if (pVal.ActionSuccess == true)
                {
                    # region BUTTON_1
                    // Besides button "1" in add or OK mode, either of the two flags alone lets
                    // this block run, so the save can be triggered by state left from an earlier
                    // event and not only by the click.
                    if (((pVal.ItemUID == "1") && (pVal.FormMode == (int)BoFormMode.fm_ADD_MODE)) ||
                        (((pVal.ItemUID == "1") && (pVal.FormMode == (int)BoFormMode.fm_OK_MODE)) || ((callaza_i_bHDzExistDokl == true) || (callaza_i_bHDAddOK == true))))
                    {
                        // The add-success flag is consumed once and turned into the update flag.
                        if (callaza_i_bHDAddOK == true)
                        {
                            callaza_i_bHDAddOK = false;
                            callaza_i_bHDAddUpdate = true;
                        }

                        // Saving and printing happen only when a receipt was requested. The
                        // request flag is reset in the finally block below.
                        if (callaza_FDSPR_bUlozitParagon == true)
                        {
                            callaza_l_bPrint = true;
                        }

                        //--- Save and Print
                        if (callaza_l_bPrint == true)
                        {
                            try
                            {
                                #region Start Save And Print

                                bool callaza_l_bVP;
                                if ((callaza_a_sFormTypeEx == "180") || (callaza_a_sFormTypeEx == "179"))
                                {
                                    callaza_l_bVP = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oVendorPayments", true);
                                }
                                else
                                {
                                    callaza_l_bVP = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oIncomingPayments", true);
                                }


                                // Without the payment-object permission the receipt is cancelled
                                // and nothing is saved.
                                if (callaza_l_bVP == false)
                                {
                                    CALLAZA_p_AddOn.CALLAZA_p_paragonZrusenie = true;
                                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_HandleFormHD_01");
                                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                }
                                else
                                {
                                    decimal callaza_l_dSumaNaUhradu = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu);

                                    // True when the amount due has the sign expected for this form
                                    // type: positive for "180"/"179" (vendor-payment permission),
                                    // negative for any other type (incoming-payment permission).
                                    bool callaza_l_bCheckSumaNaUhradu = ((callaza_l_dSumaNaUhradu > 0) && ((callaza_a_sFormTypeEx == "180") || (callaza_a_sFormTypeEx == "179"))) ||
                                                                    ((callaza_l_dSumaNaUhradu < 0) && ((callaza_a_sFormTypeEx != "180") && (callaza_a_sFormTypeEx != "179")));

                                    decimal callaza_l_dVydane = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.Vydane);

                                    // The receipt is dropped when nothing was paid by card or
                                    // cash, when the due sign is expected but an amount was
                                    // returned, or when the due sign is unexpected and the
                                    // returned amount has the opposite sign to it.
                                    if ((Math.Abs(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash) == 0) ||
                                        ((callaza_l_bCheckSumaNaUhradu == true) && (callaza_l_dVydane != 0)) ||
                                        ((callaza_l_bCheckSumaNaUhradu == false) && (callaza_l_dSumaNaUhradu > 0) && (callaza_l_dVydane < 0)) || 
                                        ((callaza_l_bCheckSumaNaUhradu == false) && (callaza_l_dSumaNaUhradu < 0) && (callaza_l_dVydane > 0)))
                                    {
                                        callaza_l_bPrint = false;

                                        // A zero payment against a zero amount due is still a
                                        // valid receipt, so printing is allowed again for that
                                        // case only.
                                        if ((CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash) == 0 && callaza_l_dSumaNaUhradu == 0)
                                        {
                                            callaza_l_bPrint = true;
                                        }
                                        else
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_p_paragonZrusenie = true;

                                            // The amount shown to the user is card + cash + the
                                            // second cash amount converted with the stored rate,
                                            // plus the returned amount. For example, 10 card, 5
                                            // cash, 0 converted and -2 returned gives 13.
                                            decimal callaza_dClenAccountCurrency = Convert.ToDecimal(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash + CALLAZA_p_Bussiness.CALLAZA_m_ConvertSKK_EUR(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCashK, CALLAZA_p_AddOn.CALLAZA_p_KurzSKK_EUR));
                                            callaza_dClenAccountCurrency += (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.Vydane);

                                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_HandleFormHD_02");
                                            callaza_i_sErrMsg += " " + CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_dClenAccountCurrency.ToString());
                                            callaza_i_sErrMsg += "\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_HandleFormHD_03");

                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                        }
                                    }


                                    if (callaza_l_bPrint == true)
                                    {
                                        Hashtable callaza_l_htSercisSarze = new Hashtable();
                                        string callaza_l_sDocID = "";
                                        string callaza_l_sMaxID = "";
                                        bool callaza_l_bHESA = false;

                                        // The flag is consumed here, so it applies to this one
                                        // save only. When it is set, the receipt is saved but
                                        // printing is not started.
                                        if (callaza_i_bHESA == true)
                                        {
                                            callaza_i_bHESA = false;
                                            callaza_l_bHESA = true;
                                        }


                                        bool callaza_l_bResult = CALLAZA_m_SaveParagon(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, ref callaza_l_htSercisSarze, out callaza_l_sDocID, out callaza_l_sMaxID, callaza_l_bHESA);

                                        string callaza_l_sFM_UID = "";

                                        if ((callaza_l_bResult == true) && (callaza_l_bHESA == false))
                                        {
                                            try
                                            {
                                                Hashtable callaza_l_htPrintParagon = new Hashtable();

                                                ArrayList callaza_l_alKodFiskalu = new ArrayList();


                                                callaza_l_htPrintParagon.Add("FormTypeEx", callaza_a_sFormTypeEx);
                                                callaza_l_htPrintParagon.Add("FormUID", callaza_a_sFormUID);
                                                callaza_l_htPrintParagon.Add("IsICT", callaza_a_sIsICT);

                                                callaza_l_htPrintParagon.Add("SercisSarze", callaza_l_htSercisSarze);
                                                callaza_l_htPrintParagon.Add("DocID", callaza_l_sDocID);
                                                callaza_l_htPrintParagon.Add("MaxID", callaza_l_sMaxID);
                                                // The fiscal module UID is always passed as an empty
                                                // string.
                                                callaza_l_htPrintParagon.Add("FM_UID", callaza_l_sFM_UID);
                                                // An empty list is passed for the fiscal codes.
                                                callaza_l_htPrintParagon.Add("KodFiskalu", callaza_l_alKodFiskalu);

                                                callaza_l_htPrintParagon.Add("CiastkaCash", CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash);
                                                callaza_l_htPrintParagon.Add("CiastkaCard", CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                                                // The second cash amount is always passed to
                                                // printing as zero, even though it is counted in the
                                                // amount shown when the receipt is dropped.
                                                callaza_l_htPrintParagon.Add("CiastkaCashK", 0.00M);

                                                object callaza_l_oRowsData = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RowsData);
                                                callaza_l_htPrintParagon.Add("RowsData", callaza_l_oRowsData);


                                                // Printing runs on its own thread so the UI event
                                                // can return at once. Everything the thread needs
                                                // goes in one table, because a parameterized thread
                                                // start takes a single object.
                                                var callaza_l_oThread = new Thread(CALLAZA_m_PrintParagonThread);
                                                callaza_l_oThread.Start(callaza_l_htPrintParagon);
                                            }
                                            catch (Exception callaza_v_ex)
                                            {
                                                throw callaza_v_ex;
                                            }
                                        }
                                    }
                                }

                                // The receipt ID global is cleared after every save attempt that
                                // does not throw, including attempts that were refused or dropped.
                                CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG = "";

                                #endregion
                            }
                            catch (Exception callaza_v_ex)
                            {
                                int callaza_l_iErrCode;
                                string callaza_l_sErrMsg;
                                ((SAPbobsCOM.ICompany)base.CALLAZA_p_SboCompany).GetLastError(out callaza_l_iErrCode, out callaza_l_sErrMsg);

                                throw callaza_v_ex;
                            }
                            finally
                            {
                                // This always runs, whether the save succeeded or threw, so the
                                // same receipt is not saved or printed again on a later event.
                                callaza_FDSPR_bUlozitParagon = false;
                                CALLAZA_m_VynulujPremeneHDAdd();
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                // This returns true whether or not a save took place. It returns false only if an
                // exception is thrown before this line.
                return true;
            }
            catch (Exception callaza_v_ex)
            {
                CALLAZA_m_VynulujGlobalnePremenne();
                throw callaza_v_ex;
            }
            finally
            {
                // A non-empty entry in the second list marks a rounding amount that did not match.
                // When more than one entry is non-empty, the amounts are joined into one line. For
                // example, "0.01" and "0.02" give "Nezhodujú sa sumy: 0.01, 0.02". When only one
                // entry is non-empty, its full text from the first list is used instead.
                if (callaza_i_alErrMsg.Count > 0)
                {
                    string callaza_l_sErrMsg = "";

                    if (callaza_i_alErrMsg.Count > 1)
                    {
                        int callaza_l_iCnt = 0;

                        for (int callaza_i = 0; callaza_i < callaza_i_alErrMsg2.Count; callaza_i++)
                        {
                            if (callaza_i_alErrMsg2[callaza_i].ToString() != "")
                            {
                                callaza_l_iCnt = callaza_l_iCnt + 1;
                            }
                        }
                        
                        if (callaza_l_iCnt > 1)
                        {
                            for (int callaza_i = 0; callaza_i < callaza_i_alErrMsg2.Count; callaza_i++)
                            {
                                if (callaza_i_alErrMsg2[callaza_i].ToString() != "")
                                {
                                    if (callaza_l_sErrMsg == "")
                                    {
                                        callaza_l_sErrMsg = "Nezhodujú sa sumy: ";
                                        callaza_l_sErrMsg += callaza_i_alErrMsg2[callaza_i].ToString();
                                    }
                                    else
                                    {
                                        callaza_l_sErrMsg += ", " + callaza_i_alErrMsg2[callaza_i].ToString();
                                    }
                                }
                            }

                            callaza_l_sErrMsg += "\nTieto sumy budú zapísané do zaokrúhľovacieho vyrovnania.";
                        }
                        else
                        {
                            for (int callaza_i = 0; callaza_i < callaza_i_alErrMsg2.Count; callaza_i++)
                            {
                                if (callaza_i_alErrMsg2[callaza_i].ToString() != "")
                                {
                                    callaza_l_sErrMsg = callaza_i_alErrMsg[callaza_i].ToString();
                                }
                            }
                        }


                        // This loop indexes the second list up to the count of the first list, so
                        // both lists must always have the same length. Messages without an amount
                        // are appended one per line.
                        for (int callaza_i = 0; callaza_i < callaza_i_alErrMsg.Count; callaza_i++)
                        {
                            if (callaza_i_alErrMsg2[callaza_i].ToString() == "")
                            {
                                if (callaza_l_sErrMsg != "")
                                {
                                    callaza_l_sErrMsg += "\n";
                                }

                                callaza_l_sErrMsg += callaza_i_alErrMsg[callaza_i].ToString();
                            }
                        }
                    }
                    else
                    {
                        // With a single message, its text is used as it stands, whatever the
                        // second list holds.
                        callaza_l_sErrMsg = callaza_i_alErrMsg[0].ToString();
                    }
                }
            }
        }
        #endregion

        #region CALLAZA_m_SaveParagon
        /// <summary>
        /// Funkcia pre uloženie paragónu.
        /// </summary>
        /// <param name="callaza_a_sFormTypeEx">Rozšírený typ formulára.</param>
        /// <param name="callaza_a_sFormUID">UID formulára.</param>
        /// <param name="callaza_a_sIsICT">IsICT.</param>
        /// <param name="callaza_a_htSercisSarze">Pole série šarže.</param>
        /// <param name="callaza_a_sDocID">DocID.</param>
        /// <param name="callaza_a_sMaxID">MaxID.</param>
        /// <param name="callaza_a_bHESA">EÁ, Áno/Nie.</param>
        /// <returns>Funkcia vráti Áno/Nie podľa toho, či zavolalo aj uloženie dokladu.</returns>
        private bool CALLAZA_m_SaveParagon(string callaza_a_sFormTypeEx, string callaza_a_sFormUID, string callaza_a_sIsICT, ref Hashtable callaza_a_htSercisSarze, out string callaza_a_sDocID, out string callaza_a_sMaxID, bool callaza_a_bHESA)
        {
            bool callaza_l_bResult = false;
            callaza_a_sDocID = "";
            callaza_a_sMaxID = "";

            try
            {
                // The accuracy settings are read again on every save, so changes to the company
                // settings take effect without a restart.
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("TotalsAccuracy", ref callaza_i_sSumDec);
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PriceAccuracy", ref callaza_i_sPriceDec);
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("AccuracyofQuantities", ref callaza_i_sQtyDec);
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PercentageAccuracy", ref callaza_i_sPercentDec);

                callaza_i_iFMRoundingPrice = Convert.ToInt32(CALLAZA_m_ParseInt(callaza_i_sPriceDec));
                callaza_i_iFMRoundingQty = Convert.ToInt32(CALLAZA_m_ParseInt(callaza_i_sQtyDec));
                callaza_i_iFMRoundingPercent = Convert.ToInt32(CALLAZA_m_ParseInt(callaza_i_sPercentDec));

                // For CZK the total rounding is forced to zero decimals. For other currencies the
                // current value is kept.
                if (CALLAZA_Mng_FM.MenaBlocku == "CZK")
                {
                    callaza_i_iFMRoundingSum = 0;
                }

                // Form types "140" and "180" use the DOD save when the DPUZ setting is "Y". Every
                // other form type always uses the FAKT save.
                if ((callaza_a_sFormTypeEx == "140") || (callaza_a_sFormTypeEx == "180"))
                {
                    if (CALLAZA_p_Bussiness.CALLAZA_p_DPUZ == "Y")
                    {
                        callaza_l_bResult = CALLAZA_m_SaveParagonDOD(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, ref callaza_a_htSercisSarze, out callaza_a_sDocID, out callaza_a_sMaxID, callaza_a_bHESA);
                    }
                    else
                    {
                        callaza_l_bResult = CALLAZA_m_SaveParagonFAKT(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, ref callaza_a_htSercisSarze, out callaza_a_sDocID, out callaza_a_sMaxID, callaza_a_bHESA);
                    }
                }
                else
                {
                    callaza_l_bResult = CALLAZA_m_SaveParagonFAKT(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, ref callaza_a_htSercisSarze, out callaza_a_sDocID, out callaza_a_sMaxID, callaza_a_bHESA);
                }
            }
            catch
            {
            }

            // If any step above throws, the result stays false, and the caller then starts no
            // printing.
            return callaza_l_bResult;
        }
        #endregion

        #endregion
    }
}
#pragma warning restore CS1591 // Chýbajúci komentár XML pre viditeľný verejný typ alebo člen
