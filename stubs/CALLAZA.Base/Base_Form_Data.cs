// Replacement of the maker's framework (CALLAZA.Base): a form's item and matrix collections, its data supply (select ->
// items by the naming convention) and data process (items -> user table rows through CALLAZA_Record).
using System;
using System.Collections;
using System.Text.RegularExpressions;
using SAPbouiCOM;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.Item;
using CALLAZA.Base.Record;

namespace CALLAZA.Base.Form
{
    using Matrix = SAPbouiCOM.Matrix;

    public class CALLAZA_Items
    {
        private readonly ArrayList callaza_i_al = new ArrayList();
        private readonly Hashtable callaza_i_ht = new Hashtable();

        internal void CALLAZA_m_Add(CALLAZA_Item ci) { callaza_i_al.Add(ci); callaza_i_ht[ci.CALLAZA_p_ItemUID] = ci; }
        internal CALLAZA_Item CALLAZA_m_Find(string uid) { return uid == null ? null : (CALLAZA_Item)callaza_i_ht[uid]; }

        public int Count { get { return callaza_i_al.Count; } }
        public CALLAZA_Item this[int index] { get { return (CALLAZA_Item)callaza_i_al[index]; } }
        public CALLAZA_Item this[string uid]
        {
            get
            {
                CALLAZA_Item ci = CALLAZA_m_Find(uid);
                if (ci == null) throw new ArgumentException("Item '" + uid + "' is not on the form.");
                return ci;
            }
        }

        // Item UID -> select column: CALLAZA_<E|C|H|O|T><FIELD> -> U_CALLAZA_<FIELD>; a key item (ending "@") -> Code.
        internal static string CALLAZA_m_ColumnOf(string uid)
        {
            if (uid == null || !uid.StartsWith("CALLAZA_") || uid.Length < 10 || "ECHOT".IndexOf(uid[8]) < 0) return null;
            return uid.EndsWith("@") ? "Code" : "U_CALLAZA_" + uid.Substring(9);
        }
    }

    public class CALLAZA_Matrixes
    {
        private readonly Hashtable callaza_i_ht = new Hashtable();
        internal void CALLAZA_m_Add(string uid, CALLAZA_Matrix m) { callaza_i_ht[uid] = m; }
        public CALLAZA_Matrix this[string uid] { get { return (CALLAZA_Matrix)callaza_i_ht[uid]; } }
    }

    // Extra (table, field, value) triples written together with the items of a record.
    public class CALLAZA_AdditiveValues
    {
        internal readonly ArrayList callaza_i_al = new ArrayList();
        public void CALLAZA_m_Add(string sName, string sUserTableName, string sField, string sValue) { callaza_i_al.Add(new string[] { sName, sUserTableName, sField, sValue }); }
        public void Clear() { callaza_i_al.Clear(); }
    }

    public class CALLAZA_FormDataSupply
    {
        private readonly CALLAZA_Form callaza_i_clsForm;
        private string callaza_i_sSelect = "";
        private CALLAZA_DataSupply callaza_i_clsDS;
        private int callaza_i_iRow;

        internal CALLAZA_FormDataSupply(CALLAZA_Form form) { callaza_i_clsForm = form; }

        public bool CALLAZA_p_AlwaysRefreshRecord { get; set; }
        public int CALLAZA_p_RecordCount { get { return callaza_i_clsDS == null ? 0 : callaza_i_clsDS.CALLAZA_p_Rows.Count; } }

        public void CALLAZA_m_GetDataSupply(string sSelect)
        {
            callaza_i_sSelect = sSelect ?? "";
            callaza_i_iRow = 0;
            CALLAZA_m_RefreshDataSupply();
        }

        public void CALLAZA_m_RefreshDataSupply()
        {
            if (callaza_i_clsDS != null) callaza_i_clsDS.Dispose();
            callaza_i_clsDS = callaza_i_sSelect == "" ? null : new CALLAZA_DataSupply(callaza_i_clsForm.CALLAZA_p_SboCompany, callaza_i_sSelect);
        }

        public void CALLAZA_m_MoveFirst()
        {
            if (CALLAZA_p_AlwaysRefreshRecord) CALLAZA_m_RefreshDataSupply();
            CALLAZA_m_RefreshItemsValues(0);
        }

