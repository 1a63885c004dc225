// The add-on's own code: CALLAZA_SAPFORM, dispatcher of the host document forms' item and form-data events
// (FISKAL button, pre-checks, payment dialog FDPRGM0 over Payment Means 146, save and print after the host adds).
using System;
using SAPbouiCOM;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_SAPFORM : CALLAZA.Base.Form.CALLAZA_Form
    {
        //Platobne prostriedky (146) potvrdene z FDPRGM0 - doklad sa prida po zatvoreni 146
        private bool callaza_i_b146Confirmed = false;

        /// <summary>Tabulka hlavicky dokladu podla typu formulara.</summary>
        private static string CALLAZA_m_TableHD(string callaza_a_sTypeEx)
        {
            // Maps the host form type to its document header table, which serves as the
            // DBDataSource name when the reference is written and as the table for the DocEntry
            // lookup. For example "140" gives "ODLN" and "180" gives "ORDN". Any other type,
            // including 133, 60090 and 60091, falls through to "OINV".
            switch (callaza_a_sTypeEx)
            {
                case "179": return "ORIN";
                case "65308": return "ODPI";
                case "140": return "ODLN";
                case "180": return "ORDN";
                default: return "OINV";
            }
        }

        /// <summary>
        /// Udalosti poloziek formularov hostitela (133, 60090, 60091, 179, 65308, 140, 180 a 146).
        /// </summary>
        protected override void CALLAZA_m_SboItemEvent(string FormUID, ref ItemEvent pVal, out bool BubbleEvent)
        {
            // The host goes on with the event unless a branch below clears this. Only the
            // before-action press of "1" can clear it, either through CALLAZA_m_OtvorPlatbuPoOK or
            // in the block after it.
            BubbleEvent = true;
            // Payment Means (146) events go wholly to their own handler and return here, so the
            // switch below never sees them.
            if (pVal.FormTypeEx == "146")
            {
                CALLAZA_m_SboItemEvent146(FormUID, ref pVal);
                return;
            }
            switch (pVal.EventType)
            {
                case BoEventTypes.et_FORM_LOAD:
                    // The load, activate and close signs ("L", "A", "C") are sent only after the
                    // host has handled the event.
                    if (!pVal.BeforeAction) CALLAZA_m_SignActiveFormHD(pVal, "L");
                    break;
                case BoEventTypes.et_FORM_ACTIVATE:
                    if (!pVal.BeforeAction)
                    {
                        CALLAZA_m_SignActiveFormHD(pVal, "A");
                        // On a down payment form the FISKAL reset runs on every activation, after
                        // the activation sign.
                        if (pVal.FormTypeEx == "65308") CALLAZA_m_ResetDownPaymentFISKAL(FormUID);
                    }
                    break;
                case BoEventTypes.et_FORM_CLOSE:
                    if (!pVal.BeforeAction) CALLAZA_m_SignActiveFormHD(pVal, "C");
                    break;
                case BoEventTypes.et_VALIDATE:
                    // Heslo pre privilegovane operacie: spravne heslo zopakuje FISKAL v rezime HESA
                    if (!pVal.BeforeAction && pVal.ItemUID == "CALLAZA_EHESA" && callaza_i_bValidateHESA && callaza_i_sboFormHESA != null)
                    {
                        // The text typed into CALLAZA_EHESA on the password form must equal
                        // callaza_i_sHESA exactly. The validate flag is cleared first so that
                        // later validations do not repeat the privileged setup, and
                        // callaza_i_bHESA is set before that setup runs.
                        if (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_i_sboFormHESA, "CALLAZA_EHESA").ToString() == callaza_i_sHESA)
                        {
                            callaza_i_bValidateHESA = false;
                            callaza_i_bHESA = true;
                            CALLAZA_m_PrivilegedSetup();
                        }
                    }
                    break;
                case BoEventTypes.et_ITEM_PRESSED:
                    // FISKAL and CALLAZA_BFMD react after the press. Button "1" has two branches:
                    // a check before the host acts, and handling after a successful action.
                    if (pVal.ItemUID == "FISKAL" && !pVal.BeforeAction)
                        CALLAZA_m_FiskalPressed(FormUID, pVal);
                    else if (pVal.ItemUID == "CALLAZA_BFMD" && !pVal.BeforeAction)
                        CALLAZA_p_Bussiness.CALLAZA_m_DisplayFM();
                    else if (pVal.ItemUID == "1" && pVal.BeforeAction)
                    {
                        // Pridanie dokladu po FISKAL: kontrola platby; doklad bez FISKAL ide bez paragonu
                        if (pVal.FormMode == (int)BoFormMode.fm_ADD_MODE && CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDFormType(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl) == pVal.FormTypeEx)
                        {
                            // CALLAZA_m_OtvorPlatbuPoOK may stop the host's add through its out
                            // parameter.
                            CALLAZA_m_OtvorPlatbuPoOK(out BubbleEvent, pVal.FormTypeEx, FormUID);
                            // If the add is still allowed, the receipt-save flag is set and the
                            // payment means test passes, the flag is cleared and the host's add is
                            // stopped for this click.
                            if (BubbleEvent && callaza_FDSPR_bUlozitParagon && CALLAZA_m_TestPaymentMeans(pVal.FormTypeEx, FormUID))
                            {
                                callaza_FDSPR_bUlozitParagon = false;
                                BubbleEvent = false;
                            }
                        }
                    }
                    else if (pVal.ItemUID == "1" && !pVal.BeforeAction && pVal.ActionSuccess)
                    {
                        // The ICT state is passed on as the string "Y" or "N".
                        string callaza_l_sIsICT = CALLAZA_p_Bussiness.CALLAZA_m_IsICT(FormUID) ? "Y" : "N";
                        CALLAZA_m_HandleFormHD(pVal.FormTypeEx, FormUID, callaza_l_sIsICT, ref pVal, out BubbleEvent);
                    }
                    break;
            }
        }

        /// <summary>
        /// Udalosti dat formularov hostitela: pridanie dokladu potvrdi (alebo zrusi) ulozenie paragonu.
        /// </summary>
        protected override void CALLAZA_m_SboFormDataEvent(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            // Only the after-action data-add event counts, and only while a receipt save is
            // pending.
            BubbleEvent = true;
            if (BusinessObjectInfo.EventType != BoEventTypes.et_FORM_DATA_ADD || BusinessObjectInfo.BeforeAction) return;
            if (!callaza_FDSPR_bUlozitParagon) return;
            // A successful add marks the document as added. A failed add clears the pending save,
            // so no receipt is kept for a document that does not exist.
            if (BusinessObjectInfo.ActionSuccess)
                callaza_i_bHDAddOK = true;
            else
                callaza_FDSPR_bUlozitParagon = false;
        }

        /// <summary>
        /// FISKAL: kontroly dokladu, stav dokladu pre FDPRGM0 a otvorenie Platobnych prostriedkov (146),
        /// ktore otvoria dialog platby.
        /// </summary>
        private void CALLAZA_m_FiskalPressed(string callaza_a_sFormUID, ItemEvent pVal)
        {
            string callaza_l_sTypeEx = pVal.FormTypeEx;
            SAPbouiCOM.Form callaza_l_oForm = CALLAZA_p_SboApplication.Forms.Item(callaza_a_sFormUID);
            bool callaza_l_bIsICT = CALLAZA_p_Bussiness.CALLAZA_m_IsICT(callaza_a_sFormUID);
            // The active form is recorded and any earlier 146 confirmation is dropped before the
            // first early return. A confirmation left from an earlier dialog therefore cannot
            // trigger an add.
            callaza_i_sActiveFormUID = callaza_a_sFormUID;
            callaza_i_b146Confirmed = false;

            if (CALLAZA_p_AddOn.CALLAZA_p_RezimBezFM) return;
            if (!CALLAZA_m_KontrolaDokladuPred(callaza_a_sFormUID)) return;

            // callaza_i_bFiskal is set before the checks and cleared on each later early return.
            // The 146 load handler opens the payment dialog only while this flag is true.
            callaza_i_bFiskal = true;
            callaza_i_bHDzExistDokl = CALLAZA_m_JeMoznyHDzExistDokl(callaza_a_sFormUID, pVal, callaza_l_bIsICT);
            // Ulozeny doklad bez moznosti paragonu (zobrazene jeho paragony alebo odmietnutie)
            if (pVal.FormMode != (int)BoFormMode.fm_ADD_MODE && !callaza_i_bHDzExistDokl)
            {
                callaza_i_bFiskal = false;
                return;
            }
            if (!CALLAZA_m_KontrolaDokladuPo(callaza_a_sFormUID))
            {
                callaza_i_bFiskal = false;
                return;
            }

            // Stav dokladu pre dialog platby a ulozenie: novy doklad sa najde podla referencie "pokladna:REF"
            string callaza_l_sREF = "";
            string callaza_l_sDocEntry = "";
            // Items "8" and "88" give the document number and series, which are used for the
            // DocEntry lookup of a saved document.
            string callaza_l_sDocNum = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_l_oForm, "8").ToString();
            string callaza_l_sSeries = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_l_oForm, "88").ToString();
            if (pVal.FormMode == (int)BoFormMode.fm_ADD_MODE)
            {
                // The reference is the current time to the millisecond, 17 digits in all. In add
                // mode it is stored in the header as "<cash register>:<REF>" so the new document
                // can be found after the host adds it. In other modes REF stays empty and the
                // DocEntry is looked up instead.
                callaza_l_sREF = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                callaza_l_oForm.DataSources.DBDataSources.Item(CALLAZA_m_TableHD(callaza_l_sTypeEx)).SetValue("U_CALLAZA_REF", 0, CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ":" + callaza_l_sREF);
            }
            else
                callaza_l_sDocEntry = CALLAZA_p_Bussiness.CALLAZA_m_GetRecordIdByFormValues(CALLAZA_m_TableHD(callaza_l_sTypeEx), callaza_l_sDocNum, callaza_l_sSeries);
            // Mode "A" marks a document being added and "X" any other mode.
            CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValues(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_sTypeEx, callaza_a_sFormUID,
                (pVal.FormMode == (int)BoFormMode.fm_ADD_MODE ? "A" : "X"), callaza_l_sREF, callaza_l_sDocEntry, callaza_l_sDocNum, callaza_l_sSeries, callaza_l_bIsICT ? "Y" : "N");
            CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDFormType(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_sTypeEx);
            // The cashier is derived from the value of item "222".
            CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_sTypeEx, CALLAZA_e_HDInfo.Pokladnik,
                CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(false, CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_l_oForm, "222").ToString()));

            // A new document goes through the host's Payment Means form, whose load opens FDPRGM0.
            // A saved document opens FDPRGM0 directly, without 146.
            if (pVal.FormMode == (int)BoFormMode.fm_ADD_MODE)
                CALLAZA_p_SboApplication.ActivateMenuItem("5892");   //Platobne prostriedky k dokladu
            else
                CALLAZA_p_AddOn.CALLAZA_m_CreateForm(CALLAZA_p_AddOn.CALLAZA_p_FDPRGM, this, true);
        }

        /// <summary>
        /// Platobne prostriedky (146): po otvoreni z FISKAL dialog platby FDPRGM0; po ich potvrdeni
        /// a zatvoreni sa prida doklad.
        /// </summary>
        private void CALLAZA_m_SboItemEvent146(string callaza_a_sFormUID, ref ItemEvent pVal)
        {
            // Only after-action events on the 146 form are handled.
            if (pVal.BeforeAction) return;
            // The payment dialog opens only for a 146 form started by FISKAL. Its UID is
            // remembered so that only an OK on that same instance counts as a confirmation.
            if (pVal.EventType == BoEventTypes.et_FORM_LOAD && callaza_i_bFiskal && callaza_i_sActiveFormUID != "")
            {
                callaza_i_sActiveForm146UID = callaza_a_sFormUID;
                CALLAZA_p_AddOn.CALLAZA_m_CreateForm(CALLAZA_p_AddOn.CALLAZA_p_FDPRGM, this, true);
            }
            else if (pVal.EventType == BoEventTypes.et_ITEM_PRESSED && pVal.ItemUID == "1" && pVal.ActionSuccess && callaza_a_sFormUID == callaza_i_sActiveForm146UID)
                callaza_i_b146Confirmed = true;
            else if (pVal.EventType == BoEventTypes.et_FORM_UNLOAD && callaza_i_b146Confirmed)
            {
                // The flag is cleared before the click so that a further unload cannot add the
                // document again. The click on "1" of the document form runs the before-action "1"
                // branch of the item event handler, with its payment check.
                callaza_i_b146Confirmed = false;
                if (callaza_i_sActiveFormUID != "" && !CALLAZA_p_Bussiness.CALLAZA_m_IsFormClosed(callaza_i_sActiveFormUID))
                    CALLAZA_p_SboApplication.Forms.Item(callaza_i_sActiveFormUID).Items.Item("1").Click(BoCellClickType.ct_Regular);
            }
        }
    }
}
