/*
 * Shows one stored cash-register document in an SBO form and carries out its cancellation in SAP.
 * The constructor takes a parameter table from the form that opened it (FZPRG, SAPFORM or another
 * FDPRG) and loads twelve SQL texts from the form's XML source. CALLAZA_m_LoadForm then fills the
 * header and the row matrix, and it sets labels, buttons and the storno mode from the source table
 * and from flags on the document. The storno helpers use the DI API to create reversing documents:
 * credit notes or returns linked line by line to the original, outgoing payments that mirror an
 * incoming payment, and closing of deliveries. State such as CALLAZA_sSysDb1, CALLAZA_dCard and
 * the back-cash/back-card amounts is written by CALLAZA_m_LoadForm and by the payment helpers and
 * read afterwards, so the form has to be loaded before any storno step runs.
 */
using System;
using System.Collections;
using System.Data;
using CALLAZA.Base;
using DataTable = System.Data.DataTable;
using SAPbouiCOM;
using CALLAZA.Base.Form;
using CALLAZA.FiskalnyModul;
using CALLAZA.REGPOKLADNA;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_FDPRG : CALLAZA.Base.Form.CALLAZA_Form
    {
        #region Declarations (main part)

        /// <summary>
        /// Set in the constructor and read through CALLAZA_p_AddOn, which every business-layer call
        /// in this class goes through.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn = null; //Referencia na triedu Add-On

        //Premenna s nazvom formulara
        private string callaza_i_sFormName = "CALLAZA_FDPRG";
        //Premenna s chybovou hlaskou
        private string callaza_i_sErrMsg = string.Empty;

        /// <summary>
        /// These four start at 0 and take the company's totals, price, quantity and percentage
        /// accuracies when CALLAZA_m_LoadForm runs.
        /// </summary>
        private int callaza_i_iSumDec = 0;//Počet desatinných miest pre súhrny
        private int callaza_i_iPriceDec = 0;//Počet desatinných miest pre jednotkovú cenu
        private int callaza_i_iQtyDec = 0;//Počet desatinných miest pre množstvá
        private int callaza_i_iPercentDec = 0;//Počet desatinných miest pre percentá
        //------------------------------------------------------------------------------------------
        private int callaza_i_iFMRoundingSum = 2;//Počet desatinných miest pre súhrny (FM format)
        /// <summary>
        /// CALLAZA_m_LoadForm overwrites the price, quantity and percent FM values with the company
        /// accuracies. The sum value keeps its default of 2 unless the FM block currency is "CZK",
        /// in which case it becomes 0.
        /// </summary>
        private int callaza_i_iFMRoundingPrice = 2;//Počet desatinných miest pre jednotkovú cenu (FM format)
        private int callaza_i_iFMRoundingQty = 2;//Počet desatinných miest pre množstvá (FM format)
        private int callaza_i_iFMRoundingPercent = 2;//Počet desatinných miest pre percentá (FM format)
        /// <summary>
        /// Keeps its default of 2 in the code shown here; CALLAZA_m_LoadForm does not change it.
        /// </summary>
        private int callaza_i_iRoundingCard = 2;//Zaokrúhlenie platby kartou
        /// <summary>
        /// Stays 0 unless CALLAZA_m_LoadForm finds the add-on's CALLAZA_p_IsVerFMeKasa flag set, in
        /// which case it becomes 34.
        /// </summary>
        private int callaza_i_iFM_UIDlength = 0;//Dĺžka UID dokladu z FM (eKasa 34)

        //Parametre z FZPRG/SAPFORM (FVPRG_Storno, FDPRG_POPRG)
        private Hashtable _htParamFZPRG = new Hashtable();
        /// <summary>
        /// Read from the FVPRG_Storno key of the parameter table. Only "Y" lets
        /// CALLAZA_m_ResetItems enable the storno buttons "5" and "5A"; the default "N" keeps them
        /// disabled.
        /// </summary>
        private string _sFVPRG_Storno = "N";
        /// <summary>
        /// Key of the shown document, read from the FDPRG_POPRG key. It is placed into the block
        /// and row selects as text, and it is compared with EOPRS to decide whether the link to the
        /// original document is shown.
        /// </summary>
        private string _sFDPRG_POPRG = "";
        /// <summary>
        /// Set to true in CALLAZA_m_LoadForm when the shown document is itself a storno document.
        /// CALLAZA_m_ResetItems then keeps both storno buttons disabled, so a cancellation cannot
        /// be cancelled again from this form.
        /// </summary>
        private bool callaza_FDPRG_bStorno = false;//zobrazeny doklad je storno doklad
        /// <summary>
        /// True when the ECIAST item is exactly "Y". CALLAZA_m_LoadForm uses it to pick the
        /// "related invoice" label for a storno document with a negative total.
        /// </summary>
        private bool callaza_i_bPartialPayment = false;
        /// <summary>
        /// True when the ESBD item is exactly "Y"; it is set in CALLAZA_m_LoadForm.
        /// </summary>
        private bool callaza_i_bStornoBezVT = false;

        //Paragon (doklad vystaveny mimo FM)
        private string _sPAR = "N";
        private DateTime _dtDPAR = DateTime.MinValue;

        private string callaza_i_sLCisPokl = "";
        private string callaza_i_sPokladnik = "";
        /// <summary>
        /// Filled from ESDBA in CALLAZA_m_LoadForm. It drives the label switch there and the table
        /// choice in CALLAZA_m_StornoObject and CALLAZA_m_StornoParagonu. In
        /// CALLAZA_m_StornoObject, any value other than ODLN or ODPI is treated as OINV.
        /// </summary>
        public string CALLAZA_sSysDb1 = "";//Zdrojova tabulka dokladu (OINV, ORIN, ODPI, ODLN, ORDN, VV, KP)
        /// <summary>
        /// Set in CALLAZA_m_LoadForm from the ECARD item, converted from SAP number format before
        /// it is parsed.
        /// </summary>
        public decimal CALLAZA_dCard = 0.0M;
        /// <summary>
        /// This field and CALLAZA_dBackCard are overwritten by CALLAZA_m_StornoPlatby and
        /// CALLAZA_m_StornoPlatbyODLN with the cash and transfer sums of the incoming payment being
        /// reversed. The values are set before the new payment is added, so they keep those sums
        /// even when the add fails.
        /// </summary>
        public decimal CALLAZA_dBackCash = 0.0M;
        public decimal CALLAZA_dBackCard = 0.0M;
        private string sCommand_5 = "";

        //FDGET
        bool callaza_i_bActivatedGET = false;
        bool callaza_i_bSelectedGET = false;
        bool callaza_i_bCanceledGET = false;
        /// <summary>
        /// These FDGET flags and this parameter table are exposed read-write through the
        /// CALLAZA_p_*GET properties; none of the methods shown here read them.
        /// </summary>
        Hashtable callaza_i_htParamGET = new Hashtable();

        //SqlSource (CALLAZA_FDPRG.xml)
        private string callaza_i_sSelectBlok = "";
        /// <summary>
        /// Together with callaza_i_sSelectBlok, these hold the twelve SQL texts loaded by position
        /// in the constructor. The block and row selects get the document key in place of
        /// callaza_parameter. The serial/batch select gets an object type and a document key in
        /// place of callaza_parameter1 and callaza_parameter2.
        /// </summary>
        private string callaza_i_sSelectBlokR1 = "";
        private string callaza_i_sSelectPovPOPRG = "";
        private string callaza_i_sSelectPP_R1 = "";
        private string callaza_i_sSelectPP_R2 = "";
        private string callaza_i_sSelectPP_R3 = "";
        private string callaza_i_sSelectPP_R4 = "";
        private string callaza_i_sSelectPP_R1_X = "";
        private string callaza_i_sSelectSercisSarze = "";
        private string callaza_i_sSelectVerifyPOPRG = "";
        private string callaza_i_sSelectVerifyPPRGx = "";
        private string callaza_i_sSelectRezFA = "";

        #endregion

        #region Constructor + Properties (main part)

        /// <summary>
        /// Vytvori instanciu objektu formulara aplikacie
        /// </summary>
        /// <param name="callaza_a_clsAddOn">Referencia na triedu Add-On</param>
        /// <param name="callaza_a_sFormName">Nazov formulara aplikacie</param>
        /// <param name="callaza_a_ParentObject">Nadradeny objekt (FZPRG alebo SAPFORM s parametrami dokladu)</param>
        public CALLAZA_FDPRG(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            // This must be assigned before the XML selects below are loaded, because
            // CALLAZA_p_Bussiness reads through this field and would hit a null reference without
            // it.
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // The switch inspects the base class's CALLAZA_p_ParentObject by its full type name. A
            // null parent, or any other type, leaves _htParamFZPRG as the empty table created at
            // declaration. CALLAZA_m_LoadForm needs the FVPRG_Storno and FDPRG_POPRG keys in that
            // table, because it calls ToString on both.
            if (callaza_a_ParentObject != null)
            {
                switch (CALLAZA_p_ParentObject.GetType().FullName)
                {
                    case "CALLAZA.REGPOKLADNA.CALLAZA_FZPRG":
                        _htParamFZPRG = ((CALLAZA_FZPRG)CALLAZA_p_ParentObject).CALLAZA_p_ParamFDPRG;
                        break;
                    case "CALLAZA.REGPOKLADNA.CALLAZA_SAPFORM":
                        _htParamFZPRG = ((CALLAZA_SAPFORM)CALLAZA_p_ParentObject).CALLAZA_p_ParamFDPRG;
                        break;
                    // This case covers an original or storno document opened from another document
                    // form through the CALLAZA_NOPRS link. The new form takes that form's
                    // parameter table.
                    case "CALLAZA.REGPOKLADNA.CALLAZA_FDPRG":
                        //povodny / storno doklad otvoreny linkom CALLAZA_NOPRS
                        _htParamFZPRG = ((CALLAZA_FDPRG)CALLAZA_p_ParentObject).CALLAZA_p_ParamFDPRG;
                        break;
                }
            }

            // The second argument selects the statement by its position in the form's SQL source,
            // from 1 to 12. This order and the order in the XML file must match, or each field
            // will hold another query.
            callaza_i_sSelectBlok = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelectBlokR1 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2);
            callaza_i_sSelectPovPOPRG = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 3);
            callaza_i_sSelectPP_R1 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 4);
            callaza_i_sSelectPP_R2 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 5);
            callaza_i_sSelectPP_R3 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 6);
            callaza_i_sSelectPP_R4 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 7);
            callaza_i_sSelectPP_R1_X = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 8);
            callaza_i_sSelectSercisSarze = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 9);
            callaza_i_sSelectVerifyPOPRG = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 10);
            callaza_i_sSelectVerifyPPRGx = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 11);
            callaza_i_sSelectRezFA = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 12);
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        /// <summary>
        /// The business layer is reached through the add-on, so this property works only once
        /// callaza_i_clsAddOn has been set in the constructor.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }

        /// <summary>SBO formular (ciel zapisu hodnot)</summary>
        public Form CALLAZA_p_FormUID
        {
            get { return CALLAZA_p_SboForm; }
        }

        public Hashtable CALLAZA_p_ParamGET
        {
            get { return callaza_i_htParamGET; }
            set { callaza_i_htParamGET = value; }
        }

        public bool CALLAZA_p_ActivatedGET
        {
            get { return callaza_i_bActivatedGET; }
            set { callaza_i_bActivatedGET = value; }
        }

        public bool CALLAZA_p_SelectedGET
        {
            get { return callaza_i_bSelectedGET; }
            set { callaza_i_bSelectedGET = value; }
        }

        public bool CALLAZA_p_CanceledGET
        {
            get { return callaza_i_bCanceledGET; }
            set { callaza_i_bCanceledGET = value; }
        }

        #endregion

        #region Methods (main part)

        /// <summary>
        /// Mena pokladnicneho dokladu sa musi zhodovat s menou blocku FM.
        /// </summary>
        private bool CALLAZA_m_IsMenaOK(string callaza_a_sMena)
        {
            // An empty currency always passes. For example, "EUR" against a block currency of
            // "EUR" returns true. "CZK" against "EUR" shows the form's error text with %par1%
            // replaced by "CZK" and returns false.
            if (callaza_a_sMena == "" || callaza_a_sMena == CALLAZA_Mng_FM.MenaBlocku)
                return true;
            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_IsMenaOK_01");
            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg.Replace("%par1%", callaza_a_sMena), 1, "", "", "");
            return false;
        }

        /// <summary>
        /// Stav tlacidiel podla dokladu: storno ("5", "5A") len v rezime storna a pre nestornovany doklad,
        /// tlac na FM ("8") len pre doklad, ktory FM nevytlacil (CZAUC = "N").
        /// </summary>
        private void CALLAZA_m_ResetItems()
        {
            // A non-empty EDTC marks the document as already cancelled.
            bool callaza_l_bStornovany = !CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(CALLAZA_p_Items["CALLAZA_EDTC"].CALLAZA_p_ValueConverted);
            // For example, storno mode "Y", an empty EDTC and a document that is not a storno
            // document enable both buttons. If any one of these three conditions fails, both
            // buttons are disabled.
            bool callaza_l_bStorno = _sFVPRG_Storno == "Y" && !callaza_l_bStornovany && !callaza_FDPRG_bStorno;
            CALLAZA_p_SboForm.Items.Item("5").Enabled = callaza_l_bStorno;
            CALLAZA_p_SboForm.Items.Item("5A").Enabled = callaza_l_bStorno;
            // The FM print button is shown only when CZAUC is exactly "N". Any other value,
            // including an empty one, hides it.
            CALLAZA_p_SboForm.Items.Item("8").Visible = CALLAZA_p_Items["CALLAZA_CZAUC"].CALLAZA_p_ValueConverted == "N";
            // BPP and BVV are always hidden here. CALLAZA_m_LoadForm shows them again afterwards,
            // for VV documents with an empty ERCTN and for operation codes 1 and 2, so this method
            // has to run before those steps.
            CALLAZA_p_SboForm.Items.Item("CALLAZA_BPP").Visible = false;
            CALLAZA_p_SboForm.Items.Item("CALLAZA_BVV").Visible = false;
        }

        /// <summary>
        /// Tabulka SAP dokladu, ktory vznikne stornom dokladu tabulky callaza_a_sObject
        /// (faktura -> dobropis; pri ciastkovej platbe a storne bez dobropisu ostava faktura).
        /// </summary>
        private string CALLAZA_m_GetStornoTable(string callaza_a_sObject, bool callaza_a_bPartialPayment, bool callaza_a_bNastSFBD)
        {
            // For example, OINV with both flags false gives "ORIN". OINV with either flag true
            // stays "OINV". ODLN gives "ORDN" and ODPI stays "ODPI". Any other value, ORDN or an
            // empty string included, is returned unchanged.
            switch (callaza_a_sObject)
            {
                case "OINV": return (callaza_a_bPartialPayment || callaza_a_bNastSFBD) ? "OINV" : "ORIN";
                case "ODLN": return "ORDN";
                case "ODPI": return "ODPI";
                default: return callaza_a_sObject;
            }
        }

        /// <summary>
        /// Existuje k poziadavke na zalohu (doklad OPRG) zalohova faktura (platba viazana na doklad)?
        /// </summary>
        private bool CALLAZA_m_ExistsDownPaymentInvoice(string callaza_a_sDoklad)
        {
            // The linked OINV key is read from @CALLAZA_POPRG for this OPRG key. Both keys are
            // passed through CALLAZA_m_ParseInt before they are added to the SQL text.
            string callaza_l_sOINV = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT U_CALLAZA_OINV FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + CALLAZA_m_ParseInt(callaza_a_sDoklad).ToString());
            // Without a linked document, the method returns false and does not query the payment
            // rows.
            if (CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_l_sOINV)) return false;
            // Payment rows in RCT2 with InvType 203 are counted for that entry. This is the same
            // 203 that CALLAZA_m_StornoObject uses as the base type for ODPI. Any count above zero
            // gives true.
            string callaza_l_sCount = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT COUNT(*) FROM RCT2 WHERE InvType='203' AND DocEntry=" + CALLAZA_m_ParseInt(callaza_l_sOINV).ToString());
            return CALLAZA_m_ParseInt(callaza_l_sCount) > 0;
        }

        /// <summary>
        /// Otvorenie uzavretej dodavky nie je cez DI API mozne: vrati true len pre otvorenu dodavku.
        /// </summary>
        private bool CALLAZA_m_OpenODLN(string callaza_a_sOldODPK)
        {
            string callaza_l_sStatus = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT DocStatus FROM ODLN WHERE DocEntry=" + CALLAZA_m_ParseInt(callaza_a_sOldODPK).ToString());
            // Only a DocStatus of exactly "O" returns true; any other status value returns false.
            return callaza_l_sStatus == "O";
        }

        /// <summary>
        /// Po zapise dokladu do FM sa uzavrie dodavka/vratena dodavka.
        /// </summary>
        public void CALLAZA_m_CloseODLNORDN(string callaza_a_sSDBA, string callaza_a_sOINV)
        {
            // The method returns early for any table other than ODLN or ORDN, and also when the
            // add-on setting CALLAZA_p_ZatvorDodavku is off.
            if ((callaza_a_sSDBA != "ODLN" && callaza_a_sSDBA != "ORDN") || !CALLAZA_p_AddOn.CALLAZA_p_ZatvorDodavku) return;
            // Despite its name, callaza_a_sOINV holds the DocEntry of the delivery or return to
            // close, and the object type follows callaza_a_sSDBA.
            SAPbobsCOM.Documents callaza_l_oDoc = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(callaza_a_sSDBA == "ODLN" ? SAPbobsCOM.BoObjectTypes.oDeliveryNotes : SAPbobsCOM.BoObjectTypes.oReturnNotes);
            // If the document is not found, or it is already closed, the method does nothing and
            // shows no message.
            if (callaza_l_oDoc.GetByKey(CALLAZA_m_ParseInt(callaza_a_sOINV)) && callaza_l_oDoc.DocumentStatus != SAPbobsCOM.BoStatus.bost_Close)
            {
                // A failed Close shows the DI API error text and does not throw. Because the
                // method returns void, the caller cannot tell that the close failed.
                if (callaza_l_oDoc.Close() != 0)
                {
                    int callaza_l_iErr;
                    CALLAZA_p_SboCompany.GetLastError(out callaza_l_iErr, out callaza_i_sErrMsg);
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
            }
        }

        /// <summary>
        /// Storno SAP dokladu pokladnicneho dokladu: dobropis k fakture / zalohe, vratena dodavka k dodavke
        /// (riadky s odkazom na povodny doklad). Serie/sarze noveho dokladu idu do callaza_a_htStorno.
        /// </summary>
        private bool CALLAZA_m_StornoObject(string callaza_a_sInvNum, string callaza_a_sSeries, decimal callaza_a_rZdifdan, decimal callaza_a_rZzdrobdan, ref Hashtable callaza_a_htStorno)
        {
            // The source table maps as follows: ODLN stays ODLN, ODPI stays ODPI, and everything
            // else, ORDN, VV and KP included, is searched as OINV. The base type on the next line
            // follows the same mapping: 15, 203 or 13.
            string callaza_l_sTable = CALLAZA_sSysDb1 == "ODLN" ? "ODLN" : (CALLAZA_sSysDb1 == "ODPI" ? "ODPI" : "OINV");
            int callaza_l_iBaseType = callaza_l_sTable == "ODLN" ? 15 : (callaza_l_sTable == "ODPI" ? 203 : 13);
            // The document is found by DocNum, and by Series only when a series is given. With an
            // empty series, DocNum alone is the filter. An empty DocEntry result produces the
            // error message below with %par1% set to the document number.
            string callaza_l_sDocEntry = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT DocEntry FROM " + callaza_l_sTable + " WHERE DocNum=" + CALLAZA_m_ParseInt(callaza_a_sInvNum).ToString() +
                (CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_a_sSeries) ? "" : " AND Series=" + CALLAZA_m_ParseInt(callaza_a_sSeries).ToString()));
            if (CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_l_sDocEntry))
            {
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoObject_01");
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg.Replace("%par1%", callaza_a_sInvNum), 1, "", "", "");
                return false;
            }

            // The original is loaded as the business object matching the table, so its lines can
            // be walked for their LineNum values.
            SAPbobsCOM.Documents callaza_l_oSrc = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(callaza_l_sTable == "ODLN" ? SAPbobsCOM.BoObjectTypes.oDeliveryNotes : (callaza_l_sTable == "ODPI" ? SAPbobsCOM.BoObjectTypes.oDownPayments : SAPbobsCOM.BoObjectTypes.oInvoices));
            if (!callaza_l_oSrc.GetByKey(CALLAZA_m_ParseInt(callaza_l_sDocEntry))) return false;

            // A delivery is reversed by a return; both invoices and down payments are reversed by
            // a credit note. All three dates are set to the current time, not taken from the
            // original.
            SAPbobsCOM.Documents callaza_l_oDest = (SAPbobsCOM.Documents)CALLAZA_p_SboCompany.GetBusinessObject(callaza_l_sTable == "ODLN" ? SAPbobsCOM.BoObjectTypes.oReturns : SAPbobsCOM.BoObjectTypes.oCreditNotes);
            callaza_l_oDest.CardCode = callaza_l_oSrc.CardCode;
            callaza_l_oDest.DocDate = DateTime.Now;
            callaza_l_oDest.TaxDate = DateTime.Now;
            callaza_l_oDest.DocDueDate = DateTime.Now;
            callaza_l_oDest.BPL_IDAssignedToInvoice = callaza_l_oSrc.BPL_IDAssignedToInvoice;
            // The comment text names the cash document number from EPRGN and the source, for
            // example "(OINV 1234)", and is passed through CALLAZA_m_Right with a length of 254.
            callaza_l_oDest.Comments = CALLAZA_p_Bussiness.CALLAZA_m_Right("Storno pokladničného dokladu " + CALLAZA_p_Items["CALLAZA_EPRGN"].CALLAZA_p_ValueConverted + " (" + callaza_l_sTable + " " + callaza_a_sInvNum + ")", 254);
            // Only base references are set on each line; no item, quantity or price is set here.
            // For example, an original with three lines gets three linked lines: the first uses
            // the document's initial line, and Add is called for i = 1 and i = 2.
            for (int callaza_l_i = 0; callaza_l_i < callaza_l_oSrc.Lines.Count; callaza_l_i++)
            {
                callaza_l_oSrc.Lines.SetCurrentLine(callaza_l_i);
                // A new Documents object already has one current line, so Add is called only from
                // the second source line onward.
                if (callaza_l_i > 0) callaza_l_oDest.Lines.Add();
                callaza_l_oDest.Lines.BaseType = callaza_l_iBaseType;
                callaza_l_oDest.Lines.BaseEntry = CALLAZA_m_ParseInt(callaza_l_sDocEntry);
                callaza_l_oDest.Lines.BaseLine = callaza_l_oSrc.Lines.LineNum;
            }
            // rozdiel zaokruhlenia povodneho dokladu
            if (callaza_a_rZzdrobdan != 0) callaza_l_oDest.RoundingDiffAmount = -callaza_a_rZzdrobdan;

            // A failed Add shows the DI API error and returns false before callaza_a_htStorno is
            // touched.
            if (callaza_l_oDest.Add() != 0)
            {
                int callaza_l_iErr;
                CALLAZA_p_SboCompany.GetLastError(out callaza_l_iErr, out callaza_i_sErrMsg);
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                return false;
            }

            // Serie a sarze stornovacieho dokladu (riadok -> "co|nr|qy" riadky)
            string callaza_l_sNewEntry;
            // GetNewObjectCode returns the key of the document added just above. For that reason
            // it must stay directly after the successful Add, with no other Add on the company in
            // between.
            CALLAZA_p_SboCompany.GetNewObjectCode(out callaza_l_sNewEntry);
            // callaza_parameter1 becomes "16" when the source is ODLN, so the new document is a
            // return, and "14" for the credit-note cases. callaza_parameter2 becomes the new
            // document's key.
            string callaza_l_sSQL = callaza_i_sSelectSercisSarze.Replace("callaza_parameter1", callaza_l_sTable == "ODLN" ? "16" : "14").Replace("callaza_parameter2", callaza_l_sNewEntry);
            DataTable callaza_l_dtSN = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_l_sSQL);
            foreach (DataRow callaza_l_dr in callaza_l_dtSN.Rows)
            {
                string callaza_l_sKey = callaza_l_dr["ln"].ToString().PadLeft(3, '0');
                string callaza_l_sVal = callaza_l_dr["co"].ToString() + "|" + callaza_l_dr["nr"].ToString() + "|" + callaza_l_dr["qy"].ToString() + "\r\n";
                callaza_a_htStorno[callaza_l_sKey] = (callaza_a_htStorno.ContainsKey(callaza_l_sKey) ? callaza_a_htStorno[callaza_l_sKey].ToString() : "") + callaza_l_sVal;
            }
            // The data table is released only after the loop has finished reading its rows.
            CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dtSN);
            return true;
        }

        /// <summary>
        /// Storno prijatej platby k fakture/zalohe: odchadzajuca platba zakaznikovi na rovnake sumy
        /// (hotovost na ucet pokladne, karta na ucet karty). Vrati cislo platby (ICP), kluc (ID_SD) a cislo dokladu (ID_PKH).
        /// </summary>
        private bool CALLAZA_m_StornoPlatby(string callaza_a_sPlatba, string callaza_a_sPokladna, string callaza_a_sUcet, string callaza_a_sUcetKarta, int callaza_a_iPomA,
            out string callaza_a_sFM_ICP, out string callaza_a_sFM_ID_SD, out string callaza_a_sFM_ID_PKH, bool callaza_a_bBezDisplay, string callaza_a_sPoznamka)
        {
            // The out values are cleared first, so every false return leaves all three as empty
            // strings.
            callaza_a_sFM_ICP = "";
            callaza_a_sFM_ID_SD = "";
            callaza_a_sFM_ID_PKH = "";

            // Only the first row is used. A missing payment shows the error message with %par1%
            // set to the payment key and returns false.
            DataTable callaza_l_dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable("SELECT CardCode, CashSum, TrsfrSum, DocNum FROM ORCT WHERE DocEntry=" + CALLAZA_m_ParseInt(callaza_a_sPlatba).ToString());
            if (callaza_l_dt.Rows.Count == 0)
            {
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoPlatby_01");
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg.Replace("%par1%", callaza_a_sPlatba), 1, "", "", "");
                return false;
            }
            DataRow callaza_l_dr = callaza_l_dt.Rows[0];
            decimal callaza_l_dCash = CALLAZA_m_ParseDecimal(callaza_l_dr["CashSum"].ToString());
            decimal callaza_l_dCard = CALLAZA_m_ParseDecimal(callaza_l_dr["TrsfrSum"].ToString());
            // The shared back amounts take the original payment's sums before the new payment is
            // attempted.
            CALLAZA_dBackCash = callaza_l_dCash;
            CALLAZA_dBackCard = callaza_l_dCard;

            // A vendor-payments object with DocObjectCode set to outgoing and DocType set to
            // customer creates a payment out to the same customer as the original receipt.
            SAPbobsCOM.Payments callaza_l_oPay = (SAPbobsCOM.Payments)CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oVendorPayments);
            callaza_l_oPay.DocObjectCode = SAPbobsCOM.BoPaymentsObjectType.bopot_OutgoingPayments;
            callaza_l_oPay.DocType = SAPbobsCOM.BoRcptTypes.rCustomer;
            callaza_l_oPay.CardCode = callaza_l_dr["CardCode"].ToString();
            callaza_l_oPay.DocDate = DateTime.Now;
            callaza_l_oPay.DueDate = DateTime.Now;
            callaza_l_oPay.TaxDate = DateTime.Now;
            // A zero amount leaves that part of the payment out. For example, CashSum 20 and
            // TrsfrSum 0 set only CashAccount (callaza_a_sUcet) with 20. The card part goes out as
            // a transfer to callaza_a_sUcetKarta.
            if (callaza_l_dCash != 0)
            {
                callaza_l_oPay.CashAccount = callaza_a_sUcet;
                callaza_l_oPay.CashSum = (double)callaza_l_dCash;
            }
            if (callaza_l_dCard != 0)
            {
                callaza_l_oPay.TransferAccount = callaza_a_sUcetKarta;
                callaza_l_oPay.TransferSum = (double)callaza_l_dCard;
                callaza_l_oPay.TransferDate = DateTime.Now;
            }
            callaza_l_oPay.Remarks = CALLAZA_p_Bussiness.CALLAZA_m_Right("Storno platby " + callaza_l_dr["DocNum"].ToString() + " " + callaza_a_sPoznamka, 254);
            // The address is the text from CALLAZA_m_PaymentAddress followed by the cash-register
            // code, passed through CALLAZA_m_Right with 254.
            callaza_l_oPay.Address = CALLAZA_p_Bussiness.CALLAZA_m_Right(CALLAZA_p_Bussiness.CALLAZA_m_PaymentAddress() + callaza_a_sPokladna, 254);

            if (callaza_l_oPay.Add() != 0)
            {
                int callaza_l_iErr;
                CALLAZA_p_SboCompany.GetLastError(out callaza_l_iErr, out callaza_i_sErrMsg);
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                return false;
            }
            // ID_SD becomes the new payment's DocEntry. ID_PKH is its DocNum read back from OVPM,
            // and ICP is set to the same DocNum.
            CALLAZA_p_SboCompany.GetNewObjectCode(out callaza_a_sFM_ID_SD);
            callaza_a_sFM_ID_PKH = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT DocNum FROM OVPM WHERE DocEntry=" + CALLAZA_m_ParseInt(callaza_a_sFM_ID_SD).ToString());
            callaza_a_sFM_ICP = callaza_a_sFM_ID_PKH;
            return true;
        }

        /// <summary>
        /// Storno platby dodavky (platba na ucet s riadkami DPH): odchadzajuca platba s rovnakymi riadkami.
        /// Vrati kluc novej platby, "0" pri chybe.
        /// </summary>
        private string CALLAZA_m_StornoPlatbyODLN(string callaza_a_sPlatba, string callaza_a_sPokladna, int callaza_a_iPomA, out string callaza_a_sFM_ICP)
        {
            callaza_a_sFM_ICP = "";
            // The payment key is normalized once and used in both the header query and the line
            // query.
            string callaza_l_sPlatba = CALLAZA_m_ParseInt(callaza_a_sPlatba).ToString();
            DataTable callaza_l_dtH = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable("SELECT CashAcct, CashSum, TrsfrAcct, TrsfrSum, DocNum FROM ORCT WHERE DocEntry=" + callaza_l_sPlatba);
            // If no incoming payment is found, the method returns "0" without a message, unlike
            // CALLAZA_m_StornoPlatby.
            if (callaza_l_dtH.Rows.Count == 0) return "0";
            DataRow callaza_l_drH = callaza_l_dtH.Rows[0];
            CALLAZA_dBackCash = CALLAZA_m_ParseDecimal(callaza_l_drH["CashSum"].ToString());
            CALLAZA_dBackCard = CALLAZA_m_ParseDecimal(callaza_l_drH["TrsfrSum"].ToString());

            Hashtable callaza_l_htHead = new Hashtable();
            Hashtable callaza_l_htLines = new Hashtable();
            // The head table is prepared by the business layer and then filled in. Unlike
            // CALLAZA_m_StornoPlatby, the cash and transfer accounts come from the original
            // payment, not from the caller.
            CALLAZA_p_Bussiness.CALLAZA_m_PaymentPrepareHead(ref callaza_l_htHead);
            if (CALLAZA_dBackCash != 0)
            {
                callaza_l_htHead["CashAccount"] = callaza_l_drH["CashAcct"].ToString();
                callaza_l_htHead["CashSum"] = CALLAZA_dBackCash;
            }
            if (CALLAZA_dBackCard != 0)
            {
                callaza_l_htHead["TransferAccount"] = callaza_l_drH["TrsfrAcct"].ToString();
                callaza_l_htHead["TransferSum"] = CALLAZA_dBackCard;
            }
            callaza_l_htHead["Remarks"] = "Storno platby " + callaza_l_drH["DocNum"].ToString();
            callaza_l_htHead["Address"] = CALLAZA_p_Bussiness.CALLAZA_m_PaymentAddress() + callaza_a_sPokladna;

            DataTable callaza_l_dtL = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable("SELECT AcctCode, SumApplied, VatGroup, Descrip FROM RCT4 WHERE DocNum=" + callaza_l_sPlatba);
            int callaza_l_i = 0;
            // Each RCT4 row becomes one account line, with keys prefixed by its three-digit index.
            // For example, the first row fills "000AccountCode", "000SumPaid", "000VatGroup" and
            // "000Decription". LinesCount equals the number of rows copied.
            foreach (DataRow callaza_l_dr in callaza_l_dtL.Rows)
            {
                CALLAZA_p_Bussiness.CALLAZA_m_PaymentPrepareLine(callaza_l_i, ref callaza_l_htLines);
                string callaza_l_sNum = callaza_l_i.ToString().PadLeft(3, '0');
                callaza_l_htLines[callaza_l_sNum + "AccountCode"] = callaza_l_dr["AcctCode"].ToString();
                callaza_l_htLines[callaza_l_sNum + "SumPaid"] = CALLAZA_m_ParseDecimal(callaza_l_dr["SumApplied"].ToString());
                callaza_l_htLines[callaza_l_sNum + "VatGroup"] = callaza_l_dr["VatGroup"].ToString();
                callaza_l_htLines[callaza_l_sNum + "Decription"] = callaza_l_dr["Descrip"].ToString();
                callaza_l_i++;
            }
            callaza_l_htHead["LinesCount"] = callaza_l_i;

            string callaza_l_sDocEntry;
            // The payment is added as "OUT" for the cash register on the add-on's default branch.
            // On failure the method shows the returned error text and gives "0" instead of a key.
            if (!CALLAZA_p_Bussiness.CALLAZA_m_PaymentAdd("OUT", callaza_a_sPokladna, out callaza_i_sErrMsg, callaza_l_htHead, callaza_l_htLines, out callaza_l_sDocEntry, CALLAZA_p_AddOn.p_DefaultBranch))
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                return "0";
            }
            // ICP is set to the DocNum of the new outgoing payment, while the method itself
            // returns the payment's DocEntry.
            callaza_a_sFM_ICP = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT DocNum FROM OVPM WHERE DocEntry=" + CALLAZA_m_ParseInt(callaza_l_sDocEntry).ToString());
            return callaza_l_sDocEntry;
        }

        #endregion

        /// <summary>
        /// The method reads the parameters and company accuracies, loads the header record and the
        /// matrix, and detects a storno document. It then sets the VAT labels and calls
        /// CALLAZA_m_ResetItems before the table-specific and operation-code changes. The later
        /// steps may show items that CALLAZA_m_ResetItems hid, so this order matters.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            string callaza_l_sSQL = "";
            try
            {
                // Both keys must be present. A missing key yields null, and the ToString call then
                // throws into the catch below.
                _sFVPRG_Storno = _htParamFZPRG["FVPRG_Storno"].ToString();
                _sFDPRG_POPRG = _htParamFZPRG["FDPRG_POPRG"].ToString();

                string callaza_l_sValue = "";
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("TotalsAccuracy", ref callaza_l_sValue);
                callaza_i_iSumDec = CALLAZA_m_ParseInt(callaza_l_sValue);

                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PriceAccuracy", ref callaza_l_sValue);
                callaza_i_iPriceDec = CALLAZA_m_ParseInt(callaza_l_sValue);

                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("AccuracyofQuantities", ref callaza_l_sValue);
                callaza_i_iQtyDec = CALLAZA_m_ParseInt(callaza_l_sValue);

                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PercentageAccuracy", ref callaza_l_sValue);
                callaza_i_iPercentDec = CALLAZA_m_ParseInt(callaza_l_sValue);

                // The FM price, quantity and percent decimals copy the company accuracies read
                // just above.
                callaza_i_iFMRoundingPrice = callaza_i_iPriceDec;
                callaza_i_iFMRoundingQty = callaza_i_iQtyDec;
                callaza_i_iFMRoundingPercent = callaza_i_iPercentDec;

                // When the block currency is CZK, sums on the FM use 0 decimals; otherwise they
                // keep 2.
                if (CALLAZA_Mng_FM.MenaBlocku == "CZK")
                {
                    callaza_i_iFMRoundingSum = 0;
                }

                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    callaza_i_iFM_UIDlength = 34;
                }

                // The document key is placed into the SQL as raw text, while the PPRDU lookup
                // below parses it as an integer first.
                callaza_l_sSQL = callaza_i_sSelectBlok.Replace("callaza_parameter", _sFDPRG_POPRG);
                CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(callaza_l_sSQL);
                // Every item read below, from EOPKL onward, comes after MoveFirst, so this step
                // must stay ahead of those reads.
                CALLAZA_p_FormDataSupply.CALLAZA_p_AlwaysRefreshRecord = true;
                CALLAZA_p_FormDataSupply.CALLAZA_m_MoveFirst();
                var callaza_l_DokladyPokladnice = CALLAZA_p_Items["CALLAZA_EOPKL"].CALLAZA_p_ValueConverted;
                var callaza_l_Datum = CALLAZA_p_Items["CALLAZA_EDATE"].CALLAZA_p_ValueConverted;

                //vyplnenie riadkov dokladu 
                callaza_l_sSQL = callaza_i_sSelectBlokR1.Replace("callaza_parameter", _sFDPRG_POPRG);
                // The rows of the same document fill the CALLAZA_MPRG1 matrix.
                CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixFromDataSupply(CALLAZA_p_SboForm, "CALLAZA_MPRG1", callaza_l_sSQL);

                int callaza_l_iPOPRG;
                // A non-numeric key skips the lookup. An empty result leaves EODUZ as it was
                // loaded.
                var callaza_l_SkNazov = int.TryParse(_sFDPRG_POPRG, out callaza_l_iPOPRG)
                    ? CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT U_CALLAZA_ODUZ FROM [@CALLAZA_PPRDU] WHERE U_CALLAZA_OPRG=" + callaza_l_iPOPRG.ToString())
                    : "";
                if (callaza_l_SkNazov != "")
                { CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EODUZ", callaza_l_SkNazov); }

                callaza_i_bPartialPayment = (CALLAZA_p_Items["CALLAZA_ECIAST"].CALLAZA_p_ValueConverted == "Y");
                callaza_i_bStornoBezVT = (CALLAZA_p_Items["CALLAZA_ESBD"].CALLAZA_p_ValueConverted == "Y");

                var callaza_l_sTMST = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EDTC").ToString();
                var callaza_l_sOPRSD = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EOPRS").ToString();
                // A document counts as a storno when EDTC is empty and EOPRS is not "0". For
                // example, EOPRS "1520" with an empty EDTC gives the storno title. An empty EOPRS
                // also passes, because "" differs from "0".
                if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_l_sTMST) && callaza_l_sOPRSD != "0")
                {
                    CALLAZA_p_SboForm.Title = "Pokladničný doklad (storno)";
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LOPRS", "Pôvodný pokladničný doklad");
                    // A storno with a partial payment and a negative ESUMC, for example -15.00, is
                    // labelled with the related invoice. Every other storno is labelled with the
                    // related credit note.
                    if ((callaza_i_bPartialPayment) && (CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESUMC").ToString())) < 0))
                    {
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LINVN", "Súvisiaca faktúra");
                    }
                    else
                    {
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LINVN", "Súvisiaci dobropis");
                    }
                    callaza_FDPRG_bStorno = true;
                }

                // The cash-register settings are loaded for the EOPKL value. A rate of "0" shows
                // "-" for the first three rates and "--" for rates 4 and 5. A rate of "20" shows
                // "20%".
                CALLAZA_p_Bussiness.CALLAZA_m_GetRPSettings(callaza_l_DokladyPokladnice);
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRVAT", ((CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1"].ToString() == "0") ? "-" : CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1"].ToString() + "%"));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRVAT2", ((CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2"].ToString() == "0") ? "-" : CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2"].ToString() + "%"));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRVAT3", ((CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3"].ToString() == "0") ? "-" : CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3"].ToString() + "%"));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRVAT4", ((CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4"].ToString() == "0") ? "--" : CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4"].ToString() + "%"));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRVAT5", ((CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5"].ToString() == "0") ? "--" : CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5"].ToString() + "%"));
                CALLAZA_m_ResetItems();

                // In the mode without FM, both storno buttons are disabled whatever
                // CALLAZA_m_ResetItems decided.
                if (CALLAZA_p_AddOn.CALLAZA_p_RezimBezFM)
                {
                    CALLAZA_p_SboForm.Items.Item("5").Enabled = false;
                    CALLAZA_p_SboForm.Items.Item("5A").Enabled = false;
                }

                // All amounts pass through CALLAZA_m_ConvertNumberSapToSql before they are parsed.
                // Only the card amount is kept on the instance.
                decimal callaza_l_Hotovost = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
                CALLAZA_dCard = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECARD").ToString()));
                decimal callaza_l_pDobropis = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()));
                decimal callaza_l_pKredit = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECSHK").ToString()));
                decimal callaza_l_pDKredit = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EBCKK").ToString()));
                decimal callaza_l_pSUMC = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESUMC").ToString()));
                bool callaza_l_bDPD = (CALLAZA_p_Items["CALLAZA_EDPD"].CALLAZA_p_ValueConverted == "Y");
                // odpocet uhradenych zaloh
                var callaza_l_vDPUZ = CALLAZA_p_Items["CALLAZA_ERCTN"].CALLAZA_p_ValueConverted;

                // The source table read here is stored in CALLAZA_sSysDb1 for the storno methods;
                // it also selects the labels and visibility below.
                CALLAZA_sSysDb1 = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESDBA").ToString();
                switch (CALLAZA_sSysDb1)
                {
                    case "ODPI":
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LINVN", "Požiadavka na zálohu");
                        break;
                    //dodavka
                    case "ODLN":
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LINVN", "Dodávka");
                        // For a delivery without the EDPD flag, the row label becomes an
                        // accounting entry and the payment ID items are hidden. ORDN is handled
                        // the same way below.
                        if (callaza_l_bDPD == false)
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRCTN", "Účtovný zápis");
                            this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EIDSD").Visible = false;
                            this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LIDPKH").Visible = false;
                            this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EIDPKH").Visible = false;
                        }
                        break;
                    //vratena dodavka
                    case "ORDN":
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LINVN", "Vrátená dodávka");
                        if (callaza_l_bDPD == false)
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRCTN", "Účtovný zápis");
                            this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EIDSD").Visible = false;
                            this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LIDPKH").Visible = false;
                            this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EIDPKH").Visible = false;
                        }
                        break;
                    // A deposit or withdrawal has no source document, so the document number,
                    // series and payment ID items are hidden.
                    case "VV":
                        //Vklad Vyber                       
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_NINVN").Visible = false;
                        CALLAZA_p_Items["CALLAZA_LINVN"].CALLAZA_p_SboStaticText.Caption = "Vklad/Výber";
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EINVN").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESERN").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EIDSD").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LIDPKH").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EIDPKH").Visible = false;
                        // With an empty ERCTN, the value is cleared, BVV is shown again after
                        // CALLAZA_m_ResetItems hid it, and the label depends on the business-layer
                        // DPUZ setting. With a value present, the label depends on EDPD instead.
                        if (CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_l_vDPUZ) == true)
                        {
                            CALLAZA_p_Items["CALLAZA_ERCTN"].CALLAZA_p_ValueConverted = "";
                            this.CALLAZA_p_SboForm.Items.Item("CALLAZA_BVV").Visible = true;
                            if (CALLAZA_p_Bussiness.CALLAZA_p_DPUZ == "N")
                                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRCTN", "Účtovný zápis");
                            else
                                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRCTN", "Súvisiaca platba");
                        }
                        else
                        {
                            if (callaza_l_bDPD == false)
                                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRCTN", "Účtovný zápis");
                            else
                                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRCTN", "Súvisiaca platba");
                        }
                        break;

                    //Korekcia platidiel
                    case "KP":
                        // A payment-means correction hides the storno buttons "5" and "5A", item
                        // "7" and the FM print button "8". This overrides whatever
                        // CALLAZA_m_ResetItems set for them.
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_NINVN").Visible = false;
                        CALLAZA_p_Items["CALLAZA_LINVN"].CALLAZA_p_SboStaticText.Caption = "Korekcia platidiel";
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EINVN").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESERN").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LRCTN").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ERCTN").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("5").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("5A").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("7").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("8").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EIDSD").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LIDPKH").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EIDPKH").Visible = false;
                        break;

                    //faktura                     
                    case "OINV":
                        // Invoices and credit notes keep the labels and items as they were loaded.
                        break;
                    //dobropis
                    case "ORIN":
                        break;
                }

                var callaza_l_ser = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESER").ToString();
                int callaza_l_iSer;
                // A non-numeric series, or a series with no name in NNM1, is shown as "Manuálne".
                var callaza_l_serN = int.TryParse(callaza_l_ser, out callaza_l_iSer)
                    ? CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT SeriesName FROM NNM1 WHERE Series=" + callaza_l_iSer.ToString())
                    : "";
                if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_l_serN))
                { callaza_l_serN = "Manuálne"; }
                CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESERN", callaza_l_serN);
                //NOPRS

                if (callaza_l_sOPRSD == _sFDPRG_POPRG || CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_l_sOPRSD))
                {
                    // The link to the original document is disabled and hidden when EOPRS is empty
                    // or points to this same document.
                    Item aridek = CALLAZA_p_SboForm.Items.Item("CALLAZA_NOPRS");
                    aridek.Enabled = false;
                    aridek.Visible = false;
                }

                var callaza_l_OperacnyKod = CALLAZA_p_Items["CALLAZA_EOKPL"].CALLAZA_p_ValueConverted;
                // Operation codes "1" and "2" show BPP with a description that fits the code. Any
                // other code leaves BPP hidden, as CALLAZA_m_ResetItems left it.
                if (callaza_l_OperacnyKod == "1")
                {
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_BPP").Description = "Priradenie existujúcej platby";
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_BPP").Visible = true;
                }
                else if (callaza_l_OperacnyKod == "2")
                {
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_BPP").Description = "Dodatočné zrušenie platby";
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_BPP").Visible = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Cancels the loaded receipt on the fiscal printer. It relies on CALLAZA_sSysDb1, which
        /// LoadForm sets, so LoadForm must have run first. If the currency check fails, nothing is
        /// done.
        /// </summary>
        private void CALLAZA_m_StornoParagonu()
        {
            if (CALLAZA_m_IsMenaOK(CALLAZA_p_Items["CALLAZA_ECURR"].CALLAZA_p_ValueConverted))
            {
                // When the FM setting SuplikPredDokladom is on, the drawer is opened before the
                // cancellation starts.
                if (CALLAZA_Mng_FM.SuplikPredDokladom)
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_OtvorSuplik();
                }

                bool callaza_l_DPD = (CALLAZA_p_Items["CALLAZA_EDPD"].CALLAZA_p_ValueConverted == "Y");
                // Only a delivery with the EDPD flag set to "Y" takes the DOD path. Every other
                // case, a delivery without the flag included, takes the FAKT path.
                if (CALLAZA_sSysDb1 == "ODLN" & callaza_l_DPD)
                {
                    CALLAZA_m_StornoParagonuDOD();
                }
                else
                {
                    CALLAZA_m_StornoParagonuFAKT();
                }
            }
        }
    }
}