        public void CALLAZA_m_RefreshItemsValues() { CALLAZA_m_RefreshItemsValues(callaza_i_iRow); }

        // Shows record iRow in the form's items (items without a column in the select keep their value).
        public void CALLAZA_m_RefreshItemsValues(int iRow)
        {
            callaza_i_iRow = iRow;
            if (iRow < 0 || iRow >= CALLAZA_p_RecordCount) return;
            CALLAZA_DataSupplyColumns cols = callaza_i_clsDS.CALLAZA_p_Rows[iRow].CALLAZA_p_Columns;
            CALLAZA_Items items = callaza_i_clsForm.CALLAZA_p_Items;
            for (int i = 0; i < items.Count; i++)
            {
                string sCol = CALLAZA_Items.CALLAZA_m_ColumnOf(items[i].CALLAZA_p_ItemUID);
                if (sCol == null) continue;
                string v = CALLAZA_m_Value(cols, sCol);
                if (v != null) try { items[i].CALLAZA_p_ValueConverted = CALLAZA_m_ToItemValue(v); } catch { }   // e.g. a code not among a combo's values
            }
            if (callaza_i_clsForm.CALLAZA_p_PrimaryKeyItem.CALLAZA_p_SboItem == null)
            {
                string v = CALLAZA_m_Value(cols, "Code");
                if (v != null) callaza_i_clsForm.CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value = v;
            }
            callaza_i_clsForm.CALLAZA_m_ResetChanged();
        }

        public void CALLAZA_m_SetItemsValuesFromRecord(string sQuery)
        {
            CALLAZA_m_GetDataSupply(sQuery);
            CALLAZA_m_RefreshItemsValues(0);
        }

        internal static string CALLAZA_m_Value(CALLAZA_DataSupplyColumns cols, string sCol)
        {
            try { CALLAZA_DataSupplyColumn c = cols[sCol]; return c == null ? null : (c.CALLAZA_p_Value ?? ""); }
            catch { return null; }   // the select has no such column
        }

        // Stored dates ('yyyy-MM-dd[ 00:00:00]') are shown as the host's date value 'yyyyMMdd'; an empty date as "".
        internal static string CALLAZA_m_ToItemValue(string v)
        {
            Match m = Regex.Match(v, @"^(\d{4})-(\d{2})-(\d{2})( 00:00:00(\.0+)?)?$");
            if (m.Success && m.Groups[1].Value == "1899" && m.Groups[2].Value == "12" && m.Groups[3].Value == "30") return "";   // the data API's empty date
            return m.Success ? m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value : v;
        }
    }

    public class CALLAZA_FormDataProcess
    {
        private readonly CALLAZA_Form callaza_i_clsForm;
        internal CALLAZA_FormDataProcess(CALLAZA_Form form) { callaza_i_clsForm = form; }

        // True while the record made by CALLAZA_m_RecordEstablish has not been saved yet.
        public bool CALLAZA_p_RecordOnlyEstablished { get; private set; }

        public bool CALLAZA_m_TestMandatoryItems(out string sResult)
        {
            sResult = "";
            foreach (DictionaryEntry de in callaza_i_clsForm.callaza_i_htMandatory)
            {
                CALLAZA_Item ci = callaza_i_clsForm.CALLAZA_p_Items.CALLAZA_m_Find((string)de.Key);
                if (ci != null && ci.CALLAZA_p_ValueConverted.Trim() == "") sResult += (sResult == "" ? "" : ", ") + de.Value;
            }
            if (sResult == "") return true;
            sResult = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm("CALLAZA_Form", "CALLAZA_m_TestMandatoryItems_01") + " " + sResult;
            return false;
        }

        public CALLAZA_RecordResult CALLAZA_m_RecordInsert(string sUserTableName, out string sPrimaryKeyValue, CALLAZA_Items items, CALLAZA_AdditiveValues additive)
        {
            sPrimaryKeyValue = CALLAZA_m_NewCode(sUserTableName);
            CALLAZA_RecordResult r = CALLAZA_m_Write(sUserTableName, sPrimaryKeyValue, items, additive, true);
            if (r.CALLAZA_p_IsError) sPrimaryKeyValue = "";
            return r;
        }

        public CALLAZA_RecordResult CALLAZA_m_RecordUpdate(string sUserTableName, string sPrimaryKeyValue, CALLAZA_Items items, CALLAZA_AdditiveValues additive)
        {
            return CALLAZA_m_Write(sUserTableName, sPrimaryKeyValue, items, additive, false);
        }

