// Replacement of the maker's framework (CALLAZA.Base): one row of a user table (@TABLE) written by INSERT/UPDATE/DELETE through the data API; progress event args.
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using CALLAZA.Base.DataSupply;

namespace CALLAZA.Base.Record
{
    using Company = SAPbobsCOM.Company;

    public class CALLAZA_DeletingEventArgs : EventArgs
    {
        public CALLAZA_DeletingEventArgs() { }
        public CALLAZA_DeletingEventArgs(string table, object current, object max)
        { CALLAZA_p_DeletingCurrentTable = table; CALLAZA_p_DeletingProgressCurrentValue = current; CALLAZA_p_DeletingProgressMaxValue = max; }
        public string CALLAZA_p_DeletingCurrentTable { get; set; }
        public object CALLAZA_p_DeletingProgressCurrentValue { get; set; }
        public object CALLAZA_p_DeletingProgressMaxValue { get; set; }
    }

    public class CALLAZA_InsertingEventArgs : EventArgs
    {
        public CALLAZA_InsertingEventArgs() { }
        public CALLAZA_InsertingEventArgs(string table, string obj, string message, int current, int max, int tableRow, int tableRows)
        {
            CALLAZA_p_InsertingCurrentTable = table; CALLAZA_p_InsertingCurrentObject = obj; CALLAZA_p_InsertingCurrentMessage = message;
            CALLAZA_p_InsertingProgressCurrentValue = current; CALLAZA_p_InsertingProgressMaxValue = max;
            object rows = tableRows;
            CALLAZA_p_InsertingTableRowsCount = rows;
            CALLAZA_p_InsertingTableCurrentRow = tableRow == tableRows ? rows : tableRow;
        }
        public string CALLAZA_p_InsertingCurrentMessage { get; set; }
        public string CALLAZA_p_InsertingCurrentObject { get; set; }
        public string CALLAZA_p_InsertingCurrentTable { get; set; }
        public object CALLAZA_p_InsertingProgressCurrentValue { get; set; }
        public object CALLAZA_p_InsertingProgressMaxValue { get; set; }
        /// <summary>Boxed int (the callers compare it with CALLAZA_p_InsertingTableRowsCount by ==, so both refer to one box at the last row).</summary>
        public object CALLAZA_p_InsertingTableCurrentRow { get; set; }
        public object CALLAZA_p_InsertingTableRowsCount { get; set; }
    }

    /// <summary>
    /// One row of the user table [@TableName]: Code, Name and U_ fields set by CALLAZA_m_SetUserFieldAndValue.
    /// Values are written as N'..' literals, an empty value as NULL (as the host stores empty user fields);
    /// the data API's error comes back in CALLAZA_RecordResult.
    /// </summary>
    public class CALLAZA_Record : IDisposable
    {
        readonly Company callaza_i_Company;

        public CALLAZA_Record(Company sboCompany, string sUserTableName)
        {
            callaza_i_Company = sboCompany;
            CALLAZA_p_TableName = sUserTableName.TrimStart('@');
            CALLAZA_p_Code = ""; CALLAZA_p_Name = "";
            CALLAZA_p_UserFields = new ArrayList();
            CALLAZA_p_UserValues = new ArrayList();
        }

        /// <summary>Table name without '@'.</summary>
        public string CALLAZA_p_TableName { get; set; }
        public string CALLAZA_p_Code { get; set; }
        public string CALLAZA_p_Name { get; set; }
        public ArrayList CALLAZA_p_UserFields { get; set; }
        public ArrayList CALLAZA_p_UserValues { get; set; }

        /// <summary>Sets (or replaces) the value of a field ("U_..." or "Name").</summary>
        public void CALLAZA_m_SetUserFieldAndValue(string sField, string sValue)
        {
            int i = CALLAZA_p_UserFields.IndexOf(sField);
            if (i >= 0) CALLAZA_p_UserValues[i] = sValue ?? "";
            else { CALLAZA_p_UserFields.Add(sField); CALLAZA_p_UserValues.Add(sValue ?? ""); }
        }

        string Value(int i)
        {
            string v = CALLAZA_p_UserValues[i].ToString();
            if (v == "") return "NULL";
            // a time field (type D, subtype T) holds the host's HHMM number of the "HH:MM" shown
            Match m = Regex.Match(v, @"^(\d{1,2}):(\d{2})$");
            if (m.Success && TimeFields.Contains(CALLAZA_p_UserFields[i].ToString().ToUpperInvariant())) return (int.Parse(m.Groups[1].Value) * 100 + int.Parse(m.Groups[2].Value)).ToString();
            return CALLAZA_DI.Quote(v);
        }

        ArrayList callaza_i_alTimeFields;
        ArrayList TimeFields
        {
            get
            {
                if (callaza_i_alTimeFields == null)
                {
                    callaza_i_alTimeFields = new ArrayList();
                    foreach (DataRow dr in CALLAZA_DI.Query(callaza_i_Company, "SELECT AliasID FROM CUFD WHERE TableID=" + CALLAZA_DI.Quote("@" + CALLAZA_p_TableName) + " AND TypeID='D' AND EditType='T'").Rows)
                        callaza_i_alTimeFields.Add("U_" + CALLAZA_DI.ToText(dr[0]).ToUpperInvariant());
                }
                return callaza_i_alTimeFields;
            }
        }

        string Table { get { return "[@" + CALLAZA_p_TableName + "]"; } }

