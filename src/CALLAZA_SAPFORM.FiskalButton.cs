/*
 * Adds fiscal-register controls to SAP Business One sales and purchase document forms, and decides
 * for an opened document whether a register receipt may be created or existing register records
 * shown. CALLAZA_m_CreateFiskalButton runs for one form and adds its items only when the setting
 * for that form type is on. CALLAZA_m_JeMoznyHDzExistDokl reads the document number and series
 * from the form, normalised by CALLAZA_m_SqlCislo, and fills query templates with them. It then
 * queries register and payment data and asks the user through message boxes. It leaves its
 * decisions in instance fields such as callaza_i_aDocumentItems, callaza_i_bSKRD,
 * callaza_i_bPartialPaymentEnabled and callaza_i_sPOPRG_IDs for code that runs later.
 * CALLAZA_m_ZobrazHD repeats the same register lookup in OK mode and opens a detail form for one
 * record or a selection form for several.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_SAPFORM : CALLAZA.Base.Form.CALLAZA_Form
    {
        #region Metody

        #region Metody-FISKAL
        /// <summary>
        /// Adds the fiscal buttons, a hidden bound reference field and a hidden password field.
        /// This happens only when the setting for this document type is enabled. Item IDs "FISKAL",
        /// "CALLAZA_BFMD", "CALLAZA_EREF" and "CALLAZA_EHESA" must stay unique per form, because
        /// adding them twice fails.
        /// </summary>
        private void CALLAZA_m_CreateFiskalButton(SAPbouiCOM.ItemEvent pVal)
        {
            SAPbouiCOM.Form l_sboForm;
            // The form is taken from the event's FormUID, so the items are added to the form that
            // raised the event.
            l_sboForm = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(pVal.FormUID);
            // Stays false for any TypeEx the switch does not list, so the switch also works as a
            // filter: unknown form types get no items at all.
            bool l_bTlacidlo=false;
            switch (l_sboForm.TypeEx)
            {
                case "133": //A/R Invoices
                    // Only type 133 depends on the ICT check: an ICT document is governed by
                    // CALLAZA_p_FAP, any other by CALLAZA_p_FAK.
                    if (CALLAZA_p_Bussiness.CALLAZA_m_IsICT(pVal.FormUID))
                    {
                        l_bTlacidlo = CALLAZA_p_Bussiness.CALLAZA_p_FAP;
                    }
                    else
                    {
                        l_bTlacidlo = CALLAZA_p_Bussiness.CALLAZA_p_FAK;
                    }
                    break;
                // Cases 60091 and 179 fall through to the same setting.
                case "60091": //A/R Invoices A/P Credit Memo
                case "179": //A/R Credit Memo
                    l_bTlacidlo = CALLAZA_p_Bussiness.CALLAZA_p_FAK;
                    break;
                case "60090": //A/P Invoices A/P Credit Memo
                    l_bTlacidlo = CALLAZA_p_Bussiness.CALLAZA_p_FAP;
                    break;
                case "65308": //Down Payment Invoice Request
                    l_bTlacidlo = CALLAZA_p_Bussiness.CALLAZA_p_PNZ;
                    break;
                case "140": //Delivery
                case "180": //Returns
                    l_bTlacidlo = CALLAZA_p_Bussiness.CALLAZA_p_DOD;
                    break;
            }

            // When the governing setting is false, the method adds nothing and returns.
            if (l_bTlacidlo)
            {
                //Vytvorenie noveho tlacidla
                SAPbouiCOM.Item l_sboItemOri = l_sboForm.Items.Item("1");
                // The FISKAL button copies the left edge, width and height of item "1" and sits 50
                // units above it. For example, with item "1" at Top 400, FISKAL goes to 350 and
                // CALLAZA_BFMD to 375, forming a column above item "1".
                SAPbouiCOM.Item l_sboItemNew = l_sboForm.Items.Add("FISKAL", SAPbouiCOM.BoFormItemTypes.it_BUTTON);
                l_sboItemNew.Top = l_sboItemOri.Top - 50;
                l_sboItemNew.Left = l_sboItemOri.Left;
                l_sboItemNew.Width = l_sboItemOri.Width;
                l_sboItemNew.Height = l_sboItemOri.Height;
                l_sboItemNew.Enabled = true;
                l_sboItemNew.Visible = true;
                // The caption is set through Specific, cast to Button; the cast matches the
                // it_BUTTON type passed to Add.
                l_sboItemNew.Refresh();
                ((SAPbouiCOM.Button)l_sboItemNew.Specific).Caption = "Fiškál";
                //-----------------------------------------------------------------------
                
                //Vytvorenie noveho tlacidla CALLAZA_BFMD
                l_sboItemOri = l_sboForm.Items.Item("1");
                // Item "1" is looked up again and gives the same geometry; only the vertical
                // offset of 25 differs from the first button.
                l_sboItemNew = l_sboForm.Items.Add("CALLAZA_BFMD", SAPbouiCOM.BoFormItemTypes.it_BUTTON);
                l_sboItemNew.Top = l_sboItemOri.Top - 25;
                l_sboItemNew.Left = l_sboItemOri.Left;
                l_sboItemNew.Width = l_sboItemOri.Width;
                l_sboItemNew.Height = l_sboItemOri.Height;
                l_sboItemNew.Enabled = true;
                l_sboItemNew.Visible = true;
                l_sboItemNew.Refresh();
                ((SAPbouiCOM.Button)l_sboItemNew.Specific).Caption = "Displej FM";
                //-----------------------------------------------------------------------
                
                //Vytvorenie nove EditText pre REF
                string l_sTable = "";
                // This table must match the form type, because the reference field binds to
                // U_CALLAZA_REF on it. A type left out here would bind to an empty table name.
                switch (l_sboForm.TypeEx)
                {
                    // The same type-to-table mapping appears in CALLAZA_m_JeMoznyHDzExistDokl and
                    // CALLAZA_m_ZobrazHD; a form type added to one switch needs the same table in
                    // all three.
                    case "133": //A/R Invoices
                    case "60090": //A/P Invoices A/P Credit Memo
                    case "60091": //A/R Invoices A/P Credit Memo
                        l_sTable = "OINV";
                        break;
                    case "179": //A/R Credit Memo
                        l_sTable = "ORIN";
                        break;
                    case "65308": //Down Payment Invoice Request
                        l_sTable = "ODPI";
                        break;
                    case "140": //Delivery
                        l_sTable = "ODLN";
                        break;
                    case "180": //Returns
                        l_sTable = "ORDN";
                        break;
                }
                
                // The reference field is top-aligned with item "2" and placed 5 units to its
                // right. For example, with Left 80 and Width 65, it starts at 150.
                l_sboItemOri = l_sboForm.Items.Item("2");
                SAPbouiCOM.Item l_sboItemNewEditText = l_sboForm.Items.Add("CALLAZA_EREF", SAPbouiCOM.BoFormItemTypes.it_EDIT);
                l_sboItemNewEditText.Top = l_sboItemOri.Top;
                l_sboItemNewEditText.Left = l_sboItemOri.Left + l_sboItemOri.Width + 5;
                l_sboItemNewEditText.Height = 14;
                l_sboItemNewEditText.Width = 200;
                // The field is neither enabled nor visible, so the user cannot edit it; it only
                // carries the bound U_CALLAZA_REF value with the form.
                l_sboItemNewEditText.Enabled = false;
                l_sboItemNewEditText.Visible = false;
                // AffectsFormMode is true, so a change to this field's value changes the form mode
                // as for any bound document field.
                l_sboItemNewEditText.AffectsFormMode = true;

                SAPbouiCOM.EditText l_sboItemObjNewEditText = (SAPbouiCOM.EditText)l_sboItemNewEditText.Specific;
                // Binding to a database table, not a user data source, ties the value to the
                // header row of the document shown in the form.
                l_sboItemObjNewEditText.DataBind.SetBound(true, l_sTable, "U_CALLAZA_REF");
                //-----------------------------------------------------------------------
                
                //Vytvorenie nove StaticText pre HESLO
                l_sboItemOri = l_sboForm.Items.Item("17");
                // CALLAZA_LHESA is another fixed item ID; adding it a second time to the same form
                // fails in the same way as the other IDs.
                SAPbouiCOM.Item l_sboItemNewStaticText = l_sboForm.Items.Add("CALLAZA_LHESA", SAPbouiCOM.BoFormItemTypes.it_STATIC);
                // The label sits 60 units and the password edit 45 units above item "17", so the
                // label is 15 units above the edit. For example, item "17" at Top 300 gives the
                // label 240 and the edit 255.
                l_sboItemNewStaticText.Top = l_sboItemOri.Top - 60;
                l_sboItemNewStaticText.Left = l_sboItemOri.Left;
                l_sboItemNewStaticText.Height = 14;
                l_sboItemNewStaticText.Width = 200;
                l_sboItemNewStaticText.Enabled = true;
                l_sboItemNewStaticText.Visible = false; //Povodne sa zobrazuje - Len pri potrebe!
                l_sboItemNewStaticText.BackColor = 8421631;

                SAPbouiCOM.StaticText l_sboItemObjNewStaticText = (SAPbouiCOM.StaticText)l_sboItemNewStaticText.Specific;
                l_sboItemObjNewStaticText.Caption = "Heslo pre privilegované operácie";
                //-----------------------------------------------------------------------
                
                //Vytvorenie nove EditText pre HESLO
                l_sboItemOri = l_sboForm.Items.Item("17");
                SAPbouiCOM.Item l_sboItemNewEditHESA = l_sboForm.Items.Add("CALLAZA_EHESA", SAPbouiCOM.BoFormItemTypes.it_EDIT);
                l_sboItemNewEditHESA.Top = l_sboItemOri.Top - 45;
                l_sboItemNewEditHESA.Left = l_sboItemOri.Left;
                l_sboItemNewEditHESA.Height = 14;
                l_sboItemNewEditHESA.Width = 100;
                l_sboItemNewEditHESA.Enabled = true;
                l_sboItemNewEditHESA.Visible = false; //Povodne sa zobrazuje - Len pri potrebe!
                // AffectsFormMode is false, so typing a password does not put the document itself
                // into update mode.
                l_sboItemNewEditHESA.AffectsFormMode = false;

                SAPbouiCOM.EditText l_sboItemObjNewEditHESA = (SAPbouiCOM.EditText)l_sboItemNewEditHESA.Specific;
                // Any exception from setting IsPassword is swallowed, so the field is still added,
                // only without masking.
                try
                {
                    l_sboItemObjNewEditHESA.IsPassword = true;
                }
                catch
                { }
                //-----------------------------------------------------------------------
            }
        }
        #endregion

        #region Metody - Existencia Dokladu
        /// <summary>
        /// Parses the text as a long with NumberStyles.Integer and the invariant culture, then
        /// writes it back as invariant text; otherwise it returns "0". For example, " 42" gives
        /// "42", "-7" gives "-7", and "12a", null or a value beyond long range all give "0". The
        /// result holds only an optional minus sign and digits, which the callers splice straight
        /// into SQL text.
        /// </summary>
        private static string CALLAZA_m_SqlCislo(string a_sHodnota)
        {
            long l_nCislo;
            if (long.TryParse(a_sHodnota, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out l_nCislo))
            {
                return l_nCislo.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return "0";
        }

        /// <summary>
        /// Returns true only when callaza_i_bFiskal is set, the form is in OK mode, its type is
        /// listed, and the decision chain reaches l_bVytvorenieHD; callaza_i_aDocumentItems then
        /// holds the document row. In ADD mode it always returns false but still stores the SKRD
        /// and partial-payment flags in instance fields.
        /// </summary>
        private bool CALLAZA_m_JeMoznyHDzExistDokl(string callaza_a_sFormUID, SAPbouiCOM.ItemEvent pVal, bool a_bIsICT)
        {
            bool l_bVytvaratHD = false;
            bool l_bZaplateny = false;
            bool l_bPartialPaymentEnabled = false;
            bool l_bSKRD = false;
            // Cleared at the start so a row from an earlier call never survives a false result.
            callaza_i_aDocumentItems = null;

            if (callaza_i_bFiskal)
            {
                SAPbouiCOM.Form l_sboForm = CALLAZA_p_SboApplication.Forms.Item(callaza_a_sFormUID);
                string l_sTypeEx = l_sboForm.TypeEx;
                // l_bIFR and l_bDRN split the listed types into two groups, which use different
                // payment checks below; type 133 counts as l_bIFR whether ICT or not.
                bool l_bIFR = (l_sTypeEx == "133" || l_sTypeEx == "60090" || l_sTypeEx == "60091" || l_sTypeEx == "179" || l_sTypeEx == "65308");
                bool l_bDRN = (l_sTypeEx == "140" || l_sTypeEx == "180");
                // The value of item "29" has its currency code removed, is converted to SQL number
                // format, then parsed; a negative result sets l_bDobropis.
                decimal l_dCelkovaSuma = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(l_sboForm, "29").ToString())));
                bool l_bDobropis = (l_dCelkovaSuma < 0 ? true : false); //Doklad je dobropis
                bool l_bPovsimnutDPIPredControKat = false;
                // The code compares this setting with "Y", "N" and "O"; any other value behaves
                // like neither "Y" nor "O" in every test.
                string l_sNastNotPOSKRD = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_SKRD"].ToString();
                bool l_bSKRDPovinneNEPOSKRD = false; //IFR => FIN + FAK + FAR + PNZ + DOD
                // True for type 133 when not ICT, and for 60091, 65308 and 179; false for 60090,
                // 140, 180 and ICT 133. l_bSKRD and l_bPartialPaymentEnabled can become true only
                // when this flag is true.
                l_bSKRDPovinneNEPOSKRD = ((l_sTypeEx == "133" && a_bIsICT == false) || l_sTypeEx == "60091" || l_sTypeEx == "65308" || l_sTypeEx == "179");

                if (l_bIFR || l_bDRN) //Faktury a Dobropisy / Dodacie listy a Vratky
                {
                    if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        DataTable l_dtResult = null;
                        try
                        {
                            l_dtResult = new DataTable();
                            // Item "8" gives the document number and item "88" the series;
                            // anything that does not parse as a whole number becomes "0".
                            string l_sDocNum = CALLAZA_m_SqlCislo(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(l_sboForm, "8").ToString());
                            string l_sSeries = CALLAZA_m_SqlCislo(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(l_sboForm, "88").ToString());
                            string l_sSelect;
                            string l_sTable = "";
                            switch (l_sTypeEx)
                            {
                                case "133": //A/R Invoices
                                case "60090": //A/P Invoices A/P Credit Memo
                                case "60091": //A/R Invoices A/P Credit Memo
                                    l_sTable = "OINV";
                                    break;
                                case "179": //A/R Credit Memo
                                    l_sTable = "ORIN";
                                    break;
                                case "65308": //Down Payment Invoice Request
                                    l_sTable = "ODPI";
                                    break;
                                case "140": //Delivery
                                    l_sTable = "ODLN";
                                    break;
                                case "180": //Returns
                                    l_sTable = "ORDN";
                                    break;
                            }
                            if (l_sTable != "")
                            {
                                //Kontrola na DOKLAD v POKLADNI
                                l_sSelect = this.callaza_i_sSelectPOPRG.Replace("callaza_parameter1", l_sTable);
                                // The register query is built by replacing callaza_parameter1, 2
                                // and 3 in the callaza_i_sSelectPOPRG template with table, number
                                // and series.
                                l_sSelect = l_sSelect.Replace("callaza_parameter2", l_sDocNum);
                                l_sSelect = l_sSelect.Replace("callaza_parameter3", l_sSeries);
                                
                                l_dtResult = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(l_sSelect);
                                // Any row found means the document already went through the
                                // register. With one row, that row's U_CALLAZA_SKRD and
                                // U_CALLAZA_OPRG are read below.
                                l_bPovsimnutDPIPredControKat = (l_dtResult.Rows.Count > 0 ? true : false); //Ak je doklad v poklade - je to povsimnuty DPI pri pred. rozuct.

                                //Kontrola na DEDUKCIA DPI
                                DataTable l_dtDedukcia = null;
                                if (l_bIFR)
                                {
                                    // Same substitution on the callaza_i_sSelectPlatbaFAKT
                                    // template; only the first row's PaidTodate is used.
                                    l_sSelect = this.callaza_i_sSelectPlatbaFAKT.Replace("callaza_parameter1", l_sTable);
                                    l_sSelect = l_sSelect.Replace("callaza_parameter2", l_sDocNum);
                                    l_sSelect = l_sSelect.Replace("callaza_parameter3", l_sSeries);
                                    //Tu to najde kedy bola faktura uplatnena
                                    l_dtDedukcia = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(l_sSelect);
                                    if (l_dtDedukcia.Rows.Count > 0)
                                    {
                                        decimal l_dDedukcia = CALLAZA_m_ParseDecimal(l_dtDedukcia.Rows[0]["PaidTodate"].ToString());
                                        // Any non-zero PaidTodate, including a negative one, sets
                                        // l_bZaplateny.
                                        if (l_dDedukcia != 0)
                                        {
                                            l_bZaplateny = true;
                                        }
                                        // Partial payment is enabled whenever PaidTodate differs
                                        // from the item "29" value and the type qualifies and the
                                        // value is not negative. For example, 40 paid of 100
                                        // enables it, and so does 0 paid of 100; 100 paid of 100
                                        // leaves it false.
                                        if (l_dDedukcia != l_dCelkovaSuma)
                                        {
                                            if (l_bSKRDPovinneNEPOSKRD && !l_bDobropis)
                                            {
                                                l_bPartialPaymentEnabled = true;
                                            }
                                        }
                                    }
                                }
                                else if (l_bDRN)
                                {
                                    // For deliveries and returns, payment is checked only when a
                                    // register row exists, and only the first row is used.
                                    if (l_bPovsimnutDPIPredControKat)
                                    {
                                        string l_sPlatba = "";
                                        DataRow l_dRow;
                                        l_dRow=l_dtResult.Rows[0];
                                        string l_sReceiptNum = l_dRow["U_CALLAZA_RCTN"].ToString();
                                        // A receipt number of "0" is treated like an empty one, so
                                        // no payment lookup runs.
                                        l_sReceiptNum = (l_sReceiptNum == "0" ? "" : l_sReceiptNum);
                                        if (l_sReceiptNum != "")
                                        {
                                            // The name returned decides the template. ORCT and
                                            // OVPM use callaza_i_sSelectPlatbaDOD2, with the name
                                            // as parameter 2; OJDT uses
                                            // callaza_i_sSelectPlatbaDOD1. For any other name,
                                            // l_sPlatba stays empty.
                                            string l_sFunkcia = CALLAZA_p_Bussiness.CALLAZA_m_TypPlatbyDOD(l_sTable, l_dRow["U_CALLAZA_OPRG"].ToString(), l_dRow["U_CALLAZA_DPD"].ToString(), l_dRow["U_CALLAZA_OPRS"].ToString(), l_dRow["U_CALLAZA_SUMC"].ToString());
                                            switch (l_sFunkcia) //ORCT / OVPM / OJDT
                                            {
                                                case "ORCT":
                                                case "OVPM":
                                                    l_sSelect = callaza_i_sSelectPlatbaDOD2.Replace("callaza_parameter2", l_sFunkcia);
                                                    l_sSelect = l_sSelect.Replace("callaza_parameter1", l_dRow["U_CALLAZA_RCTN"].ToString());
                                                    l_sPlatba = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(l_sSelect);
                                                    break;
                                                case "OJDT":
                                                    l_sSelect = callaza_i_sSelectPlatbaDOD1.Replace("callaza_parameter1", l_dRow["U_CALLAZA_RCTN"].ToString());
                                                    l_sPlatba = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(l_sSelect);
                                                    break;
                                            }
                                            // Any first value other than the text "0", including
                                            // an empty string, sets l_bZaplateny.
                                            if (l_sPlatba != "0")
                                            {
                                                l_bZaplateny = true;
                                            }
                                        }
                                    }
                                }
                                // On the l_bDRN path, l_dtDedukcia is still null when passed here.
                                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(l_dtDedukcia);
                            }

                            string l_sErrMsg = "";
                            bool l_bSPOPRG = false;
                            bool l_bFiskalUctWithPO = false;
                            bool l_bReferViazanyPP = false;
                            if (l_bSKRDPovinneNEPOSKRD)
                            {
                                // With setting "O", l_bSKRD is true without asking only when a
                                // register row exists, partial payment is enabled, and the first
                                // row's U_CALLAZA_SKRD is "Y". In every other case it is true only
                                // for setting "Y".
                                if (l_sNastNotPOSKRD == "O" && l_bPovsimnutDPIPredControKat && l_bPartialPaymentEnabled && l_dtResult.Rows[0]["U_CALLAZA_SKRD"].ToString() == "Y") //Volba na SKRD=ANO
                                {
                                    l_bSKRD = true;
                                }
                                else
                                {
                                    l_bSKRD = (l_sNastNotPOSKRD == "Y" ? true : false); //Volba na SKRD=ANO
                                }
                            }
                            if (l_bSKRDPovinneNEPOSKRD && l_sNastNotPOSKRD == "O")
                            {
                                // With setting "O", the user is asked yes or no only when no
                                // register row exists and the document is either paid with partial
                                // payment, unpaid, or on the password path. The answer overrides
                                // the value set just above; button 1 means true.
                                if ((!l_bPovsimnutDPIPredControKat && l_bZaplateny && l_bPartialPaymentEnabled) || (!l_bPovsimnutDPIPredControKat && !l_bZaplateny) || (!l_bPovsimnutDPIPredControKat && callaza_i_bHESA == true))
                                {
                                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_JeMoznyHDzExistDokl_09");
                                    l_bSKRD = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo) == 1);
                                }
                            }
                            bool l_bVytvorenieHD = false;
                            // When callaza_i_bHESA is true, every check below is skipped and
                            // creation goes ahead directly.
                            if (callaza_i_bHESA == false)
                            {
                                // Branch order matters, because the first matching case picks the
                                // message key. For example, a register row with partial payment,
                                // stored SKRD "Y" and l_bSKRD true gives _05, even when
                                // l_bZaplateny is also true.
                                if (l_bPovsimnutDPIPredControKat && l_bPartialPaymentEnabled && l_dtResult.Rows[0]["U_CALLAZA_SKRD"].ToString() == "Y" && l_bSKRD)
                                {
                                    l_sErrMsg = "CALLAZA_m_JeMoznyHDzExistDokl_05";
                                    l_bSPOPRG = true;
                                }
                                else if (!l_bPovsimnutDPIPredControKat && l_bZaplateny && l_bPartialPaymentEnabled && l_bSKRD)
                                {
                                    l_sErrMsg = "CALLAZA_m_JeMoznyHDzExistDokl_06";
                                    l_bSPOPRG = true;
                                }
                                else if (l_bPovsimnutDPIPredControKat && l_bPartialPaymentEnabled && l_dtResult.Rows[0]["U_CALLAZA_SKRD"].ToString() == "Y" && l_sNastNotPOSKRD=="N")
                                {
                                    l_sErrMsg = "CALLAZA_m_JeMoznyHDzExistDokl_07";
                                }
                                else if (!l_bPovsimnutDPIPredControKat && l_bZaplateny && l_bPartialPaymentEnabled && l_sNastNotPOSKRD=="N")
                                {
                                    l_sErrMsg = "CALLAZA_m_JeMoznyHDzExistDokl_08";
                                }
                                else if (l_bPovsimnutDPIPredControKat && l_bZaplateny)
                                {
                                    // Keys _01 and _02 cover documents already in the register;
                                    // they do not set l_bSPOPRG, so their answer never leads to
                                    // creation.
                                    l_sErrMsg = "CALLAZA_m_JeMoznyHDzExistDokl_01";
                                }
                                else if (l_bPovsimnutDPIPredControKat)
                                {
                                    l_sErrMsg = "CALLAZA_m_JeMoznyHDzExistDokl_02";
                                }
                                else if (l_bZaplateny)
                                {
                                    // _03 is for a paid document with no register row;
                                    // l_bReferViazanyPP sends a confirmed answer to the password
                                    // flow instead of direct creation.
                                    l_sErrMsg = "CALLAZA_m_JeMoznyHDzExistDokl_03";
                                    l_bSPOPRG = true;
                                    l_bReferViazanyPP = true;
                                }
                                else if (l_bIFR && CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(l_sboForm, "31").ToString(), CALLAZA_p_Bussiness.CALLAZA_m_GetCurrencies()))) != 0)
                                {
                                    l_sErrMsg = "CALLAZA_m_JeMoznyHDzExistDokl_04";
                                }
                                else
                                {
                                    // No case matched, so the receipt is created without a prompt.
                                    l_bVytvorenieHD = true;
                                }

                                if (l_sErrMsg != "")
                                {
                                    int l_nResult = 1;
                                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, l_sErrMsg);
                                    // The localised text is split at '%': part 0 is the message,
                                    // and the remaining parts become button captions, with each
                                    // '#' replaced by '&'. For example, "Text%A%B%C" gives four
                                    // parts and a three-button box.
                                    string[] l_asErrMsg = callaza_i_sErrMsg.Split((char)37); //37 Je znak %
                                    if (l_bSPOPRG)
                                    {
                                        // With four parts, button 2 sets l_bFiskalUctWithPO and
                                        // button 3 creates the receipt.
                                        if (l_asErrMsg.Length == 4)
                                        {
                                            l_nResult = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, l_asErrMsg[0], 3, l_asErrMsg[1].Replace((char)35, (char)38), l_asErrMsg[2].Replace((char)35, (char)38), l_asErrMsg[3].Replace((char)35, (char)38));
                                            l_bFiskalUctWithPO = (l_nResult == 2 ? true : false);
                                        }
                                        else
                                        {
                                            // With l_bReferViazanyPP the box type is 1, but both
                                            // captions are still passed.
                                            l_nResult = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, l_asErrMsg[0], (l_bReferViazanyPP ? 1 : 2), l_asErrMsg[1].Replace((char)35, (char)38), l_asErrMsg[2].Replace((char)35, (char)38));
                                        }
                                        // The last button always means create. With three parts,
                                        // that is button 2; with four, button 3.
                                        l_bVytvorenieHD = (l_nResult == (l_asErrMsg.Length - 1));
                                        if (l_bVytvorenieHD && l_bReferViazanyPP)
                                        {
                                            // The form and its active item are kept in fields for
                                            // the password flow, and direct creation is cancelled
                                            // before CALLAZA_m_SetHESA runs.
                                            callaza_i_sboFormHESA = l_sboForm;
                                            callaza_i_sActiveItemHESA = l_sboForm.ActiveItem;
                                            l_bVytvorenieHD = false;
                                            CALLAZA_m_SetHESA();
                                        }
                                    }
                                    else
                                    {
                                        // Without l_bSPOPRG, a three-part text gives a two-button
                                        // box where button 2 sets l_bFiskalUctWithPO. Any other
                                        // split shows the whole unsplit text with one button. In
                                        // neither case does the answer create a receipt.
                                        if (l_asErrMsg.Length == 3)
                                        {
                                            l_nResult = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, l_asErrMsg[0], 2, l_asErrMsg[1].Replace((char)35, (char)38), l_asErrMsg[2].Replace((char)35, (char)38));
                                            l_bFiskalUctWithPO = (l_nResult == 2 ? true : false);
                                        }
                                        else
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                l_bVytvorenieHD = true;
                            }

                            if (l_bVytvorenieHD)
                            {
                                // The literal table name is returned as column Tab. The ItemArray
                                // order (Tab, DocEntry, ObjType, CardCode, CardName, DocCur,
                                // DocTotal, Address) is what callaza_i_aDocumentItems holds for
                                // later use, so changing the column list changes every index in
                                // that array.
                                l_sSelect = "SELECT '"+l_sTable+"' AS Tab,DocEntry,ObjType,CardCode,CardName,DocCur,DocTotal,Address FROM " + l_sTable + " WHERE DocNum=" + l_sDocNum + " AND Series=" + l_sSeries;
                                DataTable l_dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(l_sSelect);
                                DataRow l_dr = l_dt.Rows[0];
                                callaza_i_aDocumentItems = l_dr.ItemArray;
                                l_bVytvaratHD = true;
                                // These fields are updated on this path only in OK mode; when no
                                // receipt is created, they keep their earlier values.
                                callaza_i_bPartialPaymentEnabled = l_bPartialPaymentEnabled;
                                callaza_i_bSKRD = l_bSKRD;
                                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(l_dt);

                            }
                            // With several register rows, their U_CALLAZA_OPRG values are joined
                            // into callaza_i_sPOPRG_IDs and the selection form opens; with one
                            // row, the detail form opens with parameters.
                            if (l_bFiskalUctWithPO == true)
                            {
                                if (l_dtResult.Rows.Count > 1)
                                {
                                    callaza_i_sPOPRG_IDs = "";
                                    foreach (DataRow dataRow in l_dtResult.Rows)
                                    {
                                        callaza_i_sPOPRG_IDs += dataRow["U_CALLAZA_OPRG"].ToString() + ",";
                                    }
                                    // Removes the trailing comma. For example, rows 5 and 7 give
                                    // "5,7,", which becomes "5,7".
                                    callaza_i_sPOPRG_IDs=callaza_i_sPOPRG_IDs.Substring(0,callaza_i_sPOPRG_IDs.Length-1);
                                    CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FZPRG", this);
                                }
                                else
                                {
                                    //CALLAZA_FDPRG
                                    _htParamFDPRG.Clear();
                                    // The table is cleared first because Hashtable.Add throws when
                                    // a key is already present from an earlier call.
                                    _htParamFDPRG.Add("FVPRG_Storno", "N");
                                    _htParamFDPRG.Add("FDPRG_POPRG", l_dtResult.Rows[0]["U_CALLAZA_OPRG"].ToString());
                                    CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDPRG", this);
                                }
                            }
                        }
                        catch (Exception l_eErr)
                        {
                            throw l_eErr;
                        }
                        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(l_dtResult);
                    }
                    else if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        // ADD mode runs no queries. With setting "Y", SKRD is on and partial
                        // payment is on unless the value is negative. With "O", the user's yes or
                        // no sets both, and partial payment again stays off for a negative value.
                        // With "N", both stay false.
                        if (l_bSKRDPovinneNEPOSKRD) //IFR => FIN + FAK + FAR + PNZ + DOD
                        {
                            l_bSKRD = (l_sNastNotPOSKRD == "Y" ? true : false); //Volba na SKRD=ANO
                            if (l_sNastNotPOSKRD == "Y")
                            {
                                if (!l_bDobropis)
                                {
                                    l_bPartialPaymentEnabled = true;
                                }
                            }
                            else if (l_sNastNotPOSKRD == "O")
                            {
                                callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_JeMoznyHDzExistDokl_09");
                                l_bSKRD = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo) == 1);
                                if (!l_bDobropis)
                                {
                                    l_bPartialPaymentEnabled = l_bSKRD;
                                }
                            }
                        }
                        // Stored in instance fields because this path always returns false, so the
                        // flags are the only output.
                        callaza_i_bPartialPaymentEnabled = l_bPartialPaymentEnabled;
                        callaza_i_bSKRD = l_bSKRD;
                    }
                }
            }
            return l_bVytvaratHD;
        }

        /// <summary>
        /// In OK mode, looks up register rows for the document. No row shows message _01, one row
        /// opens the detail form, and several rows open the selection form. pVal is never
        /// reassigned, so ref has no effect on the caller.
        /// </summary>
        private void CALLAZA_m_ZobrazHD(ref SAPbouiCOM.ItemEvent pVal)
        {
            if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                SAPbouiCOM.Form l_sboForm = CALLAZA_p_SboApplication.Forms.Item(pVal.FormUID);
                string l_sTypeEx = l_sboForm.TypeEx;
                bool l_bIFR = (l_sTypeEx == "133" || l_sTypeEx == "60090" || l_sTypeEx == "60091" || l_sTypeEx == "179" || l_sTypeEx == "65308");
                bool l_bDRN = (l_sTypeEx == "140" || l_sTypeEx == "180");
                if (l_bIFR || l_bDRN) //Faktury a Dobropisy / Dodacie listy a Vratky
                {
                    DataTable l_dtResult=null;
                    try
                    {
                        l_dtResult = new DataTable();
                        // Same normalisation as in CALLAZA_m_JeMoznyHDzExistDokl: non-numeric
                        // values become "0", which matches no real document.
                        string l_sDocNum = CALLAZA_m_SqlCislo(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(l_sboForm, "8").ToString());
                        string l_sSeries = CALLAZA_m_SqlCislo(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(l_sboForm, "88").ToString());
                        string l_sSelect;
                        string l_sTable = "";
                        switch (l_sTypeEx)
                        {
                            case "133": //A/R Invoices
                            case "60090": //A/P Invoices A/P Credit Memo
                            case "60091": //A/R Invoices A/P Credit Memo
                                l_sTable = "OINV";
                                break;
                            case "179": //A/R Credit Memo
                                l_sTable = "ORIN";
                                break;
                            case "65308": //Down Payment Invoice Request
                                l_sTable = "ODPI";
                                break;
                            case "140": //Delivery
                                l_sTable = "ODLN";
                                break;
                            case "180": //Returns
                                l_sTable = "ORDN";
                                break;
                        }
                        if (l_sTable != "")
                        {
                            //Kontrola na DOKLAD v POKLADNI
                            l_sSelect = this.callaza_i_sSelectPOPRG.Replace("callaza_parameter1", l_sTable);
                            l_sSelect = l_sSelect.Replace("callaza_parameter2", l_sDocNum);
                            l_sSelect = l_sSelect.Replace("callaza_parameter3", l_sSeries);
                                
                            l_dtResult = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(l_sSelect);
                            if (l_dtResult.Rows.Count > 0)
                            {
                                if (l_dtResult.Rows.Count > 1)
                                {
                                    callaza_i_sPOPRG_IDs = "";
                                    foreach (DataRow dataRow in l_dtResult.Rows)
                                    {
                                        callaza_i_sPOPRG_IDs += dataRow["U_CALLAZA_OPRG"].ToString() + ",";
                                    }
                                    // Trims the trailing comma, as in
                                    // CALLAZA_m_JeMoznyHDzExistDokl, so the list reads "5,7" and
                                    // not "5,7,".
                                    callaza_i_sPOPRG_IDs = callaza_i_sPOPRG_IDs.Substring(0, callaza_i_sPOPRG_IDs.Length - 1);
                                    CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FZPRG", this);
                                }
                                else
                                {
                                    // Cleared before Add so keys left by a previous call do not
                                    // make Add throw.
                                    _htParamFDPRG.Clear();
                                    _htParamFDPRG.Add("FVPRG_Storno", "N");
                                    _htParamFDPRG.Add("FDPRG_POPRG", l_dtResult.Rows[0]["U_CALLAZA_OPRG"].ToString());
                                    CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDPRG", this);
                                }
                            }
                            else
                            {
                                callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ZobrazHD_01");
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1);
                            }
                        }
                    }
                    catch (Exception l_eErr)
                    {
                        throw l_eErr;
                    }
                    finally
                    {
                        // Released in finally, so the table is freed whether the lookup succeeds
                        // or throws.
                        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(l_dtResult);
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
