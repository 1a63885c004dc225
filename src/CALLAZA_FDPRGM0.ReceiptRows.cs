using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using CALLAZA;
using CALLAZA.Base;
using CALLAZA.Base.Form;
using CALLAZA.Base.Bussiness;
using FiskalnyModul;
using CS = SAPbouiCOM;
using CO = SAPbobsCOM;

namespace CALLAZA.REGPOKLADNA
{
    #region Definice tridy CALLAZA_FDPRGM0

    public partial class CALLAZA_FDPRGM0: CALLAZA_Form
    {

        #region Funkcni metody
        
        #region Slovenske metody

        /// <summary>
        /// Returns false only when callaza_i_dVydane is negative; zero and positive values give
        /// true.
        /// </summary>
        private bool CALLAZA_m_BackCash()
        {
            bool vratit = true;

            try
            {
                if (callaza_i_dVydane < 0)
                {
                    vratit = false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return vratit;

        } // CALLAZA_m_BackCash

        #endregion

        #region Metody pro ziskavani informaci

        /// <summary>
        /// Turns each item row of the source matrix into one row of callaza_a_dtTempDST. Each entry
        /// of callaza_a_alMatrixCells is a string array: [1] target column, [2] source matrix
        /// column, [3] "C" for a combo cell, [4] handling kind, [5] and [6] extra columns or
        /// constants, [7] "N" for a numeric value. A row is copied only when both row checks at the
        /// start of the loop pass. When callaza_a_dLimitJCHodnota is above zero, rows whose unit
        /// price is below it are collapsed into a single summary line.
        /// </summary>
        private void CALLAZA_m_GetInfoForFMFromMtxT(ref CS.Form callaza_a_sboFormSRC, string callaza_a_sMatrixSRC,
                                                CS.Form callaza_a_sboFormDST, DataTable callaza_a_dtTempDST,
                                                ArrayList callaza_a_alMatrixCells, ArrayList callaza_a_alCurrencies, 
                                                bool callaza_a_bTCN, decimal callaza_a_dLimitJCHodnota)
        {
            // These COM wrappers are set to null in the finally block. The source form itself
            // stays with the caller.
            CS.Matrix         sboMatrix             = null;
            CS.Columns        sboColumns            = null;
            CS.Cells          sboCells              = null;
            CS.UserDataSources sboUserDataSources   = null;

            sboUserDataSources = callaza_a_sboFormDST.DataSources.UserDataSources;

            // bJeVystMezisklad enables the U_CALLAZA_KDPH rewrite in the default branch. That
            // rewrite is the only step here that writes back into the source matrix.
            bool bJeVystMezisklad = false;
            bool bSetResetBack = false;

            // Forms of type "60090", and forms of type "133" when callaza_i_sIsICT is "Y", are
            // frozen during the scan. For every other form type the freeze and the KDPH write-back
            // are both skipped.
            if ((callaza_a_sboFormSRC.TypeEx == "60090") || ((callaza_a_sboFormSRC.TypeEx == "133") && (callaza_i_sIsICT == "Y")) )
            {
                bSetResetBack = true;

                // The freeze is undone in the finally block, only when bSetResetBack is set, so
                // the form is unfrozen even if a cell read throws part way through.
                callaza_a_sboFormSRC.Freeze(true);

                bJeVystMezisklad = true;
            }

            try
            {
                sboMatrix    = (CS.Matrix)callaza_a_sboFormSRC.Items.Item(callaza_a_sMatrixSRC).Specific;
                sboColumns   = sboMatrix.Columns;

                DataRow dtrTempDST = null;

                string sColumnUID = "",
                       sValue     = "",
                       sValueCur  = "",
                       sValueProc = "",
                       sCurr      = "";

                // Matrix rows are numbered from 1. For example, a matrix with 5 rows and
                // callaza_i_bHDzExistDokl false is scanned over rows 1 to 4.
                int  iRowCount     = sboMatrix.RowCount;
                // When callaza_i_bHDzExistDokl is false, the last matrix row is left out of the
                // scan.
                if (!callaza_i_bHDzExistDokl)
                {
                    
                    iRowCount -= 1;
                }

                // dQuantity keeps its value across rows and cells. It has to be set by a quantity
                // cell that comes before the price cells in callaza_a_alMatrixCells, because the
                // foreign-currency division below uses it.
                decimal  dQuantity= 0,    
                         dUnitPr, 
                         dUnitPrBC= 0,
                         dUnitPrFC= 0,
                         dLineTot;
     
                decimal dCena;
                
                // bSkippedRow is reset for each copied row. Once any entry sets it, that row is
                // written out in the collapsed form at the end of the loop.
                bool bSkippedRow = false;
                // sJCHIndicator is not cleared between rows. It is read only when bSkippedRow is
                // true, and every place that sets bSkippedRow writes sJCHIndicator first, so a
                // stale value is never used.
                string sJCHIndicator = "";

                for (int iRowNum = 1; iRowNum <= iRowCount; iRowNum++)
                {
                    // A row is copied only when both CALLAZA_p_Bussiness checks return true for
                    // it. Rows that fail either check leave no trace in the table and no effect on
                    // the running locals.
                    if (CALLAZA_p_Bussiness.CALLAZA_m_RiadokJeCisty(callaza_a_sboFormSRC, callaza_a_sMatrixSRC, iRowNum) &&
                        CALLAZA_p_Bussiness.CALLAZA_m_RiadokJeNenulovy(callaza_a_sboFormSRC, callaza_a_sMatrixSRC, iRowNum))
                    {
                        // NewRow takes the table's schema. The row joins the table only at
                        // Rows.Add after all mapping entries are applied, so a throw part way
                        // through leaves the table unchanged for this row.
                        dtrTempDST  = callaza_a_dtTempDST.NewRow();
                        bSkippedRow = false;

                        // Entries are applied in list order. A later entry for the same target
                        // column overwrites an earlier one, and the price branches read quantity
                        // and totals that earlier entries stored.
                        foreach (string[] sArr in callaza_a_alMatrixCells)
                        {
                            sColumnUID = sArr[1];

                            // A "V" entry reads no matrix cell and writes the constant in sArr[5].
                            // When its target is U_CALLAZA_QNTY it also sets the running quantity.
                            if (sArr[4] == "V") // columns with container columns values have high priority
                            {
                                dtrTempDST[sColumnUID] = sArr[5];

                                if (sArr[1] == "U_CALLAZA_QNTY")
                                {
                                    dQuantity = base.CALLAZA_m_ParseDecimal(dtrTempDST[sColumnUID].ToString());
                                }
                            }
                            else
                            {
                                sboCells = sboColumns.Item(sArr[2]).Cells;

                                if (sArr[3] == "C")
                                {
                                    // For a combo cell the selected Value is taken, not its
                                    // description.
                                    sValue =((CS.ComboBox)sboCells.Item(iRowNum).Specific).Selected.Value;
                                }
                                else
                                {
                                    // EditText.String is the displayed text, which can carry a
                                    // currency code and display separators. That is why the
                                    // numeric branches strip the code and convert the notation
                                    // before parsing.
                                    sValue = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;
                                }

                                switch (sArr[4])
                                {
                                    // "VO" copies the cell text and falls back to the constant in
                                    // sArr[5] when the cell is empty.
                                    case "VO":

                                        if (sValue == "")
                                        {
                                            sValue = sArr[5];
                                        }

                                        dtrTempDST[sColumnUID] = sValue;

                                        break;

                                    case "F":
                                        // The currency code is stripped and the number is
                                        // converted to SQL notation before parsing. U_CALLAZA_SS
                                        // keeps the base-currency total and every other "F" column
                                        // keeps the foreign total. Both are kept for the
                                        // collapsed-row output further down.
                                        dCena = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sValue)));

                                        // dUnitPrBC and dUnitPrFC are stored before the zeroing
                                        // check below. A collapsed row therefore still gets the
                                        // unzeroed totals, even when the written column is set to
                                        // 0.
                                        if (sArr[1] == "U_CALLAZA_SS")
                                        {
                                            dUnitPrBC = dCena;
                                        }
                                        else
                                        {
                                            dUnitPrFC = dCena;
                                        }

                                        // sArr[5] optionally names an indicator column. The price
                                        // is zeroed when _sTreePricOn joined with that cell gives
                                        // "YI" or "NS". For example, "Y" with a cell of "I" gives
                                        // 0, while "Y" with "S" keeps the price.
                                        if (sArr[5] != "")
                                        {
                                            sValueCur = sArr[5];
                                            sboCells  = sboColumns.Item(sValueCur).Cells;
                                            sValueCur = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;

                                            if ((_sTreePricOn + sValueCur == "YI") || (_sTreePricOn + sValueCur == "NS"))
                                            {
                                                dCena = 0;
                                            }
                                        }

                                        dtrTempDST[sColumnUID] = dCena;

                                        break;

                                    case "T":

                                        // The currency code is taken from the same cell text
                                        // before the code is stripped, so the currency comparison
                                        // below uses this column's own currency.
                                        sCurr = CALLAZA_p_Bussiness.CALLAZA_m_ZiskajKodMeny(sValue);
                                        dCena = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sValue)));
                                        
                                        // A "T" entry targeting U_CALLAZA_UPR is treated as the
                                        // unit price. Any other "T" target goes to the else branch
                                        // as a line total.
                                        if (sArr[1] == "U_CALLAZA_UPR")
                                        {
                                            // The collapse test runs only once per row and only
                                            // when a positive limit is set. For example, with a
                                            // limit of 0.50 a unit price of 0.20 collapses the
                                            // row, while a limit of 0 disables collapsing.
                                            if (!bSkippedRow && (callaza_a_dLimitJCHodnota > 0) && (dCena < callaza_a_dLimitJCHodnota))
                                            {
                                                // sArr[6] names the column whose text follows the
                                                // quantity in the indicator. For example, quantity
                                                // 12 with unit text "box" gives "12 box", and an
                                                // empty unit gives just "12".
                                                sValueProc  = sArr[6];
                                                sboCells    = sboColumns.Item(sValueProc).Cells;
                                                sValueProc  = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;

                                                // dQuantity here is whatever the quantity entry
                                                // stored earlier in this row. If that entry comes
                                                // later in the list, the previous row's quantity is
                                                // used instead.
                                                string sP   = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dQuantity, callaza_i_iQtyDec);
                                                string sV   = sValueProc != ""? " " + sValueProc: "";

                                                sJCHIndicator = sP + sV;
                                                
                                                bSkippedRow = true;
                                            }

                                            dUnitPr = dCena;

                                            // For a line in another currency than
                                            // callaza_i_sKodMeny, the unit price is the
                                            // base-currency total divided by quantity and rounded
                                            // to callaza_i_iPriceDec. For example, 100.00 / 3
                                            // gives 33.33 with two decimals. This relies on
                                            // U_CALLAZA_SS and the quantity being read earlier in
                                            // the same row.
                                            if( sCurr != callaza_i_sKodMeny)
                                                dUnitPr = CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(dUnitPrBC / dQuantity, callaza_i_iPriceDec);

                                            if (sArr[5] != "")
                                            {
                                                sValueCur = sArr[5];
                                                sboCells  = sboColumns.Item(sValueCur).Cells;
                                                sValueCur = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;

                                                if ((_sTreePricOn + sValueCur == "YI") || (_sTreePricOn + sValueCur == "NS"))
                                                {
                                                    dUnitPr = 0;
                                                }
                                            }

                                            dtrTempDST[sColumnUID] = dUnitPr;
                                        }
                                        else
                                        {
                                            // For a line total in another currency, the value
                                            // becomes dUnitPrFC divided by dQuantity, rounded to
                                            // callaza_i_iPriceDec. For example, 90.00 / 4 gives
                                            // 22.50. In the home currency the parsed cell value is
                                            // kept as is.
                                            dLineTot = dCena;

                                            if (sCurr != callaza_i_sKodMeny)
                                                dLineTot = CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(dUnitPrFC / dQuantity, callaza_i_iPriceDec);

                                            if (sArr[5] != "")
                                            {
                                                sValueCur = sArr[5];
                                                sboCells  = sboColumns.Item(sValueCur).Cells;
                                                sValueCur = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;

                                                // The same indicator rule as the other price columns
                                                // applies, so a "YI" or "NS" combination writes 0
                                                // for this column too.
                                                if ((_sTreePricOn + sValueCur == "YI") || (_sTreePricOn + sValueCur == "NS"))
                                                {
                                                    dLineTot = 0;
                                                }
                                            }

                                            dtrTempDST[sColumnUID] = dLineTot;
                                        }

                                        break;

                                    case "SD":

                                        if (sArr[1] == "U_CALLAZA_VATT")
                                        {
                                            // The VAT rate is found by CALLAZA_m_GetVatPrcnt from
                                            // the cell value and the extra argument in sArr[5].
                                            // The result is then parsed as a decimal.
                                            sValue = CALLAZA_m_GetVatPrcnt(sValue, sArr[5]);

                                            dtrTempDST[sColumnUID] = base.CALLAZA_m_ParseDecimal(sValue);
                                        }
                                        else if (sArr[1] == "U_CALLAZA_DSCR")
                                        {
                                            // The cell value is used as the key for a lookup in
                                            // callaza_i_dtOITM, and the result replaces the
                                            // description text.
                                            sValue = CALLAZA_m_GetItemInfo(callaza_i_dtOITM, sValue, sArr[1]);

                                            dtrTempDST[sColumnUID] = sValue;
                                        }
                                        else if (sArr[1] == "U_CALLAZA_QNTY")
                                        {
                                            // quantity
                                            dtrTempDST[sColumnUID] = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(sValue));
                                            // The quantity is read back from the stored column so
                                            // that dQuantity matches what was written. A stored
                                            // zero becomes 1, which keeps the per-unit divisions
                                            // later in the row defined.
                                            dQuantity = base.CALLAZA_m_ParseDecimal(dtrTempDST[sColumnUID].ToString());

                                            if (dQuantity == 0)
                                                dQuantity = 1;

                                            // item management method
                                            sValueProc = sArr[6].Split(';')[0];
                                            // sArr[6] must hold two column IDs separated by ';'.
                                            // The first is looked up here, and the second is read
                                            // only when the item lookup returns "Y".
                                            sboCells   = sboColumns.Item(sValueProc).Cells;
                                            sValueProc = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;

                                            // The lookup is keyed by U_CALLAZA_QNTY, so
                                            // CALLAZA_m_GetItemInfo returns a different item
                                            // attribute here than in the description branch.
                                            sValueProc  = CALLAZA_m_GetItemInfo(callaza_i_dtOITM, sValueProc, sArr[1]);

                                            if (sValueProc == "Y") // is pieces item
                                            {
                                                // uom code
                                                sValueProc = sArr[6].Split(';')[1];
                                                sboCells   = sboColumns.Item(sValueProc).Cells;
                                                sValueProc = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;

                                                // A "Y" item collapses the row without checking the
                                                // price limit. This indicator replaces any indicator
                                                // an earlier price entry wrote for the same row.
                                                sJCHIndicator = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dQuantity, callaza_i_iQtyDec) + (sValueProc == ""? "": " " + sValueProc);
                                                bSkippedRow = true;
                                            }
                                        }

