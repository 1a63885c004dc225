/*
 * Builds the cash-register payment form for the sales document that the shared per-register info
 * points to. It reads that sales form's header and line data sources by form type, and takes its
 * decimal places and options from the company and add-on settings. It turns the document lines,
 * discounts, freight, down payments and rounding into rows of callaza_i_dtData, or, in the second
 * branch with bSKRD set, into one summary row. CALLAZA_m_ProcessDocLines turns those rows into the
 * amount due and the per-rate VAT sums and bases. These are written back to the shared info, keyed
 * by register number and form type, together with the cashier, the receipt number and the footer.
 * The payment fields, the focus and the user data sources are set last.
 */
using System;
using System.Data;
using System.Collections;
using CALLAZA.Base;
using CALLAZA.Base.Form;
using SAPbouiCOM;
using CALLAZA.FiskalnyModul;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_FDPRGM0 : CALLAZA_Form
    {
        /// <summary>
        /// Prepares the payment form for the sales document whose form UID and type are stored in
        /// the shared per-register info. It collects receipt rows into callaza_i_dtData, computes
        /// the amount due and the VAT totals, and stores them back into that shared info. The first
        /// branch handles a document whose add was just confirmed. The second handles every other
        /// opening. Exceptions are rethrown to the caller.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            // Focus is first put on the item registered as CALLAZA_EFOCUS on this form. At the end
            // of each branch it moves on to the card or cash field.
            CALLAZA_p_AddOn.CALLAZA_m_SetFormFocus(callaza_i_sFormName, CALLAZA_p_Items["CALLAZA_EFOCUS"]);

            // The checkbox and the label are kept in fields so that other methods of this form can
            // use them. They are fetched before the eKasa block below enables the checkbox.
            _sboHPAR = (CheckBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_HPAR").Specific;
            _sboLDPAR = (StaticText)CALLAZA_p_SboForm.Items.Item("CALLAZA_LDPAR").Specific;

            
            // Only the eKasa version enables the checkbox, resets it to N and fills the date,
            // hour, minute and second fields. All four values come from one reading of
            // DateTime.Now, so they describe the same instant. Without this version these fields
            // keep what the form definition gave them.
            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
            {
                CALLAZA_p_SboForm.Items.Item("CALLAZA_HPAR").Enabled = true;
                string sDate;
                string sHour;
                string sMinute;
                string sSecond;
                // m_DateTimeSap splits the current time into a date string and three time-part
                // strings, one for each of the separate edit fields that follow.
                CALLAZA_p_Bussiness.m_DateTimeSap(DateTime.Now, out sDate, out sHour, out sMinute, out sSecond);
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_HPAR", "N");
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDPAR", sDate);
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EHH", sHour);
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EMM", sMinute);
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESS", sSecond);
            }
            
        // Ak doklad existuje
        callaza_i_bHDzExistDokl = callaza_i_clsSAPFORM.CALLAZA_p_HDzExistDokl;
        // When the shared form object is flagged for HESA, the HESA label and edit on that other
        // form are hidden and the localized CALLAZA_m_LoadForm_02 message is shown. Loading then
        // goes on as usual; the flag does not stop it.
        if (callaza_i_clsSAPFORM.CALLAZA_p_HESA)
        {
            // Doklad zostavený na HESA
            ((IForm)callaza_i_clsSAPFORM.CALLAZA_p_FormHESA).Items.Item("CALLAZA_LHESA").Visible = false;
            ((IForm)callaza_i_clsSAPFORM.CALLAZA_p_FormHESA).Items.Item("CALLAZA_EHESA").Visible = false;
            // The message text is looked up by this form's name and the message key.
            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_02");
            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
        }
        
        // sValue is reused for every administration lookup. It is passed by ref, so each of the
        // four calls hands its setting back through it before CALLAZA_m_ParseInt reads it.
        string sValue = "";
        
        // Desatinné miesto v celkových cenách
        CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("TotalsAccuracy", ref sValue);
        // The four decimal counts read here feed the fiscal rounding fields set just below.
        callaza_i_iSumDec = CALLAZA_m_ParseInt(sValue);
        
        // Desatinné miesto v cenách za jednotku
        CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PriceAccuracy", ref sValue);
        callaza_i_iPriceDec = CALLAZA_m_ParseInt(sValue);
        
        // Desatinné miesto v množstvách
        CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("AccuracyofQuantities", ref sValue);
        callaza_i_iQtyDec = CALLAZA_m_ParseInt(sValue);
        
        // Desatinné miesto v percentách
        CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PercentageAccuracy", ref sValue);
        callaza_i_iPercentDec = CALLAZA_m_ParseInt(sValue);
        
        // Zobraziť cenu pre len cena
        CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("DisplayPriceforPriceOnly", ref _sTreePricOn);

            // Fiscal rounding of unit prices, quantities and percentages follows the company
            // decimal settings read above. For example, a PriceAccuracy of 2 gives
            // callaza_i_iFMRoundingPrice 2.
            callaza_i_iFMRoundingPrice = callaza_i_iPriceDec;
            callaza_i_iFMRoundingQty = callaza_i_iQtyDec;
            callaza_i_iFMRoundingPercent = callaza_i_iPercentDec;
            // Only CZK receipts force the sum rounding to 0 decimals. For other currencies
            // callaza_i_iFMRoundingSum keeps the value it already had. The CZK checks after
            // CALLAZA_m_ProcessDocLines are the only places that round the amount due with it.
            if (FiskalnyModul.CALLAZA_Mng_FM.MenaBlocku == "CZK") callaza_i_iFMRoundingSum = 0;

        // The add-on settings are read once from CALLAZA_p_Nast. sTCN and sTPN choose how item
        // names are read, sJCD and U_CALLAZA_MOD choose the FM mode, and sSKRN and sSKRNC start
        // the summary row text.
        string sTCN = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_TCN"].ToString();
        string sTPN = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_TPN"].ToString();
        string sJCD = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_JCD"].ToString();
        string sSKRN = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_SKRN"].ToString();
        string sSKRNC = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_SKRNC"].ToString();
        // dSKRH and iSKRV are parsed from text settings. iSKRV only matters when it lies between 1
        // and 64. dSKRH is passed only to the reader of item lines.
        decimal dSKRH = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_LCH"].ToString());
        int iSKRV = CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_LCV"].ToString());
        // bSKRD decides, in the second branch only, whether lines are copied one by one or
        // replaced by one summary row.
        bool bSKRD = callaza_i_clsSAPFORM.CALLAZA_p_SKRD;
        // PLUSMINUS and PLAT456 start false and are set from the settings only inside the
        // branches.
        bool PLUSMINUS = false;
        bool PLAT456 = false;
        string sQueryComponents = "";
        string sQueryAssemblies = "";
        string sPokladnik = "";
        // iParagonId stays 0 unless a branch gets as far as asking for the next receipt number.
        int iParagonId = 0;
        string sObjType;
        string sDocEntry;
        string sDocNum;
        string sSeriesName;

        // Form type, UID, mode and ICT flag come from the shared info for register
        // CALLAZA_p_LCisPokl. An empty type or UID means no sales document was handed over. The
        // method then stops with an exception before it reads the sales form.
        CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDFormValues(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, out callaza_i_sFormTypeEx, out callaza_i_sFormUID, out _sFormMode, out callaza_i_sIsICT);
        if (callaza_i_sFormTypeEx == "" || callaza_i_sFormUID == "") throw new Exception("Neznámy predajný doklad");
        
        // Povodny predajny formular
        SAPbouiCOM.Form sboFormHD = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(callaza_i_sFormUID);

        // The status bar warning joins the localized load message with the text from
        // CALLAZA_m_GetFormInfo.
        CALLAZA_p_AddOn.CALLAZA_p_Message = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_01") + CALLAZA_m_GetFormInfo();
        CALLAZA_p_AddOn.CALLAZA_m_SetStatusBarMessage(callaza_i_sFormName, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);

        // Vytvorenie datatable pre mapovanie sap polozky na fiskalne
        callaza_i_dtData = new System.Data.DataTable();
        callaza_i_dtData.Columns.Add("TYPR", System.Type.GetType("System.String")); // V/S-slovne,T-tlac,A-sucet po sadzbe,R-riadok v doklade,P-dodatocne naklady,Z-zaloha
        // The text columns hold the description, the VAT code and the account; the decimal columns
        // hold the quantity, two unit prices, the VAT rate and two sums. The rounding row further
        // down shows the convention: the quantity carries the sign, the sums keep the sign, and
        // the unit prices take the absolute value.
        callaza_i_dtData.Columns.Add("U_CALLAZA_DSCR", System.Type.GetType("System.String"));
        callaza_i_dtData.Columns.Add("U_CALLAZA_QNTY", System.Type.GetType("System.Decimal"));
        callaza_i_dtData.Columns.Add("U_CALLAZA_UPR", System.Type.GetType("System.Decimal"));
        callaza_i_dtData.Columns.Add("U_CALLAZA_UPRV", System.Type.GetType("System.Decimal"));
        callaza_i_dtData.Columns.Add("U_CALLAZA_VATT", System.Type.GetType("System.Decimal"));
        callaza_i_dtData.Columns.Add("U_CALLAZA_SS", System.Type.GetType("System.Decimal"));
        callaza_i_dtData.Columns.Add("U_CALLAZA_SSV", System.Type.GetType("System.Decimal"));
        callaza_i_dtData.Columns.Add("U_CALLAZA_KDPH", System.Type.GetType("System.String"));
        callaza_i_dtData.Columns.Add("U_CALLAZA_UCET", System.Type.GetType("System.String"));

        // Object type, DocEntry, number and series are read from the shared info for this form
        // type. The first branch may replace them with a database lookup.
        CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValues(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx,
                                                        out sObjType, out sDocEntry, out sDocNum, out sSeriesName);
        // The cancellation flag is cleared on every load, so a value set earlier does not carry
        // over into this receipt.
        CALLAZA_p_AddOn.CALLAZA_p_paragonZrusenie = false;
        // This payment form's UID is written into the shared info under FDPRGM_FormUID, so code
        // that reads that entry finds this form.
        CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_FormUID, this.CALLAZA_p_SboForm.UniqueID);
        // The stored OK click count is read back. Each branch adds one to it and stores it again,
        // but only after its try block ends without an exception.
        callaza_i_iPocetKliknutiOK = (int)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.PocetKliknutiOK);
        // Outside add mode the cashier is derived from sales form item 222 through
        // CALLAZA_m_VratVystavitela. In add mode the value kept in the shared info is used
        // instead.
        if (sboFormHD.Mode != BoFormMode.fm_ADD_MODE)
            sPokladnik = CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(false, CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(sboFormHD, "222").ToString());
        else
            sPokladnik = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Pokladnik).ToString(); // 20191013

        // The currency list is passed to the line readers and to CALLAZA_m_OdstranKodMeny, so
        // currency codes can be stripped from displayed amounts before they are parsed.
        ArrayList siCurrency = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetCurrencies();

        string sTableHD = "";
        string sTableLN = "";
        // The sales form type picks the header table and the line table. Types 133, 60090 and
        // 60091 all map to OINV and INV1. The line table name also yields the two further data
        // source names below.
        switch (sboFormHD.TypeEx)
        {
            case "133":
            // 2019-09-26
            case "60090":
            case "60091":
                sTableHD = "OINV";
                sTableLN = "INV1";
                break;
            case "179":
                sTableHD = "ORIN";
                sTableLN = "RIN1";
                break;
            // DP
            case "65308":
                sTableHD = "ODPI";
                sTableLN = "DPI1";
                break;
            case "140":
                sTableHD = "ODLN";
                sTableLN = "DLN1";
                break;
            case "180":
                sTableHD = "ORDN";
                sTableLN = "RDN1";
                break;
        }

        // All three data sources belong to the sales form itself, so they give the values that
        // form currently holds.
        DBDataSource sboDsHD = sboFormHD.DataSources.DBDataSources.Item(sTableHD);
        // Replacing 1 in the line table name gives the other source names: INV1 becomes INV3 here
        // and INV11 on the next line. sboDsEX feeds the freight rows and sboDsFO feeds the down
        // payment rows.
        DBDataSource sboDsEX = sboFormHD.DataSources.DBDataSources.Item(sTableLN.Replace("1", "3"));
        DBDataSource sboDsFO = sboFormHD.DataSources.DBDataSources.Item(sTableLN.Replace("1", "11"));

	    // These header values start empty or at zero and are filled inside a branch.
	    // sDiscountDirection is never given any value other than empty in this method.
	    string sDocType = "";
        string sDocCur = "";
        string sTaxDate = "";
        decimal dDiscPrcnt = 0;
        decimal dDiscSum = 0;
        string sDiscountDirection = "";
        decimal dDpmAmnt = 0;
        decimal dTotalExpns = 0;
        decimal dRoundDiff = 0;
        decimal dVatSum = 0;
        decimal dDpmSign = 0;
        decimal dSumaBezDPHX = 0;
        decimal dDocTotalX = 0;
        decimal dSumaNaUhraduX = 0;
        decimal dHalieroveVyrovnanieX = 0;
        // dSumaDPH1 to dSumaDPH5 and dZAU0 to dZAU5 are filled only by CALLAZA_m_ProcessDocLines.
        // They are stored under the SumaDPH and SumaZakl entries of the shared info.
        decimal dSumaDPH1 = 0;
        decimal dSumaDPH2 = 0;
        decimal dSumaDPH3 = 0;
        decimal dSumaDPH4 = 0;
        decimal dSumaDPH5 = 0;
        decimal dZAU0 = 0;
        decimal dZAU1 = 0;
        decimal dZAU2 = 0;
        decimal dZAU3 = 0;
        decimal dZAU4 = 0;
        decimal dZAU5 = 0;

        string sQueryRow = "";
        // With sTCN F, the foreign name is used; when it is null or empty, the item name is used,
        // and when that is empty too, the item code. With T, the translation function is called
        // with the sTPN setting. Any other value leaves sQueryComponents empty.
        if (sTCN == "F")
            sQueryComponents = "CASE WHEN ISNULL(FrgnName,'')='' THEN CASE WHEN ISNULL(ItemName,'')='' THEN ItemCode ELSE ItemName END ELSE FrgnName END ItemName";
        else if (sTCN == "T")
            sQueryComponents = "dbo.fn_CALLAZA_XX_Translate (" + sTPN + ",'OITM','ItemName',ItemCode, ItemName) ItemName";

        // An iSKRV from 1 to 64 selects the fixed QryGroup expression. Outside that range a
        // literal N is selected as QryGroup, but only when a name expression exists. With neither
        // part, no item query is built.
        if (iSKRV >= 1 && iSKRV <= 64)
            sQueryAssemblies = "QryGroupdfx_parameter2 QryGroup".Replace("callaza_parameter2", iSKRV.ToString());
        else if (sQueryComponents != "")
            sQueryAssemblies = "'N' QryGroup";

        // The item query is built only when at least one extra column is wanted. The
        // callaza_parameter1 placeholder is filled later with the document's item codes.
        if (sQueryComponents != "" || sQueryAssemblies != "")
        {
            // With sTCN F and iSKRV 0 this yields SELECT ItemCode, the foreign-name expression and
            // 'N' QryGroup FROM OITM WHERE ItemCode IN (callaza_parameter1). A comma is added only
            // before a part that is not empty.
            sQueryRow = "SELECT ItemCode";
            sQueryRow += (sQueryComponents == "" ? "" : ",") + sQueryComponents;
            sQueryRow += (sQueryAssemblies == "" ? "" : ",") + sQueryAssemblies;
            sQueryRow += " FROM OITM WHERE ItemCode IN (callaza_parameter1)";
        }
        string sMOD = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_MOD"].ToString();
        // U_CALLAZA_MOD C together with sJCD Y is changed to A, so this pair is read as AY and
        // gives mode 3.
        if (sJCD == "Y" && sMOD == "C") sMOD = "A";
        // CN gives mode 1, AN gives mode 2 and AY gives mode 3. Any other combination leaves
        // callaza_i_iFMMode as it was.
        switch (sMOD + sJCD)
        {
            case "CN":
                callaza_i_iFMMode = 1;
                break;
            case "AN":
                callaza_i_iFMMode = 2;
                break;
            case "AY":
                callaza_i_iFMMode = 3;
                break;
        }


            
        // alHlasky holds the column layout for one reader call at a time. sItemLine only receives
        // each array as it is added.
        ArrayList alHlasky = new ArrayList();
        string[] sItemLine = new string[6];

        // The first branch runs when the add of the sales document was confirmed. The flag is
        // cleared at once, so the next load of this form takes the second branch.
        if (callaza_i_clsSAPFORM.CALLAZA_p_HDAddConfirmed)
        {
            // eKasa test runs are marked in the title of the payment form.
            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa && CALLAZA_p_AddOn.CALLAZA_p_Test) CALLAZA_p_SboForm.Title += "  !!! TEST !!!";
            callaza_i_clsSAPFORM.CALLAZA_p_HDAddConfirmed = false;
            // HDAddPass is set before any other work, so it stays true even when the steps below
            // throw.
            callaza_i_clsSAPFORM.CALLAZA_p_HDAddPass = true;
            
            try
            {
                // When the document is not yet marked as existing, its DocEntry, number and series
                // are looked up in the header table. The lookup key is the register number, a
                // colon and the object type; for register 3 and object type 13 the key is 3:13.
                if (!callaza_i_clsSAPFORM.CALLAZA_p_HDzExistDokl)
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_GetRecordIdByUserRef(sTableHD, CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ":" + sObjType, out sDocEntry, out sDocNum, out sSeriesName);

                    // The sales form is brought to the front and sent Ctrl+F. Its items 8 and 88
                    // then get the number and series just found, and its item 1 is clicked. After
                    // that, the payment form is selected again.
                    sboFormHD.Select();
                    CALLAZA_p_AddOn.CALLAZA_p_SboApplication.SendKeys("^F");

                    // Doplnenie čísla dokladu a série do hlavného dokladu
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(sboFormHD, "8", sDocNum);
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(sboFormHD, "88", sSeriesName);

                    // Ulozit a vytlacit doklad haldaneho dokladu
                    sboFormHD.Items.Item("1").Click(BoCellClickType.ct_Regular);
                    CALLAZA_p_SboForm.Select();
                    // From here on this form treats the document as existing.
                    callaza_i_bHDzExistDokl = true;
                }
                else
                    sDocEntry = CALLAZA_p_Bussiness.CALLAZA_m_GetRecordIdByFormValues(sTableHD, sDocNum, sSeriesName);

                // Without a DocEntry there is no document to build a receipt from. Loading stops
                // with an exception, which the catch below rethrows.
                if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(sDocEntry)) throw new Exception("Nenašiel sa predajný doklad");
                // The header values are stored back with form mode A for add mode and X for any
                // other mode. Later readers of the shared info therefore see the resolved
                // DocEntry.
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValues(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx,
                                                                callaza_i_sFormUID,
                                                                (sboFormHD.Mode == BoFormMode.fm_ADD_MODE ? "A" : "X"),
                                                                sObjType, sDocEntry, sDocNum, sSeriesName, callaza_i_sIsICT);

                // DocType,DocCur,VatDate,DiscPrcnt,DiscSum,DpmAmnt,TotalExpns,RoundDif
                // 2013-01-17 modifikacia DPM
                sDocType = sboDsHD.GetValue("DocType", 0).Trim();
                // Header values come from row 0 of the header data source and are trimmed. Amounts
                // go through CALLAZA_m_ParseDecimal.
                sDocCur = sboDsHD.GetValue("DocCur", 0).Trim();
                sTaxDate = sboDsHD.GetValue("VatDate", 0).Trim();
                dDiscPrcnt = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("DiscPrcnt", 0).Trim());
                dDiscSum = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("DiscSum", 0).Trim());
                dDpmAmnt = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("DpmAmnt", 0).Trim());
                dTotalExpns = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("TotalExpns", 0).Trim());
                dRoundDiff = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("RoundDif", 0).Trim());
                dVatSum = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("VatSum", 0).Trim());
                // The total before VAT is taken from sales form item 22 as displayed text. The
                // currency code is removed, and the number is converted from SAP notation to SQL
                // notation before parsing. Unlike the reads of items 33 and 31 in the second
                // branch, this call gets no currency list.
                dSumaBezDPHX = CALLAZA_m_ParseDecimal(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(sboFormHD, "22").ToString())));
                dDocTotalX = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("DocTotal", 0).Trim());
                // An empty VAT date is replaced by the current date in SQL form, because the VAT
                // rate entries of the item layouts below pass sTaxDate on.
                if (sTaxDate == "") sTaxDate = CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(false); //20170915
                // Zaloha
                if (sboFormHD.TypeEx == "65308") dDpmAmnt = 0;
                // The sign is taken before the negation below: a negative DpmAmnt gives 1, and
                // zero or a positive amount gives -1. For example, DpmAmnt 50 gives dDpmSign -1,
                // and then dDpmAmnt becomes -50.
                dDpmSign = dDpmAmnt < 0 ? 1 : -1;

                // Discount sum, discount percent and down payment are negated, and are stored in
                // the shared info with the opposite sign. The discount readers get them negated
                // once more, so with the document's own sign. DiscSum 10 becomes -10 here and is
                // passed as 10 to CALLAZA_m_GetInfoForFMFromMtxR.
                dDiscSum *= -1;
                dDiscPrcnt *= -1;
                dDpmAmnt *= -1;


                // 2022-04-08
                PLUSMINUS = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLMI"].ToString() == "Y";

                // The parameter table is rebuilt from scratch before CALLAZA_m_MincovkaEURInit
                // receives it by ref. PLAT456X is false for form types 179 and 180 and true for
                // every other sales form.
                callaza_i_htParamGET.Clear();
                callaza_i_htParamGET.Add("KEY", "");
                callaza_i_htParamGET.Add("PLMI", PLUSMINUS);
                callaza_i_htParamGET.Add("PLAT456", true);
                callaza_i_htParamGET.Add("PLAT456X", (sboFormHD.TypeEx != "179" && sboFormHD.TypeEx != "180"));
                callaza_i_htParamGET.Add("CALLAZA_EP420SX", 0);
                callaza_i_htParamGET.Add("MINCOVKA", "N");
                CALLAZA_p_Bussiness.CALLAZA_m_MincovkaEURInit(ref callaza_i_htParamGET);

                // Before the lines are processed, the amount due equals DocTotal. The penny
                // difference is therefore 0, cash gets the full total and card gets nothing. These
                // values are replaced after CALLAZA_m_ProcessDocLines.
                callaza_i_dDocTotal = dDocTotalX;
                callaza_i_dSumaBezDPH = dSumaBezDPHX;
                callaza_i_dSumaSDPH = dDocTotalX;
                callaza_i_sKodMeny = sDocCur;
                callaza_i_dSumaNaUhradu = callaza_i_dSumaSDPH;
                _dSumaNaUhraduX = callaza_i_dSumaNaUhradu;
                callaza_i_dHalieroveVyrovnanie = callaza_i_dSumaNaUhradu - callaza_i_dSumaSDPH;

                CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = callaza_i_dSumaNaUhradu;
                CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = 0;

                // Item master data is fetched only for item documents, type I, and only when a
                // name or QryGroup column was requested. This loop reads matrix 38, the matrix
                // used for item documents.
                if (sQueryRow != "" && sDocType == "I")
                {
                    string sIN = "";
                    string sItemCode;
                    Matrix sboMatris = (Matrix)sboFormHD.Items.Item("38").Specific;
                    Cells oCells1 = sboMatris.Columns.Item("1").Cells;
                    // Matrix rows are numbered from 1, so the loop runs from 1 to RowCount. Empty
                    // item codes, such as a blank last row, are skipped.
                    for (int i = 1; i <= sboMatris.RowCount; i++)
                    {
                        sItemCode = ((EditText)oCells1.Item(i).Specific).String;
                        // Each code becomes an N-prefixed Unicode literal with its single quotes
                        // doubled. For example, A'B is added as N'A''B', followed by a comma.
                        if (sItemCode != "") sIN += "N'" + sItemCode.Replace("'", "''") + "',";
                    }
                    // The trailing comma is dropped, so codes X1 and X2 give N'X1',N'X2', which
                    // replaces the placeholder in the IN list.
                    sIN = sIN.Substring(0, sIN.Length - 1);
                    sQueryRow = sQueryRow.Replace("callaza_parameter1", sIN);
                    // A direct SQL connection is used when one exists; otherwise the query runs
                    // through CALLAZA_m_GetDataTable. The finally block releases the table.
                    if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                        callaza_i_dtOITM = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(sQueryRow);
                    else
                        callaza_i_dtOITM = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sQueryRow);
                }

                // Before every reader call, alHlasky is cleared and refilled with the layout of
                // one kind of row. Each entry names a ColN column, the callaza_i_dtData column it
                // fills, source ids on the sales form, and further fields that the reader
                // interprets.
                alHlasky.Clear();
                
                // Service documents, type S, are read from matrix 39 and all other types from
                // matrix 38. The TYPR entry carries T here, R in the discount layouts, P in the
                // freight layouts and Z in the down payment layout.
                if (sDocType == "S")
                {
                    alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "T", "", ""});
                    alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "1", "", "VO", "Služba", "", ""});
                    alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "", "", "V", "1", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "10", "", "", "", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "12", "", "F", "", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "187", "", "F", "", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "8", "", "T", "", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "11", "", "T", "", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "57", "C", "", "", "", ""});
                    alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "2", "", "", "", "", ""});
                    // The boolean argument is true only when sTCN is Y, a value distinct from the
                    // F and T used for the item query. Service lines get 0 where item lines get
                    // dSKRH.
                    CALLAZA_m_GetInfoForFMFromMtxT(ref sboFormHD, "39", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency, sTCN == "Y", 0);
                }
                else
                {
                    alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "T", "", ""});
                    // Without a name expression, the description comes from sales matrix column 3
                    // with the SO flag. With one, it comes from column 1 with the SD flag, while
                    // callaza_i_dtOITM holds the item query result.
                    if (sQueryComponents == "")
                        alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "3", "", "SO", "", "1", ""});
                    else
                        alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "1", "", "SD", "", "", ""});
                    // When a QryGroup column exists, the quantity entry also lists column 1 and
                    // the SD flag next to 212.
                    if (sQueryAssemblies == "")
                        alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "11", "", "", "", "212", "N"});
                    else
                        alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "11", "", "SD", "", "1;212", "N"});
                    // The VAT rate entry receives sTaxDate, which is why an empty VAT date was
                    // replaced by today above.
                    alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "18", "C", "SD", sTaxDate, "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "21", "", "F", "39", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "288", "", "F", "39", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "17", "", "T", "39", "212", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "20", "", "T", "39", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "18", "C", "", "", "", ""});
                    alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "29", "", "", "", "", ""});
                    CALLAZA_m_GetInfoForFMFromMtxT(ref sboFormHD, "38", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency, sTCN == "Y", dSKRH);
                }
                alHlasky.Clear();

                // A discount row is read only when the header has a discount percent or a discount
                // sum. The reader gets both back with the document's sign, so 10 percent arrives
                // as 10.
                if (dDiscPrcnt != 0 || dDiscSum != 0)
                {
                    if (sDocType == "S")
                    {
                        alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "R", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "1", "", "VO", "Služba", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "12", "", "VS", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "10", "", "", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "12", "", "F*", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "187", "", "F--", "12", "32", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "8", "", "X", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "11", "", "X", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "57", "C", "", "", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "2", "", "", "", "", ""});
                        // Service discounts read matrix 39 with sum column 12, while item
                        // discounts read matrix 38 with column 21.
                        CALLAZA_m_GetInfoForFMFromMtxR(ref sboFormHD, "39", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency, -dDiscPrcnt, -dDiscSum, sTCN == "Y");
                    }
                    else
                    {
                        alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "R", "", ""});
                        if (sQueryComponents == "")
                            alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "3", "", "SO", "", "1", ""});
                        else
                            alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "1", "", "SD", "", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "21", "", "VS", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "18", "C", "SD", sTaxDate, "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "21", "", "F*", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "288", "", "F--", "21", "82", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "17", "", "X", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "20", "", "X", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "18", "C", "", "", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "29", "", "", "", "", ""});
                        CALLAZA_m_GetInfoForFMFromMtxR(ref sboFormHD, "38", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency, -dDiscPrcnt, -dDiscSum, sTCN == "Y");
                    }
                }
                // The list is emptied after each reader call because the next block fills a
                // different layout.
                alHlasky.Clear();
                
                // When TotalExpns is not zero, freight is read from three slots of the sales
                // matrix here, and then again from the freight data source in the next block. Each
                // call adds its own rows.
                if (dTotalExpns != 0)
                {
                    if (sDocType == "S")
                    {
                        alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "P", "", ""});
                        // Semicolon lists are matched by position: the first freight slot uses
                        // description column 58 and sum column 59, the second 62 and 63, and the
                        // third 66 and 67.
                        alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "58;62;66", "C", "SD", "", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "59;63;67", "", "VS", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "71;77;88", "", "", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "59;63;67", "", "F", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "59;63;67", "", "F+", "", "72;78;89", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "59;63;67", "", "F", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "59;63;67", "", "F+", "", "72;78;89", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "70;76;82", "C", "", "", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "58;62;66", "C", "SD", "", "", ""});
                        // CALLAZA_m_GetInfoForFMFromMtxP also receives the sum ids and the flag F
                        // as separate arguments, besides the layout.
                        CALLAZA_m_GetInfoForFMFromMtxP(ref sboFormHD, "39", "59;63;67", "F", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency);
                    }
                    else
                    {
                        alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "P", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "111;115;119", "C", "SD", "", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "112;116;120", "", "VS", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "128;134;151", "", "", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "112;116;120", "", "F", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "112;116;120", "", "F+", "", "129;135;152", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "112;116;120", "", "F", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "112;116;120", "", "F+", "", "129;135;152", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "127;133;145", "C", "", "", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "111;115;119", "C", "SD", "", "", ""});
                        // Item documents use the same structure with their own column triples,
                        // starting at 111 and 112.
                        CALLAZA_m_GetInfoForFMFromMtxP(ref sboFormHD, "38", "112;116;120", "F", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency);
                    }
                }
                alHlasky.Clear();

                if (dTotalExpns != 0)
                {
                    // The freight data source layout names database fields, such as LineTotal,
                    // VatPrcnt, VatSum, VatGroup and ExpnsCode, instead of column ids. The two +
                    // entries carry VatSum in their seventh field.
                    alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "P", "", ""});
                    alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "ExpnsCode", "", "SD", "", "", ""});
                    alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "LineTotal", "", "VS", "", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "VatPrcnt", "", "", "", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "LineTotal", "", "", "", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "LineTotal", "", "+", "", "VatSum", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "LineTotal", "", "", "", "", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "LineTotal", "", "+", "", "VatSum", "N"});
                    alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "VatGroup", "", "", "", "", ""});
                    alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "ExpnsCode", "", "SD", "", "", ""});
                    // The last argument is 1 here, while the down payment call in the second
                    // branch passes dDpmSign in the same place.
                    CALLAZA_m_GetInfoForFMFromDBDS(ref sboDsEX, "LineTotal", "D", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, 1);
                }

                // A nonzero rounding difference becomes one row built directly, with VAT rate 0
                // and account CALLAZA_p_UctKonHV. For RoundDif -0.02 the row has quantity -1, both
                // sums -0.02 and both unit prices 0.02.
                if (dRoundDiff != 0)
                {
                    DataRow drRow = callaza_i_dtData.NewRow();
                    drRow["TYPR"] = "V";
                    drRow["U_CALLAZA_DSCR"] = "Zaokrúhlenie";
                    drRow["U_CALLAZA_QNTY"] = (dRoundDiff < 0 ? -1 : 1);
                    drRow["U_CALLAZA_VATT"] = 0;
                    drRow["U_CALLAZA_SS"] = dRoundDiff;
                    drRow["U_CALLAZA_SSV"] = dRoundDiff;
                    drRow["U_CALLAZA_UPR"] = Math.Abs(dRoundDiff);
                    drRow["U_CALLAZA_UPRV"] = Math.Abs(dRoundDiff);
                    drRow["U_CALLAZA_KDPH"] = "";
                    drRow["U_CALLAZA_UCET"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonHV;
                    callaza_i_dtData.Rows.Add(drRow);
                }

                // CALLAZA_m_ProcessDocLines turns the collected rows into the returned table dt,
                // using the FM mode and the form type. It also gives the amount due, a penny
                // difference, VAT sums for five rates and bases for six.
                System.Data.DataTable dt = CALLAZA_p_Bussiness.CALLAZA_m_ProcessDocLines(callaza_i_iFMMode, sboFormHD.TypeEx, callaza_i_dtData,
                                                           out dSumaNaUhraduX, out dHalieroveVyrovnanieX,
                                                           out dSumaDPH1, out dSumaDPH2, out dSumaDPH3, out dSumaDPH4,
                                                           out dZAU0, out dZAU1, out dZAU2, out dZAU3, out dZAU4,
                                                           out dSumaDPH5, out dZAU5);

                // For CZK the amount due is rounded to callaza_i_iFMRoundingSum decimals, which
                // the CZK check at the top set to 0; 123.46 becomes 123. Other currencies keep the
                // amount from CALLAZA_m_ProcessDocLines as it is.
                if (FiskalnyModul.CALLAZA_Mng_FM.MenaBlocku == "CZK")
                    callaza_i_dSumaNaUhradu = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(dSumaNaUhraduX, callaza_i_iFMRoundingSum);
                else
                    callaza_i_dSumaNaUhradu = dSumaNaUhraduX;

                _dSumaNaUhraduX = callaza_i_dSumaNaUhradu;
                // The penny difference is the final amount due minus DocTotal. With the CZK
                // example and DocTotal 123.46, it is -0.46.
                callaza_i_dHalieroveVyrovnanie = callaza_i_dSumaNaUhradu - callaza_i_dSumaSDPH;
                CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = callaza_i_dSumaNaUhradu;

                // The next receipt number for this register is taken only after the amounts are
                // known. It is stored as ParagonID.
                iParagonId = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_DalsieCisloBlockuzFM(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);

                // The payment fields show the currency, the amount due in ESUMC and ECASH, the
                // card amount set to 0 above, and 0 change. Amounts go through
                // CALLAZA_m_ConvertNumberSqlToSap.
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECURR", callaza_i_sKodMeny);
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESUMC", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_i_dSumaNaUhradu.ToString()));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESUMK", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard.ToString()));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECASH", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_i_dSumaNaUhradu.ToString()));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EBACK", "0");

                // When card payment is allowed, the card sum and card number fields are enabled.
                // Otherwise the cash field is clicked and both card fields are disabled.
                if (CALLAZA_p_AddOn.CALLAZA_p_PouziKartu)
                { 
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ESUMK").Enabled = true;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ECNUM").Enabled = true;
                }
                else
                {
                    CALLAZA_p_Items["CALLAZA_ECASH"].CALLAZA_m_Click();
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ESUMK").Enabled = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ECNUM").Enabled = false;
                }

                // The footer is built from the sales form and stored with the other values.
                string sFooter = CALLAZA_p_Bussiness.CALLAZA_m_PrepareFooter(ref sboFormHD);
                
                // Every value below goes into the shared info, keyed by register number and form
                // type. RabatSuma, RabatPerc and Zaloha get the negated values, and RabatSmer gets
                // the empty direction.
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaBezDPH, callaza_i_dSumaBezDPH);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH, dVatSum);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaSDPH, callaza_i_dSumaSDPH);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.RabatSuma, dDiscSum);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.RabatPerc, dDiscPrcnt);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.RabatSmer, sDiscountDirection);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.DodVyd, dTotalExpns);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Zaloha, dDpmAmnt);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.DocTotal, callaza_i_dDocTotal);
                // DocTotal_HIDE stores the raw value of sales form item 29 without parsing, next
                // to the parsed DocTotal.
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.DocTotal_HIDE, CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(sboFormHD, "29"));
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu, callaza_i_dSumaNaUhradu);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.HalieroveVyrovnanie, callaza_i_dHalieroveVyrovnanie);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.ZaokruhlovaciRozdiel, dRoundDiff);
                // This method does not set callaza_i_dHotovost or callaza_i_dVydane, so whatever
                // they hold is stored. The card variants are stored as 0.
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Hotovost, callaza_i_dHotovost);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.HotovostK, 0m);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Vydane, callaza_i_dVydane);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.VydaneK, 0m);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.KodMeny, callaza_i_sKodMeny);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Pokladnik, sPokladnik);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.ParagonID, iParagonId);
                // RowsData holds the table returned by CALLAZA_m_ProcessDocLines, not
                // callaza_i_dtData itself.
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.RowsData, dt);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl0, dZAU0);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl1, dZAU1);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl2, dZAU2);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl3, dZAU3);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl4, dZAU4);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl5, dZAU5);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH1, dSumaDPH1);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH2, dSumaDPH2);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH3, dSumaDPH3);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH4, dSumaDPH4);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH5, dSumaDPH5);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.FMMode, callaza_i_iFMMode);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_Footer, sFooter);

                // Presunie sa fokus na formulár platby
                if (!this.CALLAZA_p_SboForm.Selected)
                    this.CALLAZA_p_SboForm.Select();

                // Focus moves to the card sum when cards are used, and to the cash field
                // otherwise.
                if (CALLAZA_p_AddOn.CALLAZA_p_PouziKartu)
                    this.CALLAZA_p_SboForm.ActiveItem = ("CALLAZA_ESUMK");
                else
                    this.CALLAZA_p_SboForm.ActiveItem = ("CALLAZA_ECASH");

                // Acceptance is flagged only here, at the end of a first branch that did not
                // throw. The second branch never sets it.
                callaza_i_bHDAddAccepted = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The item query table is released whether the branch finished or threw.
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_i_dtOITM);
            }
            // The click count goes up only when the try block finished, since a thrown exception
            // leaves the method before this line.
            callaza_i_iPocetKliknutiOK += 1;
            CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.PocetKliknutiOK, callaza_i_iPocetKliknutiOK);
        }
        else
        {
            try
            {
                // 2022-04-08
                PLUSMINUS = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLMI"].ToString() == "Y";
                PLAT456 = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_SKRE"].ToString() == "Y";
                // The parameter table is built as in the first branch, before the header is read.
                callaza_i_htParamGET.Clear();
                callaza_i_htParamGET.Add("KEY", "");
                callaza_i_htParamGET.Add("PLMI", PLUSMINUS);
                callaza_i_htParamGET.Add("PLAT456", true);
                callaza_i_htParamGET.Add("PLAT456X", (sboFormHD.TypeEx != "179" && sboFormHD.TypeEx != "180"));
                callaza_i_htParamGET.Add("CALLAZA_EP420SX", 0);
                callaza_i_htParamGET.Add("MINCOVKA", "N");
                CALLAZA_p_Bussiness.CALLAZA_m_MincovkaEURInit(ref callaza_i_htParamGET);
                // DocType,DocCur,VatDate,DiscPrcnt,DiscSum,DpmAmnt,TotalExpns,RoundDif
                // 2013-01-17 modifikacia DPM
                sDocType = sboDsHD.GetValue("DocType", 0).Trim();
                // The header is read as in the first branch. This branch skips the DocEntry lookup
                // and keeps the values taken from the shared info.
                sDocCur = sboDsHD.GetValue("DocCur", 0).Trim();
                sTaxDate = sboDsHD.GetValue("VatDate", 0).Trim();
                dDiscPrcnt = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("DiscPrcnt", 0).Trim());
                dDiscSum = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("DiscSum", 0).Trim());
                dDpmAmnt = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("DpmAmnt", 0).Trim());
                dTotalExpns = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("TotalExpns", 0).Trim());
                dRoundDiff = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("RoundDif", 0).Trim());
                dVatSum = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("VatSum", 0).Trim());
                dSumaBezDPHX = CALLAZA_m_ParseDecimal(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(sboFormHD, "22").ToString())));
                dDocTotalX = CALLAZA_m_ParseDecimal(sboDsHD.GetValue("DocTotal", 0).Trim());
                if (sTaxDate == "") sTaxDate = CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(false); //20170915
	            // Zaloha
                if (sboFormHD.TypeEx == "65308") dDpmAmnt = 0;
                // The same sign rule applies as in the first branch. Here dDpmSign is later passed
                // to the down payment reader.
                dDpmSign = dDpmAmnt < 0 ? 1 : -1;

                // Znamienka danych premennych sa zamenia
                dDiscSum *= -1;
                dDiscPrcnt *= -1;
                dDpmAmnt *= -1;

                callaza_i_dDocTotal = dDocTotalX;
                callaza_i_dSumaBezDPH = dSumaBezDPHX;
                callaza_i_dSumaSDPH = dDocTotalX;
                callaza_i_sKodMeny = sDocCur;
                callaza_i_dSumaNaUhradu = callaza_i_dSumaSDPH;
                _dSumaNaUhraduX = callaza_i_dSumaNaUhradu;
                callaza_i_dHalieroveVyrovnanie = callaza_i_dSumaNaUhradu - callaza_i_dSumaSDPH;
                // The largest partial sum is read from sales form item 33, with the currency list,
                // so the code is stripped before conversion. It is used only when partial payment
                // is enabled.
                callaza_i_dPartialSumMax = CALLAZA_m_ParseDecimal(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(sboFormHD, "33").ToString(), siCurrency)));


                CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = callaza_i_dSumaNaUhradu;
                CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = 0;
                
                // Without bSKRD, every line is copied as in the first branch, and down payment
                // rows are added. With bSKRD, the whole document becomes one summary row.
                if (!bSKRD)
                {
                    // Item codes are gathered and queried as in the first branch. The table is
                    // released in this branch's finally block.
                    if (sQueryRow != "" && sDocType == "I")
                    {
                        string sIN = "";
                        string sItemCode;
                        Matrix sboMatris = (Matrix)sboFormHD.Items.Item("38").Specific;
                        Cells oCells1 = sboMatris.Columns.Item("1").Cells;
                        for (int i = 1; i <= sboMatris.RowCount; i++)
                        {
                            sItemCode = ((EditText)oCells1.Item(i).Specific).String;
                            if (sItemCode != "") sIN += "N'" + sItemCode.Replace("'", "''") + "',";
                        }
                        sIN = sIN.Substring(0, sIN.Length - 1);
                        sQueryRow = sQueryRow.Replace("callaza_parameter1", sIN);

                        if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                            callaza_i_dtOITM = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(sQueryRow);
                        else
                            callaza_i_dtOITM = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sQueryRow);
                    }

                    alHlasky.Clear();
                    if (sDocType == "S")
                    {
                        // The service layout is the same one the first branch uses for matrix 39.
                        alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "T", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "1", "", "VO", "Služba", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "", "", "V", "1", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "10", "", "", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "12", "", "F", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "187", "", "F", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "8", "", "T", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "11", "", "T", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "57", "C", "", "", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "2", "", "", "", "", ""});
                        CALLAZA_m_GetInfoForFMFromMtxT(ref sboFormHD, "39", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency, sTCN == "Y", 0);
                    }
                    else
                    {
                        // The item layout is the same one the first branch uses for matrix 38,
                        // including dSKRH.
                        alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "T", "", ""});
                        if (sQueryComponents == "")
                            alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "3", "", "SO", "", "1", ""});
                        else
                            alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "1", "", "SD", "", "", ""});
                        if (sQueryAssemblies == "")
                            alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "11", "", "", "", "212", "N"});
                        else
                            alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "11", "", "SD", "", "1;212", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "18", "C", "SD", sTaxDate, "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "21", "", "F", "39", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "288", "", "F", "39", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "17", "", "T", "39", "212", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "20", "", "T", "39", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "18", "C", "", "", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "29", "", "", "", "", ""});
                        CALLAZA_m_GetInfoForFMFromMtxT(ref sboFormHD, "38", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency, sTCN == "Y", dSKRH);

                    }
                    alHlasky.Clear();
                    // Discount rows follow the same rule as in the first branch: they are read
                    // only when a discount percent or sum is present.
                    if (dDiscPrcnt != 0 || dDiscSum != 0)
                    {
                        if (sDocType == "S")
                        {
                            alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "R", "", ""});
                            alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "1", "", "VO", "Služba", "", ""});
                            alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "12", "", "VS", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "10", "", "", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "12", "", "F*", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "187", "", "F--", "12", "32", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "8", "", "X", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "11", "", "X", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "57", "C", "", "", "", ""});
                            alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "2", "", "", "", "", ""});
                            CALLAZA_m_GetInfoForFMFromMtxR(ref sboFormHD, "39", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency, -dDiscPrcnt, -dDiscSum, sTCN == "Y");
                        }
                        else
                        {
                            alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "R", "", ""});
                            if (sQueryComponents == "")
                                alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "3", "", "SO", "", "1", ""});
                            else
                                alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "1", "", "SD", "", "", ""});
                            alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "21", "", "VS", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "18", "C", "SD", sTaxDate, "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "21", "", "F*", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "288", "", "F--", "21", "82", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "17", "", "X", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "20", "", "X", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "18", "C", "", "", "", ""});
                            alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "29", "", "", "", "", ""});
                            CALLAZA_m_GetInfoForFMFromMtxR(ref sboFormHD, "38", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency, -dDiscPrcnt, -dDiscSum, sTCN == "Y");
                        }
                    }
                    alHlasky.Clear();
                    // Here both freight readers sit inside one check of TotalExpns, so the data
                    // source rows are read only together with the matrix rows.
                    if (dTotalExpns != 0)
                    {
                        if (sDocType == "S")
                        {
                            alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "P", "", ""});
                            alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "58;62;66", "C", "SD", "", "", ""});
                            alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "59;63;67", "", "VS", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "71;77;88", "", "", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "59;63;67", "", "F", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "59;63;67", "", "F+", "", "72;78;89", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "59;63;67", "", "F", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "59;63;67", "", "F+", "", "72;78;89", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "70;76;82", "C", "", "", "", ""});
                            alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "58;62;66", "C", "SD", "", "", ""});
                            CALLAZA_m_GetInfoForFMFromMtxP(ref sboFormHD, "39", "59;63;67", "F", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency);
                        }
                        else
                        {
                            alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "P", "", ""});
                            alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "111;115;119", "C", "SD", "", "", ""});
                            alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "112;116;120", "", "VS", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "128;134;151", "", "", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "112;116;120", "", "F", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "112;116;120", "", "F+", "", "129;135;152", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "112;116;120", "", "F", "", "", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "112;116;120", "", "F+", "", "129;135;152", "N"});
                            alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "127;133;145", "C", "", "", "", ""});
                            alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "111;115;119", "C", "SD", "", "", ""});
                            CALLAZA_m_GetInfoForFMFromMtxP(ref sboFormHD, "38", "112;116;120", "F", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, siCurrency);
                        }
                        // The freight data source is read with the same field layout and sign
                        // argument 1 as in the first branch.
                        alHlasky.Clear();
                        alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "P", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "ExpnsCode", "", "SD", "", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "LineTotal", "", "VS", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "VatPrcnt", "", "", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "LineTotal", "", "", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "LineTotal", "", "+", "", "VatSum", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "LineTotal", "", "", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "LineTotal", "", "+", "", "VatSum", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col9", "U_CALLAZA_KDPH", "VatGroup", "", "", "", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col10", "U_CALLAZA_UCET", "ExpnsCode", "", "SD", "", "", ""});
                        CALLAZA_m_GetInfoForFMFromDBDS(ref sboDsEX, "LineTotal", "D", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, 1);
                    }
                    alHlasky.Clear();
                    // Down payment rows are added only in this branch. The description entry
                    // carries the text Záloha with VatPrcnt, and dDpmSign is passed as the sign
                    // argument.
                    if (dDpmAmnt != 0)
                    {
                        alHlasky.Add(sItemLine = new string[] {"Col8", "TYPR", "", "", "V", "Z", "", ""});
                        alHlasky.Add(sItemLine = new string[] {"Col2", "U_CALLAZA_DSCR", "VatPrcnt", "", "VN", "Záloha ", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col5", "U_CALLAZA_QNTY", "LineTotal", "", "VS", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col6", "U_CALLAZA_VATT", "VatPrcnt", "", "", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col7", "U_CALLAZA_SS", "LineTotal", "", "", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col3", "U_CALLAZA_SSV", "LineTotal", "", "+", "", "VatSum", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col4", "U_CALLAZA_UPR", "LineTotal", "", "", "", "", "N"});
                        alHlasky.Add(sItemLine = new string[] {"Col1", "U_CALLAZA_UPRV", "LineTotal", "", "+", "", "VatSum", "N"});
                        CALLAZA_m_GetInfoForFMFromDBDS(ref sboDsFO, "LineTotal", "D", this.CALLAZA_p_SboForm, callaza_i_dtData, alHlasky, dDpmSign);
                    }
                    // The rounding row is built exactly as in the first branch.
                    if (dRoundDiff != 0)
                    {
                        DataRow drRow = callaza_i_dtData.NewRow();
                        drRow["TYPR"] = "V";
                        drRow["U_CALLAZA_DSCR"] = "Zaokrúhlenie";
                        drRow["U_CALLAZA_QNTY"] = (dRoundDiff < 0 ? -1 : 1);
                        drRow["U_CALLAZA_VATT"] = 0;
                        drRow["U_CALLAZA_SS"] = dRoundDiff;
                        drRow["U_CALLAZA_SSV"] = dRoundDiff;
                        drRow["U_CALLAZA_UPR"] = Math.Abs(dRoundDiff);
                        drRow["U_CALLAZA_UPRV"] = Math.Abs(dRoundDiff);
                        drRow["U_CALLAZA_KDPH"] = "";
                        drRow["U_CALLAZA_UCET"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonHV;
                        callaza_i_dtData.Rows.Add(drRow);
                    }
                }
                else
                {
                    // 20190124
                    if ((object)callaza_i_clsSAPFORM != null)
                    {
                        if (callaza_i_clsSAPFORM.CALLAZA_p_PartialPaymentEnabled)
                        {
                            // PaidToDate is read from sales form item 31 in the same way as item
                            // 33.
                            callaza_i_dPaidToDate = CALLAZA_m_ParseDecimal(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(sboFormHD, "31").ToString(), siCurrency)));
                            callaza_i_dSumaNaUhradu = callaza_i_dPartialSumMax;
                            _dSumaNaUhraduX = callaza_i_dSumaNaUhradu;
                            if (callaza_i_dSumaNaUhradu != callaza_i_dDocTotal)
                            {
                                callaza_i_bPartialPayment = true;
                                callaza_i_bPartialCompleted = (callaza_i_dSumaNaUhradu == (callaza_i_dDocTotal - callaza_i_dPaidToDate));
                                callaza_i_dPartialSum = callaza_i_dSumaNaUhradu;
                            }
                            // Cash defaults to the partial amount. The ESUMC field is enabled, so
                            // the amount in it can be edited.
                            CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = callaza_i_dSumaNaUhradu;
                            //Sumy uveditelné
                            base.CALLAZA_p_Items["CALLAZA_ESUMC"].CALLAZA_p_SboItem.Enabled = true;

                        }
                    }

                    // In summary mode, discount, freight, down payment, VAT, rounding and penny
                    // difference are set to zero, and both totals are set to the amount due. The
                    // stored values then describe only the single summary row.
                    sDiscountDirection = "";
                    dDiscPrcnt = 0;
                    dDiscSum = 0;
                    dTotalExpns = 0;
                    dDpmAmnt = 0;
                    dVatSum = 0;
                    callaza_i_dHalieroveVyrovnanie = 0;
                    dRoundDiff = 0;
                    callaza_i_dSumaBezDPH = callaza_i_dSumaNaUhradu;
                    callaza_i_dSumaSDPH = callaza_i_dSumaNaUhradu;

                    // Text riadku podľa typu dokladu
                    string sClovek = "";
                    // The setting key for the row text depends on the header table. OINV from form
                    // type 60090, or from 133 with the ICT flag Y, uses U_CALLAZA_TOP instead.
                    switch (sTableHD)
                    {
                        case "OINV": 
                            sClovek = "U_CALLAZA_TOF";
                        break;
                        case "ORIN": 
                            sClovek = "U_CALLAZA_TOFS";
                        break;
                        case "ODPI": 
                            sClovek = "U_CALLAZA_TZA";
                        break;
                        case "ODLN":
                            sClovek = "U_CALLAZA_TDO";
                        break;
                        case "ORDN":
                            sClovek = "U_CALLAZA_TDOS";
                        break;
                    }
                    if (sTableHD == "OINV")
                    {
                       if (callaza_i_sFormTypeEx == "60090" || (callaza_i_sFormTypeEx == "133" && callaza_i_sIsICT == "Y") )
                       {
                        sClovek = "U_CALLAZA_TOP";
                       }
                    }
                    // The key is replaced by the text of that setting. The row text is the partial
                    // prefix sSKRNC, or the normal prefix sSKRN, then a space and that text.
                    sClovek = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_p_Nast[sClovek].ToString();
                    string vysledok = "";
                    if (callaza_i_bPartialPayment)
                         vysledok = sSKRNC + " " + sClovek;
                    else
                         vysledok = sSKRN + " " + sClovek;


                    // The summary row has type T, VAT rate 0, both sums equal to the amount due,
                    // and unit prices equal to its absolute value. A negative amount gives
                    // quantity -1. No VAT code or account is set on it.
                    DataRow drRow = callaza_i_dtData.NewRow();
                    drRow["TYPR"] = "T";
                    drRow["U_CALLAZA_DSCR"] = vysledok;
                    drRow["U_CALLAZA_QNTY"] = (callaza_i_dSumaNaUhradu < 0 ? -1 : 1);
                    drRow["U_CALLAZA_VATT"] = 0;
                    drRow["U_CALLAZA_SS"] = callaza_i_dSumaNaUhradu;
                    drRow["U_CALLAZA_SSV"] = callaza_i_dSumaNaUhradu;
                    drRow["U_CALLAZA_UPR"] = Math.Abs(callaza_i_dSumaNaUhradu);
                    drRow["U_CALLAZA_UPRV"] = Math.Abs(callaza_i_dSumaNaUhradu);
                    callaza_i_dtData.Rows.Add(drRow);
                }
                // Both modes pass callaza_i_dtData to CALLAZA_m_ProcessDocLines to get the VAT
                // sums and bases.
                System.Data.DataTable dt = CALLAZA_p_Bussiness.CALLAZA_m_ProcessDocLines(callaza_i_iFMMode, sboFormHD.TypeEx, callaza_i_dtData,
                                                            out dSumaNaUhraduX, out dHalieroveVyrovnanieX,
                                                            out dSumaDPH1, out dSumaDPH2, out dSumaDPH3, out dSumaDPH4,
                                                            out dZAU0, out dZAU1, out dZAU2, out dZAU3, out dZAU4,
                                                            out dSumaDPH5, out dZAU5);

                // In line mode, the amount due is replaced only when the processed sum differs
                // from DocTotal, with CZK rounding as in the first branch; in EUR, a processed
                // 99.99 against 100 gives 99.99. In summary mode the amount set above stays, and
                // the penny difference stays 0.
                if (!bSKRD)
                {
                    if (dSumaNaUhraduX != dDocTotalX)
                    {
                        if (FiskalnyModul.CALLAZA_Mng_FM.MenaBlocku == "CZK")
                            callaza_i_dSumaNaUhradu = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(dSumaNaUhraduX, callaza_i_iFMRoundingSum);
                        else
                            callaza_i_dSumaNaUhradu = dSumaNaUhraduX;
                        _dSumaNaUhraduX = callaza_i_dSumaNaUhradu;
                    }
                    // The penny difference is the amount due minus the total with VAT, which
                    // equals DocTotal in line mode. When processing matched DocTotal, it is 0.
                    callaza_i_dHalieroveVyrovnanie = callaza_i_dSumaNaUhradu - callaza_i_dSumaSDPH;
                    CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = callaza_i_dSumaNaUhradu;
                }
                // As in the first branch, the receipt number is asked for only after the amounts
                // are final.
                iParagonId = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_DalsieCisloBlockuzFM(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);

                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECURR", callaza_i_sKodMeny);
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESUMC", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_i_dSumaNaUhradu.ToString()));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESUMK", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard.ToString()));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECASH", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_i_dSumaNaUhradu.ToString()));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EBACK", "0");

                // The card and cash handling is the same as in the first branch.
                if (CALLAZA_p_AddOn.CALLAZA_p_PouziKartu)
                { 
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ESUMK").Enabled = true;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ECNUM").Enabled = true;
                }
                else
                {
                    CALLAZA_p_Items["CALLAZA_ECASH"].CALLAZA_m_Click();
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ESUMK").Enabled = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ECNUM").Enabled = false;
                }

                string sFooter = CALLAZA_p_Bussiness.CALLAZA_m_PrepareFooter(ref sboFormHD);

                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaBezDPH, callaza_i_dSumaBezDPH);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH, dVatSum);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaSDPH, callaza_i_dSumaSDPH);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.RabatSuma, dDiscSum);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.RabatPerc, dDiscPrcnt);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.RabatSmer, sDiscountDirection);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.DodVyd, dTotalExpns);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Zaloha, dDpmAmnt);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.DocTotal, callaza_i_dDocTotal);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.DocTotal_HIDE, CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(sboFormHD, "29")); //20201226
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu, callaza_i_dSumaNaUhradu);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.HalieroveVyrovnanie, callaza_i_dHalieroveVyrovnanie);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.ZaokruhlovaciRozdiel, dRoundDiff);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Hotovost, callaza_i_dHotovost);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.HotovostK, 0m);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Vydane, callaza_i_dVydane);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.VydaneK, 0m);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.KodMeny, callaza_i_sKodMeny);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Pokladnik, sPokladnik);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.ParagonID, iParagonId);
                // Unlike the first branch, this one also stores the partial payment flags and sum.
                // In this method they change only in the partial payment check above.
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.PartialPayment, callaza_i_bPartialPayment);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.PartialCompleted, callaza_i_bPartialCompleted);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.PartialSum, callaza_i_dPartialSum);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.RowsData, dt);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl0, dZAU0);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl1, dZAU1);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl2, dZAU2);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl3, dZAU3);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl4, dZAU4);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl5, dZAU5);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH1, dSumaDPH1);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH2, dSumaDPH2);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH3, dSumaDPH3);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH4, dSumaDPH4);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH5, dSumaDPH5);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.FMMode, callaza_i_iFMMode);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_Footer, sFooter);

                // Presunie sa fokus na formulár platby
                if (!this.CALLAZA_p_SboForm.Selected)
                    this.CALLAZA_p_SboForm.Select();

                if (CALLAZA_p_AddOn.CALLAZA_p_PouziKartu)
                    this.CALLAZA_p_SboForm.ActiveItem = ("CALLAZA_ESUMK");
                else
                    this.CALLAZA_p_SboForm.ActiveItem = ("CALLAZA_ECASH");

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The item query table is released whether or not this branch threw.
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_i_dtOITM);
            }
            // As in the first branch, the click count goes up only after the try block finished.
            callaza_i_iPocetKliknutiOK += 1;
            CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.PocetKliknutiOK, callaza_i_iPocetKliknutiOK);
        }

        // The user data sources for the sum, cash, card and change fields are bound after either
        // branch has filled the fields.
        _sboUds_ESUMC = this.CALLAZA_p_SboForm.DataSources.UserDataSources.Item("S_CALLAZA_SUMC");
        _sboUds_ECASH = this.CALLAZA_p_SboForm.DataSources.UserDataSources.Item("S_CALLAZA_CASH");
        _sboUds_ESUMK = this.CALLAZA_p_SboForm.DataSources.UserDataSources.Item("S_CALLAZA_SUMK");
        _sboUds_EBACK = this.CALLAZA_p_SboForm.DataSources.UserDataSources.Item("S_CALLAZA_BACK");
            
        // callaza_i_bLoad is cleared only after a load without exception, since an exception
        // leaves the method before this line.
        callaza_i_bLoad = false; //2020-01-30
    }
    }
}