        /// <summary>True when a row with CALLAZA_p_Code exists.</summary>
        public bool CALLAZA_m_Exists()
        {
            DataTable dt = CALLAZA_DI.Query(callaza_i_Company, "SELECT COUNT(*) FROM " + Table + " WHERE Code=" + CALLAZA_DI.Quote(CALLAZA_p_Code));
            return dt.Rows.Count > 0 && Convert.ToInt64(dt.Rows[0][0]) > 0;
        }

        /// <summary>Next free numeric Code (max numeric Code + 1).</summary>
        public string CALLAZA_m_NewCode() { return (CALLAZA_m_MaxCode(callaza_i_Company, CALLAZA_p_TableName) + 1).ToString(); }

        /// <summary>Largest numeric Code of user table sTable (with or without "@"), 0 when none.</summary>
        internal static long CALLAZA_m_MaxCode(SAPbobsCOM.Company company, string sTable)
        {
            long max = 0, v;
            foreach (DataRow dr in CALLAZA_DI.Query(company, "SELECT Code FROM [@" + sTable.TrimStart('@') + "]").Rows)
                if (long.TryParse(CALLAZA_DI.ToText(dr[0]).Trim(), out v) && v > max) max = v;
            return max;
        }

        /// <summary>INSERT; an empty Code gets CALLAZA_m_NewCode(), an empty Name the Code.</summary>
        public CALLAZA_RecordResult CALLAZA_m_Add()
        {
            return Run("Add", delegate
            {
                if (CALLAZA_p_Code == "") CALLAZA_p_Code = CALLAZA_m_NewCode();
                if (CALLAZA_p_Name == "") CALLAZA_p_Name = CALLAZA_p_Code;
                StringBuilder cols = new StringBuilder("Code,Name"), vals = new StringBuilder(CALLAZA_DI.Quote(CALLAZA_p_Code) + "," + CALLAZA_DI.Quote(CALLAZA_p_Name));
                for (int i = 0; i < CALLAZA_p_UserFields.Count; i++)
                {
                    if (CALLAZA_p_UserFields[i].ToString() == "Name") continue;
                    cols.Append(",[").Append(CALLAZA_p_UserFields[i]).Append("]");
                    vals.Append(",").Append(Value(i));
                }
                CALLAZA_DI.Exec(callaza_i_Company, "INSERT INTO " + Table + " (" + cols + ") VALUES (" + vals + ")");
            });
        }

        /// <summary>UPDATE of the row CALLAZA_p_Code (Name only when set); a missing row is an error.</summary>
        public CALLAZA_RecordResult CALLAZA_m_Update()
        {
            return Run("Update", delegate
            {
                if (!CALLAZA_m_Exists()) throw new Exception("No record " + Table + " Code='" + CALLAZA_p_Code + "'");
                StringBuilder set = new StringBuilder();
                if (CALLAZA_p_Name != "") set.Append("Name=").Append(CALLAZA_DI.Quote(CALLAZA_p_Name));
                for (int i = 0; i < CALLAZA_p_UserFields.Count; i++)
                {
                    string f = CALLAZA_p_UserFields[i].ToString();
                    if (f == "Name" && CALLAZA_p_Name != "") continue;
                    if (set.Length > 0) set.Append(",");
                    set.Append("[").Append(f).Append("]=").Append(Value(i));
                }
                if (set.Length > 0) CALLAZA_DI.Exec(callaza_i_Company, "UPDATE " + Table + " SET " + set + " WHERE Code=" + CALLAZA_DI.Quote(CALLAZA_p_Code));
            });
        }

        /// <summary>DELETE of the row CALLAZA_p_Code; a missing row is an error.</summary>
        public CALLAZA_RecordResult CALLAZA_m_Delete()
        {
            return Run("Delete", delegate
            {
                if (!CALLAZA_m_Exists()) throw new Exception("No record " + Table + " Code='" + CALLAZA_p_Code + "'");
                CALLAZA_DI.Exec(callaza_i_Company, "DELETE FROM " + Table + " WHERE Code=" + CALLAZA_DI.Quote(CALLAZA_p_Code));
            });
        }

        CALLAZA_RecordResult Run(string op, Action action)
        {
            try { action(); return new CALLAZA_RecordResult(false, "", ""); }
            catch (Exception ex)
            {
                return new CALLAZA_RecordResult(true, ex.Message, "CALLAZA_Record :: " + op + " " + Table + " Code='" + CALLAZA_p_Code + "' :: " + ex.Message);
            }
        }

        public void Dispose() { CALLAZA_p_UserFields.Clear(); CALLAZA_p_UserValues.Clear(); }
    }

    public class CALLAZA_RecordResult
    {
        public CALLAZA_RecordResult() { CALLAZA_p_ErrorMsg = ""; CALLAZA_p_ErrorDescription = ""; }
        public CALLAZA_RecordResult(bool isError, string errorMsg, string errorDescription)
        { CALLAZA_p_IsError = isError; CALLAZA_p_ErrorMsg = errorMsg; CALLAZA_p_ErrorDescription = errorDescription; }
        public string CALLAZA_p_ErrorDescription { get; set; }
        public string CALLAZA_p_ErrorMsg { get; set; }
        public bool CALLAZA_p_IsError { get; set; }
    }

    public delegate void callaza_DeletingEventHandler(object sender, CALLAZA_DeletingEventArgs e);

    public delegate void callaza_InsertingEventHandler(object sender, CALLAZA_InsertingEventArgs e);
}
