/*
 * Drives a cash-register payment dialog that collects the amount to pay now and its cash/card
 * split, plus an optional receipt date and time, then pushes the result into a separate SAP
 * payment form. Entries in the amount, date and time fields are range-checked before SAP accepts
 * them. Once accepted, an amount different from the document total is treated as a partial payment
 * and sets what is sent onward. Pressing OK stores the receipt settings in the add-on's HD store
 * and calls CALLAZA_m_InsertCashCard. It then fills, confirms and closes the payment form whose
 * UID is held by the parent CALLAZA_SAPFORM. Quit zeroes and cancels that form. A sub-dialog
 * CALLAZA_FDGET is opened from the NCASH button and exchanges values through a shared Hashtable,
 * which is read back when this form is activated again.
 */
using System;
using System.Data;
using SAPbouiCOM;
using System.Collections;
using CALLAZA.Base.Data;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_FDPRGM0 : CALLAZA.Base.Form.CALLAZA_Form
    {
        private CALLAZA_AddOn callaza_i_clsAddOn = null; //Referencia na triedu Add-On
        
        //Premenna s nazvom formulara
        private string callaza_i_sFormName = "CALLAZA_FDPRGM0";
        //Premenna s chybovou hlaskou
        private string callaza_i_sErrMsg = string.Empty;

        private int callaza_i_iSumDec = 0;//Počet desatinných miest pre súhrny
        private int callaza_i_iPriceDec = 0;//Počet desatinných miest pre jednotkovú cenu
        private int callaza_i_iQtyDec = 0;//Počet desatinných miest pre množstvá
        private int callaza_i_iPercentDec = 0;//Počet desatinných miest pre percentá
        //------------------------------------------------------------------------------------------
        private int callaza_i_iFMRoundingSum = 2;//Počet desatinných miest pre súhrny (FM format)
        private int callaza_i_iFMRoundingPrice = 2;//Počet desatinných miest pre jednotkovú cenu (FM format)
        private int callaza_i_iFMRoundingQty = 2;//Počet desatinných miest pre množstvá (FM format)
        private int callaza_i_iFMRoundingPercent = 2;//Počet desatinných miest pre percentá (FM format)

        /// <summary>
        /// Quit turns this flag back off and sets CALLAZA_p_HDAddCancel on the parent
        /// CALLAZA_SAPFORM when it was on.
        /// </summary>
        private bool callaza_i_bHDAddAccepted = false;   //priznak, ze button pridanie bol stlačeny

        /// <summary>
        /// On OK, the Checked state decides whether the date and time fields are read and
        /// validated, and whether "Y" or "N" is stored as the receipt flag.
        /// </summary>
        private CheckBox _sboHPAR = null;
        /// <summary>
        /// Its caption is appended to the error text shown when the entered receipt date and time
        /// lie in the future.
        /// </summary>
        private StaticText _sboLDPAR = null;

        private string _sTreePricOn = "N";//Zapínač modulu SELP
        
        
        private decimal callaza_i_dSumaBezDPH = 0.0M;
        private decimal callaza_i_dSumaSDPH = 0.0M;
        /// <summary>
        /// Document total against which the amount in CALLAZA_ESUMC is compared to decide whether a
        /// payment is partial.
        /// </summary>
        private decimal callaza_i_dDocTotal = 0.0M;
        /// <summary>
        /// Amount sent to the payment form on OK. It is set from CALLAZA_ESUMC after validation and
        /// is split there between cash and card.
        /// </summary>
        private decimal callaza_i_dSumaNaUhradu = 0.0M;
        private decimal _dSumaNaUhraduX = 0.0M;
        private decimal callaza_i_dHalieroveVyrovnanie = 0.0M;
        private decimal callaza_i_dHotovost = 0.0M;
        private decimal callaza_i_dVydane = 0.0M;
        private bool callaza_i_bPartialPayment = false; //Označuje, že ku dokladu bola vytvorená čiastková platba
        /// <summary>
        /// True when the entered amount equals the document total minus callaza_i_dPaidToDate, i.e.
        /// it settles the rest.
        /// </summary>
        private bool callaza_i_bPartialCompleted = false; //Označuje, že zostatok k úhrade bude zaplatený platbou
        private decimal callaza_i_dPartialSum = 0.0M; //Čiastka aktuálnej platby
        /// <summary>
        /// Subtracted from the document total to find the amount that completes a partial payment.
        /// </summary>
        private decimal callaza_i_dPaidToDate = 0.0M; //Suma predchádzajúcich platieb
        /// <summary>
        /// Upper bound accepted for CALLAZA_ESUMC, and the amount to pay when the full document
        /// total is entered.
        /// </summary>
        private decimal callaza_i_dPartialSumMax = 0.0M;
        private bool callaza_i_bHDzExistDokl = false;
        
        private string callaza_i_sFormTypeEx = "";
        private string callaza_i_sFormUID = "";
        private int callaza_i_iFMMode;
        private System.Data.DataTable callaza_i_dtData = new System.Data.DataTable();
        private string _sFormMode = "";
        private string callaza_i_sIsICT = "N";   //priznak, ze bol pouzity ICT Server pri zadavani cisel seriovych a sarzovych
        private string callaza_i_sKodMeny = "";

        System.Data.DataTable callaza_i_dtOITM;
        /// <summary>
        /// Incremented on each OK press that passes the date check, and the running total is
        /// written to the HD store under PocetKliknutiOK.
        /// </summary>
        int callaza_i_iPocetKliknutiOK = 0;
        /// <summary>
        /// Set when CALLAZA_FDGET is opened. The activation handler applies a selection only after
        /// this flag has been cleared again through CALLAZA_p_ActivatedGET.
        /// </summary>
        bool callaza_i_bActivatedGET = false;
        bool callaza_i_bSelectedGET = false;
        bool callaza_i_bCanceledGET = false;
        bool callaza_i_bCashCardWasOK = false;
        /// <summary>
        /// Parameter table shared with CALLAZA_FDGET. This form writes KEY and PLAT456 and reads
        /// PLAT456X, CALLAZA_EP420S and CALLAZA_EP420SX; it also sets MINCOVKA to "Y" after a
        /// selection.
        /// </summary>
        Hashtable callaza_i_htParamGET = new Hashtable();

        /// <summary>
        /// User data sources bound to the amount, cash, card and related edit fields; writing
        /// ValueEx on _sboUds_ECASH updates the cash field on screen.
        /// </summary>
        private UserDataSource _sboUds_ESUMC=null;
        private UserDataSource _sboUds_ECASH = null;
        private UserDataSource _sboUds_ESUMK = null;
        private UserDataSource _sboUds_EBACK = null; 


        /// <summary>
        /// While true, every validation handler skips its range checks and recalculation, so values
        /// filled in during loading are not rejected.
        /// </summary>
        private bool callaza_i_bLoad = true;
        
        //SAPFORM - important
        CALLAZA_SAPFORM callaza_i_clsSAPFORM = null;


        /// <summary>
        /// Vytvori instanciu objektu formulara aplikacie
        /// </summary>
        /// <param name="callaza_a_clsAddOn">Referencia na trieedu Add-On</param>
        /// <param name="callaza_a_sFormName">Nazov formulara aplikacie</param>
        /// <param name="callaza_a_ParentObject">Nadradeny objekt</param>
        /// <returns></returns>
        public CALLAZA_FDPRGM0(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
            // Konstruktor
        {
            // Kept so the CALLAZA_p_AddOn and CALLAZA_p_Bussiness properties can reach the add-on
            // and its business layer.
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            if (callaza_a_ParentObject != null)
            {
                // The check uses the base-class parent property and compares full type names, so a
                // subclass of CALLAZA_SAPFORM would not match and the reference would stay null.
                if (CALLAZA_p_ParentObject.GetType().FullName == "CALLAZA.REGPOKLADNA.CALLAZA_SAPFORM")
                {
                    callaza_i_clsSAPFORM = (CALLAZA_SAPFORM)CALLAZA_p_ParentObject;
                }
            }
        }

        /// <summary>
        /// Vráti SAP objekt Client
        /// </summary>
        /// <returns></returns>
        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get
            {
                return callaza_i_clsAddOn;
            }
        }


        /// <summary>
        /// Vráti SAP objekt Server
        /// </summary>
        /// <returns></returns>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get
            {
                return CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
            }
        }

        /// <summary>
        /// The getter returns the live table, so CALLAZA_FDGET's changes are visible here. The
        /// setter replaces the table, and entries written into the old one are no longer seen by
        /// this form.
        /// </summary>
        public Hashtable CALLAZA_p_ParamGET
        {
            get
            {
                return callaza_i_htParamGET;
            }

            set
            {
                callaza_i_htParamGET = value;
            }
        }

        /// <summary>
        /// Read and written from outside so the sub-dialog can report that it is no longer active.
        /// </summary>
        public bool CALLAZA_p_ActivatedGET
        {
            get
            {
                return callaza_i_bActivatedGET;
            }

            set
            {
                callaza_i_bActivatedGET = value;
            }
        }

        /// <summary>
        /// Write-only; set from outside to report that a value was chosen in CALLAZA_FDGET, and
        /// consumed on the next activation.
        /// </summary>
        public bool CALLAZA_p_SelectedGET
        {
            set
            {
                callaza_i_bSelectedGET = value;
            }
        }

        /// <summary>
        /// Write-only; set from outside to report that CALLAZA_FDGET was cancelled. The next
        /// activation only clears it again.
        /// </summary>
        public bool CALLAZA_p_CanceledGET
        {
            set
            {
                callaza_i_bCanceledGET = value;
            }
        }


        /// <summary>
        /// Udalost pri Nacitani formulara
        /// </summary>

        protected override void CALLAZA_m_FormLoadEvent()
        {
            // Form-specific setup runs before the base class applies its general settings.
            CALLAZA_m_LoadForm();      //Uprava formulara, nastavenia

            base.CALLAZA_m_FormLoadEvent();   //volate pre vseobecne nastavenia            

        }

        /// <summary>
        /// Udalost pri Aktivovaní formulara
        /// </summary>
        /// <param name="pVal">Reference na objekt udalosti</param>
        /// <param name="BubbleEvent">Vlaját, že spracovanie udalosti štandardnou procedurou SAP BO bolo ukončené.</param>
        protected override void CALLAZA_m_FORM_ACTIVATE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // Quit sets this flag to true, so it stays true only until this form is next
            // activated.
            CALLAZA_p_AddOn.CALLAZA_p_paragonZrusenie = false;

            base.CALLAZA_m_FORM_ACTIVATE_BeforeActionTRUE(ref pVal, out BubbleEvent);//definovanie vseobecnych udalosti - velmi dolezite
        }

        /// <summary>
        /// Udalost pri Aktivovaní formulara
        /// </summary>
        /// <param name="pVal">Reference na objekt udalosti</param>
        /// <param name="BubbleEvent">Vlaját, že spracovanie udalosti štandardnou procedurou SAP BO bolo ukončené.</param>
        protected override void CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // The base handler runs first; the sub-dialog result is applied after it.
            base.CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref pVal, out BubbleEvent);

            try
            {
                // A result is applied once: the flag is cleared at once, so later activations do
                // nothing until a new selection is reported.
                if (callaza_i_bSelectedGET && !callaza_i_bActivatedGET)
                {

                    callaza_i_bSelectedGET = false;

                    // Any exception here, including a KEY entry that was never written (the
                    // Hashtable returns null), ends the handler silently through the empty catch.
                    if (callaza_i_htParamGET["KEY"].ToString() == "CALLAZA_NCASH")
                    {

                        // The chosen amount takes the sign of the amount to pay. For example, with
                        // CALLAZA_ESUMC at -12.50 and CALLAZA_EP420S at 20, CALLAZA_EP420SX
                        // becomes -20.
                        if (base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESUMC").ToString())) < 0)
                        {

                            callaza_i_htParamGET["CALLAZA_EP420SX"] = base.CALLAZA_m_ParseDecimal(callaza_i_htParamGET["CALLAZA_EP420S"].ToString()) * -1M;
                        }
                        else
                        {
                            callaza_i_htParamGET["CALLAZA_EP420SX"] = base.CALLAZA_m_ParseDecimal(callaza_i_htParamGET["CALLAZA_EP420S"].ToString());
                        }

                        // Writes the signed amount into the cash field through its user data
                        // source.
                        _sboUds_ECASH.ValueEx = callaza_i_htParamGET["CALLAZA_EP420SX"].ToString();

                        callaza_i_htParamGET["MINCOVKA"] = "Y";
                    }
                }
                else if (callaza_i_bCanceledGET && !callaza_i_bActivatedGET)
                {
                    callaza_i_bCanceledGET = false;
                }

            }
            catch { }
        }


        /// <summary>
        /// Udalost <code> CALLAZA_m_KEY_DOWN_BeforeActionFALSE </code> spracuje obsluhu <b>Stlačenie kláves</b>
        /// </summary>
        /// <param name="pVal">Reference na objekt udalosti</param>
        /// <param name="BubbleEvent">Vlaját, že spracovanie udalosti štandardnou procedurou SAP BO bolo ukončené.</param>
        protected override void CALLAZA_m_KEY_DOWN_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            // ---------- nasledujuci kod nezamien, netykaj sa ho - tento startuje rutinu podla klavesovej udalosti
            if (pVal.ItemUID == "CALLAZA_ESUMK")
            {
                // Tab (9) and Enter (13) in the card or cash field trigger the cash/card
                // recalculation right away. The validate handler skips those two keys so the same
                // change is not handled twice.
                if (pVal.CharPressed == 9 || pVal.CharPressed == 13)
                {
                    CALLAZA_m_InsertCashCard(pVal.ItemUID, pVal.CharPressed);
                }
            }
            else if (pVal.ItemUID == "CALLAZA_ECASH")
            {
                if (pVal.CharPressed == 9 || pVal.CharPressed == 13)
                {
                    CALLAZA_m_InsertCashCard(pVal.ItemUID, pVal.CharPressed);
                }
            }

            // The base handler always runs after the form's own key handling.
            base.CALLAZA_m_KEY_DOWN_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }




        /// <summary>
        /// Udalost pri kliknuti na polozky formulara
        /// </summary>
        /// <param name="pVal">Reference na objekt udalosti</param>
        /// <param name="BubbleEvent">Vlaját, že spracovanie udalosti štandardnou procedurou SAP BO bolo ukončené.</param>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // The flag on the parent is reset on every button press, whichever item was pressed.
            callaza_i_clsSAPFORM.CALLAZA_p_Fiskal = false;

            if (pVal.ItemUID == "3")
            {//OK
                // Despite its name, true here means the input is acceptable; only a future receipt
                // date sets it to false.
                bool lErr = true;

                System.DateTime vDatTime = System.DateTime.Now;

                // With the checkbox off, the receipt time stays at the current moment and no date
                // check is made.
                if (_sboHPAR.Checked)
                {
                    // Builds one DateTime from the date field and the separate hour, minute and
                    // second fields.
                    vDatTime = CALLAZA_p_Bussiness.m_SapDateTime(CALLAZA_p_SboForm, "CALLAZA_EDPAR", "CALLAZA_EHH", "CALLAZA_EMM", "CALLAZA_ESS");

                    // A receipt time equal to now is accepted; anything later is refused and
                    // nothing below is stored.
                    lErr = vDatTime <= System.DateTime.Now;

                    if (!lErr)
                    {
                        // The message is a localized text followed by the date label's caption.
                        callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_01");
                        callaza_i_sErrMsg += _sboLDPAR.Caption;
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }

                }

                if (lErr)
                {

                    string _sHPAR;

                    if (_sboHPAR.Checked)
                    {
                        _sHPAR = "Y";
                    }
                    else
                    {
                        _sHPAR = "N";
                    }

                    // The receipt flag and time are stored per register number
                    // (CALLAZA_p_LCisPokl) and form type, so later code can read them back from
                    // the HD store.
                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_Paragon, _sHPAR);
                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_DatParagon, vDatTime);

                    callaza_i_iPocetKliknutiOK += 1;
                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.PocetKliknutiOK, callaza_i_iPocetKliknutiOK);
                    // Recalculates cash and card for item "3" with 1 as the key code, before the
                    // payment form is filled from the add-on's cash and card amounts.
                    CALLAZA_m_InsertCashCard(pVal.ItemUID, 1);


                    // The payment form is filled only when the parent holds its UID and that form
                    // is still open; otherwise OK only stores the values above.
                    if (callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID != "")
                    {
                        if (!CALLAZA_p_Bussiness.CALLAZA_m_IsFormClosed(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID))
                        {
                            try
                            {
                                decimal dCash = 0.0M;
                                decimal dCard = 0.0M;

                                dCash = CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash;
                                dCard = CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard;

                                // Only the split between cash and card is taken from the add-on;
                                // the total always comes from callaza_i_dSumaNaUhradu, so a
                                // partial payment fills the payment form with the partial sum and
                                // not the document total.
                                if (dCash == 0.0M)
                                {
                                    // With no cash amount, the whole sum goes to card; for example
                                    // a sum of 50 gives card 50 and cash 0.
                                    dCard = callaza_i_dSumaNaUhradu;
                                }
                                else
                                {
                                    // Cash takes whatever card leaves over; for example a sum of
                                    // 50 with card 20 gives cash 30 and card 20.
                                    dCash = callaza_i_dSumaNaUhradu - dCard;
                                }

                                // The payment form must be the selected form before its tabs are
                                // focused and its fields are written.
                                CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID).Select();

                                // Each amount is written after focusing its tab ("6" for cash, "4"
                                // for card), so the field is reached on its own tab.
                                CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetFocus(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID, "6"); //Cash
                                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID, "38", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(dCash.ToString()));//38- cash

                                CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetFocus(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID, "4"); //Card
                                // Item "26" receives the card account from the add-on before the
                                // card amount is entered in "34".
                                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID, "26", CALLAZA_p_AddOn.CALLAZA_p_UctKonKA);
                                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID, "34", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(dCard.ToString()));//34 - credit card

                                // Item "30" receives the value stored in the HD store under
                                // FDPRGM_CNUM.
                                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID, "30", CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_CNUM).ToString());//30 header

                            }
                            catch (Exception ex)
                            {
                                throw ex;
                            }
                            try
                            {
                                // Presses "1" to confirm the payment form. If that click throws,
                                // the user is told they lack permission to enter payment methods,
                                // and the form is cancelled with "2".
                                CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID).Items.Item("1").Click(BoCellClickType.ct_Regular);
                            }
                            catch
                            {
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Nemáte oprávnenie na zadať Spôsoby platby.", 1, "OK", "", "");
                                CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID).Items.Item("2").Click(BoCellClickType.ct_Regular);
                            }

                            // If the payment form is still open after confirmation, it is closed
                            // with its "2" button.
                            if (callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID != "")
                            {
                                if (!CALLAZA_p_Bussiness.CALLAZA_m_IsFormClosed(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID))
                                {
                                    CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID).Items.Item("2").Click(BoCellClickType.ct_Regular);
                                }
                            }
                            // The UID is cleared so later presses do not touch a form that has
                            // already been handled.
                            callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID = "";
                        }
                    }

                }

            }

            else if (pVal.ItemUID == "2")
            {//Quit
                // Quit resets the parent's HESA flag and marks the receipt as cancelled for the
                // add-on until the next activation.
                callaza_i_clsSAPFORM.CALLAZA_p_HESA = false;
                CALLAZA_p_AddOn.CALLAZA_p_paragonZrusenie = true;
                // An open payment form gets both cash and card set to zero before it is cancelled,
                // so no amount is left in it.
                if (callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID != "")
                {
                    if (!CALLAZA_p_Bussiness.CALLAZA_m_IsFormClosed(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID))
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID).Select();

                        CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetFocus(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID, "6"); //Cash
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID, "38", "0");//38- cash

                        CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetFocus(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID, "4"); //Card
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID, "34", "0");//34 - credit card

                        CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID).Items.Item("2").Click(BoCellClickType.ct_Regular);
                        callaza_i_clsSAPFORM.CALLAZA_p_ActiveForm146UID = "";
                    }
                }
                // A pending add confirmed earlier is turned into a cancel request on the parent.
                if (callaza_i_bHDAddAccepted)
                {
                    callaza_i_bHDAddAccepted = false;
                    callaza_i_clsSAPFORM.CALLAZA_p_HDAddCancel = true;
                   
                }
                // All HD values for this register are cleared on Quit, including the receipt flag,
                // time and click count written by OK.
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_ClearHDValues(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
            }

            else if (pVal.ItemUID == "CALLAZA_HPAR")
            {
                // The checkbox toggles the date and time fields together. The visibility of
                // CALLAZA_EDPAR decides which way the toggle goes, so these fields must always be
                // shown or hidden as one group.
                if (!CALLAZA_p_SboForm.Items.Item("CALLAZA_EDPAR").Visible)
                {
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LDPAR").Visible = true;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EDPAR").Visible = true;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EHH").Visible = true;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LD1").Visible = true;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EMM").Visible = true;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LD2").Visible = true;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ESS").Visible = true;
                }
                else
                {
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LDPAR").Visible = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EDPAR").Visible = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EHH").Visible = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LD1").Visible = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EMM").Visible = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LD2").Visible = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ESS").Visible = false;

                }
            }




            // The base handler runs for every button after this form's own handling.
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }





        /// <summary>
        /// Udalost pri kliknuti na polozky formulara
        /// </summary>
        /// <param name="pVal">Reference na objekt udalosti</param>
        /// <param name="BubbleEvent">Vlaját, že spracovanie udalosti štandardnou procedurou SAP BO bolo ukončené.</param>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            if (pVal.ItemUID == "CALLAZA_NCASH")
            {
                // Records which button opened the sub-dialog; the activation handler acts only
                // when KEY is CALLAZA_NCASH.
                callaza_i_htParamGET["KEY"] = pVal.ItemUID;
                // Current amount to pay, read from the form and converted from SAP to SQL number
                // format before parsing.
                decimal dPrice = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESUMC").ToString()));

                // PLAT456X must already hold a bool, because it is unboxed here. PLAT456 becomes
                // true when PLAT456X is true and the amount is positive, or PLAT456X is false and
                // the amount is negative. An amount of 0 always gives false.
                callaza_i_htParamGET["PLAT456"] = ((bool)callaza_i_htParamGET["PLAT456X"] == true && dPrice > 0) || ((bool)callaza_i_htParamGET["PLAT456X"] == false && dPrice < 0) ? true : false;

                // The flags are set before the sub-dialog is created, so the activation handler
                // ignores this form's activations until the sub-dialog reports back.
                callaza_i_bActivatedGET = true;
                callaza_i_bSelectedGET = false;
                callaza_i_bCanceledGET = false;
                // Opens CALLAZA_FDGET with this form as its parent; results come back through the
                // shared table and the public flags.
                CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
            }

            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Udalost pri validovaní  formulara
        /// </summary>
        /// <param name="pVal">Reference na objekt udalosti</param>
        /// <param name="BubbleEvent">Vlaját, že spracovanie udalosti štandardnou procedurou SAP BO bolo ukončené.</param>
        protected override void CALLAZA_m_VALIDATE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // Starts as accepted. Any exception from the checks below is swallowed, and the
            // decision then stands as it was before the failing step.
            BubbleEvent = true;

            try
            {

                // The amount must lie between 0 and callaza_i_dPartialSumMax. When p_Zaokr5c is on
                // and the add-on holds a cash amount, the upper bound is first passed through
                // m_Zaokr5c.
                if (pVal.ItemUID == "CALLAZA_ESUMC")
                {
                    if (!callaza_i_bLoad)
                    {
                        if (pVal.ItemChanged)
                        {
                            decimal dTemp = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, pVal.ItemUID).ToString()));

                            if (CALLAZA_p_Bussiness.p_Zaokr5c && CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash != 0.0M)
                            {
                                BubbleEvent = dTemp >= 0 && dTemp <= CALLAZA_p_Bussiness.m_Zaokr5c(callaza_i_dPartialSumMax);
                            }
                            else
                            {
                                BubbleEvent = dTemp >= 0 && dTemp <= callaza_i_dPartialSumMax;
                            }
                        }
                    }
                }
                else if (pVal.ItemUID == "CALLAZA_EDPAR")
                {
                    if (!callaza_i_bLoad)
                    {
                        if (pVal.ItemChanged)
                        {
                            // A receipt date after the current moment is refused; because the
                            // comparison uses the full current time, today's date is accepted.
                            System.DateTime dTemp = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSapToDateTime(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, pVal.ItemUID).ToString());
                            BubbleEvent = dTemp <= System.DateTime.Now;
                        }
                    }
                }
                else if (pVal.ItemUID == "CALLAZA_EHH")
                {
                    if (!callaza_i_bLoad)
                    {
                        if (pVal.ItemChanged)
                        {
                            int iTemp = base.CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, pVal.ItemUID).ToString());
                            // Hours 0 to 23 are accepted; for example 24 is refused.
                            BubbleEvent = (iTemp >= 0 && iTemp < 24);
                        }
                    }
                }
                else if (pVal.ItemUID == "CALLAZA_EMM" || pVal.ItemUID == "CALLAZA_ESS")
                {
                    if (!callaza_i_bLoad)
                    {
                        if (pVal.ItemChanged)
                        {
                            int iTemp = base.CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, pVal.ItemUID).ToString());
                            // Minutes and seconds share one rule: 0 to 59; for example 60 is
                            // refused.
                            BubbleEvent = (iTemp >= 0 && iTemp < 60);
                        }
                    }
                }
            }
            catch { }

            // A refused value skips the base handler and returns false, so SAP keeps the field in
            // edit and rejects the entry.
            if (BubbleEvent)
            {
                base.CALLAZA_m_VALIDATE_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }
        }






        /// <summary>
        /// Udalost pri validovaní  formulara
        /// </summary>
        /// <param name="pVal">Reference na objekt udalosti</param>
        /// <param name="BubbleEvent">Vlaját, že spracovanie udalosti štandardnou procedurou SAP BO bolo ukončené.</param>
        protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            if (pVal.ItemUID == "CALLAZA_ESUMC")
            {//Úhrada
                if (!callaza_i_bLoad)
                {
                    if (pVal.ItemChanged)
                    {
                        if (pVal.ActionSuccess)
                        {
                            // Works on a copy of the document total, so rounding for the
                            // comparison does not change the stored total.
                            decimal dDocTotalP = callaza_i_dDocTotal;
                            decimal dCurSum = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, pVal.ItemUID).ToString()));


                            // Applies the same m_Zaokr5c rounding as the upper-bound check, so an
                            // entered full amount matches the rounded total.
                            if (CALLAZA_p_Bussiness.p_Zaokr5c && CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash != 0.0M)
                            {
                                dDocTotalP = CALLAZA_p_Bussiness.m_Zaokr5c(dDocTotalP);
                            }

                            // Any amount other than the (rounded) total is a partial payment. For
                            // example, with total 100 and 30 already paid, entering 70 completes
                            // it, while entering 40 is one more instalment with
                            // callaza_i_dPartialSum 40.
                            if (dCurSum != dDocTotalP)
                            {
                                // Čiastočná platba
                                callaza_i_bPartialPayment = true;
                                callaza_i_bPartialCompleted = (dCurSum == (dDocTotalP - callaza_i_dPaidToDate));

                                if (callaza_i_bPartialCompleted)
                                {
                                    // Toto je posledná čiastka - koncový stav
                                    callaza_i_dSumaNaUhradu = dCurSum;
                                }
                                else
                                {
                                    // Toto je niektorá z čiastkových platieb. Uložíme si informáciu o tom, čo sme vkladali ako
                                    // čiastkovú platbu
                                    callaza_i_dPartialSum = dCurSum;
                                    callaza_i_dSumaNaUhradu = dCurSum;
                                }
                            }
                            else
                            {
                                // Entering the full total clears all partial-payment state. The
                                // amount to pay then comes from callaza_i_dPartialSumMax, not from
                                // the field.
                                callaza_i_bPartialPayment = false;
                                callaza_i_bPartialCompleted = false;
                                callaza_i_dPartialSum = 0.0M;
                                if (CALLAZA_p_Bussiness.p_Zaokr5c && CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash != 0.0M)
                                {
                                    callaza_i_dSumaNaUhradu = CALLAZA_p_Bussiness.m_Zaokr5c(callaza_i_dPartialSumMax);
                                }
                                else
                                {
                                    callaza_i_dSumaNaUhradu = callaza_i_dPartialSumMax;
                                }
                            }
                            // Refreshes dependent form items once the new amount to pay is known.
                            CALLAZA_m_RefreshItems();
                        }
                    }
                }
            }
            else if (pVal.ItemUID == "CALLAZA_ESUMK" || pVal.ItemUID == "CALLAZA_ECASH")
            {//Suma hotovosti alebo karta

                // Changes in the card or cash field recalculate the split only once loading is
                // over and the value was accepted.
                if (!callaza_i_bLoad)
                {
                    if (pVal.ItemChanged)
                    {
                        if (pVal.ActionSuccess)
                        {

                            // Tab and Enter were already handled in the key-down handler, so 0 is
                            // passed here only for changes confirmed some other way.
                            if (pVal.CharPressed != 9 && pVal.CharPressed != 13)
                            {
                                CALLAZA_m_InsertCashCard(pVal.ItemUID, 0);
                            }
                        }
                    }
                }
            }

            // The base validate handler always runs after this form's own handling.
            base.CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
    }
}