                                        break;

                                    // "SO" falls back to a second matrix column, named in sArr[6],
                                    // when the primary cell is empty. The fallback cell is always
                                    // read as an edit text.
                                    case "SO":

                                        if (sValue == "")
                                        {
                                            sboCells  = sboColumns.Item(sArr[6]).Cells;
                                            sValue = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;
                                        }

                                        dtrTempDST[sColumnUID] = sValue;

                                        break;

                                    default:
                                        // sArr[7] set to "N" marks a numeric column. The text is
                                        // converted and parsed, and a U_CALLAZA_QNTY target also
                                        // updates dQuantity with the same zero-to-1 rule as the
                                        // "SD" branch.
                                        if (sArr[7] == "N")
                                        {
                                            dtrTempDST[sColumnUID] = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(sValue));

                                            if (sArr[1] == "U_CALLAZA_QNTY")
                                            {
                                                dQuantity = base.CALLAZA_m_ParseDecimal(dtrTempDST[sColumnUID].ToString());

                                                if (dQuantity == 0)
                                                    dQuantity = 1;
                                            }
                                        }
                                        else if (bJeVystMezisklad && (sArr[1] == "U_CALLAZA_KDPH"))
                                        {
                                            // CALLAZA_m_GetKDPHRP maps the cell code. When the
                                            // mapped code differs, it is written back into the
                                            // source matrix cell, so the form and the receipt row
                                            // carry the same code afterwards.
                                            string sSK = CALLAZA_p_Bussiness.CALLAZA_m_GetKDPHRP(sValue);

                                            if (sSK != sValue)
                                            {
                                                CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixCellValue(sboMatrix, sArr[2], iRowNum, sSK);
                                            }
                                            else
                                            {
                                                sSK = sValue;
                                            }

                                            dtrTempDST[sColumnUID] = sSK;
                                        }
                                        else
                                        {
                                            dtrTempDST[sColumnUID] = sValue;
                                        }

