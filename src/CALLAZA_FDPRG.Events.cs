// Receipt detail form CALLAZA_FDPRG, event part: the framework's form hooks joining the buttons to the methods of the other parts.
using System;
using System.Collections;
using System.Data;
using SAPbouiCOM;
using SAPbobsCOM;
using CALLAZA.Base;
using CALLAZA.FiskalnyModul;
using DataTable = System.Data.DataTable;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_FDPRG : CALLAZA.Base.Form.CALLAZA_Form
    {
        #region Declarations (events)

        //Parametre pre podriadeny CALLAZA_FDPRG (link CALLAZA_NOPRS)
        private Hashtable _htParamFDPRG = new Hashtable();

        /// <summary>
        /// Parameters for a child CALLAZA_FDPRG opened from the CALLAZA_NOPRS link. They are
        /// cleared and refilled on every click and exposed so that the child can read them.
        /// </summary>
        public Hashtable CALLAZA_p_ParamFDPRG
        {
            get { return _htParamFDPRG; }
        }

        #endregion

        #region Inherited Methods

        /// <summary>
        /// Hashtable.Clone makes a shallow copy: the keys and value references are copied, so a
        /// later Clear or Add on the parent's table does not reach this form.
        /// </summary>
        protected override void CALLAZA_m_FormLoadEvent()
        {
            // vlastna kopia parametrov: rodic (FZPRG, SAPFORM, FDPRG) ich pri dalsom otvoreni prepise,
            // CALLAZA_m_LoadForm ich cita znova pri obnoveni formulara
            if (_htParamFZPRG != null) _htParamFZPRG = (Hashtable)_htParamFZPRG.Clone();
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

        /// <summary>
        /// Po zatvoreni CALLAZA_FDGET: "PAR" (datum a cas paragonu pred stornom) spusti storno;
        /// hodnoty rucne zadane do paneu 5 (PKD/PKF/SPD/SPF) zapisuje CALLAZA_FDGET sam.
        /// </summary>
        protected override void CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // The base handler runs first and assigns BubbleEvent. The storno logic below runs
            // only after it.
            base.CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
            try
            {
                // Acts only when the GET dialog reported a selection and callaza_i_bActivatedGET
                // is no longer true. CALLAZA_m_OpenGETParagon sets that flag to true before it
                // opens the dialog.
                if (callaza_i_bSelectedGET && !callaza_i_bActivatedGET)
                {
                    callaza_i_bSelectedGET = false; //hned resetujem, storno moze FDGET otvorit znova
                    // Only the "PAR" key started by CALLAZA_m_OpenGETParagon leads to a storno;
                    // results for any other key are dropped.
                    if (callaza_i_htParamGET.ContainsKey("KEY") && callaza_i_htParamGET["KEY"].ToString() == "PAR")
                    {
                        // EP901 "Y" marks a receipt entered by hand; its date comes from EP902 and
                        // its time from EP903 to EP905. Any other value gives "N" and the current
                        // time; for example, EP901 "N" gives _sPAR "N" and _dtDPAR = DateTime.Now.
                        _sPAR = callaza_i_htParamGET["CALLAZA_EP901"].ToString() == "Y" ? "Y" : "N";
                        _dtDPAR = _sPAR == "Y"
                            ? CALLAZA_p_Bussiness.m_SapDateTime(callaza_i_htParamGET["CALLAZA_EP902"].ToString(), callaza_i_htParamGET["CALLAZA_EP903"].ToString(),
                                                                callaza_i_htParamGET["CALLAZA_EP904"].ToString(), callaza_i_htParamGET["CALLAZA_EP905"].ToString())
                            : DateTime.Now;
                        CALLAZA_m_Storno();
                    }
                }
                else if (callaza_i_bCanceledGET && !callaza_i_bActivatedGET)
                {
                    // A cancelled dialog only resets its flag, so no storno runs.
                    callaza_i_bCanceledGET = false;
                }
            }
            catch (Exception ex)
            {
                CALLAZA_m_ShowError(ex);
            }
        }

        /// <summary>
        /// BubbleEvent is set to true at the start and nothing below changes it, so the base
        /// handler is always called. For CALLAZA_NINVN the link target follows the document table
        /// in CALLAZA_sSysDb1; any table not listed leaves the link as it is.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            // Link na SAP doklad: typ objektu podla tabulky dokladu
            if (pVal.ItemUID == "CALLAZA_NINVN")
            {
                switch (CALLAZA_sSysDb1)
                {
                    case "OINV": CALLAZA_p_Bussiness.CALLAZA_m_LinkToBObject(CALLAZA_p_SboForm, pVal.ItemUID, BoLinkedObject.lf_Invoice); break;
                    case "ORIN": CALLAZA_p_Bussiness.CALLAZA_m_LinkToBObject(CALLAZA_p_SboForm, pVal.ItemUID, BoLinkedObject.lf_InvoiceCreditMemo); break;
                    case "ODLN": CALLAZA_p_Bussiness.CALLAZA_m_LinkToBObject(CALLAZA_p_SboForm, pVal.ItemUID, BoLinkedObject.lf_DeliveryNotes); break;
                    case "ORDN": CALLAZA_p_Bussiness.CALLAZA_m_LinkToBObject(CALLAZA_p_SboForm, pVal.ItemUID, BoLinkedObject.lf_DeliveryNotesReturns); break;
                    // For ODPI the type is set on the LinkedButton directly instead of through
                    // CALLAZA_m_LinkToBObject. The value matches the type code that
                    // CALLAZA_m_PriradPlatbu uses for ODPI.
                    case "ODPI": ((LinkedButton)CALLAZA_p_SboForm.Items.Item(pVal.ItemUID).Specific).LinkedObjectType = "203"; break;
                }
            }

            if (BubbleEvent)
            {
                base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }
        }

        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (pVal.ActionSuccess)
                {
                    switch (pVal.ItemUID)
                    {
                        // Both storno buttons share this path. With eKasa the storno is only
                        // prepared here and runs later from FORM_ACTIVATE once the dialog returns
                        // "PAR". Without eKasa it runs at once with _sPAR "N" and the current
                        // time.
                        case "5":  //Storno
                        case "5A":
                            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                            {
                                CALLAZA_m_OpenGETParagon(); //storno az po zadani paragonu (FORM_ACTIVATE)
                            }
                            else
                            {
                                _sPAR = "N";
                                _dtDPAR = DateTime.Now;
                                CALLAZA_m_Storno();
                            }
                            break;
                        case "7":  //Kopia dokladu
                            CALLAZA_m_PrintParagon("OB");
                            break;
                        // Printing happens only when CALLAZA_m_IsMenaOK accepts the currency of
                        // CALLAZA_ECURR. When SuplikPredDokladom is set, the drawer is opened
                        // before printing.
                        case "8":  //Tlac dokladu, ktory FM nevytlacil
                            if (CALLAZA_m_IsMenaOK(CALLAZA_p_Items["CALLAZA_ECURR"].CALLAZA_p_ValueConverted))
                            {
                                if (CALLAZA_Mng_FM.SuplikPredDokladom)
                                {
                                    CALLAZA_p_Bussiness.CALLAZA_m_OtvorSuplik();
                                }
                                CALLAZA_m_PrintParagon("FM");
                            }
                            break;
                        case "CALLAZA_BPP":
                            // The EOKPL value picks the action: "1" assigns an existing payment
                            // and "2" cancels the payment. Any other value does nothing.
                            if (CALLAZA_p_Items["CALLAZA_EOKPL"].CALLAZA_p_ValueConverted == "1")
                                CALLAZA_m_PriradPlatbu();
                            else if (CALLAZA_p_Items["CALLAZA_EOKPL"].CALLAZA_p_ValueConverted == "2")
                                CALLAZA_m_ZrusPlatbu();
                            break;
                        case "CALLAZA_BVV":
                            CALLAZA_m_ZauctujVV();
                            break;
                        case "CALLAZA_NOPRS": //povodny / storno pokladnicny doklad
                            string callaza_l_sOPRS = CALLAZA_p_Items["CALLAZA_EOPRS"].CALLAZA_p_ValueConverted;
                            // An empty value or "0" means there is no linked document. The
                            // parameters are filled before CALLAZA_m_CreateForm so that they are
                            // in place when the child form is created with this form as its
                            // parent.
                            if (!CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_l_sOPRS) && callaza_l_sOPRS != "0")
                            {
                                _htParamFDPRG.Clear();
                                _htParamFDPRG.Add("FVPRG_Storno", "N");
                                _htParamFDPRG.Add("FDPRG_POPRG", CALLAZA_m_ParseInt(callaza_l_sOPRS).ToString());
                                CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDPRG", this);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CALLAZA_m_ShowError(ex);
            }

            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Dvojklik na riadok matice CALLAZA_MPRG1: detail riadku bločku (CALLAZA_FDRIA cez callaza_FDPRG_sPRG1);
        /// CALLAZA_FDRIA zobrazuje len riadky tovaru (PPRG1, typ "T").
        /// </summary>
        protected override void CALLAZA_m_DOUBLE_CLICK_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (pVal.ItemUID == "CALLAZA_MPRG1" && pVal.Row > 0)
                {
                    // Re-runs the line query for the current document, with "callaza_parameter"
                    // replaced by _sFDPRG_POPRG. Matrix row n is taken as data row n-1, so the
                    // query must return rows in matrix order. Rows beyond the result and rows
                    // whose type is not "T" are ignored.
                    DataTable callaza_l_dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_i_sSelectBlokR1.Replace("callaza_parameter", _sFDPRG_POPRG));
                    if (pVal.Row <= callaza_l_dt.Rows.Count && callaza_l_dt.Rows[pVal.Row - 1]["U_CALLAZA_TYPR"].ToString() == "T")
                    {
                        // The line key goes through a global variable, set before the detail form
                        // is created.
                        CALLAZA_GlobalVars.callaza_FDPRG_sPRG1 = callaza_l_dt.Rows[pVal.Row - 1]["U_CALLAZA_PRG1"].ToString();
                        CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDRIA", this);
                    }
                    // The table is released whether or not a detail form was opened.
                    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dt);
                }
            }
            catch (Exception ex)
            {
                CALLAZA_m_ShowError(ex);
            }

            base.CALLAZA_m_DOUBLE_CLICK_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        #endregion

        #region Methods (events)

        /// <summary>
        /// eKasa: pred stornom sa zada, ci ide o paragon, a jeho datum a cas (CALLAZA_FDGET, pane 9).
        /// </summary>
        private void CALLAZA_m_OpenGETParagon()
        {
            string callaza_l_sDate, callaza_l_sHH, callaza_l_sMM, callaza_l_sSS;
            // The current date and time, split into SAP strings, prefill the dialog.
            CALLAZA_p_Bussiness.m_DateTimeSap(DateTime.Now, out callaza_l_sDate, out callaza_l_sHH, out callaza_l_sMM, out callaza_l_sSS);

            // Clear before Add, because Add throws on a key that already exists. EP901 defaults to
            // "N", and FORM passes this form's UniqueID.
            callaza_i_htParamGET.Clear();
            callaza_i_htParamGET.Add("KEY", "PAR");
            callaza_i_htParamGET.Add("FORM", CALLAZA_p_SboForm.UniqueID);
            callaza_i_htParamGET.Add("CALLAZA_EP901", "N");
            callaza_i_htParamGET.Add("CALLAZA_EP902", callaza_l_sDate);
            callaza_i_htParamGET.Add("CALLAZA_EP903", callaza_l_sHH);
            callaza_i_htParamGET.Add("CALLAZA_EP904", callaza_l_sMM);
            callaza_i_htParamGET.Add("CALLAZA_EP905", callaza_l_sSS);

            // The flags are set before the dialog opens so that the FORM_ACTIVATE handler ignores
            // activations until the dialog reports a result.
            callaza_i_bActivatedGET = true;
            callaza_i_bSelectedGET = false;
            callaza_i_bCanceledGET = false;
            CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
        }

        /// <summary>
        /// Storno dokladu (_sPAR/_dtDPAR su nastavene) a obnovenie formulara.
        /// </summary>
        private void CALLAZA_m_Storno()
        {
            try
            {
                // An error in the storno is shown but does not stop the refresh, so the form
                // always reloads the current state of the document.
                CALLAZA_m_StornoParagonu();
            }
            catch (Exception ex)
            {
                CALLAZA_m_ShowError(ex);
            }
            CALLAZA_m_RefreshForm();
        }

        /// <summary>
        /// Kopia ("OB") alebo tlac dokladu na FM ("FM"): dodavka/vratena dodavka s platbou (DPD) ide cez DOD, ostatne cez FAKT.
        /// </summary>
        private void CALLAZA_m_PrintParagon(string callaza_a_sMode)
        {
            // The DOD copy is used only for a delivery or a returned delivery with DPD "Y". Every
            // other case, invoices included, uses FAKT.
            bool callaza_l_bDPD = (CALLAZA_p_Items["CALLAZA_EDPD"].CALLAZA_p_ValueConverted == "Y");
            try
            {
                if ((CALLAZA_sSysDb1 == "ODLN" || CALLAZA_sSysDb1 == "ORDN") && callaza_l_bDPD)
                    CALLAZA_m_PrintParagonKopiaDOD(callaza_a_sMode, true);
                else
                    CALLAZA_m_PrintParagonKopiaFAKT(callaza_a_sMode, true);
            }
            catch (Exception ex)
            {
                CALLAZA_m_ShowError(ex);
            }
        }

        /// <summary>
        /// OKPL=1 (platbu sa nepodarilo vytvorit): priradenie existujucej platby k SAP dokladu pokladnicneho dokladu.
        /// </summary>
        private void CALLAZA_m_PriradPlatbu()
        {
            // The receipt number passes through CALLAZA_m_ParseInt before it goes into the SQL
            // text.
            string callaza_l_sOPRG = CALLAZA_m_ParseInt(CALLAZA_p_Items["CALLAZA_EOPRG"].CALLAZA_p_ValueConverted).ToString();
            // Reads the SAP document entry stored on the cash receipt.
            string callaza_l_sOINV = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT U_CALLAZA_OINV FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + callaza_l_sOPRG);
            string callaza_l_sObjType = "";
            // Only OINV, ODPI and ODLN get a type. For any other table the type stays "", no query
            // runs and the "no payment" message is shown.
            switch (CALLAZA_sSysDb1)
            {
                case "OINV": callaza_l_sObjType = "13"; break;
                case "ODPI": callaza_l_sObjType = "203"; break;
                case "ODLN": callaza_l_sObjType = "15"; break;
            }

            DataTable callaza_l_dt = null;
            // The newest matching payment comes first (DocEntry DESC) and only that row is used. A
            // payment already linked to this same receipt still qualifies.
            if (callaza_l_sObjType != "" && !CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_l_sOINV))
            {
                // prijate, nezrusene platby k dokladu, ktore nie su priradene inemu pokladnicnemu dokladu
                callaza_l_dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable("SELECT T0.DocEntry, T0.DocNum FROM ORCT T0 INNER JOIN RCT2 T1 ON T1.DocNum=T0.DocEntry" +
                    " WHERE T1.DocEntry=" + CALLAZA_m_ParseInt(callaza_l_sOINV).ToString() + " AND T1.InvType='" + callaza_l_sObjType + "' AND T0.Canceled='N'" +
                    " AND NOT EXISTS (SELECT 1 FROM [@CALLAZA_POPRG] P WHERE P.U_CALLAZA_RCTN=T0.DocEntry AND P.U_CALLAZA_OPRG<>" + callaza_l_sOPRG + ")" +
                    " ORDER BY T0.DocEntry DESC");
            }
            if (callaza_l_dt == null || callaza_l_dt.Rows.Count == 0)
            {
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dt);
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PriradPlatbu_01");
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg.Replace("%par1%", CALLAZA_p_Items["CALLAZA_EINVN"].CALLAZA_p_ValueConverted), 1, "", "", "");
                return;
            }
            string callaza_l_sRCTN = callaza_l_dt.Rows[0]["DocEntry"].ToString();
            string callaza_l_sDocNum = callaza_l_dt.Rows[0]["DocNum"].ToString();
            CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dt);

            // The question shows the payment number and the receipt number; only answer 1 (Yes)
            // goes on.
            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PriradPlatbu_02");
            callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_l_sDocNum).Replace("%par2%", CALLAZA_p_Items["CALLAZA_EPRGN"].CALLAZA_p_ValueConverted);
            if (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") != 1)
                return;

            // Links the payment and sets OKPL to 0. If the update fails, the error is shown and
            // the form is not refreshed.
            if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand("UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_RCTN=" + CALLAZA_m_ParseInt(callaza_l_sRCTN).ToString() +
                ",U_CALLAZA_OKPL=0 WHERE U_CALLAZA_OPRG=" + callaza_l_sOPRG, out callaza_i_sErrMsg))
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                return;
            }
            CALLAZA_m_RefreshForm();
        }

        /// <summary>
        /// OKPL=2 (storno doklad bez storna platby): dodatocne storno platby povodneho dokladu (ERCTN).
        /// </summary>
        private void CALLAZA_m_ZrusPlatbu()
        {
            string callaza_l_sOPRG = CALLAZA_m_ParseInt(CALLAZA_p_Items["CALLAZA_EOPRG"].CALLAZA_p_ValueConverted).ToString();
            string callaza_l_sPlatba = CALLAZA_p_Items["CALLAZA_ERCTN"].CALLAZA_p_ValueConverted;
            string callaza_l_sOPKL = CALLAZA_p_Items["CALLAZA_EOPKL"].CALLAZA_p_ValueConverted;
            // Without a payment number there is nothing to cancel, so a message is shown and the
            // method stops.
            if (CALLAZA_m_ParseInt(callaza_l_sPlatba) == 0)
            {
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ZrusPlatbu_01");
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                return;
            }
            string callaza_l_sUcet, callaza_l_sUcetKarta;
            if (!CALLAZA_m_UctyPokladne(callaza_l_sOPKL, out callaza_l_sUcet, out callaza_l_sUcetKarta, out string callaza_l_sUcetVV)) return;

            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ZrusPlatbu_02");
            callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_l_sPlatba).Replace("%par2%", CALLAZA_p_Items["CALLAZA_EPRGN"].CALLAZA_p_ValueConverted);
            if (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") != 1)
                return;

            try
            {
                // The payment storno and the receipt UPDATE run in one company transaction. It is
                // committed only if both report success; otherwise it is rolled back.
                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();
                string callaza_l_sICP, callaza_l_sID_SD, callaza_l_sID_PKH;
                bool callaza_l_bOK = CALLAZA_m_StornoPlatby(callaza_l_sPlatba, callaza_l_sOPKL, callaza_l_sUcet, callaza_l_sUcetKarta, 0,
                    out callaza_l_sICP, out callaza_l_sID_SD, out callaza_l_sID_PKH, false, CALLAZA_p_Items["CALLAZA_EPRGN"].CALLAZA_p_ValueConverted);
                if (callaza_l_bOK)
                {
                    callaza_l_bOK = CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand("UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_IDSD=" + CALLAZA_m_ParseInt(callaza_l_sID_SD).ToString() +
                        ",U_CALLAZA_IDPKH=" + CALLAZA_m_ParseInt(callaza_l_sID_PKH).ToString() + ",U_CALLAZA_OKPL=0 WHERE U_CALLAZA_OPRG=" + callaza_l_sOPRG, out callaza_i_sErrMsg);
                    if (!callaza_l_bOK) CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
                // EndTransaction is called only while a transaction is still open.
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(callaza_l_bOK ? BoWfTransOpt.wf_Commit : BoWfTransOpt.wf_RollBack);
                }
            }
            catch (Exception ex)
            {
                // Any exception rolls back an open transaction before the error is shown.
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                CALLAZA_m_ShowError(ex);
            }
            // Refreshes after success, failure or exception, but not after the early returns
            // above.
            CALLAZA_m_RefreshForm();
        }

        /// <summary>
        /// Dodatocne zauctovanie vkladu/vyberu (doklad VV bez platby/zapisu): prijata platba (DPUZ=Y) alebo
        /// uctovny zapis medzi uctom pokladne a uctom VV, ako pri zapise v CALLAZA_FDVV. Vyber ma zapornu sumu.
        /// </summary>
        private void CALLAZA_m_ZauctujVV()
        {
            string callaza_l_sOPRG = CALLAZA_m_ParseInt(CALLAZA_p_Items["CALLAZA_EOPRG"].CALLAZA_p_ValueConverted).ToString();
            string callaza_l_sOPKL = CALLAZA_p_Items["CALLAZA_EOPKL"].CALLAZA_p_ValueConverted;
            // The sign of the sum gives the direction: negative is a withdrawal. For example, -150
            // sets callaza_l_bVyber and posts an amount of 150 in the payment branch.
            decimal callaza_l_dSUM = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESUMC").ToString()));
            bool callaza_l_bVyber = callaza_l_dSUM < 0;
            // DPUZ "Y" creates an incoming payment; any other value creates a journal entry.
            // Permission is checked for the same object.
            bool callaza_l_bPlatba = CALLAZA_p_Bussiness.CALLAZA_p_DPUZ == "Y";

            // A zero sum is refused before any posting.
            if (callaza_l_dSUM == 0)
            {
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ZauctujVV_01");
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                return;
            }
            if (!CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission(callaza_l_bPlatba ? "oIncomingPayments" : "oJournalEntries", true)) return;
            string callaza_l_sUctPO, callaza_l_sUctKA, callaza_l_sUctVV;
            if (!CALLAZA_m_UctyPokladne(callaza_l_sOPKL, out callaza_l_sUctPO, out callaza_l_sUctKA, out callaza_l_sUctVV)) return;

            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ZauctujVV_02");
            callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", CALLAZA_p_Items["CALLAZA_EPRGN"].CALLAZA_p_ValueConverted);
            if (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") != 1)
                return;

            // PadRight before Substring keeps short texts from throwing. A 60-character text
            // becomes its first 50 characters, and a 10-character one stays as it is after Trim.
            string callaza_l_sText = (CALLAZA_p_SboForm.Title + " " + CALLAZA_p_Items["CALLAZA_EPRGN"].CALLAZA_p_ValueConverted).Trim();
            Hashtable callaza_l_htHead = new Hashtable();
            Hashtable callaza_l_htLines = new Hashtable();
            // Line keys carry a three-digit line prefix; "000" is the first line.
            string callaza_l_sPostfix = "000";
            if (callaza_l_bPlatba)
            {
                // Platba: suma vzdy kladna, smer v Reference2; vyber ma ucet VV v hlavicke a ucet pokladne v riadku
                CALLAZA_p_Bussiness.CALLAZA_m_PaymentPrepareHead(ref callaza_l_htHead);
                CALLAZA_p_Bussiness.CALLAZA_m_PaymentPrepareLine(0, ref callaza_l_htLines);
                // A withdrawal swaps the accounts: the VV account goes in the head and the cash
                // account in the line. A deposit of 200 uses the cash account in the head and the
                // VV account in the line, both with 200.
                callaza_l_htHead["CashAccount"] = callaza_l_bVyber ? callaza_l_sUctVV : callaza_l_sUctPO;
                callaza_l_htHead["CashSum"] = Math.Abs(callaza_l_dSUM);
                callaza_l_htHead["ApplyVAT"] = "N";
                callaza_l_htHead["Reference1"] = "RP:" + callaza_l_sOPKL;
                callaza_l_htHead["Reference2"] = callaza_l_bVyber ? "VV:-" : "VV:+";
                // With a deposit the remarks read "RP:<OPKL>;VV:+".
                callaza_l_htHead["Remarks"] = callaza_l_htHead["Reference1"].ToString() + ";" + callaza_l_htHead["Reference2"].ToString();
                callaza_l_htHead["JournalRemarks"] = callaza_l_sText.PadRight(50, ' ').Substring(0, 50).Trim();
                callaza_l_htHead["Address"] = CALLAZA_p_Bussiness.CALLAZA_m_PaymentAddress() + callaza_l_sOPKL;
                callaza_l_htLines[callaza_l_sPostfix + "AccountCode"] = callaza_l_bVyber ? callaza_l_sUctPO : callaza_l_sUctVV;
                callaza_l_htLines[callaza_l_sPostfix + "SumPaid"] = Math.Abs(callaza_l_dSUM);
                callaza_l_htLines[callaza_l_sPostfix + "Decription"] = callaza_l_sText.PadRight(250, ' ').Substring(0, 250).Trim();
                callaza_l_htHead["LinesCount"] = 1;
            }
            else
            {
                // Uctovny zapis: MD ucet pokladne / D ucet VV so znamienkovou sumou
                CALLAZA_p_Bussiness.CALLAZA_m_JournalEntryPrepareHead(ref callaza_l_htHead);
                callaza_l_htHead["Reference"] = "RP:" + callaza_l_sOPKL;
                callaza_l_htHead["Reference2"] = callaza_l_bVyber ? "VV:-" : "VV:+";
                callaza_l_htHead["Memo"] = callaza_l_sText.PadRight(50, ' ').Substring(0, 50).Trim();
                CALLAZA_p_Bussiness.CALLAZA_m_JournalEntryPrepareLine(0, ref callaza_l_htLines);
                // The entry keeps the sign. A withdrawal of -150 posts a debit of -150 on the cash
                // account and a credit of -150 on the VV account.
                callaza_l_htLines["000AccountCode"] = callaza_l_sUctPO;
                callaza_l_htLines["000ContraAccount"] = callaza_l_sUctVV;
                callaza_l_htLines["000Debit"] = callaza_l_dSUM;
                callaza_l_htLines["000LineMemo"] = callaza_l_htHead["Memo"];
                CALLAZA_p_Bussiness.CALLAZA_m_JournalEntryPrepareLine(1, ref callaza_l_htLines);
                callaza_l_htLines["001AccountCode"] = callaza_l_sUctVV;
                callaza_l_htLines["001ContraAccount"] = callaza_l_sUctPO;
                callaza_l_htLines["001Credit"] = callaza_l_dSUM;
                callaza_l_htLines["001LineMemo"] = callaza_l_htHead["Memo"];
                callaza_l_htHead["LinesCount"] = 2;
            }

            try
            {
                string callaza_l_sErr, callaza_l_sDocEntry;
                // Creating the document and updating the receipt happen in one transaction, so a
                // failed UPDATE also rolls back the new document.
                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();
                bool callaza_l_bOK = callaza_l_bPlatba
                    ? CALLAZA_p_Bussiness.CALLAZA_m_PaymentAdd("IN", callaza_l_sOPKL, out callaza_l_sErr, callaza_l_htHead, callaza_l_htLines, out callaza_l_sDocEntry, CALLAZA_p_AddOn.p_DefaultBranch)
                    : CALLAZA_p_Bussiness.CALLAZA_m_JournalEntryAdd(callaza_l_sOPKL, out callaza_l_sErr, callaza_l_htHead, callaza_l_htLines, out callaza_l_sDocEntry);
                if (callaza_l_bOK)
                {
                    // Stores the new document's DocEntry in RCTN and the DPUZ value in DPD; N''
                    // marks a Unicode literal.
                    callaza_l_bOK = CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand("UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_RCTN=" + CALLAZA_m_ParseInt(callaza_l_sDocEntry).ToString() +
                        ",U_CALLAZA_DPD=N'" + CALLAZA_p_Bussiness.CALLAZA_p_DPUZ + "' WHERE U_CALLAZA_OPRG=" + callaza_l_sOPRG, out callaza_l_sErr);
                }
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(callaza_l_bOK ? BoWfTransOpt.wf_Commit : BoWfTransOpt.wf_RollBack);
                }
                // The resource message and the error text are shown together on one message.
                if (!callaza_l_bOK)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ZauctujVV_03");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg + "\n" + callaza_l_sErr, 1, "", "", "");
                }
            }
            catch (Exception ex)
            {
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                CALLAZA_m_ShowError(ex);
            }
            // The form reloads after success, failure or exception.
            CALLAZA_m_RefreshForm();
        }

        /// <summary>
        /// Ucty pokladne dokladu (pokladna, karta, vklad/vyber); bez uctu pokladne sprava a false.
        /// </summary>
        private bool CALLAZA_m_UctyPokladne(string callaza_a_sOPKL, out string callaza_a_sUct, out string callaza_a_sUka, out string callaza_a_sUvv)
        {
            // The outputs are empty before the lookup, so a false result leaves them all "".
            callaza_a_sUct = callaza_a_sUka = callaza_a_sUvv = "";
            DataTable callaza_l_dt = CALLAZA_p_Bussiness.CALLAZA_m_GetOptUct(callaza_a_sOPKL);
            if (callaza_l_dt != null && callaza_l_dt.Rows.Count > 0)
            {
                callaza_a_sUct = callaza_l_dt.Rows[0]["uct"].ToString();
                callaza_a_sUka = callaza_l_dt.Rows[0]["uka"].ToString();
                callaza_a_sUvv = callaza_l_dt.Rows[0]["uvv"].ToString();
            }
            CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dt);
            // Only the cash account is required; the card and VV accounts may be empty.
            if (callaza_a_sUct == "")
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "V databáze nie je záznam o účtoch pôvodnej pokladne č. " + callaza_a_sOPKL + " !", 1, "", "", "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Znovu nacita doklad po akcii (ak formular este nie je zatvoreny, napr. cez CALLAZA_FDGET).
        /// </summary>
        private void CALLAZA_m_RefreshForm()
        {
            try
            {
                // If the form was already closed there is nothing to reload.
                if (CALLAZA_p_Bussiness.CALLAZA_m_IsFormClosed(CALLAZA_p_SboForm.UniqueID)) return;
                // The form is frozen while it reloads; finally unfreezes it even when
                // CALLAZA_m_LoadForm throws.
                CALLAZA_p_SboForm.Freeze(true);
                try
                {
                    CALLAZA_m_LoadForm();
                }
                finally
                {
                    CALLAZA_p_SboForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                CALLAZA_m_ShowError(ex);
            }
        }

        private void CALLAZA_m_ShowError(Exception callaza_a_ex)
        {
            // The prefix is added only when the message does not already contain it, so a message
            // passed on twice is not prefixed twice. For example, "X" becomes "Vyskytla sa chyba:
            // X".
            string callaza_l_sMsg = callaza_a_ex.Message.IndexOf("Vyskytla sa chyba") == -1 ? "Vyskytla sa chyba: " + callaza_a_ex.Message : callaza_a_ex.Message;
            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_l_sMsg, 1, "", "", "");
        }

        #endregion
    }
}
