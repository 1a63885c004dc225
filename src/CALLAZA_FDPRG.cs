using System;
using SAPbouiCOM;
using CALLAZA.Base.Form;
using CALLAZA.FiskalnyModul;
using CALLAZA.REGPOKLADNA;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_FDPRG : CALLAZA.Base.Form.CALLAZA_Form
    {
        /// <summary>
        /// Fills the receipt screen from the record whose key is in FDPRG_POPRG. The steps run in
        /// order because later ones read item values that the record load and the line fill have
        /// just written. Any failure is rethrown to the caller.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            string callaza_l_sSQL = "";
            try
            {
                // Both parameters must be present in the hashtable. A missing key makes ToString
                // throw, and the form load stops.
                _sFVPRG_Storno = _htParamFZPRG["FVPRG_Storno"].ToString();
                _sFDPRG_POPRG = _htParamFZPRG["FDPRG_POPRG"].ToString();

                string callaza_l_sValue = "";
                // The same string is reused for all four admin reads. Each parse therefore sees
                // only the value from the call just before it.
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("TotalsAccuracy", ref callaza_l_sValue);
                callaza_i_iSumDec = CALLAZA_m_ParseInt(callaza_l_sValue);

                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PriceAccuracy", ref callaza_l_sValue);
                callaza_i_iPriceDec = CALLAZA_m_ParseInt(callaza_l_sValue);

                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("AccuracyofQuantities", ref callaza_l_sValue);
                callaza_i_iQtyDec = CALLAZA_m_ParseInt(callaza_l_sValue);

                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PercentageAccuracy", ref callaza_l_sValue);
                callaza_i_iPercentDec = CALLAZA_m_ParseInt(callaza_l_sValue);

                // The fiscal rounding takes the company's display precision for price, quantity
                // and percent. The sum rounding is changed only for CZK, where it becomes 0
                // decimals. For any other currency it keeps its current value.
                callaza_i_iFMRoundingPrice = callaza_i_iPriceDec;
                callaza_i_iFMRoundingQty = callaza_i_iQtyDec;
                callaza_i_iFMRoundingPercent = callaza_i_iPercentDec;

                if (CALLAZA_Mng_FM.MenaBlocku == "CZK")
                {
                    callaza_i_iFMRoundingSum = 0;
                }

                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    callaza_i_iFM_UIDlength = 34;
                }

                // The receipt key is put into the query text as a string, not as a parameter.
                callaza_l_sSQL = callaza_i_sSelectBlok.Replace("callaza_parameter", _sFDPRG_POPRG);
                CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(callaza_l_sSQL);
                // Always-refresh is set before MoveFirst. The item values read on the next lines
                // then come from the record just loaded.
                CALLAZA_p_FormDataSupply.CALLAZA_p_AlwaysRefreshRecord = true;
                CALLAZA_p_FormDataSupply.CALLAZA_m_MoveFirst();
                var callaza_l_DokladyPokladnice = CALLAZA_p_Items["CALLAZA_EOPKL"].CALLAZA_p_ValueConverted;
                var callaza_l_Datum = CALLAZA_p_Items["CALLAZA_EDATE"].CALLAZA_p_ValueConverted;

                //vyplnenie riadkov dokladu 
                callaza_l_sSQL = callaza_i_sSelectBlokR1.Replace("callaza_parameter", _sFDPRG_POPRG);
                CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixFromDataSupply(CALLAZA_p_SboForm, "CALLAZA_MPRG1", callaza_l_sSQL);

                int callaza_l_iPOPRG;
                // The ODUZ lookup runs only when the key parses as an integer, so only a number
                // reaches the SQL. If the key is not numeric, or no row is found, the ODUZ field
                // is left unchanged.
                var callaza_l_SkNazov = int.TryParse(_sFDPRG_POPRG, out callaza_l_iPOPRG)
                    ? CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT U_CALLAZA_ODUZ FROM [@CALLAZA_PPRDU] WHERE U_CALLAZA_OPRG=" + callaza_l_iPOPRG.ToString())
                    : "";
                if (callaza_l_SkNazov != "")
                { CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EODUZ", callaza_l_SkNazov); }

                callaza_i_bPartialPayment = (CALLAZA_p_Items["CALLAZA_ECIAST"].CALLAZA_p_ValueConverted == "Y");
                callaza_i_bStornoBezVT = (CALLAZA_p_Items["CALLAZA_ESBD"].CALLAZA_p_ValueConverted == "Y");

                var callaza_l_sTMST = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EDTC").ToString();
                var callaza_l_sOPRSD = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EOPRS").ToString();
                // A receipt counts as a cancellation when EDTC is empty and EOPRS holds something
                // other than "0". For a partial payment with a negative total, the related
                // document is labelled as an invoice. In every other case it is labelled as a
                // credit note.
                if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_l_sTMST) && callaza_l_sOPRSD != "0")
                {
                    CALLAZA_p_SboForm.Title = "Pokladničný doklad (storno)";
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LOPRS", "Pôvodný pokladničný doklad");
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

                CALLAZA_p_Bussiness.CALLAZA_m_GetRPSettings(callaza_l_DokladyPokladnice);
                // A rate of "0" is shown as "-" and any other rate gets a percent sign, so "20"
                // becomes "20%". Rates 4 and 5 show "--" instead of "-". GetRPSettings must run
                // first, because it fills NastRP for this receipt's cash book.
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRVAT", ((CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1"].ToString() == "0") ? "-" : CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1"].ToString() + "%"));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRVAT2", ((CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2"].ToString() == "0") ? "-" : CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2"].ToString() + "%"));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRVAT3", ((CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3"].ToString() == "0") ? "-" : CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3"].ToString() + "%"));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRVAT4", ((CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4"].ToString() == "0") ? "--" : CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4"].ToString() + "%"));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LRVAT5", ((CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5"].ToString() == "0") ? "--" : CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5"].ToString() + "%"));
                // Runs after the header values and VAT labels have been written.
                CALLAZA_m_ResetItems();

                // Without a fiscal module, items "5" and "5A" are disabled for every receipt type.
                // For KP they are also hidden further down.
                if (CALLAZA_p_AddOn.CALLAZA_p_RezimBezFM)
                {
                    CALLAZA_p_SboForm.Items.Item("5").Enabled = false;
                    CALLAZA_p_SboForm.Items.Item("5A").Enabled = false;
                }

                // Each amount is converted from SAP number format to SQL format before the decimal
                // parse.
                decimal callaza_l_Hotovost = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
                CALLAZA_dCard = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECARD").ToString()));
                decimal callaza_l_pDobropis = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()));
                decimal callaza_l_pKredit = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECSHK").ToString()));
                decimal callaza_l_pDKredit = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EBCKK").ToString()));
                decimal callaza_l_pSUMC = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESUMC").ToString()));
                bool callaza_l_bDPD = (CALLAZA_p_Items["CALLAZA_EDPD"].CALLAZA_p_ValueConverted == "Y");
                // odpocet uhradenych zaloh
                var callaza_l_vDPUZ = CALLAZA_p_Items["CALLAZA_ERCTN"].CALLAZA_p_ValueConverted;

                CALLAZA_sSysDb1 = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESDBA").ToString();
                // The source document type decides the labels and which items are visible. OINV,
                // ORIN and any unlisted value keep the default layout.
                switch (CALLAZA_sSysDb1)
                {
                    case "ODPI":
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LINVN", "Požiadavka na zálohu");
                        break;
                    //dodavka
                    case "ODLN":
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_LINVN", "Dodávka");
                        // A delivery or returned delivery without the DPD flag refers to a journal
                        // entry. The EIDSD, LIDPKH and EIDPKH items are hidden in that case.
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
                    case "VV":
                        //Vklad Vyber                       
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_NINVN").Visible = false;
                        ((StaticText)CALLAZA_p_Items["CALLAZA_LINVN"].CALLAZA_p_SboStaticText).Caption = "Vklad/Výber";
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EINVN").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESERN").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EIDSD").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LIDPKH").Visible = false;
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EIDPKH").Visible = false;
                        // For a deposit or withdrawal with no related ERCTN, the field is cleared
                        // and the BVV button is shown. The label then follows the global DPUZ
                        // setting. When ERCTN is filled, the label follows this receipt's DPD flag
                        // instead.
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
                        this.CALLAZA_p_SboForm.Items.Item("CALLAZA_NINVN").Visible = false;
                        ((StaticText)CALLAZA_p_Items["CALLAZA_LINVN"].CALLAZA_p_SboStaticText).Caption = "Korekcia platidiel";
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
                        break;
                    //dobropis
                    case "ORIN":
                        break;
                }

                var callaza_l_ser = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESER").ToString();
                int callaza_l_iSer;
                // The series name is looked up only for a numeric series. A non-numeric series, or
                // one with no matching NNM1 row, is shown as "Manuálne".
                var callaza_l_serN = int.TryParse(callaza_l_ser, out callaza_l_iSer)
                    ? CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT SeriesName FROM NNM1 WHERE Series=" + callaza_l_iSer.ToString())
                    : "";
                if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_l_serN))
                { callaza_l_serN = "Manuálne"; }
                CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESERN", callaza_l_serN);
                //NOPRS

                if (callaza_l_sOPRSD == _sFDPRG_POPRG || CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_l_sOPRSD))
                {
                    Item aridek = CALLAZA_p_SboForm.Items.Item("CALLAZA_NOPRS");
                    aridek.Enabled = false;
                    aridek.Visible = false;
                }

                var callaza_l_OperacnyKod = CALLAZA_p_Items["CALLAZA_EOKPL"].CALLAZA_p_ValueConverted;
                // Operation codes "1" and "2" show the BPP button, each with its own caption.
                // Other codes leave the button as the form defines it.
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
                // When configured, the drawer is opened before the cancellation document is
                // printed.
                if (CALLAZA_Mng_FM.SuplikPredDokladom)
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_OtvorSuplik();
                }

                bool callaza_l_DPD = (CALLAZA_p_Items["CALLAZA_EDPD"].CALLAZA_p_ValueConverted == "Y");
                // Only a delivery with the DPD flag takes the delivery cancellation path. All
                // other source types, including a delivery without DPD, go through the invoice
                // path.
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