                                        break;
                                }
                            }
                        }
                        
                        // A collapsed row becomes one summary line. The indicator is put before
                        // the description, the quantity is forced to 1, and both unit prices
                        // become the absolute row totals. For example, "12 box" and "Screws" with
                        // a base total of -2.40 give "12 box Screws", quantity 1 and UPR 2.40.
                        if (bSkippedRow)
                        {
                            sValue = sJCHIndicator + " " + dtrTempDST["U_CALLAZA_DSCR"].ToString();

                            // Descriptions are cut to 100 characters. The indicator prefix counts
                            // toward that limit, so a long item name loses its tail.
                            if (sValue.Length > 100)
                                sValue = sValue.Substring(0, 100);

                            dtrTempDST["U_CALLAZA_DSCR"] = sValue;
                            dtrTempDST["U_CALLAZA_QNTY"] = 1;
                            // dUnitPrBC and dUnitPrFC are set only by "F" entries. If the mapping
                            // has none, values from an earlier row are carried over.
                            dtrTempDST["U_CALLAZA_UPR"]  = Math.Abs(dUnitPrBC);
                            dtrTempDST["U_CALLAZA_UPRV"] = Math.Abs(dUnitPrFC);
                        }
                                                                           
                        callaza_a_dtTempDST.Rows.Add(dtrTempDST);
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The form is unfrozen only if this call froze it, so a form the caller froze
                // beforehand is not released here.
                if (bSetResetBack)
                {
                    callaza_a_sboFormSRC.Freeze(false);
                }

                sboMatrix = null;
                sboColumns = null;
                sboCells = null;
            }
        }  // CALLAZA_m_GetInfoForFMFromMtxT

        /// <summary>
        /// Builds discount rows for a document-level discount. Each row that passes the first row
        /// check becomes one row in the table, with its amounts set to the row total times the
        /// absolute percentage and signed by the sign of callaza_a_dDiscPrcnt. Rows whose discount
        /// rounds to zero are dropped. After the loop, the rounding gap against callaza_a_dDiscSum
        /// is added to the last row appended, and the currency columns of every TYPR 'R' row in the
        /// table are recomputed.
        /// </summary>
        private void CALLAZA_m_GetInfoForFMFromMtxR(ref CS.Form callaza_a_sboFormSRC, string callaza_a_sMatrixSRC,
                                                CS.Form callaza_a_sboFormDST, DataTable callaza_a_dtTempDST,
                                                ArrayList callaza_a_alMatrixCells, ArrayList callaza_a_alCurrencies, 
                                                decimal callaza_a_dDiscPrcnt, decimal callaza_a_dDiscSum, bool callaza_a_bTCN)
        {
            CS.Columns        sboColumns          = null;
            CS.Cells          sboCells            = null;
            CS.UserDataSources sboUserDataSources = null;

            sboUserDataSources =  callaza_a_sboFormDST.DataSources.UserDataSources;
            
            try
            {

                CS.Matrix sboMatrix = (CS.Matrix)callaza_a_sboFormSRC.Items.Item(callaza_a_sMatrixSRC).Specific;
                sboColumns = sboMatrix.Columns;

                DataRow dtrTempDST = null;

                string sColumnUID   = "",
                       sValue       = "";
                
                // This uses the same last-row rule as the other matrix builders. Unlike the item
                // builder, only the first row check is applied, so rows that fail the second check
                // there still get a discount row.
                int iRowCount = sboMatrix.RowCount;
                if (!callaza_i_bHDzExistDokl)
                {
                    iRowCount -= 1;
                }
                int iReduceRowCount = callaza_a_dtTempDST.Rows.Count;
                // iStartRowCount lets the correction after the loop tell whether this call
                // appended anything. Without it, the correction could change a row from an earlier
                // call.
                int iStartRowCount = callaza_a_dtTempDST.Rows.Count;

                decimal dLimit, dRowDisc, dDiscSum = 0;
                decimal dPrevDiscSum = 0;
                decimal dBasicDiscSum = 0;
                // The percentage is used as an absolute value, and its sign is kept apart in
                // dDiscSignFix. For example, -10 gives a rate of 10 and a fix of -1.
                decimal dDiscPrcnt = Math.Abs(callaza_a_dDiscPrcnt);
                // The document discount is negated so it can be compared with the row amounts,
                // which are stored negated below.
                decimal dDocDiscSum = callaza_a_dDiscSum * (-1);
                decimal dDiscSignFix = callaza_a_dDiscPrcnt < 0 ? -1 : 1;
                decimal dDiscSign = 1;

                bool bSkippedRow = false;

                for (int iRowNum = 1; iRowNum <= iRowCount; iRowNum++)
                {
                    if (CALLAZA_p_Bussiness.CALLAZA_m_RiadokJeCisty(callaza_a_sboFormSRC, callaza_a_sMatrixSRC, iRowNum))
                    {
                        dtrTempDST  = callaza_a_dtTempDST.NewRow();
                        bSkippedRow = false;

                        foreach (string[] sArr in callaza_a_alMatrixCells)
                        {
                            sColumnUID = sArr[1];

                            if (sArr[4] == "V") // columns with container columns values have high priority
                            {
                                dtrTempDST[sColumnUID] = sArr[5];
                            }
                            else
                            {
                                sboCells = sboColumns.Item(sArr[2]).Cells;

                                if (sArr[3] == "C")
                                {
                                    sValue = ((CS.ComboBox)sboCells.Item(iRowNum).Specific).Selected.Value;
                                }
                                else
                                {
                                    sValue = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;
                                }

                                switch (sArr[4])
                                {
                                    // "X" leaves the target column unset. The continue moves on to
                                    // the next mapping entry, not the next row.
                                    case "X":

                                        continue;

                                    case "VO":

                                        if (sValue == "")
                                        {
                                            sValue = sArr[5];
                                        }

                                        // The description is prefixed with the formatted rate. For
                                        // example, a rate of 10 with two percent decimals gives
                                        // "10.00% - " followed by the text, then cut to 100
                                        // characters.
                                        sValue = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dDiscPrcnt, callaza_i_iPercentDec) + "% - " + sValue;

                                        if (sValue.Length > 100)
                                            sValue = sValue.Substring(0, 100);


                                        dtrTempDST[sColumnUID] = sValue;

                                        break;

                                    case "VS":
                                        // "VS" keeps only a sign. The cell's sign is multiplied by
                                        // dDiscSignFix and then negated. For example, a positive
                                        // percentage with a cell value of 50.00 stores -1, and a
                                        // negative percentage stores 1.
                                        dBasicDiscSum = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sValue)));

                                        dDiscSign = dBasicDiscSum < 0 ? -1 : 1;

                                        dBasicDiscSum = dDiscSignFix * dDiscSign;

                                        dtrTempDST[sColumnUID] = dBasicDiscSum * (-1);

                                        break;

                                    case "F*":

                                        dBasicDiscSum = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sValue)));
                                        // The row discount is the row total times the percentage,
                                        // rounded to callaza_i_iSumDec. For example, 33.33 * 10 /
                                        // 100 = 3.333, which rounds to 3.33.
                                        dBasicDiscSum = CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(dBasicDiscSum * dDiscPrcnt / 100, callaza_i_iSumDec);

                                        if (sArr[1] == "U_CALLAZA_SS")
                                        {
                                            // Only the U_CALLAZA_SS amount counts toward the total
                                            // used for the remainder correction. A zero result
                                            // marks the row to be dropped.
                                            dBasicDiscSum *= (-1) * dDiscSignFix;

                                            dDiscSum = dBasicDiscSum;
                                            dPrevDiscSum += dDiscSum;

                                            if (dDiscSum == 0)
                                            {
                                                // A zero discount marks the row to be dropped, but
                                                // the remaining entries are still applied to the
                                                // unused row.
                                                bSkippedRow = true;
                                            }
                                        }

                                        dtrTempDST[sColumnUID] = dBasicDiscSum;

                                        break;

                                    case "F--":

                                        // "F--" combines three columns: the cell in sArr[2], the
                                        // cell in sArr[5] and the cell in sArr[6]. Each is negated
                                        // with the sign fix, and the second and third are
                                        // subtracted from the first.
                                        dBasicDiscSum = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sValue)));
                                        dBasicDiscSum *= (-1) * dDiscSignFix;

                                        sboCells = sboColumns.Item(sArr[5]).Cells;
                                        sValue = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;
                                        dRowDisc = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sValue)));
                                        dRowDisc *= (-1) * dDiscSignFix;

                                        sboCells = sboColumns.Item(sArr[6]).Cells;
                                        sValue = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;
                                        dLimit = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sValue)));
                                        dLimit *= (-1) * dDiscSignFix;

                                        // For example, cells of 10, 2 and 1 with a positive
                                        // percentage become -10, -2 and -1, and the result is -10
                                        // + 2 + 1 = -7.
                                        dBasicDiscSum = dBasicDiscSum - dRowDisc - dLimit;

                                        // The result is flipped when its sign differs from the row
                                        // discount's sign. In the example above, -2 * -7 is
                                        // positive, so -7 stays. A zero row discount never flips.
                                        if (dRowDisc * dBasicDiscSum < 0)
                                            dBasicDiscSum *= -1;

                                        dtrTempDST[sColumnUID] = dBasicDiscSum;

                                        break;

                                    case "SD":

                                        // Only the VAT and description targets are written. An
                                        // "SD" entry for any other column leaves that column
                                        // unset.
                                        if (sArr[1] == "U_CALLAZA_VATT")
                                        {
                                            sValue = CALLAZA_m_GetVatPrcnt(sValue, sArr[5]);

                                            dtrTempDST[sColumnUID] = base.CALLAZA_m_ParseDecimal(sValue);
                                        }
                                        else if (sArr[1] == "U_CALLAZA_DSCR")
                                        {
                                            sValue = CALLAZA_m_GetItemInfo(callaza_i_dtOITM, sValue, sArr[1]);

                                            // The description gets the same rate prefix and
                                            // 100-character cut as the "VO" and "SO" branches, so
                                            // every text form of a discount row starts with the
                                            // percentage.
                                            sValue = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dDiscPrcnt, callaza_i_iPercentDec) + "% - " + sValue;
                                            if (sValue.Length > 100)
                                                sValue = sValue.Substring(0, 100);
                                          
                                            dtrTempDST[sColumnUID] = sValue;
                                        }
                                        break;

                                    case "SO":

                                        if (sValue == "")
                                        {
                                            sboCells = sboColumns.Item(sArr[6]).Cells;
                                            sValue = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;
                                        }

                                        sValue = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dDiscPrcnt, callaza_i_iPercentDec) + "% - " + sValue;

                                        if (sValue.Length > 100)
                                            sValue = sValue.Substring(0, 100);


                                        dtrTempDST[sColumnUID] = sValue;

                                        break;

                                    default:

                                        if (sArr[7] == "N")
                                        {
                                            dtrTempDST[sColumnUID] = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(sValue));
                                        }
                                        else
                                        {
                                            dtrTempDST[sColumnUID] = sValue;
                                        }

                                        break;
                                }
                            }
                        }

                        // Skipped rows are not added. Their discount was already added to
                        // dPrevDiscSum, but it is zero, so the remainder check is not affected.
                        if (!bSkippedRow)
                        {
                            callaza_a_dtTempDST.Rows.Add(dtrTempDST);
                        }
                        else
                        {
                            iReduceRowCount -= 1;
                        }
                    }
                }

                // correct difference of discount between row and doc. level
                if ((dPrevDiscSum != dDocDiscSum) && (callaza_a_dtTempDST.Rows.Count > iStartRowCount))
                {
                    // The last table row is the last row this call appended, because the condition
                    // ensures it added at least one. For example, a document discount of -10.00
                    // against three rows of -3.33 each gives a gap of -0.01, and the last row
                    // becomes -3.34.
                    dDiscSum = (decimal)((callaza_a_dtTempDST.Rows[callaza_a_dtTempDST.Rows.Count - 1])["U_CALLAZA_SS"]);
                    // The cast requires U_CALLAZA_SS to hold a boxed decimal, which the "F*"
                    // branch writes for that column.
                    dDiscSum += dDocDiscSum - dPrevDiscSum;

                    ((callaza_a_dtTempDST.Rows[callaza_a_dtTempDST.Rows.Count - 1]))["U_CALLAZA_SS"] = dDiscSum;
                }

                // add currency values
                DataRow[] drs = callaza_a_dtTempDST.Select("TYPR='R'");
                // The filter matches every TYPR 'R' row in the table, not only rows from this
                // call. For each one, SSV becomes SS plus SSV, UPR becomes |SS| and UPRV becomes
                // |SS + SSV|. For example, SS -3.34 with SSV -0.50 gives SSV -3.84, UPR 3.34 and
                // UPRV 3.84.
                foreach (DataRow dr in drs)
                {
                    // Both columns are read back through ToString and parsed, so they must hold
                    // values the parser accepts for every matched row.
                    dBasicDiscSum = base.CALLAZA_m_ParseDecimal(dr["U_CALLAZA_SS"].ToString());
                    dPrevDiscSum  = base.CALLAZA_m_ParseDecimal(dr["U_CALLAZA_SSV"].ToString());
                    dDiscSum      = dBasicDiscSum + dPrevDiscSum;

                    dr["U_CALLAZA_SSV"]  = dDiscSum;
                    dr["U_CALLAZA_UPR"]  = Math.Abs(dBasicDiscSum);
                    dr["U_CALLAZA_UPRV"] = Math.Abs(dDiscSum);
                }

                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sboColumns = null;
                sboCells = null;
            }
        }  // CALLAZA_m_GetInfoForFMFromMtxR

        /// <summary>
        /// Builds freight rows. callaza_a_sTestColumn and the ';'-lists in sArr[2] and sArr[6] each
        /// name three parallel columns. Index c selects the same slot, so one matrix row can
        /// produce up to three receipt rows. A slot is used only when its test cell is not empty
        /// and, for type "F" or "D", not zero.
        /// </summary>
        private void CALLAZA_m_GetInfoForFMFromMtxP(ref CS.Form callaza_a_sboFormSRC, string callaza_a_sMatrixSRC, string callaza_a_sTestColumn,
                                                string callaza_a_sTestType,CS.Form callaza_a_sboFormDST, DataTable callaza_a_dtTempDST, 
                                                ArrayList callaza_a_alMatrixCells, ArrayList callaza_a_alCurrencies)
        {
            CS.Columns        sboColumns            = null;
            CS.Cells          sboCells              = null;
            CS.UserDataSources sboUserDataSources   = null;

            sboUserDataSources =  callaza_a_sboFormDST.DataSources.UserDataSources;

            try
            {
                CS.Matrix sboMatrix   = (CS.Matrix)callaza_a_sboFormSRC.Items.Item(callaza_a_sMatrixSRC).Specific;
                sboColumns   = sboMatrix.Columns;

                DataRow   dtrTempDST  = null;

                string sColumnUID = "",
                       sValue     = "";

                int  iRowCount = sboMatrix.RowCount;
                // The row count follows the same rule as the other matrix builders: when
                // callaza_i_bHDzExistDokl is false, the last matrix row is not read.
                if (!callaza_i_bHDzExistDokl)
                {
                    iRowCount -= 1;
                }

                string sSearchValue = "";
                string sValue1 = "";
                decimal dValue, dBackValue;
                string[] sValueArr, sColumnArr, sWriteArr;
                
                bool bIsOK    = false;

                for (int iRowNum = 1; iRowNum <= iRowCount; iRowNum++)
                {
                    if (CALLAZA_p_Bussiness.CALLAZA_m_RiadokJeCisty(callaza_a_sboFormSRC, callaza_a_sMatrixSRC, iRowNum))
                    {
                        // The test column list must name at least three columns, because slots 0
                        // to 2 are read for every row.
                        sValueArr = callaza_a_sTestColumn.Split(';');

                        for (int c = 0; c < 3; c++)
                        {
                            sboCells     = sboColumns.Item(sValueArr[c]).Cells;
                            sSearchValue = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;

                            if (sSearchValue != "")
                            {
                                // "F" strips a currency code before parsing and "D" parses the
                                // text directly. Both reject a zero value. Any other test type
                                // accepts any non-empty cell.
                                if (callaza_a_sTestType == "F")
                                {
                                    dValue   = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sSearchValue)));
                                    bIsOK    = (dValue != 0);
                                }
                                else if (callaza_a_sTestType == "D")
                                {
                                    dValue   = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(sSearchValue));
                                    bIsOK    = (dValue != 0);
                                }
                                else
                                {
                                    bIsOK    = true;
                                }
                            }
                            else
                            {
                                bIsOK = false;
                            }

                            if (bIsOK)
                            {
                                dtrTempDST = callaza_a_dtTempDST.NewRow();

                                foreach (string[] sArr in callaza_a_alMatrixCells)
                                {
                                    sColumnUID = sArr[1];

                                    if (sArr[4] == "V") // columns with container columns values have high priority
                                    {
                                        dtrTempDST[sColumnUID] = sArr[5];
                                    }
                                    else
                                    {
                                        // sArr[6] is split for every non-"V" entry, even though
                                        // only "F+" indexes it. Both lists are indexed by slot c,
                                        // so they need a column for each slot that is used.
                                        sColumnArr = sArr[2].Split(';');
                                        sWriteArr  = sArr[6].Split(';');

                                        sboCells = sboColumns.Item(sColumnArr[c]).Cells;

                                        if (sArr[3] == "C")
                                        {
                                            sValue = ((CS.ComboBox)sboCells.Item(iRowNum).Specific).Selected.Value;
                                        }
                                        else
                                        {
                                            sValue = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;
                                        }

                                        switch (sArr[4])
                                        {
                                            // "VS" stores only the sign of the cell, as -1 for a
                                            // negative value and 1 otherwise, including zero.
                                            case "VS":

                                                dValue = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sValue)));
                                                
                                                if (dValue < 0)
                                                {
                                                    dValue = -1;
                                                }
                                                else
                                                {
                                                    dValue = 1;
                                                }

                                                dtrTempDST[sColumnUID] = dValue;

                                                break;

                                            case "F":

                                                dValue = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sValue)));
                                                
                                                if (sArr[1] == "U_CALLAZA_UPR")
                                                {
                                                    // Only the U_CALLAZA_UPR target is made absolute.
                                                    // Other "F" targets keep the sign of the source
                                                    // cell.
                                                    dValue = Math.Abs(dValue);
                                                }

                                                dtrTempDST[sColumnUID] = dValue;

                                                break;

                                            case "F+":
                                                
                                                dValue = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sValue)));
                                                
                                                sboCells = sboColumns.Item(sWriteArr[c]).Cells;
                                                sValue1 = ((CS.EditText)sboCells.Item(iRowNum).Specific).String;
                                                dBackValue = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(sValue1)));

                                                // "F+" adds the cell named in the same slot of
                                                // sArr[6]. For example, 100.00 + 21.00 gives 121.00,
                                                // and a U_CALLAZA_UPRV target stores the absolute
                                                // sum.
                                                dValue = dValue + dBackValue;
                                               
                                                if (sArr[1] == "U_CALLAZA_UPRV")
                                                {
                                                    dValue = Math.Abs(dValue);
                                                }

                                                dtrTempDST[sColumnUID] = dValue;

                                                break;


                                            case "SD":

                                                // The value comes from CALLAZA_m_GetFreightInfo,
                                                // called with the cell value and the target column.
                                                sValue1 = CALLAZA_m_GetFreightInfo(sValue, sArr[1]);

                                                dtrTempDST[sArr[1]] = sValue1;

                                                break;

                                            default:

                                                if (sArr[7] == "N")
                                                {
                                                    dtrTempDST[sColumnUID] = base.CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(sValue));
                                                }
                                                else
                                                {
                                                    dtrTempDST[sColumnUID] = sValue;
                                                }

                                                break;
                                        }
                                    }
                                }

                                // Each slot that passes the test adds its own row, so one matrix
                                // row can add zero to three rows.
                                callaza_a_dtTempDST.Rows.Add(dtrTempDST);
                            }
                        }
                        
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sboColumns = null;
                sboCells = null;
            }
        }  // CALLAZA_m_GetInfoForFMFromMtxP

        /// <summary>
        /// Builds receipt rows from a DB data source, where row indexes start at 0, unlike matrix
        /// rows. callaza_a_dSign flips the sign of the SS, SSV and "VS" values, so the same mapping
        /// can be used for lines that add to or subtract from the total.
        /// </summary>
        private void CALLAZA_m_GetInfoForFMFromDBDS(ref CS.DBDataSource callaza_a_sboDBDataSource,
                                                string callaza_a_sTestColumn, string callaza_a_sTestType, 
                                                CS.Form callaza_a_sboFormDST, DataTable callaza_a_dtTempDST,
                                                ArrayList callaza_a_alMatrixCells, decimal callaza_a_dSign)
        {
            CS.UserDataSources sboUserDataSources = null;
            sboUserDataSources =  callaza_a_sboFormDST.DataSources.UserDataSources;
            
            try
            {
                DataRow dtrTempDST = null;

                string sColumnUID   = "",
                       sValue       = "",
                       sValueBack   = "";

                decimal dVal;
                bool bIsOK    = false;

                // The loop covers every record of the data source, with no last-row exclusion.
                // Records failing the test column check are skipped.
                for (int iRowNum = 0; iRowNum < callaza_a_sboDBDataSource.Size; iRowNum++)
                {
                    sValue = callaza_a_sboDBDataSource.GetValue(callaza_a_sTestColumn, iRowNum).Trim();

                    if (sValue != "")
                    {
                        if (callaza_a_sTestType == "D")
                        {
                            // For "D", a zero value rejects the record. There is no "F" test here,
                            // so any other test type, "F" included, accepts any non-empty text.
                            bIsOK    = (base.CALLAZA_m_ParseDecimal(sValue) != 0);
                        }
                        else
                        {
                            bIsOK    = true;
                        }
                    }
                    else
                    {
                        bIsOK = false;
                    }

                    if (bIsOK)
                    {
                        dtrTempDST = callaza_a_dtTempDST.NewRow();

                        foreach (string[] sArr in callaza_a_alMatrixCells)
                        {
                            sColumnUID = sArr[1];

                            if (sArr[4] == "V") // columns with container columns values have high priority
                            {
                                dtrTempDST[sColumnUID] = sArr[5];
                            }
                            else
                            {
                                sValue = callaza_a_sboDBDataSource.GetValue(sArr[2], iRowNum).Trim();

                                // A leading decimal point is padded with a zero before parsing.
                                // For example, ".5" becomes "0.5" and "-.5" becomes "-0.5".
                                if (sValue.StartsWith("."))
                                {
                                    sValue = "0" + sValue;
                                }
                                else if (sValue.StartsWith("-."))
                                {
                                    sValue = "-0" + sValue.Substring(1);
                                }

                                switch (sArr[4])
                                {
                                    // "VN" writes the constant text from sArr[5] alone when the
                                    // value is zero. Otherwise it appends the value formatted with
                                    // no decimals and " %". For example, 15 becomes sArr[5]
                                    // followed by "15 %".
                                    case "VN":

                                        sValueBack = sArr[5];

                                        if (base.CALLAZA_m_ParseDecimal(sValue) == 0)
                                        {
                                            sValue = sValueBack;
                                        }
                                        else
                                        {
                                            sValue = sValueBack + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(base.CALLAZA_m_ParseDecimal(sValue), 0) + " %";
                                        }

                                        dtrTempDST[sColumnUID] = sValue;
                                        
                                        break;

                                    case "VS":

                                        // For example, -4.00 with callaza_a_dSign -1 stores 1, and
                                        // 4.00 with the same sign stores -1.
                                        dVal = base.CALLAZA_m_ParseDecimal(sValue);
                                        
                                        if (dVal < 0)
                                        {
                                            dVal = -1;
                                        }
                                        else
                                        {
                                            dVal = 1;
                                        }
                                      
                                        dtrTempDST[sColumnUID] = dVal * callaza_a_dSign;

                                        break;

                                    case "+":

                                        sValueBack = callaza_a_sboDBDataSource.GetValue(sArr[6], iRowNum).Trim();

                                        // UPRV is stored as an absolute sum, while SSV keeps the
                                        // sign given by callaza_a_dSign. For example, 8.00 + 2.00
                                        // with sign -1 gives UPRV 10.00 and SSV -10.00.
                                        if (sArr[1] == "U_CALLAZA_UPRV")
                                        {
                                            dVal = base.CALLAZA_m_ParseDecimal(sValue) + base.CALLAZA_m_ParseDecimal(sValueBack);
                                            dVal = Math.Abs(dVal);

                                            dtrTempDST[sColumnUID] = dVal;
                                        }
                                        else if (sArr[1] == "U_CALLAZA_SSV")
                                        {
                                            dVal = base.CALLAZA_m_ParseDecimal(sValue) + base.CALLAZA_m_ParseDecimal(sValueBack);

                                            dVal = dVal * callaza_a_dSign;

                                            dtrTempDST[sColumnUID] = dVal;
                                        }
                                        else
                                        {
                                            // Any other "+" target stores the plain sum of the two
                                            // fields, with neither sign nor absolute value
                                            // applied.
                                            dtrTempDST[sColumnUID] = base.CALLAZA_m_ParseDecimal(sValue) + base.CALLAZA_m_ParseDecimal(sValueBack);
                                        }

                                        break;

                                    case "SD":

                                        sValueBack = CALLAZA_m_GetFreightInfo(sValue, sColumnUID);

                                        dtrTempDST[sColumnUID] = sValueBack;

                                        break;

                                    default:

                                        // The default branch treats U_CALLAZA_UPR as an absolute
                                        // amount and U_CALLAZA_SS as a signed amount. For example,
                                        // -12.50 with callaza_a_dSign 1 gives UPR 12.50, and the
                                        // same value in SS gives -12.50.
                                        if (sArr[1] == "U_CALLAZA_UPR")
                                        {
                                            dVal = base.CALLAZA_m_ParseDecimal(sValue);
                                            dVal = Math.Abs(dVal);

                                            dtrTempDST[sColumnUID] = dVal;
                                        }
                                        else if (sArr[1] == "U_CALLAZA_SS")
                                        {
                                            dVal = base.CALLAZA_m_ParseDecimal(sValue);
                                            dVal = dVal * callaza_a_dSign;

                                            dtrTempDST[sColumnUID] = dVal;
                                        }
                                        else
                                        {
                                            if (sArr[7] == "N")
                                            {
                                                dtrTempDST[sColumnUID] = base.CALLAZA_m_ParseDecimal(sValue);
                                            }
                                            else
                                            {
                                                dtrTempDST[sColumnUID] = sValue;
                                            }
                                        }

                                        break;
                                }
                            }
                        }

                        // Every record that passes the test adds exactly one row, after all
                        // mapping entries have been applied to it.
                        callaza_a_dtTempDST.Rows.Add(dtrTempDST);
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
              
            }
        }  // CALLAZA_m_GetInfoForFMFromDBDS

        #endregion
        
        #endregion
    }

    #endregion
}
