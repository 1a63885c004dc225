/*
 * Recalculates the lines of a cash-register document table under one of three pricing modes and
 * sums net and VAT per configured rate, posts day-close differences as one SAP Business One
 * journal entry, and offers two small checks for enabled operations and open forms.
 * CALLAZA_m_ProcessDocLines reads the quantity, the VAT percent and a net or gross unit price from
 * each row. It derives the other price and the line amounts with CALLAZA_m_ZaokrFM rounding,
 * writes them back into the same rows, and returns totals through out parameters.
 * CALLAZA_m_ZauctujRozdiely turns the first row of a differences table into a flat list of
 * four-item groups (side, account, amount, tax group), with CALLAZA_m_SetRozdielyDPH appending the
 * per-rate VAT credits, and then turns each group into one journal line. Rate percentages for line
 * processing come from callaza_i_drNastRP, while VAT accounts and tax groups for posting come from
 * CALLAZA_p_NastRP.
 */
using System;
using System.Data;
using System.Collections;

using SAPbouiCOM;


namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_Bussiness : CALLAZA.Base.Bussiness.CALLAZA_Bussiness
    {
        /// <summary>
        /// Rewrites the rows of callaza_a_dtTemp in place and returns that same table instance, so
        /// the caller's rows change even if the return value is ignored. Outputs are:
        /// callaza_a_dCelkom, the grand total; callaza_a_dDPH, the total VAT; callaza_a_dDPH1 to
        /// callaza_a_dDPH5, VAT per configured rate; and callaza_a_dZakl0 to callaza_a_dZakl5, the
        /// net base for zero VAT and for each rate. There is no VAT output for the zero rate. Any
        /// mode other than 1, 2 or 3 leaves every output at zero and the rows untouched.
        /// </summary>
        public System.Data.DataTable CALLAZA_m_ProcessDocLines(int callaza_a_iFMMode, string callaza_a_sFormType,
                                                           System.Data.DataTable callaza_a_dtTemp,
                                                           out decimal callaza_a_dCelkom, out decimal callaza_a_dDPH, out decimal callaza_a_dDPH1, out decimal callaza_a_dDPH2, out decimal callaza_a_dDPH3, out decimal callaza_a_dDPH4, out decimal callaza_a_dZakl0, out decimal callaza_a_dZakl1, out decimal callaza_a_dZakl2, out decimal callaza_a_dZakl3, out decimal callaza_a_dZakl4,
                                                           out decimal callaza_a_dDPH5, out decimal callaza_a_dZakl5)
        {
            System.Data.DataTable callaza_l_dtLines = callaza_a_dtTemp;
            // Every out value is assigned zero first, so an empty table or an unmatched mode still
            // returns defined totals.
            callaza_a_dCelkom = 0m;
            callaza_a_dDPH = 0m;
            callaza_a_dDPH1 = 0m;
            callaza_a_dDPH2 = 0m;
            callaza_a_dDPH3 = 0m;
            callaza_a_dDPH4 = 0m;
            callaza_a_dZakl0 = 0m;
            callaza_a_dZakl1 = 0m;
            callaza_a_dZakl2 = 0m;
            callaza_a_dZakl3 = 0m;
            callaza_a_dZakl4 = 0m;
            callaza_a_dDPH5 = 0m;
            callaza_a_dZakl5 = 0m;

            try
            {
                string callaza_l_sJCD = CALLAZA_p_Nast["U_CALLAZA_JCD"].ToString();

                decimal callaza_l_d00 = 0m, callaza_l_gp = 0m, callaza_l_f_sub = 0m, callaza_l_f_dist = 0m, callaza_l_f_sto = 0m, callaza_l_f_4 = 0m, callaza_l_f_5 = 0m;
                decimal callaza_l_DPH = 0m;
                decimal callaza_l_QNT = 0m, callaza_l_VAT = 0m, callaza_l_PRICE = 0m, callaza_l_PRICEVAT = 0m, callaza_l_VATAMT = 0m, callaza_l_BT = 0m, callaza_l_BT1dph = 0m;

                decimal callaza_l_dHodnotaSazba1 = 0m;
                decimal callaza_l_dHodnotaSazba2 = 0m;
                decimal callaza_l_dHodnotaSazba3 = 0m;
                decimal callaza_l_dHodnotaSazba4 = 0m;
                decimal callaza_l_dHodnotaSazba5 = 0m;

                decimal callaza_l_dBaseTotal = 0m;

                // Settings hold percentages, and dividing by 100 gives fractions, so 20 becomes
                // 0.20. Line VAT is compared against these fractions with decimal equality, which
                // ignores trailing zeros, so a line with 20.00 matches a setting of 20.
                decimal callaza_l_dSazba1 = (CALLAZA_m_ParseDecimal(callaza_i_drNastRP["U_CALLAZA_V1"].ToString())) / 100;
                decimal callaza_l_dSazba2 = (CALLAZA_m_ParseDecimal(callaza_i_drNastRP["U_CALLAZA_V2"].ToString())) / 100;
                decimal callaza_l_dSazba3 = (CALLAZA_m_ParseDecimal(callaza_i_drNastRP["U_CALLAZA_V3"].ToString())) / 100;
                decimal callaza_l_dSazba4 = (CALLAZA_m_ParseDecimal(callaza_i_drNastRP["U_CALLAZA_V4"].ToString())) / 100;
                decimal callaza_l_dSazba5 = (CALLAZA_m_ParseDecimal(callaza_i_drNastRP["U_CALLAZA_V5"].ToString())) / 100;

                // Each mode has its own case. The cases differ in which unit price is the input
                // and in whether total VAT is taken per rate group or summed from per-line
                // amounts.
                switch (callaza_a_iFMMode)
                {
                    #region FM Mode 1 SK
                    // Mode 1 takes the net unit price from U_CALLAZA_UPR. Total VAT is computed
                    // after the loop from each rate group's summed net amount, not from the
                    // per-line VAT.
                    case 1:
                        callaza_l_d00 = 0m;
                        callaza_l_gp = 0m;
                        callaza_l_f_sto = 0m;
                        callaza_l_f_dist = 0m;
                        callaza_l_BT = 0m;
                        callaza_l_DPH = 0m;
                        // A row stops the loop if its VAT percent does not match any configured
                        // rate. Rows before it stay processed, and neither that row nor any later
                        // row is summed or rewritten.
                        foreach (System.Data.DataRow callaza_l_drLine in callaza_l_dtLines.Rows)
                        {
                            callaza_l_QNT = CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_QNTY"].ToString());
                            callaza_l_VAT = (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_VATT"].ToString())) / 100;
                            callaza_l_PRICE = CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_UPR"].ToString());
                            // Net line amount is rounded to two decimals. Example: quantity 2 at
                            // 1.255 gives 2.51. Then VAT at 0.20 is 0.502, which rounds to 0.50,
                            // the gross is 3.01, and the gross unit price is 3.01 / 2 = 1.505 at
                            // three decimals.
                            callaza_l_BT1dph = CALLAZA_m_ZaokrFM("Za", callaza_l_QNT * callaza_l_PRICE);

                            callaza_l_VATAMT = CALLAZA_m_ZaokrFM("Zb", (callaza_l_BT1dph * callaza_l_VAT));
                            callaza_l_BT = callaza_l_BT1dph + callaza_l_VATAMT;
                            // Zero quantity makes this decimal division throw
                            // DivideByZeroException, and the catch below passes it on to the
                            // caller.
                            callaza_l_PRICEVAT = CALLAZA_m_ZaokrFM("Zc", callaza_l_BT / callaza_l_QNT);

                            // The first match wins. Zero is tested before the configured rates, so
                            // a rate configured as 0 lands here and never in its own branch. If
                            // two settings hold the same rate, only the lower-numbered one is ever
                            // matched.
                            if (callaza_l_VAT == 0m)
                            {
                                callaza_l_gp = callaza_l_gp + callaza_l_BT1dph;
                                // The per-rate base and VAT outputs are read from U_CALLAZA_SS and
                                // U_CALLAZA_SSV before this line overwrites those columns. So they
                                // add up the values the row held on entry, not the recalculated
                                // ones.
                                callaza_a_dZakl0 = callaza_a_dZakl0 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());

                            }
                            else if (callaza_l_VAT == callaza_l_dSazba1)
                            {
                                // f_sub collects recalculated net amounts for the rate-1 VAT
                                // computed after the loop. callaza_a_dDPH1 takes the incoming
                                // gross minus the incoming net, so it can differ from the rate-1
                                // part of callaza_a_dDPH when the stored columns do not match the
                                // recalculation.
                                callaza_l_f_sub = callaza_l_f_sub + callaza_l_BT1dph;
                                callaza_a_dZakl1 = callaza_a_dZakl1 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH1 = callaza_a_dDPH1 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba2)
                            {
                                // Same pattern for rate 2: f_dist feeds the VAT after the loop,
                                // and the outputs come from the columns as they were on entry.
                                callaza_l_f_dist = callaza_l_f_dist + callaza_l_BT1dph;
                                callaza_a_dZakl2 = callaza_a_dZakl2 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH2 = callaza_a_dDPH2 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba3)
                            {
                                // Same pattern for rate 3, with f_sto as the group net.
                                callaza_l_f_sto = callaza_l_f_sto + callaza_l_BT1dph;
                                callaza_a_dZakl3 = callaza_a_dZakl3 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH3 = callaza_a_dDPH3 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba4)
                            {
                                // Same pattern for rate 4, with f_4 as the group net.
                                callaza_l_f_4 = callaza_l_f_4 + callaza_l_BT1dph;
                                callaza_a_dZakl4 = callaza_a_dZakl4 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH4 = callaza_a_dDPH4 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba5)
                            {
                                // Same pattern for rate 5, with f_5 as the group net.
                                callaza_l_f_5 = callaza_l_f_5 + callaza_l_BT1dph;
                                callaza_a_dZakl5 = callaza_a_dZakl5 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH5 = callaza_a_dDPH5 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else
                            {
                                // Shows the unmatched percent. This break leaves the foreach, not
                                // the switch, so execution continues with the totals built from
                                // the rows before this one.
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Neznáma sadzba DPH pre FM: " + (callaza_l_VAT * 100).ToString(), 1, "OK", "", "");
                                break;
                            }

                            // Writes back every row that matched a rate. VATT is turned back into
                            // a percent, and QNTY and UPR are rewritten with the values parsed
                            // above.
                            callaza_l_drLine["U_CALLAZA_QNTY"] = callaza_l_QNT;
                            callaza_l_drLine["U_CALLAZA_UPR"] = callaza_l_PRICE;
                            callaza_l_drLine["U_CALLAZA_UPRV"] = callaza_l_PRICEVAT;
                            callaza_l_drLine["U_CALLAZA_VATT"] = callaza_l_VAT * 100;
                            callaza_l_drLine["U_CALLAZA_SS"] = callaza_l_BT1dph;
                            callaza_l_drLine["U_CALLAZA_SSV"] = callaza_l_BT;
                        }
                        // Net total is the plain sum of two-decimal line nets across all groups,
                        // including zero-VAT lines.
                        callaza_l_d00 = callaza_l_gp + callaza_l_f_sub + callaza_l_f_dist + callaza_l_f_sto + callaza_l_f_4 + callaza_l_f_5;
                        // Mode 1 overwrites the rate-1 fraction itself with the rate-1 VAT amount,
                        // so the sum below adds an amount here, not a rate. Any code after this
                        // line that reads callaza_l_dSazba1 gets money, not a percentage.
                        callaza_l_dSazba1 = CALLAZA_m_ZaokrFM("Zd", callaza_l_f_sub * callaza_l_dSazba1);
                        // VAT for each group is computed once on the group's summed net. Example:
                        // two lines of 0.33 at 20% give 0.66 * 0.20 = 0.132, which rounds to 0.13,
                        // where mode 2 would give 0.14.
                        callaza_l_dHodnotaSazba2 = CALLAZA_m_ZaokrFM("Zd", callaza_l_f_dist * callaza_l_dSazba2);
                        callaza_l_dHodnotaSazba3 = CALLAZA_m_ZaokrFM("Zd", callaza_l_f_sto * callaza_l_dSazba3);
                        callaza_l_dHodnotaSazba4 = CALLAZA_m_ZaokrFM("Zd", callaza_l_f_4 * callaza_l_dSazba4);
                        callaza_l_dHodnotaSazba5 = CALLAZA_m_ZaokrFM("Zd", callaza_l_f_5 * callaza_l_dSazba5);
                        // The rate-1 term here is already an amount because of the reassignment
                        // above.
                        callaza_l_DPH = callaza_l_dSazba1 + callaza_l_dHodnotaSazba2 + callaza_l_dHodnotaSazba3 + callaza_l_dHodnotaSazba4 + callaza_l_dHodnotaSazba5;
                        callaza_a_dDPH = callaza_l_DPH;
                        callaza_a_dCelkom = callaza_l_d00 + callaza_l_DPH;

                        // Rounds the grand total with the "Zhv" precision of two decimals. The
                        // difference is added back, so callaza_a_dCelkom ends equal to its rounded
                        // value. The difference itself is not returned.
                        callaza_l_dBaseTotal = CALLAZA_m_ZaokrFM("Zhv", callaza_a_dCelkom) - callaza_a_dCelkom;
                        callaza_a_dCelkom = callaza_a_dCelkom + callaza_l_dBaseTotal;
                        break;
                    #endregion

                    #region FM Mode 2 SK
                    // Mode 2 uses the same per-line calculation as mode 1 and also takes the net
                    // unit price as input. The difference is that total VAT is the sum of the
                    // per-line rounded VAT amounts. Example: two lines of 0.33 at 20% each give
                    // 0.066, which rounds to 0.07, for a total of 0.14.
                    case 2:
                        // These locals are already zero from their declarations, and only one case
                        // runs per call, so the resets do not change the result.
                        callaza_l_d00 = 0m;
                        callaza_l_gp = 0m;
                        callaza_l_PRICEVAT = 0m;
                        callaza_l_PRICE = 0m;
                        callaza_l_BT = 0m;
                        callaza_l_BT1dph = 0m;
                        callaza_l_f_sto = 0m;
                        callaza_l_f_dist = 0m;
                        callaza_l_f_sub = 0m;
                        callaza_l_DPH = 0m;

                        foreach (System.Data.DataRow callaza_l_drLine in callaza_l_dtLines.Rows)
                        {
                            callaza_l_QNT = CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_QNTY"].ToString());
                            callaza_l_VAT = (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_VATT"].ToString())) / 100;
                            callaza_l_PRICE = CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_UPR"].ToString());
                            callaza_l_BT1dph = CALLAZA_m_ZaokrFM("Za", callaza_l_QNT * callaza_l_PRICE);

                            callaza_l_VATAMT = CALLAZA_m_ZaokrFM("Zb", (callaza_l_BT1dph * callaza_l_VAT));
                            callaza_l_BT = callaza_l_BT1dph + callaza_l_VATAMT;
                            callaza_l_PRICEVAT = CALLAZA_m_ZaokrFM("Zc", callaza_l_BT / callaza_l_QNT);

                            if (callaza_l_VAT == 0m)
                            {
                                callaza_l_gp = callaza_l_gp + callaza_l_BT1dph;
                                callaza_a_dZakl0 = callaza_a_dZakl0 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba1)
                            {
                                // Adds the rounded VAT of this line. These per-rate sums are what
                                // callaza_a_dDPH is built from after the loop.
                                callaza_l_dHodnotaSazba1 = callaza_l_dHodnotaSazba1 + callaza_l_VATAMT;
                                callaza_l_f_sub = callaza_l_f_sub + callaza_l_BT1dph;
                                callaza_a_dZakl1 = callaza_a_dZakl1 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH1 = callaza_a_dDPH1 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba2)
                            {
                                callaza_l_dHodnotaSazba2 = callaza_l_dHodnotaSazba2 + callaza_l_VATAMT;
                                callaza_l_f_dist = callaza_l_f_dist + callaza_l_BT1dph;
                                callaza_a_dZakl2 = callaza_a_dZakl2 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH2 = callaza_a_dDPH2 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba3)
                            {
                                callaza_l_dHodnotaSazba3 = callaza_l_dHodnotaSazba3 + callaza_l_VATAMT;
                                callaza_l_f_sto = callaza_l_f_sto + callaza_l_BT1dph;
                                callaza_a_dZakl3 = callaza_a_dZakl3 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH3 = callaza_a_dDPH3 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba4)
                            {
                                callaza_l_dHodnotaSazba4 = callaza_l_dHodnotaSazba4 + callaza_l_VATAMT;
                                callaza_l_f_4 = callaza_l_f_4 + callaza_l_BT1dph;
                                callaza_a_dZakl4 = callaza_a_dZakl4 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH4 = callaza_a_dDPH4 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba5)
                            {
                                callaza_l_dHodnotaSazba5 = callaza_l_dHodnotaSazba5 + callaza_l_VATAMT;
                                callaza_l_f_5 = callaza_l_f_5 + callaza_l_BT1dph;
                                callaza_a_dZakl5 = callaza_a_dZakl5 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH5 = callaza_a_dDPH5 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else
                            {
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Neznáma sadzba DPH pre FM: " + (callaza_l_VAT * 100).ToString(), 1, "OK", "", "");
                                break;
                            }

                            callaza_l_drLine["U_CALLAZA_QNTY"] = callaza_l_QNT;
                            callaza_l_drLine["U_CALLAZA_UPR"] = callaza_l_PRICE;
                            callaza_l_drLine["U_CALLAZA_UPRV"] = callaza_l_PRICEVAT;
                            callaza_l_drLine["U_CALLAZA_VATT"] = callaza_l_VAT * 100;
                            callaza_l_drLine["U_CALLAZA_SS"] = callaza_l_BT1dph;
                            callaza_l_drLine["U_CALLAZA_SSV"] = callaza_l_BT;
                        }

                        // VAT and net totals are sums of two-decimal values, rounded again with
                        // "Zd" precision of two decimals.
                        callaza_l_DPH = CALLAZA_m_ZaokrFM("Zd", callaza_l_dHodnotaSazba1 + callaza_l_dHodnotaSazba2 + callaza_l_dHodnotaSazba3 + callaza_l_dHodnotaSazba4 + callaza_l_dHodnotaSazba5);
                        callaza_l_d00 = CALLAZA_m_ZaokrFM("Zd", callaza_l_gp + callaza_l_f_sub + callaza_l_f_dist + callaza_l_f_sto + callaza_l_f_4 + callaza_l_f_5);

                        callaza_a_dDPH = callaza_l_DPH;
                        // The grand total is the net total plus the VAT total, then brought to two
                        // decimals the same way as in mode 1.
                        callaza_a_dCelkom = callaza_l_d00 + callaza_l_DPH;

                        callaza_l_dBaseTotal = CALLAZA_m_ZaokrFM("Zhv", callaza_a_dCelkom) - callaza_a_dCelkom;
                        callaza_a_dCelkom = callaza_a_dCelkom + callaza_l_dBaseTotal;
                        break;
                    #endregion

                    #region FM Mode 3 SK
                    // Mode 3 takes the gross unit price from U_CALLAZA_UPRV. It extracts VAT from
                    // the gross and derives the net unit price.
                    case 3:
                        callaza_l_d00 = 0m;
                        callaza_l_gp = 0m;
                        callaza_l_PRICE = 0m;
                        callaza_l_f_sto = 0m;
                        callaza_l_f_dist = 0m;
                        callaza_l_BT = 0m;
                        callaza_l_DPH = 0m;


                        foreach (System.Data.DataRow callaza_l_drLine in callaza_l_dtLines.Rows)
                        {

                            callaza_l_QNT = CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_QNTY"].ToString());
                            callaza_l_VAT = (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_VATT"].ToString())) / 100;
                            // Only the gross unit price is read in this mode, and the incoming net
                            // price is ignored.
                            callaza_l_PRICEVAT = CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_UPRV"].ToString());

                            // Gross line amount is rounded to two decimals.
                            callaza_l_BT = CALLAZA_m_ZaokrFM("Za", callaza_l_QNT * callaza_l_PRICEVAT);

                            // VAT contained in a gross amount is gross * rate / (1 + rate).
                            // Example: 12.00 at 0.20 gives 2.40 / 1.20 = 2.00, leaving a net of
                            // 10.00. With quantity 3, the net unit price is 10.00 / 3, which is
                            // 3.333 at three decimals.
                            callaza_l_VATAMT = CALLAZA_m_ZaokrFM("Zb", callaza_l_BT * callaza_l_VAT / (callaza_l_VAT + 1m));
                            callaza_l_BT1dph = callaza_l_BT - callaza_l_VATAMT;
                            // Zero quantity throws here, as in the other modes.
                            callaza_l_PRICE = CALLAZA_m_ZaokrFM("Zc", callaza_l_BT1dph / callaza_l_QNT);

                            if (callaza_l_VAT == 0m)
                            {
                                // With zero VAT, VATAMT is zero, so the net equals the gross.
                                callaza_l_gp = callaza_l_gp + callaza_l_BT1dph;
                                callaza_a_dZakl0 = callaza_a_dZakl0 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba1)
                            {
                                // Per-line extracted VAT accumulates per rate, and the net goes
                                // into the group net as in mode 2.
                                callaza_l_dHodnotaSazba1 = callaza_l_dHodnotaSazba1 + callaza_l_VATAMT;
                                callaza_l_f_sub = callaza_l_f_sub + callaza_l_BT1dph;
                                callaza_a_dZakl1 = callaza_a_dZakl1 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH1 = callaza_a_dDPH1 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba2)
                            {
                                callaza_l_dHodnotaSazba2 = callaza_l_dHodnotaSazba2 + callaza_l_VATAMT;
                                callaza_l_f_dist = callaza_l_f_dist + callaza_l_BT1dph;
                                callaza_a_dZakl2 = callaza_a_dZakl2 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH2 = callaza_a_dDPH2 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba3)
                            {
                                callaza_l_dHodnotaSazba3 = callaza_l_dHodnotaSazba3 + callaza_l_VATAMT;
                                callaza_l_f_sto = callaza_l_f_sto + callaza_l_BT1dph;
                                callaza_a_dZakl3 = callaza_a_dZakl3 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH3 = callaza_a_dDPH3 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba4)
                            {
                                callaza_l_dHodnotaSazba4 = callaza_l_dHodnotaSazba4 + callaza_l_VATAMT;
                                callaza_l_f_4 = callaza_l_f_4 + callaza_l_BT1dph;
                                callaza_a_dZakl4 = callaza_a_dZakl4 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH4 = callaza_a_dDPH4 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else if (callaza_l_VAT == callaza_l_dSazba5)
                            {
                                callaza_l_dHodnotaSazba5 = callaza_l_dHodnotaSazba5 + callaza_l_VATAMT;
                                callaza_l_f_5 = callaza_l_f_5 + callaza_l_BT1dph;
                                callaza_a_dZakl5 = callaza_a_dZakl5 + CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString());
                                callaza_a_dDPH5 = callaza_a_dDPH5 + (CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SSV"].ToString()) - CALLAZA_m_ParseDecimal(callaza_l_drLine["U_CALLAZA_SS"].ToString()));
                            }
                            else
                            {
                                // Unknown rate, handled as in modes 1 and 2: the message is shown
                                // and the loop ends.
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Neznáma sadzba DPH pre FM: " + (callaza_l_VAT * 100).ToString(), 1, "OK", "", "");
                                break;
                            }

                            callaza_l_drLine["U_CALLAZA_QNTY"] = callaza_l_QNT;
                            // UPR receives the derived net unit price. UPRV is written back with
                            // the gross price that was read.
                            callaza_l_drLine["U_CALLAZA_UPR"] = callaza_l_PRICE;
                            callaza_l_drLine["U_CALLAZA_UPRV"] = callaza_l_PRICEVAT;
                            callaza_l_drLine["U_CALLAZA_VATT"] = callaza_l_VAT * 100;
                            // Unlike modes 1 and 2, mode 3 does not write U_CALLAZA_SSV back. The
                            // gross column keeps whatever value came in.
                            callaza_l_drLine["U_CALLAZA_SS"] = callaza_l_BT1dph;
                        }
                        // Totals are built exactly as in mode 2, from the per-line VAT and net
                        // amounts.
                        callaza_l_DPH = CALLAZA_m_ZaokrFM("Zd", callaza_l_dHodnotaSazba1 + callaza_l_dHodnotaSazba2 + callaza_l_dHodnotaSazba3 + callaza_l_dHodnotaSazba4 + callaza_l_dHodnotaSazba5);
                        callaza_l_d00 = CALLAZA_m_ZaokrFM("Zd", callaza_l_gp + callaza_l_f_sub + callaza_l_f_dist + callaza_l_f_sto + callaza_l_f_4 + callaza_l_f_5);

                        callaza_a_dDPH = callaza_l_DPH;
                        callaza_a_dCelkom = callaza_l_d00 + callaza_l_DPH;

                        callaza_l_dBaseTotal = CALLAZA_m_ZaokrFM("Zhv", callaza_a_dCelkom) - callaza_a_dCelkom;
                        callaza_a_dCelkom = callaza_a_dCelkom + callaza_l_dBaseTotal;
                        break;
                    #endregion
                }
            }
            catch (Exception Exc)
            {
                // Any exception, including a missing column or a zero quantity, goes to the
                // caller. Rows already rewritten stay changed.
                throw Exc;
            }

            // Returns the input table itself.
            return (callaza_l_dtLines);

        }

        /// <summary>
        /// Maps a rounding code to a number of decimals and rounds the value through
        /// CALLAZA_m_ZaokruhliMatematicky. Codes "Za", "Zb", "Zd", "Zhv" and "Zk" give 2 decimals,
        /// "Zc" gives 3, and any other code gives 0.
        /// </summary>
        private decimal CALLAZA_m_ZaokrFM(string callaza_a_sMode, decimal callaza_a_dValue)
        {
            // Stays 0 for any code not listed in the switch, so a mistyped code rounds to whole
            // units.
            int callaza_l_iPrecision = 0;
            switch (callaza_a_sMode)
            {
                case "Za":
                case "Zb":
                case "Zd":
                case "Zhv":
                case "Zk":
                    callaza_l_iPrecision = 2;
                    break;
                case "Zc":
                    callaza_l_iPrecision = 3;
                    break;
            }
            // The chosen precision is the only thing the mode code decides.
            return (CALLAZA_m_ZaokruhliMatematicky(callaza_a_dValue, callaza_l_iPrecision));
        }

        /// <summary>
        /// Posts one journal entry with the day-close differences: the rounding difference from the
        /// fiscal printer, the per-rate base differences, the per-rate VAT differences, and an
        /// extra amount a_dHV. Returns true when there is nothing to post or when posting succeeds.
        /// On success the message text becomes the summary and callaza_a_sTransId holds the new
        /// entry key.
        /// </summary>
        public bool CALLAZA_m_ZauctujRozdiely(ref System.Data.DataTable callaza_a_dtDU, decimal a_dHV, string callaza_a_sCisloDennejUzavierky, ref string callaza_a_sErrMsg, out string callaza_a_sTransId)
        {
            // Starts true, so a call with nothing to post reports success without creating a
            // journal entry.
            bool callaza_l_bResult = true;
            callaza_a_sTransId = "";
            // The journal object is created only when there is at least one line to post.
            SAPbobsCOM.JournalEntries callaza_l_JE = null;

            try
            {
                decimal callaza_l_dHVFM = 0m;
                decimal callaza_l_dRZAKL0 = 0m;
                decimal callaza_l_dRZAKL1 = 0m;
                decimal callaza_l_dRZAKL2 = 0m;
                decimal callaza_l_dRZAKL3 = 0m;
                decimal callaza_l_dRZAKL4 = 0m;
                decimal callaza_l_dRZAKL5 = 0m;
                decimal callaza_l_dRDPH = 0m;
                decimal callaza_l_dRDPH2 = 0m;
                decimal callaza_l_dRDPH3 = 0m;
                decimal callaza_l_dRDPH4 = 0m;
                decimal callaza_l_dRDPH5 = 0m;

                // Flat list in which every four entries make one journal line: side ("MD" is debit
                // and anything else is credit), account code, amount, and tax group code, where an
                // empty string means no tax group.
                System.Collections.ArrayList callaza_l_alUctuj = new System.Collections.ArrayList();

                // Row 0 is read only when the table has rows. With an empty table and a non-zero
                // a_dHV, all differences stay zero and only a_dHV is posted.
                if ((callaza_a_dtDU.Rows.Count > 0) || (a_dHV != 0))
                {
                    if (callaza_a_dtDU.Rows.Count > 0)
                    {
                        // Only the first row of the differences table is read, and any further
                        // rows are ignored. Column names are fixed: hvfm, rzakl0 to rzakl5, rvat
                        // and rvat2 to rvat5, plus cash further down.
                        callaza_l_dHVFM = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["hvfm"].ToString());

                        callaza_l_dRZAKL0 = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["rzakl0"].ToString());
                        callaza_l_dRZAKL1 = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["rzakl1"].ToString());
                        callaza_l_dRZAKL2 = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["rzakl2"].ToString());
                        callaza_l_dRZAKL3 = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["rzakl3"].ToString());
                        callaza_l_dRZAKL4 = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["rzakl4"].ToString());
                        callaza_l_dRZAKL5 = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["rzakl5"].ToString());

                        callaza_l_dRDPH = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["rvat"].ToString());
                        callaza_l_dRDPH2 = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["rvat2"].ToString());
                        callaza_l_dRDPH3 = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["rvat3"].ToString());
                        callaza_l_dRDPH4 = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["rvat4"].ToString());
                        callaza_l_dRDPH5 = CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["rvat5"].ToString());
                    }

                    // Lines are built only if some difference or a_dHV is non-zero.
                    if ((callaza_l_dHVFM != 0)
                        || (callaza_l_dRZAKL0 != 0) || (callaza_l_dRZAKL1 != 0) || (callaza_l_dRZAKL2 != 0) || (callaza_l_dRZAKL3 != 0) || (callaza_l_dRZAKL4 != 0) || (callaza_l_dRZAKL5 != 0) || (callaza_l_dRDPH != 0) || (callaza_l_dRDPH2 != 0) || (callaza_l_dRDPH3 != 0) || (callaza_l_dRDPH4 != 0) || (callaza_l_dRDPH5 != 0)
                        || (a_dHV != 0))
                    {
                        // From here on, success is reported only after the journal entry is added.
                        // A failed Add or an exception leaves false.
                        callaza_l_bResult = false;
                        bool callaza_l_bHVColumnExist = false;
                        bool callaza_l_bBaseColumnExist = false;
                        bool callaza_l_bTaxColumnExist = false;

                        string callaza_l_sUctKonHVCode = "";

                        // A non-zero hvfm can only come from row 0, so the row exists when cash is
                        // read below.
                        if (callaza_l_dHVFM != 0)
                        {
                            callaza_l_bHVColumnExist = true;
                            // A non-zero cash value selects CALLAZA_p_UctKonPO for the debit, and
                            // otherwise CALLAZA_p_UctKonKA is used.
                            if (CALLAZA_m_ParseDecimal(callaza_a_dtDU.Rows[0]["cash"].ToString()) != 0)
                            {
                                callaza_l_sUctKonHVCode = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;
                            }
                            else
                            {
                                callaza_l_sUctKonHVCode = CALLAZA_p_AddOn.CALLAZA_p_UctKonKA;
                            }
                        }

                        // Tests the sum, not each value. For example, rzakl1 = 1 and rzakl2 = -1
                        // sum to zero, so no base line is posted.
                        if (callaza_l_dRZAKL0 + callaza_l_dRZAKL1 + callaza_l_dRZAKL2 + callaza_l_dRZAKL3 + callaza_l_dRZAKL4 + callaza_l_dRZAKL5 != 0)
                        {
                            callaza_l_bBaseColumnExist = true;
                        }

                        // Unlike the base test, any single non-zero VAT difference counts.
                        if ((callaza_l_dRDPH != 0) || (callaza_l_dRDPH2 != 0) || (callaza_l_dRDPH3 != 0) || (callaza_l_dRDPH4 != 0) || (callaza_l_dRDPH5 != 0))
                        {
                            callaza_l_bTaxColumnExist = true;
                        }

                        // Lines are chosen by the three flags. When hvfm is non-zero, the debit
                        // goes to the account picked above. Base differences are credited to
                        // CALLAZA_p_UctKonHV when hvfm exists, and to CALLAZA_p_UctKonDP when it
                        // does not.
                        if (callaza_l_bHVColumnExist)
                        {
                            if (callaza_l_bBaseColumnExist)
                            {
                                if (callaza_l_bTaxColumnExist)
                                {
                                    // All three flags are set: a debit of hvfm, a credit of the
                                    // summed base differences, then one credit per non-zero VAT
                                    // difference.
                                    callaza_l_alUctuj.Add("MD");
                                    callaza_l_alUctuj.Add(callaza_l_sUctKonHVCode);
                                    callaza_l_alUctuj.Add(callaza_l_dHVFM);
                                    callaza_l_alUctuj.Add("");

                                    callaza_l_alUctuj.Add("DAL");
                                    callaza_l_alUctuj.Add(CALLAZA_p_AddOn.CALLAZA_p_UctKonHV);
                                    callaza_l_alUctuj.Add(callaza_l_dRZAKL0 + callaza_l_dRZAKL1 + callaza_l_dRZAKL2 + callaza_l_dRZAKL3 + callaza_l_dRZAKL4 + callaza_l_dRZAKL5);
                                    callaza_l_alUctuj.Add("");

                                    CALLAZA_m_SetRozdielyDPH(callaza_l_dRDPH, callaza_l_dRDPH2, callaza_l_dRDPH3, callaza_l_dRDPH4, callaza_l_dRDPH5, ref callaza_l_alUctuj);
                                }
                                else
                                {
                                    // No VAT differences: only the hvfm debit and the base credit
                                    // are added.
                                    callaza_l_alUctuj.Add("MD");
                                    callaza_l_alUctuj.Add(callaza_l_sUctKonHVCode);
                                    callaza_l_alUctuj.Add(callaza_l_dHVFM);
                                    callaza_l_alUctuj.Add("");

                                    callaza_l_alUctuj.Add("DAL");
                                    callaza_l_alUctuj.Add(CALLAZA_p_AddOn.CALLAZA_p_UctKonHV);
                                    callaza_l_alUctuj.Add(callaza_l_dRZAKL0 + callaza_l_dRZAKL1 + callaza_l_dRZAKL2 + callaza_l_dRZAKL3 + callaza_l_dRZAKL4 + callaza_l_dRZAKL5);
                                    callaza_l_alUctuj.Add("");
                                }
                            }
                            else
                            {
                                // No base difference. If there are also no VAT differences, this
                                // branch adds nothing, and the hvfm amount is not posted.
                                if (callaza_l_bTaxColumnExist)
                                {
                                    callaza_l_alUctuj.Add("MD");
                                    callaza_l_alUctuj.Add(callaza_l_sUctKonHVCode);
                                    callaza_l_alUctuj.Add(callaza_l_dHVFM);
                                    callaza_l_alUctuj.Add("");

                                    CALLAZA_m_SetRozdielyDPH(callaza_l_dRDPH, callaza_l_dRDPH2, callaza_l_dRDPH3, callaza_l_dRDPH4, callaza_l_dRDPH5, ref callaza_l_alUctuj);
                                }
                            }
                        }
                        else
                        {
                            // No hvfm difference. Base differences are posted only together with
                            // VAT differences, and a base-only case adds no lines here.
                            if (callaza_l_bBaseColumnExist)
                            {
                                if (callaza_l_bTaxColumnExist)
                                {
                                    // Base differences are credited to CALLAZA_p_UctKonDP here,
                                    // not to CALLAZA_p_UctKonHV.
                                    callaza_l_alUctuj.Add("DAL");
                                    callaza_l_alUctuj.Add(CALLAZA_p_AddOn.CALLAZA_p_UctKonDP);
                                    callaza_l_alUctuj.Add(callaza_l_dRZAKL0 + callaza_l_dRZAKL1 + callaza_l_dRZAKL2 + callaza_l_dRZAKL3 + callaza_l_dRZAKL4 + callaza_l_dRZAKL5);
                                    callaza_l_alUctuj.Add("");

                                    CALLAZA_m_SetRozdielyDPH(callaza_l_dRDPH, callaza_l_dRDPH2, callaza_l_dRDPH3, callaza_l_dRDPH4, callaza_l_dRDPH5, ref callaza_l_alUctuj);
                                }
                            }
                            else
                            {
                                if (callaza_l_bTaxColumnExist)
                                {
                                    // Only VAT differences: each non-zero rate becomes its own
                                    // credit line.
                                    CALLAZA_m_SetRozdielyDPH(callaza_l_dRDPH, callaza_l_dRDPH2, callaza_l_dRDPH3, callaza_l_dRDPH4, callaza_l_dRDPH5, ref callaza_l_alUctuj);
                                }
                            }
                        }

                        // a_dHV is posted as a matching pair, debit CALLAZA_p_UctKonPO and credit
                        // CALLAZA_p_UctKonHV, after all other lines and whatever the flags were.
                        if (a_dHV != 0)
                        {
                            callaza_l_alUctuj.Add("MD");
                            callaza_l_alUctuj.Add(CALLAZA_p_AddOn.CALLAZA_p_UctKonPO);
                            callaza_l_alUctuj.Add(a_dHV);
                            callaza_l_alUctuj.Add("");

                            callaza_l_alUctuj.Add("DAL");
                            callaza_l_alUctuj.Add(CALLAZA_p_AddOn.CALLAZA_p_UctKonHV);
                            callaza_l_alUctuj.Add(a_dHV);
                            callaza_l_alUctuj.Add("");
                        }

                    }
                }

                // An empty list, either because nothing differed or because the flag combination
                // added no lines, counts as success.
                if (callaza_l_alUctuj.Count > 0)
                {

                    // Gets a new journal entry object from the company connection held by the
                    // add-on.
                    callaza_l_JE = (SAPbobsCOM.JournalEntries)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oJournalEntries);
                    // Header dates are the current time, and each journal line copies them below.
                    callaza_l_JE.ReferenceDate = DateTime.Now;
                    callaza_l_JE.TaxDate = DateTime.Now;
                    callaza_l_JE.VatDate = DateTime.Now;
                    callaza_l_JE.DueDate = DateTime.Now;
                    // References carry the cash register number and the day-close number, which
                    // identify the entry.
                    callaza_l_JE.Reference = "RP:" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                    callaza_l_JE.Reference2 = "DU:" + callaza_a_sCisloDennejUzavierky;
                    callaza_l_JE.Memo = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ZauctujRozdiely_01");

                    string callaza_l_sLogDetail = "";
                    // Steps through the list four entries at a time, one journal line for each
                    // group.
                    for (int callaza_l_iRow = 0; callaza_l_iRow < callaza_l_alUctuj.Count; callaza_l_iRow += 4)
                    {
                        // A new journal entry object already holds one empty line, so Lines.Add()
                        // is called only before the second and later groups.
                        if (callaza_l_iRow > 0)
                        {
                            callaza_l_JE.Lines.Add();
                        }

                        // Every line gets the default branch.
                        callaza_l_JE.Lines.BPLID = CALLAZA_p_AddOn.p_DefaultBranch;

                        // The account code sits at offset 1 in each group.
                        callaza_l_JE.Lines.AccountCode = callaza_l_alUctuj[callaza_l_iRow + 1].ToString();

                        // Only the literal "MD" means debit, and every other side value is posted
                        // as credit.
                        if (callaza_l_alUctuj[callaza_l_iRow].ToString() == "MD")
                        {
                            // Amounts are stored as decimals in the list and passed through text
                            // to the double fields of the line.
                            callaza_l_JE.Lines.Debit = CALLAZA_m_ParseDouble(callaza_l_alUctuj[callaza_l_iRow + 2].ToString());
                            callaza_l_JE.Lines.Credit = 0;
                        }
                        else
                        {
                            callaza_l_JE.Lines.Debit = 0;
                            callaza_l_JE.Lines.Credit = CALLAZA_m_ParseDouble(callaza_l_alUctuj[callaza_l_iRow + 2].ToString());
                        }
                        // ShortName is set to the account code itself.
                        callaza_l_JE.Lines.ShortName = callaza_l_JE.Lines.AccountCode;

                        callaza_l_JE.Lines.ReferenceDate1 = callaza_l_JE.ReferenceDate;
                        callaza_l_JE.Lines.TaxDate = callaza_l_JE.TaxDate;
                        callaza_l_JE.Lines.VatDate = callaza_l_JE.VatDate;

                        callaza_l_JE.Lines.DueDate = callaza_l_JE.DueDate;

                        // A tax group is set only for VAT lines from CALLAZA_m_SetRozdielyDPH.
                        // BaseSum is set to zero there.
                        if (callaza_l_alUctuj[callaza_l_iRow + 3].ToString() != "")
                        {
                            callaza_l_JE.Lines.TaxGroup = callaza_l_alUctuj[callaza_l_iRow + 3].ToString();
                            callaza_l_JE.Lines.BaseSum = 0;
                        }
                        // The logged index is the list offset, so lines show as 0, 4, 8 and so on,
                        // not 1, 2, 3.
                        callaza_l_sLogDetail = callaza_l_sLogDetail + "\r\n" + (callaza_l_iRow).ToString().PadRight(2) + ";";
                        callaza_l_sLogDetail = callaza_l_sLogDetail + "AccountCode=" + callaza_l_JE.Lines.AccountCode.PadRight(8) + ";";
                        callaza_l_sLogDetail = callaza_l_sLogDetail + "Debit=" + callaza_l_JE.Lines.Debit.ToString().PadRight(5) + ";";
                        callaza_l_sLogDetail = callaza_l_sLogDetail + "Credit=" + callaza_l_JE.Lines.Credit.ToString().PadRight(5) + ";";
                        callaza_l_sLogDetail = callaza_l_sLogDetail + "TaxGroup=" + callaza_l_JE.Lines.TaxGroup.PadRight(10) + ";";
                        callaza_l_sLogDetail = callaza_l_sLogDetail + "BaseSum=" + callaza_l_JE.Lines.BaseSum.ToString();

                    }
                    // Writes the line detail to the log before Add, so it is recorded even if
                    // posting fails.
                    CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, "  " + callaza_l_sLogDetail);

                    // Add returns 0 on success. Any other value leaves the result false and
                    // callaza_a_sTransId empty.
                    if (callaza_l_JE.Add() != 0)
                    {
                        int callaza_l_iErrCode = 0;
                        string callaza_l_sErrMsg = "";

                        // Reads the error code and text of the failed Add for the message.
                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetLastError(out callaza_l_iErrCode, out callaza_l_sErrMsg);

                        // The failure message starts with the same localized text as the memo and
                        // then adds the error code and text.
                        callaza_a_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ZauctujRozdiely_01");
                        callaza_a_sErrMsg = callaza_a_sErrMsg + ":: Error in Journal Entry: " + callaza_l_iErrCode.ToString() + "/" + callaza_l_sErrMsg;
                    }
                    else
                    {
                        // The key of the entry just added is returned through callaza_a_sTransId.
                        CALLAZA_p_SboCompany.GetNewObjectCode(out callaza_a_sTransId);

                        // Fills the summary template: %par1% is hvfm, %par2% is the base
                        // difference sum, and %par3% is the VAT difference sum, each with two
                        // decimals and the local currency. a_dHV does not appear in the summary.
                        callaza_a_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ZauctujRozdiely_02");
                        callaza_a_sErrMsg = callaza_a_sErrMsg.Replace("%par1%", CALLAZA_m_TransformNumberToString(callaza_l_dHVFM, 2) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                        callaza_a_sErrMsg = callaza_a_sErrMsg.Replace("%par2%", CALLAZA_m_TransformNumberToString(callaza_l_dRZAKL0 + callaza_l_dRZAKL1 + callaza_l_dRZAKL2 + callaza_l_dRZAKL3 + callaza_l_dRZAKL4 + callaza_l_dRZAKL5, 2) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                        callaza_a_sErrMsg = callaza_a_sErrMsg.Replace("%par3%", CALLAZA_m_TransformNumberToString(callaza_l_dRDPH + callaza_l_dRDPH2 + callaza_l_dRDPH3 + callaza_l_dRDPH4 + callaza_l_dRDPH5, 2) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);

                        callaza_l_bResult = true;
                    }
                }
                else
                {
                    // Nothing to post, so the call succeeds without a journal entry.
                    callaza_l_bResult = true;
                }
            }
            catch (Exception Exc)
            {
                // The exception text replaces the message. The result keeps whatever the flag held
                // when the exception occurred.
                callaza_a_sErrMsg = Exc.Message;
            }

            return (callaza_l_bResult);
        }

        /// <summary>
        /// Appends one credit group for each non-zero VAT difference, in rate order 1 to 5. For
        /// rate n, the account comes from U_CALLAZA_VnU and the tax group from U_CALLAZA_VnK. Zero
        /// differences add nothing, so the list may be left unchanged.
        /// </summary>
        private void CALLAZA_m_SetRozdielyDPH(decimal callaza_a_dRVAT, decimal callaza_a_dRVAT2, decimal callaza_a_dRVAT3, decimal callaza_a_dRVAT4, decimal callaza_a_dRVAT5, ref System.Collections.ArrayList callaza_a_alUctuj)
        {
            if (callaza_a_dRVAT != 0)
            {
                callaza_a_alUctuj.Add("DAL");
                // The account and the tax group code come from the same settings row, so a rate's
                // VAT line and its tax group always belong together.
                callaza_a_alUctuj.Add(CALLAZA_p_NastRP["U_CALLAZA_V1U"].ToString());
                callaza_a_alUctuj.Add(callaza_a_dRVAT);
                callaza_a_alUctuj.Add(CALLAZA_p_NastRP["U_CALLAZA_V1K"].ToString());
            }

            if (callaza_a_dRVAT2 != 0)
            {
                callaza_a_alUctuj.Add("DAL");
                callaza_a_alUctuj.Add(CALLAZA_p_NastRP["U_CALLAZA_V2U"].ToString());
                callaza_a_alUctuj.Add(callaza_a_dRVAT2);
                callaza_a_alUctuj.Add(CALLAZA_p_NastRP["U_CALLAZA_V2K"].ToString());
            }

            if (callaza_a_dRVAT3 != 0)
            {
                callaza_a_alUctuj.Add("DAL");
                callaza_a_alUctuj.Add(CALLAZA_p_NastRP["U_CALLAZA_V3U"].ToString());
                callaza_a_alUctuj.Add(callaza_a_dRVAT3);
                callaza_a_alUctuj.Add(CALLAZA_p_NastRP["U_CALLAZA_V3K"].ToString());
            }

            if (callaza_a_dRVAT4 != 0)
            {
                callaza_a_alUctuj.Add("DAL");
                callaza_a_alUctuj.Add(CALLAZA_p_NastRP["U_CALLAZA_V4U"].ToString());
                callaza_a_alUctuj.Add(callaza_a_dRVAT4);
                callaza_a_alUctuj.Add(CALLAZA_p_NastRP["U_CALLAZA_V4K"].ToString());
            }

            if (callaza_a_dRVAT5 != 0)
            {
                callaza_a_alUctuj.Add("DAL");
                callaza_a_alUctuj.Add(CALLAZA_p_NastRP["U_CALLAZA_V5U"].ToString());
                callaza_a_alUctuj.Add(callaza_a_dRVAT5);
                callaza_a_alUctuj.Add(CALLAZA_p_NastRP["U_CALLAZA_V5K"].ToString());
            }
        }

        /// <summary>
        /// Reports whether an operation mode is enabled for the current cash register. The check is
        /// done by CALLAZA_m_EnabledOperation2010 with the register number, and exceptions are
        /// passed to the caller.
        /// </summary>
        public bool CALLAZA_m_SupportedEP(string callaza_a_sMode)
        {
            Boolean callaza_l_bResult = false;

            try
            {
                callaza_l_bResult = CALLAZA_m_EnabledOperation2010(CALLAZA_p_AddOn.CALLAZA_p_FCisPokl, callaza_a_sMode);
            }
            catch (Exception Exc)
            {
                throw Exc;
            }

            return (callaza_l_bResult);
        }

        /// <summary>
        /// Returns false when an open form in the application has this unique ID, and true
        /// otherwise, including when no forms are open. The loop keeps scanning after a match,
        /// which does not change the result.
        /// </summary>
        public Boolean CALLAZA_m_IsFormClosed(string callaza_a_sFormUID)
        {
            Boolean callaza_l_bResult = true;

            try
            {
                // Walks every open form of the running application and compares unique IDs
                // exactly.
                foreach (SAPbouiCOM.Form callaza_l_foForms in CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms)
                {
                    if (callaza_l_foForms.UniqueID == callaza_a_sFormUID)
                    {
                        callaza_l_bResult = false;
                    }
                }
            }
            catch (Exception Exc)
            {
                throw Exc;
            }

            return (callaza_l_bResult);
        }
    }
}