        // Reserves an empty row (Code = Name = next number); it stays "only established" until saved.
        public CALLAZA_RecordResult CALLAZA_m_RecordEstablish(string sUserTableName, out string sPrimaryKeyValue, object p2, object p3)
        {
            sPrimaryKeyValue = CALLAZA_m_NewCode(sUserTableName);
            CALLAZA_RecordResult r = CALLAZA_m_Write(sUserTableName, sPrimaryKeyValue, null, null, true);
            if (r.CALLAZA_p_IsError) { sPrimaryKeyValue = ""; return r; }
            callaza_i_clsForm.CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value = sPrimaryKeyValue;
            CALLAZA_p_RecordOnlyEstablished = true;
            return r;
        }

        public CALLAZA_RecordResult CALLAZA_m_RecordDelete(string sUserTableName, string sPrimaryKeyValue)
        {
            CALLAZA_Record rec = new CALLAZA_Record(callaza_i_clsForm.CALLAZA_p_SboCompany, sUserTableName);
            try
            {
                rec.CALLAZA_p_Code = sPrimaryKeyValue ?? "";
                CALLAZA_RecordResult r = rec.CALLAZA_m_Delete();
                if (!r.CALLAZA_p_IsError) CALLAZA_p_RecordOnlyEstablished = false;
                return r;
            }
            finally { rec.Dispose(); }
        }

        private CALLAZA_RecordResult CALLAZA_m_Write(string sTable, string sCode, CALLAZA_Items items, CALLAZA_AdditiveValues additive, bool bAdd)
        {
            CALLAZA_Record rec = null;
            try
            {
                rec = new CALLAZA_Record(callaza_i_clsForm.CALLAZA_p_SboCompany, sTable);
                rec.CALLAZA_p_Code = sCode;
                if (bAdd) rec.CALLAZA_p_Name = sCode;
                if (items != null)
                {
                    // only fields the table has (CUFD); a changed item wins over an unchanged one bound to the same field
                    Hashtable htFields = new Hashtable();
                    CALLAZA_DataSupply ds = new CALLAZA_DataSupply(callaza_i_clsForm.CALLAZA_p_SboCompany,
                        "SELECT AliasID FROM CUFD WHERE TableID='@" + sTable.TrimStart('@').Replace("'", "''") + "'");
                    try { for (int i = 0; i < ds.CALLAZA_p_Rows.Count; i++) htFields["U_" + ds.CALLAZA_p_Rows[i].CALLAZA_p_Columns[0].CALLAZA_p_Value.ToUpper()] = true; }
                    finally { ds.Dispose(); }
                    for (int pass = 0; pass < 2; pass++)
                        for (int i = 0; i < items.Count; i++)
                        {
                            string sCol = CALLAZA_Items.CALLAZA_m_ColumnOf(items[i].CALLAZA_p_ItemUID);
                            if (sCol != null && htFields.ContainsKey(sCol.ToUpper()) && items[i].CALLAZA_p_ValueChanged == (pass == 1))
                                rec.CALLAZA_m_SetUserFieldAndValue(sCol, items[i].CALLAZA_p_ValueConverted);
                        }
                }
                if (additive != null)
                    foreach (string[] a in additive.callaza_i_al)
                        if (string.IsNullOrEmpty(a[1]) || a[1].TrimStart('@') == sTable.TrimStart('@')) rec.CALLAZA_m_SetUserFieldAndValue(a[2], a[3]);
                CALLAZA_RecordResult r = bAdd ? rec.CALLAZA_m_Add() : rec.CALLAZA_m_Update();
                if (!r.CALLAZA_p_IsError)
                {
                    CALLAZA_p_RecordOnlyEstablished = false;
                    if (items != null) for (int i = 0; i < items.Count; i++) items[i].CALLAZA_p_ValueChanged = false;
                }
                return r;
            }
            catch (Exception ex) { return CALLAZA_m_Result(true, ex.Message); }
            finally { if (rec != null) rec.Dispose(); }
        }

        // Next free numeric Code of a user table, 8 digits ("00000012").
        private string CALLAZA_m_NewCode(string sTable)
        {
            return (CALLAZA_Record.CALLAZA_m_MaxCode(callaza_i_clsForm.CALLAZA_p_SboCompany, sTable) + 1).ToString("00000000");
        }

