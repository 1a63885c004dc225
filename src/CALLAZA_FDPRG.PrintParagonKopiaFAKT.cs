/*
 * Registers or reprints a cash-register receipt that belongs to a sales document. It first loads
 * the stored receipt row for the number shown on the form. In "OB" mode it checks whether a copy
 * may be printed and asks CALLAZA_m_FM_OB to print it. In any other mode it rebuilds the receipt
 * lines into dtFM from several queries and tags each line with a code in column kodfm. It also
 * collects the original batch and serial data per line and builds a header list, then hands
 * everything to CALLAZA_m_FM_TB. Results come back through Hashtables passed by ref and are
 * written to [@CALLAZA_POPRG]. On a reported failure the user is asked to confirm, and a yes
 * either bumps the copy counter or opens the CALLAZA_FDGET form with values placed in
 * callaza_i_htParamGET.
 */
using System;
using SAPbouiCOM;
using SAPbobsCOM;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections;
using System.Globalization;
using CALLAZA.Base;
using CALLAZA.FiskalnyModul;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_FDPRG : CALLAZA.Base.Form.CALLAZA_Form
    {
        /// <summary>
        /// callaza_a_sMode is compared only with "FM" and "OB"; any value other than "OB" takes the
        /// registration path. a_bStandard matters only in "OB" mode, where it chooses between the
        /// UID-based and the number-and-date-based copy request. Anything thrown before the try
        /// block below reaches the caller, not the local catch.
        /// </summary>
        private void CALLAZA_m_PrintParagonKopiaFAKT(string callaza_a_sMode, bool a_bStandard)
        {
            string line = "";
            int copy = 0;
            // The form value is parsed as a long and printed back with the invariant culture.
            // Surrounding spaces and a leading sign are accepted, so "  42 " becomes "42", and
            // anything non-numeric throws before the try block. The resulting digits-only text is
            // substituted into every query and UPDATE below.
            string callaza_loc_sEOPRG = long.Parse(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EOPRG").ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            // string.Replace swaps every occurrence of the placeholder in the stored SQL template.
            string callaza_loc_sSelect = callaza_i_sSelectPovPOPRG.Replace("callaza_parameter1", callaza_loc_sEOPRG);
            System.Data.DataTable dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_loc_sSelect);
            // With no stored receipt there is nothing to copy or register, so the method stops
            // with an exception that the caller must handle.
            if (dt == null || dt.Rows.Count == 0) throw new Exception("Nenašiel sa pôvodný doklad!");
            // Only the first row is used, and dr is read again for many further columns throughout
            // the method.
            System.Data.DataRow dr = dt.Rows[0];
            CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dt);
            string EPokladna = dr["U_CALLAZA_OPKL"].ToString();
            string PoradPO = dr["U_CALLAZA_PRGN"].ToString();
            string UIDPO = dr["U_CALLAZA_UID"].ToString();
            string DateXX = dr["DATE"].ToString();
            // In "FM" mode, a receipt created on another register (EPokladna differs from this
            // register's number) is only reported. The user is told the serial number and DKP of
            // the original register, and the method returns without printing or updating anything.
            if ((callaza_a_sMode == "FM") && (EPokladna != CALLAZA_p_AddOn.CALLAZA_p_FCisPokl))
            {
                // Both lookups read the same register row, one column at a time, keyed by the
                // original register number.
                string pokladna_dkp = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT U_CALLAZA_DKP FROM [@CALLAZA_POPKL] WHERE U_CALLAZA_OPKL=" + EPokladna);
                string pokladna_sn = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT U_CALLAZA_SN FROM [@CALLAZA_POPKL] WHERE U_CALLAZA_OPKL=" + EPokladna);
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "! Pokladničný doklad č. " + PoradPO + " bol vytvorený na pokladni č. " + EPokladna + ",\n" +
                                                              "a preto je potrebné ho zapísať do fiškálneho modulu\n" +
                                                              "na pôvodnej pokladni č. " + EPokladna + ", Sér.Č.: " + pokladna_sn + ", DKP: " + pokladna_dkp + " !", 1, "", "", "");
                return;                                              
            }
            if (callaza_a_sMode == "OB")
            {
                // The UID length is turned into text and parsed back to an int before the check.
                // When the check fails, the localized message is shown and nothing is printed or
                // counted.
                if (!CALLAZA_p_Bussiness.m_OpisDokladuEnabled(UIDPO, PoradPO, DateXX, CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ParseInt((callaza_i_iFM_UIDlength).ToString())))
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagonKopiaFAKT_03");
                    // The message template carries %par1% where a line break belongs.
                    callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    return;
                }
            }
            // This instance field keeps the stored register value for other members of the form
            // class.
            callaza_i_sLCisPokl = dr["U_CALLAZA_LPKL"].ToString();
            // Tabulka holds the header table name of the source document. It is later used as a
            // raw table name, to derive the line table, and to choose the header and parent-type
            // mappings.
            string Tabulka = dr["U_CALLAZA_SDBA"].ToString();
            string XOprs = dr["U_CALLAZA_OPRS"].ToString();
            string Modus = dr["U_CALLAZA_MOD"].ToString();
            string JCenyDPH = dr["U_CALLAZA_JCD"].ToString();
            string EOKl = dr["U_CALLAZA_OINV"].ToString();
            string XCislo = dr["U_CALLAZA_INVN"].ToString();
            string Serie = dr["U_CALLAZA_SER"].ToString();
            string USER = dr["U_CALLAZA_USER"].ToString();
            // EVID is true only for the exact value "Y"; empty or any other text counts as false.
            bool EVID = dr["U_CALLAZA_EVID"].ToString() == "Y";
            string Kopia = dr["U_CALLAZA_COPY"].ToString();
            // The copy counter is the stored value plus one; a stored "2" becomes 3 and then the
            // text "3". This value is written back only on the "OB" paths.
            copy = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ParseInt(Kopia);
            copy += 1;
            Kopia = copy.ToString();

            // EOKl is quoted with doubled apostrophes, so a value such as 12'3 stays inside the
            // literal. Code and name are fetched by two separate queries against the same row and
            // trimmed.
            string ZakaznikKod = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT CardCode FROM " + Tabulka + " WHERE DocEntry='" + EOKl.Replace("'", "''") + "'").Trim();
            string ZakaznikNazov = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT CardName FROM " + Tabulka + " WHERE DocEntry='" + EOKl.Replace("'", "''") + "'").Trim();
            // A copy is attributed to the cashier stored on the original receipt, while a new
            // registration uses the issuer returned by CALLAZA_m_VratVystavitela.
            if (callaza_a_sMode == "OB")
            {
                callaza_i_sPokladnik = USER;
            }
            else
            {
                callaza_i_sPokladnik = CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true, "");
            }
            // These accumulators keep their zero values unless a successful registration fills
            // them. The catch block may therefore pass zeros for SumDen, SumKasa and dFM_Back to
            // the follow-up form.
            int PoradPC = 0;
            decimal SumDen = 0;
            decimal SumKasa = 0;
            decimal dFM_Back = 0;
            decimal rzakl0 = 0;
            decimal rzakl1 = 0;
            decimal rzakl2 = 0;
            decimal rzakl3 = 0;
            decimal rzakl4 = 0;
            decimal rzakl5 = 0;
            decimal rvat = 0;
            decimal rvat2 = 0;
            decimal rvat3 = 0;
            decimal rvat4 = 0;
            decimal rvat5 = 0;
            decimal hvfm = 0;

            // dtFM is declared outside the try block so that the finally block can release it. It
            // is still null when a failure occurs before the line query returns.
            System.Data.DataTable dtFM = null;

            try
            {
                // Every decimal turned into text further down (payments, UPDATE values,
                // parameters) is formatted by plain ToString, which uses the current culture.
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfo();
                string callaza_loc_sPattern = "";
                // The device mode starts as the stored receipt mode, and directive text is
                // appended to it only for the eKasa version.
                string callaza_loc_sMode = Modus;
                string callaza_loc_sDirectivesDIC = "";
                string callaza_loc_sPPLine = "";

                // For the eKasa version, directives are added as ";NAME=VALUE" pairs.
                // ";EXCEPTION=TRUE" is added when CALLAZA_p_Vynimka is set, and
                // ";PARAGON=TRUE;ISSUEDATE=..." when the stored flag U_CALLAZA_PAR is "Y".
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    // _sPAR and _dtDPAR are instance fields, so this overwrites state that other
                    // members of the form class can read.
                    _sPAR = dr["U_CALLAZA_PAR"].ToString();
                    _dtDPAR = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeFromSQL(dr["DPAR"].ToString());
                    string direcExc = CALLAZA_p_AddOn.CALLAZA_p_Vynimka ? ";EXCEPTION=TRUE" : "";
                    string direcPar = "";
                    if (_sPAR == "Y")
                    {
                        DateTime loc_dtDPAR = _dtDPAR;
                        // The UTC offset is taken as the difference between the local value and
                        // its UTC conversion, using whole hours only. A two-hour difference yields
                        // the suffix "+02:00".
                        DateTime time_dtDPAR = loc_dtDPAR.ToUniversalTime();
                        TimeSpan span_dtDPAR = loc_dtDPAR - time_dtDPAR;
                        int HH_dtDPAR = span_dtDPAR.Hours;
                        // The date part uses dots and a literal T, in the form
                        // yyyy.MM.ddTHH:mm:ss, followed by the offset suffix.
                        string currT1 = loc_dtDPAR.ToString("yyyy.MM.ddTHH:mm:ss") + "+" + HH_dtDPAR.ToString().PadLeft(2, '0') + ":00";
                        direcPar = direcPar + ";PARAGON=TRUE;ISSUEDATE=" + currT1;
                    }
                    // The same directive text is later appended to the text of every evidence
                    // line, so it must be complete before the line loop runs.
                    callaza_loc_sDirectivesDIC = callaza_loc_sDirectivesDIC + direcExc + direcPar;
                    callaza_loc_sMode = callaza_loc_sMode + callaza_loc_sDirectivesDIC;
                }
                string loc_sSpecReg = CALLAZA_p_AddOn.CALLAZA_p_SpecReg;
                if (EVID) loc_sSpecReg = ""; //netiskvake v evidencii len na papier
                callaza_loc_sSelect = callaza_i_sSelectPP_R1.Replace("callaza_parameter1", callaza_loc_sEOPRG);
                // Parameter2 becomes "1" or "0" depending on whether stored unit prices include
                // VAT (JCenyDPH "Y").
                callaza_loc_sSelect = callaza_loc_sSelect.Replace("callaza_parameter2", JCenyDPH == "Y" ? "1" : "0");
                // The line table is derived from the header table by dropping its first character
                // and appending "1", so "OINV" becomes "INV1" and "ODPI" becomes "DPI1".
                callaza_loc_sSelect = callaza_loc_sSelect.Replace("callaza_parameter3", Tabulka.Substring(1) + "1");
                callaza_loc_sSelect = callaza_loc_sSelect.Replace("callaza_parameter(SpecReg)", loc_sSpecReg);

                // When p_ZALO is not "0", each line gets a subquery that reads item property
                // QryGroup<p_ZALO> for T11.ItemCode; a p_ZALO of "5" reads QryGroup5. Otherwise
                // every line gets the constant 'N'.
                if (CALLAZA_p_Bussiness.p_ZALO != "0")
                    callaza_loc_sSelect = callaza_loc_sSelect.Replace("callaza_parameter(ZALO)", "(SELECT QryGroup" + CALLAZA_p_Bussiness.p_ZALO + " FROM OITM WHERE ItemCode=T11.ItemCode)");
                else
                    callaza_loc_sSelect = callaza_loc_sSelect.Replace("callaza_parameter(ZALO)", "'N'");

                dtFM = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_loc_sSelect);
                int callaza_loc_iPocetPolozek = dtFM.Rows.Count;
                // strDPH stays empty here and is passed as it is to CALLAZA_m_FM_TB.
                ArrayList strDPH = new ArrayList();

                // Each line's code is chosen from the sign of its quantity pk, the EVID flag and,
                // for the eKasa version, the zo column. For the eKasa version a non-evidence line
                // also gets its quantity made positive, so the sign lives only in the code. For
                // example pk -2 with zo "N" becomes code "LV" with pk 2.
                foreach (System.Data.DataRow od in dtFM.Rows)
                {
                    decimal pk = CALLAZA_m_ParseDecimal(od["pk"].ToString());
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        if (pk >= 0)
                        {
                            if (EVID)
                            {
                                callaza_loc_sPPLine = "F";
                                // With p_Zaokr5c set, the evidence line price is replaced by the
                                // absolute value of the jcpredzaokr5c column.
                                if (CALLAZA_p_Bussiness.p_Zaokr5c) od["jc"] = Math.Abs(CALLAZA_m_ParseDecimal(od["jcpredzaokr5c"].ToString()));
                            }
                            else
                            {
                                if (od["zo"].ToString() == "Y")
                                {
                                    callaza_loc_sPPLine = "ZO";
                                    od["REFID"] = "";  //zo nie je mozne stornovat po zadani v samostatnom doklade
                                    od["SPECREG"] = ""; //zo nie je mozne SPECREG
                                }
                                else
                                {
                                    callaza_loc_sPPLine = "LL";
                                    od["REFID"] = ""; //nie je mozne stornovat, co bol len odpocet zaloh v poloznkovej fakture
                                }
                                // Only non-evidence lines are made positive; evidence lines keep
                                // their signed quantity.
                                od["pk"] = Math.Abs(pk);
                            }
                        }
                        else
                        {
                            if (EVID)
                            {
                                callaza_loc_sPPLine = "-F";
                                // The same price replacement applies to negative evidence lines;
                                // their sign is handled later, when "-F" rows are turned into "F".
                                if (CALLAZA_p_Bussiness.p_Zaokr5c) od["jc"] = Math.Abs(CALLAZA_m_ParseDecimal(od["jcpredzaokr5c"].ToString()));
                            }
                            else
                            {
                                if (od["zo"].ToString() == "Y")
                                {
                                    callaza_loc_sPPLine = "ZO";
                                    od["REFID"] = ""; //zo nie je mozne stornovat po zadani v samostatnom doklade
                                    od["SPECREG"] = ""; //zo nie je mozne SPECREG
                                    // The cast unboxes jc directly, so the column must hold a
                                    // decimal. A price of 10 becomes -10.
                                    od["jc"] = (decimal)od["jc"] * decimal.MinusOne; //pri storne ak je ZO, tak obratit cenu, lebo to je cena LV
                                }
                                else
                                {
                                    callaza_loc_sPPLine = "LV";
                                }
                                od["pk"] = Math.Abs(pk);
                            }
                        }
                    }
                    else
                    {
                        // Without the eKasa version no column is changed; only the code is chosen,
                        // and quantities keep their sign.
                        if (pk >= 0)
                        {
                            if (EVID)
                                callaza_loc_sPPLine = "F";
                            else
                                callaza_loc_sPPLine = "LL";
                        }
                        else
                        {
                            if (EVID)
                                callaza_loc_sPPLine = "-F";
                            else
                                callaza_loc_sPPLine = "LV";
                        }
                    }
                    od["kodfm"] = callaza_loc_sPPLine;
                    // & on two bools evaluates both operands and gives the same result as && here.
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa & EVID)
                        od["text"] = od["text"].ToString() + callaza_loc_sDirectivesDIC;
                }

                string RapeS = dr["U_CALLAZA_RAPE"].ToString();
                // An empty stored amount becomes "0" before parsing, so Rape and Rasu are zero
                // rather than a parse of empty text.
                RapeS = RapeS == "" ? "0" : RapeS;
                decimal Rape = CALLAZA_m_ParseDecimal(RapeS);
                string RasuS = dr["U_CALLAZA_RASU"].ToString();
                RasuS = RasuS == "" ? "0" : RasuS;
                decimal Rasu = CALLAZA_m_ParseDecimal(RasuS);

                // callaza_FDPRG_bStorno is an instance flag. For a reversal both amounts change
                // sign, which does not change whether Rape is zero.
                if (callaza_FDPRG_bStorno)
                {
                    Rape = Rape * decimal.MinusOne;
                    Rasu = Rasu * decimal.MinusOne;
                }

                //Vyhodnotenie zaplatenie zalohovej splatky
                if (CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EZAL").ToString())) != 0)
                {
                    // Starting at -1 makes the first added row number 0, so the rows are labelled
                    // "0R4", "1R4" and so on in dtFM's ln column.
                    int PoradPC_R4 = -1;
                    callaza_loc_sSelect = callaza_i_sSelectPP_R4.Replace("callaza_parameter1", callaza_loc_sEOPRG);
                    callaza_loc_sSelect = callaza_loc_sSelect.Replace("callaza_parameter2", JCenyDPH == "Y" ? "1" : "0");
                    System.Data.DataTable callaza_loc_dtDataTable = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_loc_sSelect);
                    System.Data.DataRowCollection callaza_loc_drcDataRows = callaza_loc_dtDataTable.Rows;
                    if (callaza_loc_dtDataTable.Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow callaza_loc_drDataRow in callaza_loc_drcDataRows)
                        {
                            PoradPC_R4 += 1; //poradove cislo radku v tabulke akcii pri fiskalnom tlaci
                            decimal pk = CALLAZA_m_ParseDecimal(callaza_loc_drDataRow["pk"].ToString());
                            // For the eKasa version a positive amount gets "LO", and a negative
                            // one gets "LOZ" with its REFID cleared. In both cases the quantity is
                            // made positive.
                            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                            {
                                if (pk >= 0)
                                    callaza_loc_sPPLine = "LO";
                                else
                                {
                                    callaza_loc_sPPLine = "LOZ";
                                    callaza_loc_drDataRow["REFID"] = "";
                                }
                                callaza_loc_drDataRow["pk"] = Math.Abs(pk);
                            }
                            else
                            {
                                if (pk >= 0)
                                    callaza_loc_sPPLine = "LL";
                                else
                                    callaza_loc_sPPLine = "LM";
                            }
                            // Only ln, pk, jc, sdph, text, REFID and kodfm are copied into the new
                            // dtFM row. Columns such as zo, SPECREG or ft keep the new row's
                            // defaults.
                            System.Data.DataRow drnew = dtFM.NewRow();
                            drnew["ln"] = PoradPC_R4 + "R4";
                            drnew["pk"] = callaza_loc_drDataRow["pk"];
                            drnew["jc"] = callaza_loc_drDataRow["jc"];
                            drnew["sdph"] = callaza_loc_drDataRow["sdph"];
                            drnew["text"] = callaza_loc_drDataRow["text"];
                            drnew["REFID"] = callaza_loc_drDataRow["REFID"];
                            drnew["kodfm"] = callaza_loc_sPPLine;
                            dtFM.Rows.Add(drnew);
                        }
                    }
                    // The helper table is handed back once its rows have been copied into dtFM.
                    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_loc_dtDataTable);
                }

                // These rows are read only when the stored U_CALLAZA_RAPE amount is not zero.
                // Unlike the R4 rows, they keep the ln value returned by the query.
                if (Rape != 0)
                {
                    callaza_loc_sSelect = callaza_i_sSelectPP_R3.Replace("callaza_parameter1", callaza_loc_sEOPRG);
                    callaza_loc_sSelect = callaza_loc_sSelect.Replace("callaza_parameter2", JCenyDPH == "Y" ? "1" : "0");
                    System.Data.DataTable callaza_loc_dtDataTable = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_loc_sSelect);
                    System.Data.DataRowCollection callaza_loc_drcDataRows = callaza_loc_dtDataTable.Rows;
                    if (callaza_loc_dtDataTable.Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow callaza_loc_drDataRow in callaza_loc_drcDataRows)
                        {
                            decimal pk = CALLAZA_m_ParseDecimal(callaza_loc_drDataRow["pk"].ToString());
                            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                            {
                                if (pk >= 0)
                                    callaza_loc_sPPLine = "LO";
                                else
                                {
                                    // A negative row gets "LZ" with REFID cleared; the same code
                                    // is used without the eKasa version, but REFID is then kept.
                                    callaza_loc_sPPLine = "LZ";
                                    callaza_loc_drDataRow["REFID"] = "";
                                }
                                callaza_loc_drDataRow["pk"] = Math.Abs(pk);
                            }
                            else
                            {
                                if (pk >= 0)
                                    callaza_loc_sPPLine = "LP";
                                else
                                    callaza_loc_sPPLine = "LZ";
                            }
                            System.Data.DataRow drnew = dtFM.NewRow();
                            drnew["ln"] = callaza_loc_drDataRow["ln"];
                            drnew["pk"] = callaza_loc_drDataRow["pk"];
                            drnew["jc"] = callaza_loc_drDataRow["jc"];
                            drnew["sdph"] = callaza_loc_drDataRow["sdph"];
                            drnew["text"] = callaza_loc_drDataRow["text"];
                            drnew["REFID"] = callaza_loc_drDataRow["REFID"];
                            drnew["kodfm"] = callaza_loc_sPPLine;
                            dtFM.Rows.Add(drnew);
                        }
                    }
                    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_loc_dtDataTable);
                }

                // The R2 rows are queried unconditionally and appended after the item, advance and
                // R3 rows, so dtFM holds lines in that order.
                callaza_loc_sSelect = callaza_i_sSelectPP_R2.Replace("callaza_parameter1", callaza_loc_sEOPRG);
                callaza_loc_sSelect = callaza_loc_sSelect.Replace("callaza_parameter2", JCenyDPH == "Y" ? "1" : "0");
                System.Data.DataTable callaza_loc_dtDataTable2 = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_loc_sSelect);
                System.Data.DataRowCollection callaza_loc_drcDataRows2 = callaza_loc_dtDataTable2.Rows;
                if (callaza_loc_dtDataTable2.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow callaza_loc_drDataRow in callaza_loc_drcDataRows2)
                    {
                        // When CALLAZA_Mng_FM.MenaBlocku is "CZK", rows whose text is exactly
                        // "Zaokrúhlenie" are left out of dtFM.
                        if (CALLAZA_Mng_FM.MenaBlocku == "CZK" && callaza_loc_drDataRow["text"].ToString() == "Zaokrúhlenie")
                            continue;
                        decimal pk = CALLAZA_m_ParseDecimal(callaza_loc_drDataRow["pk"].ToString());
                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                        {
                            if (pk >= 0)
                                callaza_loc_sPPLine = "LO";
                            else
                            {
                                // For a negative row, p_Zaokr5c decides between "LV" with REFID
                                // kept and "LZ" with REFID cleared.
                                if (CALLAZA_p_Bussiness.p_Zaokr5c)
                                    callaza_loc_sPPLine = "LV";
                                else
                                {
                                    callaza_loc_sPPLine = "LZ";
                                    callaza_loc_drDataRow["REFID"] = "";
                                }
                            }
                            callaza_loc_drDataRow["pk"] = Math.Abs(pk);
                        }
                        else
                        {
                            if (pk >= 0)
                                callaza_loc_sPPLine = "LP";
                            else
                                callaza_loc_sPPLine = "LZ";
                        }
                        System.Data.DataRow drnew = dtFM.NewRow();
                        drnew["ln"] = callaza_loc_drDataRow["ln"];
                        drnew["pk"] = callaza_loc_drDataRow["pk"];
                        drnew["jc"] = callaza_loc_drDataRow["jc"];
                        drnew["sdph"] = callaza_loc_drDataRow["sdph"];
                        drnew["text"] = callaza_loc_drDataRow["text"];
                        drnew["REFID"] = callaza_loc_drDataRow["REFID"];
                        drnew["kodfm"] = callaza_loc_sPPLine;
                        dtFM.Rows.Add(drnew);
                    }
                }
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_loc_dtDataTable2);

                //Zistenie puvodnych sarzi
                Hashtable htbOriginalSN = new Hashtable();
                string callaza_loc_sPARENTTYPE = "";
                // Only these five tables get a parent-type value; any other table name leaves the
                // placeholder replaced with empty text.
                switch (Tabulka)
                {
                    case "OINV": callaza_loc_sPARENTTYPE = "13"; break;
                    case "ORIN": callaza_loc_sPARENTTYPE = "14"; break;
                    case "ODPI": callaza_loc_sPARENTTYPE = "203"; break;
                    case "ODLN": callaza_loc_sPARENTTYPE = "15"; break;
                    case "ORDN": callaza_loc_sPARENTTYPE = "16"; break;
                }
                callaza_loc_sSelect = callaza_i_sSelectSercisSarze.Replace("callaza_parameter1", callaza_loc_sPARENTTYPE);
                // EOKl is inserted into this template as it stands, without the apostrophe
                // doubling used for the customer lookups.
                callaza_loc_sSelect = callaza_loc_sSelect.Replace("callaza_parameter2", EOKl);
                System.Data.DataTable callaza_loc_dtOriginalSN = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_loc_sSelect);
                if (callaza_loc_dtOriginalSN.Rows.Count > 0)
                {
                    string lLN = callaza_loc_dtOriginalSN.Rows[0]["ln"].ToString();
                    string PRGN = "";
                    foreach (System.Data.DataRow drc in callaza_loc_dtOriginalSN.Rows)
                    {
                        if (drc["ln"].ToString() == lLN)
                        {
                            PRGN += drc["co"].ToString() + "|" + drc["nr"].ToString() + "|" + drc["qy"].ToString() + "\r\n";
                        }
                        else
                        {
                            lLN = lLN.PadLeft(3, '0');
                            htbOriginalSN.Add(lLN, PRGN);
                            lLN = drc["ln"].ToString();
                            PRGN = drc["co"].ToString() + "|" + drc["nr"].ToString() + "|" + drc["qy"].ToString() + "\r\n";
                        }
                    }
                    lLN = lLN.PadLeft(3, '0');
                    htbOriginalSN.Add(lLN, PRGN);
                }
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_loc_dtOriginalSN);

                // The header list is positional. Index 0 holds a field name chosen from the table,
                // then come the document label, the customer code, the customer name and the
                // cashier. These positions hold only when Tabulka is one of the five cases below,
                // because otherwise nothing is added first.
                ArrayList callaza_loc_arrRezia = new ArrayList();
                string callaza_loc_sRegisterZakazka = "";

                line = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT SeriesName FROM NNM1 WHERE Series=" + Serie);
                // A series with no name is shown as "Manuálne", so a series named "FV" with number
                // "123" gives "FV 123", while a blank name gives "Manuálne 123".
                if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(line)) line = "Manuálne";
                string cislo_dokumentu = line + " " + XCislo;

                switch (Tabulka)
                {
                    case "OINV": callaza_loc_arrRezia.Add("U_CALLAZA_TOF"); break;
                    case "ORIN": callaza_loc_arrRezia.Add("U_CALLAZA_TOFS"); break;
                    // For this table the header field also depends on the reversal flag.
                    case "ODPI": if (callaza_FDPRG_bStorno) { callaza_loc_arrRezia.Add("U_CALLAZA_TZAS"); } else { callaza_loc_arrRezia.Add("U_CALLAZA_TZA"); } break;
                    case "ODLN": callaza_loc_arrRezia.Add("U_CALLAZA_TDO"); break;
                    case "ORDN": callaza_loc_arrRezia.Add("U_CALLAZA_TDOS"); break;
                }
                callaza_loc_arrRezia.Add(cislo_dokumentu);
                callaza_loc_arrRezia.Add(ZakaznikKod);
                callaza_loc_arrRezia.Add(ZakaznikNazov);

                string curDate = CALLAZA_p_Items["CALLAZA_EDATE"].CALLAZA_p_ValueConverted;
                // When the customer equals the company default card (DFLTCARD, looked up for the
                // form date), the header field switches to U_CALLAZA_TOP or U_CALLAZA_TOPS.
                // Customer code and name, at indexes 2 and 3, are then blanked so they are not
                // printed.
                if (Tabulka == "OINV" || Tabulka == "ORIN")
                {
                    if (CALLAZA_p_AddOn.CALLAZA_m_GetCompanyServicesInfo("DFLTCARD", curDate) == ZakaznikKod)
                    {
                        if (Tabulka == "ORIN")
                            callaza_loc_arrRezia[0] = "U_CALLAZA_TOPS";
                        else
                            callaza_loc_arrRezia[0] = "U_CALLAZA_TOP";
                        callaza_loc_arrRezia[2] = "";
                        callaza_loc_arrRezia[3] = "";
                    }
                }

                callaza_loc_arrRezia.Add(callaza_i_sPokladnik);
                // callaza_loc_sImportModeM is used only in "OB" mode. The else on the last branch
                // pairs with the UID-length test, not with a_bStandard. So a non-standard request,
                // or a standard one whose trimmed UID length differs from callaza_i_iFM_UIDlength,
                // becomes "C;<receipt no>;<date>". A standard request with a full-length UID
                // becomes "CQ;<UID>".
                string callaza_loc_sImportModeM = Modus;
                if (callaza_a_sMode == "OB")
                {
                    if (!a_bStandard)
                        callaza_loc_sImportModeM = "C" + ";" + PoradPO + ";" + DateXX;
                    else
                        if (UIDPO.Trim().Length == callaza_i_iFM_UIDlength)
                            callaza_loc_sImportModeM = "CQ" + ";" + UIDPO;
                    else
                        callaza_loc_sImportModeM = "C" + ";" + PoradPO + ";" + DateXX;
                }

                // Form amounts are converted from the SAP number format before parsing. Only cash
                // and card from this group enter the payment array.
                decimal DPaymentAR = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
                decimal DPaymentCH = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECARD").ToString()));
                decimal DPaymentCP = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()));
                decimal DPaymentAK = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECSHK").ToString()));
                decimal DPaymentAP = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EBCKK").ToString()));
                decimal SumInFold = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESUMC").ToString()));

                // The three voucher amounts come from the stored receipt row, not from the form.
                decimal DPaymentPoukaz1 = CALLAZA_m_ParseDecimal(dr["U_CALLAZA_PLA4"].ToString());
                decimal DPaymentPoukaz2 = CALLAZA_m_ParseDecimal(dr["U_CALLAZA_PLA5"].ToString());
                decimal DPaymentPoukaz3 = CALLAZA_m_ParseDecimal(dr["U_CALLAZA_PLA6"].ToString());

                // The payment array has six positional slots: cash, card, a fixed "0", then
                // vouchers 1 to 3. Each value is converted with the current culture.
                string[] callaza_loc_sPayments = new string[] { DPaymentAR.ToString(), DPaymentCH.ToString(), "0", DPaymentPoukaz1.ToString(),
                                                            DPaymentPoukaz2.ToString(), DPaymentPoukaz3.ToString() };

                string FMErr = "";
                string FP = "";
                decimal dFM_SumPar = 0;
                decimal dFM_SumZakl0Par = 0;
                decimal dFM_SumZakl1Par = 0;
                decimal dFM_SumZakl2Par = 0;
                decimal dFM_SumZakl3Par = 0;
                decimal dFM_SumZakl4Par = 0;
                decimal dFM_SumZakl5Par = 0;
                decimal dFM_SumDan1Par = 0;
                decimal dFM_SumDan2Par = 0;
                decimal dFM_SumDan3Par = 0;
                decimal dFM_SumDan4Par = 0;
                decimal dFM_SumDan5Par = 0;
                System.Collections.Hashtable callaza_loc_htInfoVypis = new System.Collections.Hashtable();
                Hashtable htbStoreFM = new Hashtable();
                // A copy request seeds only FM_Err, reads only that key back, and forces FP to
                // "1", so the other totals keep their zero values.
                if (callaza_a_sMode == "OB")
                {

                    htbStoreFM.Add("FM_Err", "");
                    CALLAZA_p_Bussiness.CALLAZA_m_FM_OB(callaza_a_sMode, callaza_loc_sImportModeM, ref htbStoreFM);
                    FMErr = htbStoreFM["FM_Err"].ToString();
                    FP = "1";
                }
                else
                {
                    // For evidence receipts, every "-F" line becomes an "F" line with its price
                    // negated; a price of 12.50 becomes -12.50. The quantity keeps its own sign.
                    if (EVID)
                    {
                        foreach (System.Data.DataRow od in dtFM.Rows)
                        {
                            if (od["kodfm"].ToString() == "-F")
                            {
                                od["jc"] = CALLAZA_m_ParseDecimal(od["jc"].ToString()) * decimal.MinusOne;
                                od["kodfm"] = "F";
                            }
                            // This branch runs for every dtFM row of an ODPI document when setting
                            // U_CALLAZA_PZTP is "Y". The R1_X query does not depend on the row, so
                            // each pass builds the same text.
                            if (Tabulka == "ODPI" && CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PZTP"].ToString() == "Y")
                            {
                                //z faktury so zalohou
                                System.Data.DataTable dtR1X = null;
                                callaza_loc_sSelect = callaza_i_sSelectPP_R1_X.Replace("callaza_parameter1", callaza_loc_sEOPRG);
                                callaza_loc_sSelect = callaza_loc_sSelect.Replace("callaza_parameter3", Tabulka.Substring(1) + "1");
                                dtR1X = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_loc_sSelect);
                                if (dtR1X != null && dtR1X.Rows.Count > 0)
                                {
                                    string pokus = "";
                                    string Vypis;
                                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                    {
                                        foreach (System.Data.DataRow dfr in dtR1X.Rows)
                                        {
                                            // Each eKasa line is 40 characters when the numbers
                                            // fit: quantity padded to 8, a space, the text cut or
                                            // padded to exactly 20, a space, and the price padded
                                            // to 10.
                                            Vypis = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(dfr["pk"].ToString()), 3).PadLeft(8, ' ') + " " + dfr["text"].ToString().PadRight(20, ' ').Substring(0, 20) + " " +
                                            CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(dfr["jc"].ToString()), 4).PadLeft(10, ' ');
                                            pokus += Vypis;
                                        }
                                        // The eKasa pattern starts with 40 spaces and 40 dashes,
                                        // followed by the 40-character lines. The pattern travels
                                        // in the header list, and the row's ft column is emptied.
                                        callaza_loc_sPattern = "".PadRight(40, ' ');
                                        callaza_loc_sPattern += "".PadRight(40, '-');
                                        callaza_loc_sPattern += pokus;
                                        // callaza_loc_sPattern is overwritten on each matching
                                        // row, so the last pass is the one that reaches the header
                                        // list.
                                        od["ft"] = "";
                                    }
                                    else
                                    {
                                        foreach (System.Data.DataRow dfr in dtR1X.Rows)
                                        {
                                            // Here the quantity and text together are cut to 20
                                            // characters, so each line is 31 characters when the
                                            // numbers fit.
                                            Vypis = (CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(dfr["pk"].ToString()), 3).PadLeft(8, ' ') + " " +
                                            dfr["text"].ToString()).PadRight(20, ' ').Substring(0, 20) + " " +
                                            CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(dfr["jc"].ToString()), 4).PadLeft(10, ' ');
                                            // Each entry adds 36 characters (four-character
                                            // prefix, 31-character line, CR). The loop stops
                                            // before an entry would push ft past 4000 characters,
                                            // which allows 111 entries (3996 characters).
                                            if (((pokus + "\x1b" + ";" + "T" + ";" + Vypis + "\r").Length) > 4000) break;
                                            pokus += "\x1b" + ";" + "T" + ";" + Vypis + "\r";
                                        }

                                        od["ft"] = pokus;
                                    }
                                }
                                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtR1X);
                            }
                            else
                            {
                                // Rows of other tables, or when the setting is off, get an empty
                                // ft. A row whose R1_X query returns nothing keeps its previous
                                // ft.
                                od["ft"] = "";
                            }
                        }
                    }
                    // For the eKasa version, three empty entries, the pattern and the footer
                    // CALLAZA_p_Pata are appended. With the usual five leading entries the pattern
                    // lands at index 8 and the footer at index 9.
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        string opProPlatCis = "";
                        callaza_loc_arrRezia.Add("");
                        callaza_loc_arrRezia.Add("");
                        callaza_loc_arrRezia.Add("");
                        callaza_loc_arrRezia.Add(callaza_loc_sPattern);
                        opProPlatCis = CALLAZA_p_AddOn.CALLAZA_p_Pata;
                        callaza_loc_arrRezia.Add(opProPlatCis);
                    }

                    // The register header text is built from the positional list, so changing the
                    // order or count of entries above changes what CALLAZA_m_PrepareU1U9 receives.
                    callaza_loc_sRegisterZakazka += CALLAZA_p_Bussiness.CALLAZA_m_PrepareU1U9(callaza_a_sMode, EPokladna, callaza_loc_arrRezia);

                    // Every key read back below must exist before the call. FM_SumZakl*Par are not
                    // seeded here and must be filled by CALLAZA_m_FM_TB, or the unboxing casts
                    // below throw.
                    htbStoreFM.Add("FM_Err", "");
                    htbStoreFM.Add("FM_UID", "");
                    htbStoreFM.Add("FM_Zauc", "");
                    htbStoreFM.Add("FM_SumPar", (decimal)0);
                    htbStoreFM.Add("FM_SumDan1Par", (decimal)0);
                    htbStoreFM.Add("FM_SumDan2Par", (decimal)0);
                    htbStoreFM.Add("FM_SumDan3Par", (decimal)0);
                    htbStoreFM.Add("FM_SumDan4Par", (decimal)0);
                    htbStoreFM.Add("FM_SumDan5Par", (decimal)0);
                    htbStoreFM.Add("FM_SumDen", (decimal)0);
                    htbStoreFM.Add("FM_SumKasa", (decimal)0);
                    htbStoreFM.Add("FM_PRGN", 0);
                    htbStoreFM.Add("FM_Back", (decimal)0);

                    // CALLAZA_m_FM_TB receives the line table, batch texts, payments, device mode
                    // with directives and header text. It reports back only through htbStoreFM.
                    CALLAZA_p_Bussiness.CALLAZA_m_FM_TB(callaza_a_sMode, strDPH, dtFM, htbOriginalSN, callaza_loc_sPayments, callaza_loc_sMode, JCenyDPH, callaza_loc_sRegisterZakazka, ref htbStoreFM, EVID, "");
                    FMErr = htbStoreFM["FM_Err"].ToString();
                    // UIDPO is replaced by the UID returned from the module, and that value is
                    // stored and passed on below.
                    UIDPO = htbStoreFM["FM_UID"].ToString();
                    FP = htbStoreFM["FM_Zauc"].ToString();
                    // Each value is unboxed with a direct cast, so the module must return decimals
                    // for the sums and an int for FM_PRGN. Any other boxed type throws
                    // InvalidCastException, which ends in the catch block.
                    dFM_SumPar = (decimal)htbStoreFM["FM_SumPar"];
                    dFM_SumZakl0Par = (decimal)htbStoreFM["FM_SumZakl0Par"];
                    dFM_SumZakl1Par = (decimal)htbStoreFM["FM_SumZakl1Par"];
                    dFM_SumZakl2Par = (decimal)htbStoreFM["FM_SumZakl2Par"];
                    dFM_SumZakl3Par = (decimal)htbStoreFM["FM_SumZakl3Par"];
                    dFM_SumZakl4Par = (decimal)htbStoreFM["FM_SumZakl4Par"];
                    dFM_SumZakl5Par = (decimal)htbStoreFM["FM_SumZakl5Par"];
                    dFM_SumDan1Par = (decimal)htbStoreFM["FM_SumDan1Par"];
                    dFM_SumDan2Par = (decimal)htbStoreFM["FM_SumDan2Par"];
                    dFM_SumDan3Par = (decimal)htbStoreFM["FM_SumDan3Par"];
                    dFM_SumDan4Par = (decimal)htbStoreFM["FM_SumDan4Par"];
                    dFM_SumDan5Par = (decimal)htbStoreFM["FM_SumDan5Par"];
                    SumDen = (decimal)htbStoreFM["FM_SumDen"];
                    SumKasa = (decimal)htbStoreFM["FM_SumKasa"];
                    dFM_Back = (decimal)htbStoreFM["FM_Back"];
                    PoradPC = (int)htbStoreFM["FM_PRGN"];
                }

                string sErrMsg1 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagonKopiaFAKT_01");
                string sErrMsg2 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagonKopiaFAKT_02");
                // CALLAZA_m_VyhodnotenieChybFM turns the error text and the FP flag into a code.
                // Only "0" and "1" take the success branch; every other value goes to the
                // confirmation branch.
                string callaza_loc_sIsVysl = CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(FMErr, FP == "1", sErrMsg1, sErrMsg2);
                if (callaza_loc_sIsVysl == "0" || callaza_loc_sIsVysl == "1")
                {
                    if (callaza_a_sMode == "OB")
                    {
                        // On a successful copy the incremented counter is stored and shown in form
                        // field CALLAZA_ECOPY. The direct SQL connection is used when present,
                        // otherwise the SAP command helper.
                        callaza_loc_sSelect = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_COPY=" + Kopia + " WHERE U_CALLAZA_OPRG=" + callaza_loc_sEOPRG;
                        if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery(callaza_loc_sSelect);
                        }
                        else
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_loc_sSelect);
                        }
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_FormUID, "CALLAZA_ECOPY", Kopia);
                    }
                    else
                    {
                        // The sums go in, and the r* and hvfm keys are seeded with 0M so that
                        // CALLAZA_m_VyhodnotenieNavratenychSumFM can fill them. They are read back
                        // with ToString and parsing, so, unlike htbStoreFM, the returned value
                        // type does not matter.
                        Hashtable htbStoreNazad = new Hashtable();
                        htbStoreNazad.Add("callaza_loc_dFM_SumPar", dFM_SumPar);
                        htbStoreNazad.Add("callaza_loc_dFM_SumZakl0Par", dFM_SumZakl0Par);
                        htbStoreNazad.Add("callaza_loc_dFM_SumZakl1Par", dFM_SumZakl1Par);
                        htbStoreNazad.Add("callaza_loc_dFM_SumZakl2Par", dFM_SumZakl2Par);
                        htbStoreNazad.Add("callaza_loc_dFM_SumZakl3Par", dFM_SumZakl3Par);
                        htbStoreNazad.Add("callaza_loc_dFM_SumZakl4Par", dFM_SumZakl4Par);
                        htbStoreNazad.Add("callaza_loc_dFM_SumZakl5Par", dFM_SumZakl5Par);
                        htbStoreNazad.Add("callaza_loc_dFM_SumDan1Par", dFM_SumDan1Par);
                        htbStoreNazad.Add("callaza_loc_dFM_SumDan2Par", dFM_SumDan2Par);
                        htbStoreNazad.Add("callaza_loc_dFM_SumDan3Par", dFM_SumDan3Par);
                        htbStoreNazad.Add("callaza_loc_dFM_SumDan4Par", dFM_SumDan4Par);
                        htbStoreNazad.Add("callaza_loc_dFM_SumDan5Par", dFM_SumDan5Par);
                        htbStoreNazad.Add("rzakl0", 0M);
                        htbStoreNazad.Add("rzakl1", 0M);
                        htbStoreNazad.Add("rzakl2", 0M);
                        htbStoreNazad.Add("rzakl3", 0M);
                        htbStoreNazad.Add("rzakl4", 0M);
                        htbStoreNazad.Add("rzakl5", 0M);
                        htbStoreNazad.Add("rvat", 0M);
                        htbStoreNazad.Add("rvat2", 0M);
                        htbStoreNazad.Add("rvat3", 0M);
                        htbStoreNazad.Add("rvat4", 0M);
                        htbStoreNazad.Add("rvat5", 0M);
                        htbStoreNazad.Add("hvfm", 0M);
                        CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieNavratenychSumFM("PK_FAKT", callaza_loc_sEOPRG, ref htbStoreNazad, null, null);
                        
                        rzakl0 = CALLAZA_m_ParseDecimal(htbStoreNazad["rzakl0"].ToString());
                        rzakl1 = CALLAZA_m_ParseDecimal(htbStoreNazad["rzakl1"].ToString());
                        rzakl2 = CALLAZA_m_ParseDecimal(htbStoreNazad["rzakl2"].ToString());
                        rzakl3 = CALLAZA_m_ParseDecimal(htbStoreNazad["rzakl3"].ToString());
                        rzakl4 = CALLAZA_m_ParseDecimal(htbStoreNazad["rzakl4"].ToString());
                        rzakl5 = CALLAZA_m_ParseDecimal(htbStoreNazad["rzakl5"].ToString());
                        rvat = CALLAZA_m_ParseDecimal(htbStoreNazad["rvat"].ToString());
                        rvat2 = CALLAZA_m_ParseDecimal(htbStoreNazad["rvat2"].ToString());
                        rvat3 = CALLAZA_m_ParseDecimal(htbStoreNazad["rvat3"].ToString());
                        rvat4 = CALLAZA_m_ParseDecimal(htbStoreNazad["rvat4"].ToString());
                        rvat5 = CALLAZA_m_ParseDecimal(htbStoreNazad["rvat5"].ToString());
                        hvfm = CALLAZA_m_ParseDecimal(htbStoreNazad["hvfm"].ToString());

                        // The receipt row is marked 'U' in both ZAUC and PRNT and receives the
                        // module's receipt number, cashier, current date, time and seconds, daily
                        // and register sums, returned bases and VAT, UID and the back amount. Text
                        // values are wrapped in N'' with apostrophes doubled; decimals are
                        // concatenated with their default ToString.
                        callaza_loc_sSelect = "UPDATE [@CALLAZA_POPRG] SET " +
                            "U_CALLAZA_ZAUC='U', U_CALLAZA_PRNT='U', " +
                            "U_CALLAZA_PRGN=" + PoradPC.ToString() +
                            ",U_CALLAZA_USER=N'" + ("" + callaza_i_sPokladnik).Replace("'", "''") + "'" +
                            ",U_CALLAZA_DATE='" + CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(false) + "'" +
                            ",U_CALLAZA_TIME=" + CALLAZA_p_Bussiness.CALLAZA_m_GetTime(false) +
                            ",U_CALLAZA_SEC=" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratSekundy() +
                            ",U_CALLAZA_SDEN=" + SumDen +
                            ",U_CALLAZA_SKAS=" + SumKasa +
                            ",U_CALLAZA_RZAKL0=" + rzakl0 +
                            ",U_CALLAZA_RZAKL1=" + rzakl1 +
                            ",U_CALLAZA_RZAKL2=" + rzakl2 +
                            ",U_CALLAZA_RZAKL3=" + rzakl3 +
                            ",U_CALLAZA_RZAKL4=" + rzakl4 +
                            ",U_CALLAZA_RZAKL5=" + rzakl5 +
                            ",U_CALLAZA_RVAT=" + rvat +
                            ",U_CALLAZA_RVAT2=" + rvat2 +
                            ",U_CALLAZA_RVAT3=" + rvat3 +
                            ",U_CALLAZA_RVAT4=" + rvat4 +
                            ",U_CALLAZA_RVAT5=" + rvat5 +
                            ",U_CALLAZA_HVFM=" + hvfm +
                            ",U_CALLAZA_UID=N'" + UIDPO.Replace("'", "''") + "'" +
                            ",U_CALLAZA_BACKFM=" + dFM_Back +
                            " WHERE U_CALLAZA_OPRG=" + callaza_loc_sEOPRG;
                        if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery(callaza_loc_sSelect);
                        }
                        else
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_loc_sSelect);
                        }

                        //zavretie ODLN a ORDN
                        if (Tabulka == "ODLN" || Tabulka == "ORDN")
                        {
                            CALLAZA_m_CloseODLNORDN(Tabulka, EOKl);
                        }
                    }
                }
                else
                {
                    // For a copy that the module did not confirm, the user decides. Answer 1 (Yes)
                    // stores the incremented counter exactly as the success path does, and any
                    // other answer leaves the counter unchanged.
                    if (callaza_a_sMode == "OB")
                    {
                        int lErrCode;
                        // The eKasa version asks a plain question, while the older path includes
                        // the module's error text in the question.
                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                            lErrCode = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Bola kópia dokladu vytlačená správne?", 2, "&Áno", "&Nie", "");
                        else
                            lErrCode = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Vyskytla sa chyba pri komunikácii s fiškálnym modulom (" + FMErr + "). Bola kópia dokladu vytlačená správne?", 2, "&Áno", "&Nie", "");
                        if (lErrCode == 1)
                        {
                            callaza_loc_sSelect = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_COPY=" + Kopia + " WHERE U_CALLAZA_OPRG=" + callaza_loc_sEOPRG;
                            if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                            {
                                CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery(callaza_loc_sSelect);
                            }
                            else
                            {
                                CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_loc_sSelect);
                            }
                            CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_FormUID, "CALLAZA_ECOPY", Kopia);
                        }
                    }
                    else
                    {
                        // Outside copy mode, the eKasa version asks the user directly. Otherwise
                        // CALLAZA_m_DisplayLastRecordFM is asked, with kind "FM" and the error
                        // text, and a result of 1 counts as printed.
                        bool callaza_loc_bVyhodnotenie = false;
                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                            callaza_loc_bVyhodnotenie = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Bola kópia dokladu vytlačená správne?", 2, "&Áno", "&Nie", "") == 1);
                        else
                            callaza_loc_bVyhodnotenie = (CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, "FM", FMErr) == 1);
                        if (callaza_loc_bVyhodnotenie)
                        {
                            // The shared parameter table is cleared first because Add throws on an
                            // existing key. CALLAZA_FDGET receives the key "PKF" and this form's
                            // UID. For delivery and return documents it also gets the table and
                            // entry so they can be handled there; other tables get empty values.
                            callaza_i_htParamGET.Clear();
                            callaza_i_htParamGET.Add("KEY", "PKF");
                            callaza_i_htParamGET.Add("FORM", this.CALLAZA_p_SboForm.UniqueID);
                            if (Tabulka == "ODLN" || Tabulka == "ORDN")
                            {
                                callaza_i_htParamGET.Add("TABLE", Tabulka);
                                callaza_i_htParamGET.Add("DOCENTRY", EOKl);
                            }
                            else
                            {
                                callaza_i_htParamGET.Add("TABLE", "");
                                callaza_i_htParamGET.Add("DOCENTRY", "");
                            }
                            // Receipt number, total, bases and VAT come from the stored row dr.
                            // The back amount, UID and daily and register sums come from this run,
                            // and are zero or the stored UID if the module did not return them.
                            callaza_i_htParamGET.Add("CALLAZA_EP501", CALLAZA_m_ParseInt(dr["U_CALLAZA_PRGN"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP502", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_SUMC"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP503Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL0"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP504Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL1"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP505Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL2"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP506Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL3"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP507Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL4"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP508Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL5"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP504D", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT1"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP505D", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT2"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP506D", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT3"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP507D", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT4"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP508D", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT5"].ToString()));
                            callaza_i_htParamGET.Add("CALLAZA_EP508", dFM_Back);
                            callaza_i_htParamGET.Add("CALLAZA_EP509", UIDPO);
                            callaza_i_htParamGET.Add("U_CALLAZA_SUMC", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_SUMC"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL0", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL0"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL1", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL1"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL2", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL2"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL3", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL3"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL4", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL4"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL5", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL5"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_VAT1", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT1"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_VAT2", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT2"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_VAT3", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT3"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_VAT4", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT4"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_VAT5", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT5"].ToString()));
                            callaza_i_htParamGET.Add("U_CALLAZA_OPRG", callaza_loc_sEOPRG);
                            callaza_i_htParamGET.Add("U_CALLAZA_SDEN", SumDen.ToString());
                            callaza_i_htParamGET.Add("U_CALLAZA_SKAS", SumKasa.ToString());
                            callaza_i_htParamGET.Add("U_CALLAZA_USER", callaza_i_sPokladnik);

                            // The three GET flags are reset just before the form is created, so it
                            // starts in the activated, not selected, not canceled state.
                            callaza_i_bActivatedGET = true;
                            callaza_i_bSelectedGET = false;
                            callaza_i_bCanceledGET = false;
                            CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                        }
                    }
                }
                // After an "FM" run, on both the success and failure paths, the form data is
                // reloaded. Item "8" is shown only while CALLAZA_CZAUC is still "N"; items "5" and
                // "5A" are shown in the opposite case.
                if (callaza_a_sMode == "FM")
                {
                    CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshDataSupply();
                    CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues(0);
                    bool callaza_loc_bDokladJeUzavrety = CALLAZA_p_Items["CALLAZA_CZAUC"].CALLAZA_p_ValueConverted != "N";
                    this.CALLAZA_p_SboForm.Items.Item("8").Visible = !callaza_loc_bDokladJeUzavrety;
                    this.CALLAZA_p_SboForm.Items.Item("5").Visible = !this.CALLAZA_p_SboForm.Items.Item("8").Visible;
                    this.CALLAZA_p_SboForm.Items.Item("5A").Visible = this.CALLAZA_p_SboForm.Items.Item("5").Visible;
                }
                // The return inside try still runs the finally block, so dtFM is released on this
                // path too.
                return;
            }
            catch (System.Exception ex)
            {
                // Any exception from inside the try block ends here, including casts of returned
                // values and failures of the device helpers. Tabulka, EOKl and Kopia remain usable
                // because they were assigned before the try block.
                bool callaza_loc_bVyhodnotenie = false;

                if (callaza_a_sMode == "OB")
                {
                    string newex = "";
                    // The prefix "Vyskytla sa chyba: " is added only when the message does not
                    // already contain that phrase. So "timeout" becomes "Vyskytla sa chyba:
                    // timeout", and an already prefixed message passes unchanged.
                    if (ex.Message.IndexOf("Vyskytla sa chyba") == -1)
                        newex = "Vyskytla sa chyba: " + ex.Message;
                    else
                        newex = ex.Message;
                    // In copy mode the user sees the error with the question, and Yes stores the
                    // incremented counter as on the normal paths.
                    callaza_loc_bVyhodnotenie = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Bola kópia dokladu vytlačená správne? " + newex, 2, "&Áno", "&Nie", "") == 1);
                    if (callaza_loc_bVyhodnotenie)
                    {
                        callaza_loc_sSelect = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_COPY=" + Kopia + " WHERE U_CALLAZA_OPRG=" + callaza_loc_sEOPRG;
                        if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery(callaza_loc_sSelect);
                        }
                        else
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_loc_sSelect);
                        }
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_FormUID, "CALLAZA_ECOPY", Kopia);
                    }
                }
                else
                {
                    string newex = "";
                    if (ex.Message.IndexOf("Vyskytla sa chyba") == -1)
                        newex = "Vyskytla sa chyba: " + ex.Message;
                    else
                        newex = ex.Message;
                    // Outside copy mode, CALLAZA_m_DisplayLastRecordFM is called with kind "FMEX"
                    // and the prefixed message. A result of 1 opens CALLAZA_FDGET with the same
                    // parameter set as the non-exception branch.
                    callaza_loc_bVyhodnotenie = (CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, "FMEX", newex) == 1);
                    if (callaza_loc_bVyhodnotenie)
                    {
                        callaza_i_htParamGET.Clear();
                        callaza_i_htParamGET.Add("KEY", "PKF");
                        callaza_i_htParamGET.Add("FORM", this.CALLAZA_p_SboForm.UniqueID);
                        if (Tabulka == "ODLN" || Tabulka == "ORDN")
                        {
                            callaza_i_htParamGET.Add("TABLE", Tabulka);
                            callaza_i_htParamGET.Add("DOCENTRY", EOKl);
                        }
                        else
                        {
                            callaza_i_htParamGET.Add("TABLE", "");
                            callaza_i_htParamGET.Add("DOCENTRY", "");
                        }
                        callaza_i_htParamGET.Add("CALLAZA_EP501", CALLAZA_m_ParseInt(dr["U_CALLAZA_PRGN"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP502", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_SUMC"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP503Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL0"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP504Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL1"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP505Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL2"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP506Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL3"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP507Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL4"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP508Z", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL5"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP504D", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT1"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP505D", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT2"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP506D", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT3"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP507D", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT4"].ToString()));
                        callaza_i_htParamGET.Add("CALLAZA_EP508D", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT5"].ToString()));
                        // When the failure happened before the module answered, dFM_Back and
                        // SumDen still hold zero and UIDPO still holds the value read from the
                        // stored row.
                        callaza_i_htParamGET.Add("CALLAZA_EP508", dFM_Back);
                        callaza_i_htParamGET.Add("CALLAZA_EP509", UIDPO);
                        callaza_i_htParamGET.Add("U_CALLAZA_SUMC", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_SUMC"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL0", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL0"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL1", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL1"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL2", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL2"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL3", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL3"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL4", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL4"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL5", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_ZAKL5"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_VAT1", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT1"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_VAT2", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT2"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_VAT3", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT3"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_VAT4", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT4"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_VAT5", CALLAZA_m_ParseDecimal(dr["U_CALLAZA_VAT5"].ToString()));
                        callaza_i_htParamGET.Add("U_CALLAZA_OPRG", callaza_loc_sEOPRG);
                        callaza_i_htParamGET.Add("U_CALLAZA_SDEN", SumDen.ToString());
                        callaza_i_htParamGET.Add("U_CALLAZA_SKAS", SumKasa.ToString());
                        callaza_i_htParamGET.Add("U_CALLAZA_USER", callaza_i_sPokladnik);

                        callaza_i_bActivatedGET = true;
                        callaza_i_bSelectedGET = false;
                        callaza_i_bCanceledGET = false;
                        CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                    }
                }
                // Returning from catch still runs the finally block.
                return;
            }
            finally
            {
                // dtFM is handed back on every exit from the try block; it is null if the failure
                // occurred before the line query returned.
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtFM);
            }
        }
    }
}
