/*
 * Runs an interval closing on the fiscal module for the current cash register, over either a range
 * of document numbers or a range of dates. Loading fills the date, time and register fields, shows
 * pane 2 and reads which option button is selected; the option buttons then toggle which pair of
 * inputs can be edited. Pressing item "3" checks that the operation is allowed and validates the
 * range, then calls CALLAZA_m_IntervalovaUzavierka. That method builds a command string and sends
 * it to one of two fiscal-module objects, directly or over terminal services, then evaluates the
 * returned code and closes the form. The register number in callaza_i_sFCisPokl is set on load and
 * used by both later steps, so load must run first.
 */
using System;
using SAPbouiCOM;
using SAPbobsCOM;
using CALLAZA;
using System.Windows.Forms;
using CALLAZA.FiskalnyModul.Easypos;
using CALLAZA.Base.Global;
using System.Collections;

namespace CALLAZA.REGPOKLADNA
{
    public class CALLAZA_FDMUM : CALLAZA.Base.Form.CALLAZA_Form
    {
        private CALLAZA_AddOn callaza_i_clsAddOn;
        private string callaza_i_sFormName = "CALLAZA_FDMUM";
        private string callaza_i_sErrMsg = string.Empty;
        /// <summary>
        /// True when the CALLAZA_OMI option is selected, meaning a document-number range; false
        /// means a date range. It decides both which inputs are read and whether the command starts
        /// with MI or MD.
        /// </summary>
        private bool callaza_i_bMI;
        /// <summary>
        /// Register number copied from the add-on on load; it gates the operation and fills the
        /// placeholder of the starting-document select.
        /// </summary>
        private string callaza_i_sFCisPokl = "";

        /// <summary>
        /// The SQL texts below are taken from the form's XML source by index, 2 to 6, in the
        /// constructor.
        /// </summary>
        private string callaza_i_sSelectMaxID = "";

        private string callaza_i_sSelectPocDokl = "";

        private string callaza_i_sSelectDokl = "";

        private string callaza_i_sSelectZapisUzav = "";

        private string callaza_i_sSelectStorno = "";

