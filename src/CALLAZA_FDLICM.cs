// The add-on's module choice for a licence request: lists the add-on's modules and hands the chosen ones back to FDLICR.
using System;
using System.Collections;
using System.Data;
using System.Text;
using SAPbouiCOM;
using CALLAZA.Base;
using CALLAZA.Base.Form;
using DataTable = System.Data.DataTable;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Vyber modulov pre ziadost o licenciu (parent CALLAZA_FDLICR, tabulka CALLAZA_p_Moduls so stlpcami
    /// CALLAZA_CODE, CALLAZA_SCODE, CALLAZA_DSCR, CALLAZA_FREE, CALLAZA_REQ).
    /// Items: matica CALLAZA_MMOD (stlpce CALLAZA_CODE, CALLAZA_SCODE, CALLAZA_DSCR, CALLAZA_FREE, CALLAZA_REQ), "1" OK, "2" zrusit.
    /// </summary>
    public class CALLAZA_FDLICM : CALLAZA.Base.Form.CALLAZA_Form
    {
        #region Deklaracie
        /// <summary>
        /// Add-on instance: the source of CALLAZA_p_SubModuls, which lists the modules shown, and
        /// of the message boxes used for errors.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn;
        /// <summary>
        /// Parent request form. It stays null unless the form was opened from exactly
        /// CALLAZA_FDLICR, and then the OK handler passes nothing back.
        /// </summary>
        private CALLAZA_FDLICR callaza_i_clsFDLICR;
        private CALLAZA_Matrix callaza_i_clsMatrix;
        /// <summary>
        /// Table built in CALLAZA_m_LoadForm. Its rows follow the same sorted order as the matrix
        /// rows, so matrix row n matches table row n-1. The OK handler depends on that match.
        /// </summary>
        private DataTable callaza_i_dtModuls;
        private string callaza_i_sFormName = "CALLAZA_FDLICM";
        private string callaza_i_sErrMsg = string.Empty;
        #endregion

        #region Construktor + Properties
        public CALLAZA_FDLICM(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject) :
            base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // GetType().FullName compares the exact runtime type name, so a parent of any other
            // type, including a derived one, leaves callaza_i_clsFDLICR null.
            if (callaza_a_ParentObject != null && this.CALLAZA_p_ParentObject.GetType().FullName == "CALLAZA.REGPOKLADNA.CALLAZA_FDLICR")
                callaza_i_clsFDLICR = (CALLAZA_FDLICR)this.CALLAZA_p_ParentObject;
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }
        #endregion

        #region Handle Events
        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();

            base.CALLAZA_m_FormLoadEvent();
        }

        /// <summary>
        /// Runs after OK was pressed and the press succeeded. It copies each matrix check box back
        /// into the REQ column of callaza_i_dtModuls, hands the whole table to the parent
        /// (unchecked rows included, marked "N") and closes the form.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (pVal.ActionSuccess && pVal.ItemUID == "1" && callaza_i_clsFDLICR != null)
                {
                    // vybrane moduly (REQ) sa vratia do ziadosti
                    for (int callaza_l_iRow = 1; callaza_l_iRow <= callaza_i_clsMatrix.CALLAZA_m_RowsCount(); callaza_l_iRow++)
                    {
                        // The matrix is 1-based and the table is 0-based. The break stops the loop
                        // if the matrix has more rows than the table.
                        if (callaza_l_iRow > callaza_i_dtModuls.Rows.Count) break;
                        // A checked cell may come back as "Y" or as "True"; both become "Y" and
                        // any other value becomes "N". For example, "True" in matrix row 3 sets
                        // table row index 2 to "Y".
                        string callaza_l_sReq = callaza_i_clsMatrix.CALLAZA_m_GetCellValue("CALLAZA_REQ", callaza_l_iRow);
                        callaza_i_dtModuls.Rows[callaza_l_iRow - 1]["CALLAZA_REQ"] = (callaza_l_sReq == "Y" || callaza_l_sReq == "True") ? "Y" : "N";
                    }
                    callaza_i_clsFDLICR.CALLAZA_p_Moduls = callaza_i_dtModuls;
                    this.CALLAZA_p_SboForm.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are only shown in a message box. The base call below is outside the try,
                // so it always runs and assigns BubbleEvent, which the out parameter requires.
                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        #endregion

        #region Metody
        /// <summary>
        /// Zostavi tabulku modulov (moduly/podmoduly Add-Onu, priznak free, doteraz vybrane REQ z FDLICR)
        /// a zobrazi ju v matici.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                // Earlier choices are read from the parent so that reopening the form keeps the
                // REQ flags. The value is null when there is no parent or the parent has no table
                // yet.
                DataTable callaza_l_dtOld = callaza_i_clsFDLICR != null ? callaza_i_clsFDLICR.CALLAZA_p_Moduls : null;

                // The five string columns match the matrix column order. Their names become the
                // SQL aliases later, with a "U_" prefix.
                callaza_i_dtModuls = new DataTable("modul");
                callaza_i_dtModuls.Columns.Add("CALLAZA_CODE", typeof(string));
                callaza_i_dtModuls.Columns.Add("CALLAZA_SCODE", typeof(string));
                callaza_i_dtModuls.Columns.Add("CALLAZA_DSCR", typeof(string));
                callaza_i_dtModuls.Columns.Add("CALLAZA_FREE", typeof(string));
                callaza_i_dtModuls.Columns.Add("CALLAZA_REQ", typeof(string));

                // CALLAZA_p_SubModuls: "code;subcode" -> "free;demo;description"
                ArrayList callaza_l_alKeys = new ArrayList(CALLAZA_p_AddOn.CALLAZA_p_SubModuls.Keys);
                // Hashtable key order is unspecified. Sorting the "code;subcode" keys with the
                // default string comparer gives a stable row order, for example "A;1", "A;2",
                // "B;1".
                callaza_l_alKeys.Sort();
                foreach (string callaza_l_sKey in callaza_l_alKeys)
                {
                    // Each key must contain ';'. Without it, index 1 throws, and the exception is
                    // rethrown to the load event.
                    string[] callaza_l_sKeys = callaza_l_sKey.Split(';');
                    // Index 0 of the value is the free flag and index 2 the description. A value
                    // with fewer than three parts gets an empty description.
                    string[] callaza_l_sVals = CALLAZA_p_AddOn.CALLAZA_p_SubModuls[callaza_l_sKey].ToString().Split(';');
                    string callaza_l_sReq = "N";
                    // REQ defaults to "N" and is taken from the old table only when that table has
                    // a REQ column and a row with the same code and subcode. Single quotes are
                    // doubled for the DataTable.Select filter syntax; key "A;1" gives
                    // CALLAZA_CODE='A' AND CALLAZA_SCODE='1'.
                    if (callaza_l_dtOld != null && callaza_l_dtOld.Columns.Contains("CALLAZA_REQ"))
                    {
                        DataRow[] callaza_l_drOld = callaza_l_dtOld.Select("CALLAZA_CODE='" + callaza_l_sKeys[0].Replace("'", "''") + "' AND CALLAZA_SCODE='" + callaza_l_sKeys[1].Replace("'", "''") + "'");
                        // If several old rows match, the first one wins.
                        if (callaza_l_drOld.Length > 0) callaza_l_sReq = callaza_l_drOld[0]["CALLAZA_REQ"].ToString();
                    }
                    // FREE is normalized: only "Y" stays "Y", and any other text becomes "N".
                    callaza_i_dtModuls.Rows.Add(callaza_l_sKeys[0], callaza_l_sKeys[1], callaza_l_sVals.Length > 2 ? callaza_l_sVals[2] : "", callaza_l_sVals[0] == "Y" ? "Y" : "N", callaza_l_sReq);
                }

                // Riadky do matice cez select z konstant (stlpce U_CALLAZA_<stlpec matice>)
                callaza_i_clsMatrix = CALLAZA_p_Matrixes["CALLAZA_MMOD"];
                // Clearing first stops a reload from keeping old rows. An empty table leaves the
                // matrix empty because no query is built.
                callaza_i_clsMatrix.CALLAZA_m_Clear();
                if (callaza_i_dtModuls.Rows.Count > 0)
                {
                    // Builds one constant SELECT per table row, joined with UNION ALL so that
                    // identical rows are not merged. Two rows give "SELECT 'A' AS U_CALLAZA_CODE,
                    // ... UNION ALL SELECT 'B' AS U_CALLAZA_CODE, ...", with single quotes in the
                    // values doubled.
                    StringBuilder callaza_l_sbSQL = new StringBuilder();
                    foreach (DataRow callaza_l_dr in callaza_i_dtModuls.Rows)
                    {
                        if (callaza_l_sbSQL.Length > 0) callaza_l_sbSQL.Append(" UNION ALL ");
                        callaza_l_sbSQL.Append("SELECT ");
                        for (int callaza_l_i = 0; callaza_l_i < callaza_i_dtModuls.Columns.Count; callaza_l_i++)
                        {
                            if (callaza_l_i > 0) callaza_l_sbSQL.Append(", ");
                            callaza_l_sbSQL.Append("'" + callaza_l_dr[callaza_l_i].ToString().Replace("'", "''") + "' AS U_" + callaza_i_dtModuls.Columns[callaza_l_i].ColumnName);
                        }
                    }
                    callaza_i_clsMatrix.CALLAZA_m_SetMatrixFromDataSupply(callaza_l_sbSQL.ToString());
                }
            }
            catch (Exception ex)
            {
                // Errors go up to CALLAZA_m_FormLoadEvent, which calls this method.
                throw ex;
            }
        }
        #endregion
    }
}