        internal static CALLAZA_RecordResult CALLAZA_m_Result(bool bError, string sDescription)
        {
            return new CALLAZA_RecordResult { CALLAZA_p_IsError = bError, CALLAZA_p_ErrorDescription = sDescription, CALLAZA_p_ErrorMsg = sDescription };
        }
    }

    public class CALLAZA_Matrix
    {
        private readonly CALLAZA_Form callaza_i_clsForm;

        internal CALLAZA_Matrix(CALLAZA_Form form, Matrix sboMatrix) { callaza_i_clsForm = form; CALLAZA_p_SboMatrix = sboMatrix; }

        public Matrix CALLAZA_p_SboMatrix { get; private set; }
        public void CALLAZA_m_Clear() { CALLAZA_p_SboMatrix.Clear(); }
        public int CALLAZA_m_RowsCount() { return CALLAZA_p_SboMatrix.RowCount; }
        // The host stand-in's matrix has no selection mode: only the requested mode is kept ("Auto"/"Single").
        internal string CALLAZA_p_SelectionMode { get; private set; }
        public void CALLAZA_m_SelectionModeAuto() { CALLAZA_p_SelectionMode = "Auto"; }
        public void CALLAZA_m_SelectionModeSingle() { CALLAZA_p_SelectionMode = "Single"; }
        public void CALLAZA_m_Update() { callaza_i_clsForm.CALLAZA_p_SboForm.Update(); }

        public string CALLAZA_m_GetCellValue(string sColUID, int iRow)
        {
            Column col = CALLAZA_p_SboMatrix.Columns.Item(sColUID);
            object o = col.Cells.Item(iRow).Specific;
            switch (col.Type)
            {
                case BoFormItemTypes.it_COMBO_BOX: ValidValue vv = ((ComboBox)o).Selected; return vv == null ? "" : vv.Value;
                case BoFormItemTypes.it_CHECK_BOX: return ((CheckBox)o).Checked ? "Y" : "N";
                default: return ((EditText)o).Value ?? "";
            }
        }

        public void CALLAZA_m_SetCellValue(string sColUID, int iRow, string sValue)
        {
            Column col = CALLAZA_p_SboMatrix.Columns.Item(sColUID);
            object o = col.Cells.Item(iRow).Specific;
            switch (col.Type)
            {
                case BoFormItemTypes.it_COMBO_BOX: ((ComboBox)o).Select(sValue ?? "", BoSearchKey.psk_ByValue); break;
                case BoFormItemTypes.it_CHECK_BOX: ((CheckBox)o).Checked = sValue == "Y"; break;
                default: ((EditText)o).Value = sValue ?? ""; break;
            }
        }

        // One matrix row per select row; a matrix column takes the select column of its UID, else the one at its position
        // (the row-number column "#" not counted).
        public void CALLAZA_m_SetMatrixFromDataSupply(string sSelect)
        {
            CALLAZA_DataSupply ds = new CALLAZA_DataSupply(callaza_i_clsForm.CALLAZA_p_SboCompany, sSelect);
            try
            {
                Columns cols = CALLAZA_p_SboMatrix.Columns;
                for (int r = 0; r < ds.CALLAZA_p_Rows.Count; r++)
                {
                    CALLAZA_p_SboMatrix.AddRow(1, -1);
                    int iRow = CALLAZA_p_SboMatrix.RowCount, iPos = 0;
                    CALLAZA_DataSupplyColumns dc = ds.CALLAZA_p_Rows[r].CALLAZA_p_Columns;
                    for (int c = 0; c < cols.Count; c++)
                    {
                        string sUID = cols.Item(c).UniqueID;
                        if (sUID == "#" || sUID == "V_-1") continue;
                        string v = CALLAZA_FormDataSupply.CALLAZA_m_Value(dc, sUID);
                        if (v == null) try { v = dc[iPos].CALLAZA_p_Value; } catch { v = null; }
                        iPos++;
                        if (v != null) CALLAZA_m_SetCellValue(sUID, iRow, CALLAZA_FormDataSupply.CALLAZA_m_ToItemValue(v));
                    }
                }
            }
            finally { ds.Dispose(); }
        }
    }
}