        public CALLAZA_FDMUM(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            callaza_i_sSelectMaxID = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 2);
            callaza_i_sSelectPocDokl = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 3);
            callaza_i_sSelectDokl = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 4);
            callaza_i_sSelectZapisUzav = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 5);
            callaza_i_sSelectStorno = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 6);
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }

        // pri nacitani formulara nastav hodnoty
        protected override void CALLAZA_m_FormLoadEvent()
        {
            this.CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

        protected override void CALLAZA_m_GOT_FOCUS_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try 
            {
                // Items whose UID contains "CALLAZA_M" are never remembered as focused; an unknown
                // UID throws and is ignored, so focus tracking never blocks the event.
                if (this.CALLAZA_p_Items.Count > 0 && pVal.ItemUID.IndexOf("CALLAZA_M") < 0)
                {
                    this.CALLAZA_p_FocusedItem = this.CALLAZA_p_Items[pVal.ItemUID];
                }
            }
            catch { }

            base.CALLAZA_m_GOT_FOCUS_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // Handling runs only when the press succeeded; the base handler is called afterwards
            // whichever item was pressed.
            if (pVal.ActionSuccess)
            {
                switch (pVal.ItemUID)
                {
                    case "CALLAZA_OMI":
                    case "CALLAZA_OMD":
                        // Both option buttons share one handler, and the state is re-read from the
                        // "CALLAZA_OMI" button, so only the pair of inputs for the chosen mode
                        // stays editable.
                        callaza_i_bMI = this.CALLAZA_p_Items["CALLAZA_OMI"].CALLAZA_p_SboOptionButton.Selected;
                        if (callaza_i_bMI)
                        {
                            this.CALLAZA_m_SwitchItemEnable("CALLAZA_EDOK1", true);
                            this.CALLAZA_m_SwitchItemEnable("CALLAZA_EDOK2", true);
                            this.CALLAZA_m_SwitchItemEnable("CALLAZA_EDAT1", false);
                            this.CALLAZA_m_SwitchItemEnable("CALLAZA_EDAT2", false);
                        }
                        else
                        {
                            this.CALLAZA_m_SwitchItemEnable("CALLAZA_EDOK1", false);
                            this.CALLAZA_m_SwitchItemEnable("CALLAZA_EDOK2", false);
                            this.CALLAZA_m_SwitchItemEnable("CALLAZA_EDAT1", true);
                            this.CALLAZA_m_SwitchItemEnable("CALLAZA_EDAT2", true);
                        }
                        break;
                    // Item "3" starts the closing only if CALLAZA_m_EnabledOperation allows mode
                    // "M" for this register and the global callaza_FDMUM is "I"; when the
                    // operation is refused, item "2" is clicked instead.
                    case "3" :
                        if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_EnabledOperation(callaza_i_sFCisPokl, "M", true))
                        {
                            if (CALLAZA_GlobalVars.callaza_FDMUM == "I")
                            {
                                string dokl1 = "";
                                string dokl2 = "";
                                string dat1 = "";
                                string dat2 = "";
                                bool dokladyFilled = false;

                                if (callaza_i_bMI)
                                {
                                    dokl1 = this.CALLAZA_p_Items["CALLAZA_EDOK1"].CALLAZA_p_ValueConverted;
                                    dokl2 = this.CALLAZA_p_Items["CALLAZA_EDOK2"].CALLAZA_p_ValueConverted;
                                    // Both numbers must be filled and the upper bound must not be
                                    // below the lower one: 5 and 9 pass, while 9 and 5 or an empty
                                    // field fail and show the error message.
                                    dokladyFilled = dokl1 != "" && dokl2 != "" && this.CALLAZA_m_ParseInt(dokl2) >= this.CALLAZA_m_ParseInt(dokl1);
                                }
                                else
                                {
                                    dat1 = this.CALLAZA_p_Items["CALLAZA_EDAT1"].CALLAZA_p_ValueConverted;
                                    dat2 = this.CALLAZA_p_Items["CALLAZA_EDAT2"].CALLAZA_p_ValueConverted;
                                    // Dates are checked by the same rule, comparing their integer
                                    // forms.
                                    dokladyFilled = dat1 != "" && dat2 != "" && this.CALLAZA_m_ParseInt(dat2) >= this.CALLAZA_m_ParseInt(dat1);

                                }

                                if (dokladyFilled)
                                {
                                    // The CALLAZA_HPODR value, compared in upper case with TRUE,
                                    // adds the P flag to the closing command.
                                    CALLAZA_m_IntervalovaUzavierka(dokl1, dokl2, dat1, dat2,
                                        this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_HPODR").ToString().ToUpper() == "TRUE");

                                }
                                else
                                {
                                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE_01");
                                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                }
                            }
                        }
                        else
                        {
                            this.CALLAZA_p_SboForm.Items.Item("2").Click(BoCellClickType.ct_Regular);
                        }
                        break;
                }
            }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        // procedura volana pri nacitani data na formular
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                callaza_i_sFCisPokl = CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;

                // The date and time fields are filled through CALLAZA_m_GetItemValue with keys
                // "15" and "16", and the register field shows the number just stored.
                this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EDATE", this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(0, 0, "15"));
                this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ETIME", this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(0, 0, "16"));
                this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EOPKL", this.callaza_i_sFCisPokl);

                this.CALLAZA_p_SboForm.PaneLevel = 2;
                this.CALLAZA_p_SboForm.Title = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_LoadForm_01");

                // The initial option state is read here, so pressing "3" works even if no option
                // button was ever pressed.
                callaza_i_bMI = this.CALLAZA_p_Items["CALLAZA_OMI"].CALLAZA_p_SboOptionButton.Selected;

                this.CALLAZA_p_Bussiness.CALLAZA_m_DisplayFM();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void CALLAZA_m_IntervalovaUzavierka(string callaza_a_sDok1, string callaza_a_sDok2, string callaza_a_sDat1, string callaza_a_sDat2, bool callaza_a_bPodr)
        {
            try
            {
                // The register number is quote-doubled before it replaces the placeholder in the
                // starting-document select; a null number removes the placeholder.
                string sParam = callaza_i_sFCisPokl == null ? null : callaza_i_sFCisPokl.Replace("'", "''");
                string sSelectPocDokl = callaza_i_sSelectPocDokl.Replace("callaza_parameter", sParam);

                int iData = this.CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(sSelectPocDokl));

                string sDoklUzav = "";

                if (callaza_i_bMI)
                {
                    sDoklUzav = "MI";
                }
                else
                {
                    sDoklUzav = "MD";
                }

                System.Collections.ArrayList arrActiveProdMode = new System.Collections.ArrayList();
                // The closing type (MI or MD) and the register are passed to
                // CALLAZA_m_PrepareU1U9, and the string it returns goes to the fiscal module
                // together with the closing command.
                string sProdModesStr = CALLAZA_p_Bussiness.CALLAZA_m_PrepareU1U9(sDoklUzav, callaza_i_sFCisPokl, arrActiveProdMode);

                System.Collections.Hashtable otValueEasypos = new Hashtable();
                System.Collections.Hashtable otValueEasyposVystup = new Hashtable();


                // Input keys are seeded with empty values before the call, and the output table
                // holds the returned code under key "0". The key set depends on
                // CALLAZA_p_IsVerFMeKasa, and the same keys are read back after the call.
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {

                    otValueEasypos.Add("20", "");
                    otValueEasypos.Add("21", "");
                    otValueEasypos.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_docs      , "");
                    otValueEasypos.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.DUdocs         , "");
                    
                    otValueEasyposVystup.Add("0", "");
                }
                else
                {
                    otValueEasypos.Add("20", "");
                    otValueEasypos.Add("21", "");
                    otValueEasypos.Add("50", "");
                    otValueEasypos.Add("63", "");

                    otValueEasyposVystup.Add("0", "");
                }

                // MI mode with the P flag and documents 5 to 9 gives the command "MIP;5;9".
                if (callaza_i_bMI)
                {
                    sDoklUzav += callaza_a_bPodr ? "P" : "";
                    sDoklUzav = sDoklUzav + ";" + callaza_a_sDok1 + ";" + callaza_a_sDok2;
                }
                else
                {
                    sDoklUzav += callaza_a_bPodr ? "P" : "";

                    // Dates are expected as eight year-month-day digits and are reordered to
                    // day;month;year by taking characters 6–7, then 4–5, then 0–3, so an MD
                    // command reads MD;dd;MM;yyyy;dd;MM;yyyy. A shorter value makes Substring
                    // throw, and the catch below reports it.
                    string sDat1 = callaza_a_sDat1.Substring(6, 2) + ";" + callaza_a_sDat1.Substring(4, 2) + ";" + callaza_a_sDat1.Substring(0, 4);
                    string sDat2 = callaza_a_sDat2.Substring(6, 2) + ";" + callaza_a_sDat2.Substring(4, 2) + ";" + callaza_a_sDat2.Substring(0, 4);

                    sDoklUzav = sDoklUzav + ";" + sDat1 + ";" + sDat2;
                }

                string sVYSNavratovaChyba;

                // The first argument joins the first two characters of the command, always MI or
                // MD whatever the P flag, to CALLAZA_p_LCisPokl with an underscore. When terminal
                // services are connected, the _TS variant is used with the path, loop time and
                // attempt count taken from the add-on.
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacUzavierkaFM(sDoklUzav.Substring(0, 2) + "_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, sDoklUzav, ref otValueEasypos, ref otValueEasyposVystup, sProdModesStr);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacUzavierkaFM_TS(sDoklUzav.Substring(0, 2) + "_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, sDoklUzav, ref otValueEasypos, ref otValueEasyposVystup, sProdModesStr, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }

                    string sAct  = otValueEasypos["20"].ToString();
                    string sAct1 = "-" + otValueEasypos["21"].ToString();
                    string sRoz  = Convert.ToString(this.CALLAZA_m_ParseDecimal(sAct) - this.CALLAZA_m_ParseDecimal(sAct1));
                    int iPocDokl1 = this.CALLAZA_m_ParseInt(otValueEasypos[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_docs].ToString());

                    // Only the code under output key "0" goes on to the evaluation below.
                    sVYSNavratovaChyba = otValueEasyposVystup["0"].ToString();
                }
                else
                {
                    if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacUzavierkaFM(sDoklUzav.Substring(0, 2) + "_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, sDoklUzav, ref otValueEasypos, ref otValueEasyposVystup, sProdModesStr);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacUzavierkaFM_TS(sDoklUzav.Substring(0, 2) + "_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, sDoklUzav, ref otValueEasypos, ref otValueEasyposVystup, sProdModesStr, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }

                    string sAct  = otValueEasypos["20"].ToString();
                    string sAct1 = "-" + otValueEasypos["21"].ToString();
                    string sRoz  = Convert.ToString(this.CALLAZA_m_ParseDecimal(sAct) - this.CALLAZA_m_ParseDecimal(sAct1));
                    int iPocDokl1 = this.CALLAZA_m_ParseInt(otValueEasypos["50"].ToString());

                    sVYSNavratovaChyba = otValueEasyposVystup["0"].ToString();
                }

                string errMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_UplnaMesacnaUzavierka_01");
                string msgSuccessfull = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_UplnaMesacnaUzavierka_02");

                // The returned code is evaluated with the localized error and success texts, and
                // the form closes only if this evaluation returns without an exception.
                CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(sVYSNavratovaChyba, true, errMsg, msgSuccessfull);

                this.CALLAZA_p_SboForm.Close();
            }
            catch (Exception fdx)
            {
                // Any exception rolls back an open company transaction and shows its message, and
                // the form stays open.
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, fdx.Message, 1, "", "", "");
            }
        }
    }
}
