/*
 * Computes the amounts and lookup values for a cash-register payment form. CALLAZA_m_RefreshItems
 * splits the sum due into cash and card parts and writes a description and the signed and unsigned
 * sum into the first row of callaza_i_dtData. It then totals the document lines by tax base and
 * VAT through CALLAZA_m_ProcessDocLines and stores every result through CALLAZA_p_HDInfoClass,
 * keyed by register number and form type. The helpers round to half units, check whether cash and
 * card amounts settle a sum, and build a document label from the form type and two form items.
 * Other helpers look up a VAT rate, freight data or item data by code in DataTables, doubling any
 * apostrophe in the code so it cannot break the filter expression.
 */
using System;
using System.Data;
using System.Windows.Forms;

using SAPbobsCOM;
using SAPbouiCOM;

using CALLAZA.Base.AddOn;
using CALLAZA.Base.Form;
using CALLAZA.Base.UserTable;

using FiskalnyModul;
using Application = System.Windows.Forms.Application;
using DataColumn = System.Data.DataColumn;
using DataRow = System.Data.DataRow;
using DataTable = System.Data.DataTable;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_FDPRGM0 : CALLAZA_Form
    {
        /// <summary>
        /// Zaokruhli na 50 haliera
        /// </summary>
        /// <param name="callaza_a_dHodnota"></param>
        /// <returns></returns>
        private decimal CALLAZA_m_ZaokruhliNa50Hal(decimal callaza_a_dHodnota)
        {
            // Only the size of the fraction picks the result: 12.20 gives 12, 12.30 gives 12.5 and
            // 12.80 gives 13; a negative amount rounds the same way away from zero, so -3.8 gives
            // -4. A value outside the int range throws an OverflowException.
            decimal callaza_l_dHodnota = callaza_a_dHodnota;
            try
            {
                // The cast truncates toward zero, so the integer part of -3.8 is -3 and of 3.8 is
                // 3; the sign is then added back when rounding up.
                int callaza_l_iHPart = (int)callaza_a_dHodnota;
                int callaza_l_iSign = Math.Sign(callaza_a_dHodnota);
                // The fraction is taken as an absolute value, so one pair of thresholds, 0.25 and
                // 0.75, serves both positive and negative amounts.
                float callaza_l_fDesPart = Math.Abs((float)callaza_a_dHodnota - callaza_l_iHPart);
                if (callaza_l_fDesPart < 0.25)
                    callaza_l_dHodnota = callaza_l_iHPart;
                else if (callaza_l_fDesPart >= 0.75)
                    callaza_l_dHodnota = callaza_l_iHPart + callaza_l_iSign;
                else
                    callaza_l_dHodnota = callaza_l_iHPart + callaza_l_iSign * Convert.ToDecimal(0.5);
            }
            catch (Exception ex) { throw ex; }
            return callaza_l_dHodnota;
        }
        /// <summary>
        /// Kontrola súctu fiškalne + hotovosť
        /// </summary>
        /// <param name="callaza_a_dSumaNaUhradu"></param>
        /// <param name="callaza_a_dCash"></param>
        /// <param name="callaza_a_dCard"></param>
        /// <param name="callaza_a_dVydane"></param>
        /// <param name="callaza_a_bZapornaUhrada"></param>
        /// <returns>TRUE zaplatene OK, FLASE nezaplatene</returns>
        private bool CALLAZA_m_IsCashCardOK(decimal callaza_a_dSumaNaUhradu, decimal callaza_a_dCash,decimal callaza_a_dCard, decimal callaza_a_dVydane, bool callaza_a_bZapornaUhrada)
        {
            // Starts at false; only a branch below whose conditions all hold makes the payment
            // acceptable.
            bool callaza_l_bRetVal = false;
            // An ordinary payment only needs cash plus card to reach the sum, with every amount on
            // the sum's side of zero. For example, due 10 with cash 8, card 5 and change 3 passes.
            // A negative sum due without the flag works mirrored, and a zero sum due accepts only
            // all-zero amounts.
            if(!callaza_a_bZapornaUhrada && callaza_a_dSumaNaUhradu != 0)
            {
                // Overpayment is allowed here: due 10, cash 12, card 0 passes, and the surplus is
                // expected to appear as non-negative change.
                if(callaza_a_dSumaNaUhradu > 0) callaza_l_bRetVal = ((callaza_a_dCash + callaza_a_dCard) >= callaza_a_dSumaNaUhradu) && (callaza_a_dCash >= 0) && (callaza_a_dCard >= 0) && (callaza_a_dVydane >= 0);
                else callaza_l_bRetVal = ((callaza_a_dCash + callaza_a_dCard) <= callaza_a_dSumaNaUhradu) && (callaza_a_dCash <= 0) && (callaza_a_dCard <= 0) && (callaza_a_dVydane <= 0);
            }
            else if (callaza_a_bZapornaUhrada && callaza_a_dSumaNaUhradu != 0)
            {
                // With the flag set, the parts must add up to the sum exactly and no change may be
                // given. For example, due -20 with cash -15, card -5 and change 0 passes, while
                // cash -25 fails.
                if (callaza_a_dSumaNaUhradu < 0) callaza_l_bRetVal = ((callaza_a_dCash + callaza_a_dCard) == callaza_a_dSumaNaUhradu) && (callaza_a_dCash <= 0) && (callaza_a_dCard <= 0) && (callaza_a_dVydane == 0);
                else callaza_l_bRetVal = ((callaza_a_dCash + callaza_a_dCard) == callaza_a_dSumaNaUhradu) && (callaza_a_dCash >= 0) && (callaza_a_dCard >= 0) && (callaza_a_dVydane == 0);
            }
            else
                callaza_l_bRetVal = (callaza_a_dCash == 0) && (callaza_a_dCard == 0) && (callaza_a_dVydane == 0);
            return callaza_l_bRetVal;
        }
        /// <summary>
        /// Refreshne sumy dokladu a stlpec U_CALLAZA_DSCR, obsahuje nazov dokladu a textacie.
        /// </summary>
        private void CALLAZA_m_RefreshItems()
        {
            try
            {
                // Item "3" is disabled at the start of every refresh, whichever branch follows.
                CALLAZA_p_Items["3"].CALLAZA_p_SboItem.Enabled = false;
                // The cash and card split runs when p_Zaokr5c is off. It also runs when p_Zaokr5c
                // is on and a partial payment is open but not completed. Otherwise the totals and
                // the cash and card parts kept from earlier calls stay as they are.
                if (!CALLAZA_p_Bussiness.p_Zaokr5c || (CALLAZA_p_Bussiness.p_Zaokr5c && callaza_i_bPartialPayment && !callaza_i_bPartialCompleted))
                {
                    // Both totals take the sum due before the split below can change it; these
                    // field values, not the line totals computed later, are what gets stored as
                    // SumaBezDPH and SumaSDPH.
                    callaza_i_dSumaBezDPH = callaza_i_dSumaNaUhradu;
                    callaza_i_dSumaSDPH = callaza_i_dSumaNaUhradu;
                    if (CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard != 0)
                    {
                        // The card part stays fixed and cash gets the remainder passed through
                        // m_Zaokr5c. The sum due is then rebuilt from the two parts, so it can
                        // differ from the value it had on entry.
                        CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = CALLAZA_p_Bussiness.m_Zaokr5c(callaza_i_dSumaNaUhradu - CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                        callaza_i_dSumaNaUhradu = CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard;
                    }
                    else
                    {
                        // With no card part, the whole sum is cash and the card part is reset to
                        // exactly 0.
                        CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = callaza_i_dSumaNaUhradu;
                        CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = 0;
                    }
                }
                string callaza_l_sCheckValue = "";
                // Form type 65308 takes its document title from U_CALLAZA_TZA; every other form
                // type uses U_CALLAZA_TOF.
                if(callaza_i_sFormTypeEx == "65308")
                    callaza_l_sCheckValue = "U_CALLAZA_TZA";
                else
                    callaza_l_sCheckValue = "U_CALLAZA_TOF";
                // The chosen setting name is replaced by its value from CALLAZA_p_Nast, so the
                // description holds the configured text, not the column name.
                callaza_l_sCheckValue = CALLAZA_p_Bussiness.CALLAZA_p_Nast[callaza_l_sCheckValue].ToString();
                // A partial payment gets the U_CALLAZA_SKRNC prefix instead of U_CALLAZA_SKRN.
                if (callaza_i_bPartialPayment)
                    callaza_l_sCheckValue = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_SKRNC"].ToString() + " " + callaza_l_sCheckValue;
                else
                    callaza_l_sCheckValue = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_SKRN"].ToString() + " " + callaza_l_sCheckValue;
                // Only the first row is written, so callaza_i_dtData must already hold at least
                // one row, or Rows[0] throws.
                DataRow callaza_l_drData = callaza_i_dtData.Rows[0];
                callaza_l_drData["U_CALLAZA_DSCR"] = callaza_l_sCheckValue;
                // U_CALLAZA_SS and U_CALLAZA_SSV keep the sign, so a refund stays negative here
                // while the U_CALLAZA_UPR pair below holds its absolute value.
                callaza_l_drData["U_CALLAZA_SS"] = callaza_i_dSumaNaUhradu;
                callaza_l_drData["U_CALLAZA_SSV"] = callaza_i_dSumaNaUhradu;
                // The U_CALLAZA_UPR fields hold the sum without its sign, so a refund shows a
                // positive amount here.
                callaza_l_drData["U_CALLAZA_UPR"] = Math.Abs(callaza_i_dSumaNaUhradu);
                callaza_l_drData["U_CALLAZA_UPRV"] = Math.Abs(callaza_i_dSumaNaUhradu);
                decimal callaza_l_dSumaBezDPH, callaza_l_dSumaSDPH, callaza_l_dSumaZakl0, callaza_l_dSumaZakl1, callaza_l_dSumaZakl2, callaza_l_dSumaZakl3, callaza_l_dSumaZakl4, callaza_l_dSumaZakl5, callaza_l_dSumaDPH1, callaza_l_dSumaDPH2, callaza_l_dSumaDPH3, callaza_l_dSumaDPH4, callaza_l_dSumaDPH5;
                // The zeroing is redundant for the compiler, because every variable is also an out
                // argument that CALLAZA_m_ProcessDocLines must assign.
                callaza_l_dSumaBezDPH = callaza_l_dSumaSDPH = callaza_l_dSumaZakl0 = callaza_l_dSumaZakl1 = callaza_l_dSumaZakl2 = callaza_l_dSumaZakl3 = callaza_l_dSumaZakl4 = callaza_l_dSumaZakl5 = callaza_l_dSumaDPH1 = callaza_l_dSumaDPH2 = callaza_l_dSumaDPH3 = callaza_l_dSumaDPH4 = callaza_l_dSumaDPH5 = 0;
                // The out arguments follow the callee's parameter order, in which the fifth VAT
                // sum comes after the fourth base and before the fifth base, so reordering them
                // would swap values silently. The returned table holds the processed document
                // lines.
                DataTable callaza_l_dtData = CALLAZA_p_Bussiness.CALLAZA_m_ProcessDocLines(callaza_i_iFMMode, callaza_i_sFormTypeEx, callaza_i_dtData, out callaza_l_dSumaBezDPH, out callaza_l_dSumaSDPH, out callaza_l_dSumaDPH1, out callaza_l_dSumaDPH2, out callaza_l_dSumaDPH3,out callaza_l_dSumaDPH4, out callaza_l_dSumaZakl0, out callaza_l_dSumaZakl1, out callaza_l_dSumaZakl2, 
                                                                              out callaza_l_dSumaZakl3, out callaza_l_dSumaZakl4, out callaza_l_dSumaDPH5, out callaza_l_dSumaZakl5);
                // Cash is shown with the cash part alone, as the split above left it.
                _sboUds_ESUMK.ValueEx = CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard.ToString();
                _sboUds_ECASH.ValueEx = CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash.ToString();
                // Every value is stored under the same pair of register number and form type, so a
                // later reader must use both to find this form's data.
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaBezDPH, callaza_i_dSumaBezDPH);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaSDPH, callaza_i_dSumaSDPH);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu, callaza_i_dSumaNaUhradu);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.PartialPayment, callaza_i_bPartialPayment);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.PartialCompleted, callaza_i_bPartialCompleted);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.PartialSum, callaza_i_dPartialSum);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl0, callaza_l_dSumaZakl0);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl1, callaza_l_dSumaZakl1);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl2, callaza_l_dSumaZakl2);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl3, callaza_l_dSumaZakl3);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl4, callaza_l_dSumaZakl4);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl5, callaza_l_dSumaZakl5);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH1, callaza_l_dSumaDPH1);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH2, callaza_l_dSumaDPH2);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH3, callaza_l_dSumaDPH3);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH4, callaza_l_dSumaDPH4);
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH5, callaza_l_dSumaDPH5);
                // The processed line table is stored last, alongside the six base sums and five
                // VAT sums recorded just above.
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.RowsData, callaza_l_dtData);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Builds a label from the form type's table name in parentheses, then item "88", a slash,
        /// and item "8". Form 179 gives "(ORIN)" followed by those two values.
        /// </summary>
        private string CALLAZA_m_GetFormInfo()
        {
            string callaza_l_sRetVal = "";
            // Any exception is swallowed. A failure while reading item "88" leaves an empty
            // result, while a failure reading item "8" leaves the label built up to the slash.
            try
            {
                string callaza_l_sTemp = "";
                switch (callaza_i_sFormTypeEx)
                {
                    // Form types 133, 60090 and 60091 all map to OINV. A form type not listed
                    // leaves the name empty, which yields "()".
                    case "133": { callaza_l_sTemp = "OINV"; break; }
                    case "179": { callaza_l_sTemp = "ORIN"; break; }
                    case "65308": { callaza_l_sTemp = "ODPI"; break; }
                    case "140": { callaza_l_sTemp = "ODLN"; break; }
                    case "180": { callaza_l_sTemp = "ORDN"; break; }
                    case "60090": { callaza_l_sTemp = "OINV"; break; }
                    case "60091": { callaza_l_sTemp = "OINV"; break; }
                }
                callaza_l_sTemp = "(" + callaza_l_sTemp + ")";
                callaza_l_sRetVal = callaza_l_sTemp + CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_i_sFormUID, "88").ToString() + "/";
                callaza_l_sRetVal = callaza_l_sRetVal + CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_i_sFormUID, "8").ToString();
            }
            catch { }
            return callaza_l_sRetVal;
        }
        /// <summary>
        /// Metoda na vratenie hodnoty Vat [%] (premenny Vat).
        /// </summary>
        /// <param name="callaza_a_sCode">VatGroup</param>
        /// <param name="callaza_a_sVatDate">Date_Vat</param>
        /// <returns>Rate v percenech</returns>
        private string CALLAZA_m_GetVatPrcnt(string callaza_a_sCode, string callaza_a_sVatDate)
        {
            string callaza_l_sRetVal = "";
            try
            {
                // The filter takes the rows for the code that are effective on or before the given
                // date. They are sorted newest first, so element 0 is the rate in force on that
                // date; a null code or date is treated as an empty string.
                DataRow[] callaza_l_drVatRows = CALLAZA_p_Bussiness.CALLAZA_p_VTG1.Select("Code='" + (callaza_a_sCode ?? "").Replace("'", "''") + "' AND EffecDate<='" + (callaza_a_sVatDate ?? "").Replace("'", "''") + "'", "EffecDate DESC");
                // When no row matches, the fixed string "99" is returned instead of a rate.
                if (callaza_l_drVatRows.Length > 0)
                    callaza_l_sRetVal = callaza_l_drVatRows[0]["Rate"].ToString();
                else
                    callaza_l_sRetVal = "99";
            }
            catch (Exception ex) { throw ex; }
            return callaza_l_sRetVal;
        }
        /// <summary>
        /// Metoda na vratenie hodnoty Popisu Nakladu alebo RevAcct
        /// </summary>
        /// <param name="callaza_a_sCode">ExpnsCode</param>
        /// <param name="callaza_a_sPar">2 Hodnoty - U_CALLAZA_DSCR | U_CALLAZA_HML</param>
        /// <returns></returns>
        private string CALLAZA_m_GetFreightInfo(string callaza_a_sCode, string callaza_a_sPar)
        {
            string callaza_l_sRetVal = "";
            try
            {
                // When several rows share the expense code, only the first match is read.
                DataRow[] callaza_l_drRows = CALLAZA_p_Bussiness.CALLAZA_p_OEXD.Select("ExpnsCode='" + (callaza_a_sCode ?? "").Replace("'", "''") + "'");
                if (callaza_l_drRows.Length > 0)
                {
                    // Any parameter other than U_CALLAZA_DSCR returns RevAcct. An unknown code
                    // returns an empty string.
                    if (callaza_a_sPar == "U_CALLAZA_DSCR")
                        callaza_l_sRetVal = callaza_l_drRows[0]["ExpnsName"].ToString();
                    else
                        callaza_l_sRetVal = callaza_l_drRows[0]["RevAcct"].ToString();
                }
            }
            catch (Exception ex) { throw ex; }
            return callaza_l_sRetVal;
        }
        /// <summary>
        /// Metoda na vratenie hodnoty Itemu. ItemName alebo QryGroup
        /// </summary>
        /// <param name="callaza_a_sCode">ItemCode</param>
        /// <param name="callaza_a_sPar">2 Hodnoty - U_CALLAZA_DSCR | U_CALLAZA_ZST</param>
        /// <returns></returns>
        private string CALLAZA_m_GetItemInfo(DataTable callaza_a_dtTemp, string callaza_a_sCode, string callaza_a_sPar)
        {
            string callaza_l_sRetVal = "";
            try
            {
                // The table is supplied by the caller rather than taken from CALLAZA_p_Bussiness.
                // It must have ItemCode, ItemName and QryGroup columns, and the first matching row
                // wins.
                DataRow[] callaza_l_drRows = callaza_a_dtTemp.Select("ItemCode='" + (callaza_a_sCode ?? "").Replace("'", "''") + "'");
                if (callaza_l_drRows.Length > 0)
                {
                    // Any parameter other than U_CALLAZA_DSCR returns QryGroup. An item that is
                    // not found returns an empty string.
                    if (callaza_a_sPar == "U_CALLAZA_DSCR")
                        callaza_l_sRetVal = callaza_l_drRows[0]["ItemName"].ToString();
                    else
                        callaza_l_sRetVal = callaza_l_drRows[0]["QryGroup"].ToString();
                }
            }
            catch (Exception ex) { throw ex; }
            return callaza_l_sRetVal;
        }
    }
}
