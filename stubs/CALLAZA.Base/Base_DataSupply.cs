// Replacement of the maker's framework (CALLAZA.Base): data supply (rows of a select) and the SQL helper over the data API's Recordset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using SAPbobsCOM;

namespace CALLAZA.Base.DataSupply
{
    using Company = SAPbobsCOM.Company;
    using DataTable = System.Data.DataTable;

    /// <summary>Runs SQL through the data API (BoRecordset) and turns results into DataTables.</summary>
    public static class CALLAZA_DI
    {
        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Runs a statement; the data API's error (COMException) propagates.</summary>
        public static Recordset Run(Company company, string sql)
        {
            Recordset rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery(sql);
            return rs;
        }

        public static void Exec(Company company, string sql) { Run(company, sql); }

        /// <summary>Result of a select as a DataTable; a column's type is the common type of its values (else string).</summary>
        public static DataTable Query(Company company, string sql)
        {
            Recordset rs = Run(company, sql);
            DataTable dt = new DataTable("Result");
            int n = rs.Fields.Count;
            List<object[]> rows = new List<object[]>();
            while (!rs.EoF)
            {
                object[] r = new object[n];
                for (int i = 0; i < n; i++) r[i] = rs.Fields.Item(i).Value;
                rows.Add(r);
                rs.MoveNext();
            }
            for (int i = 0; i < n; i++)
            {
                string name = rs.Fields.Item(i).Name;
                if (string.IsNullOrEmpty(name) || dt.Columns.Contains(name)) name = "Column" + (i + 1);
                Type t = null;
                foreach (object[] r in rows)
                {
                    object v = r[i];
                    if (v == null || v is DBNull) continue;
                    Type vt = v.GetType();
                    if (t == null) t = vt;
                    else if (t != vt) t = (IsNumeric(t) && IsNumeric(vt)) ? typeof(double) : typeof(string);
                }
                dt.Columns.Add(name, t ?? typeof(string));
            }
            foreach (object[] r in rows)
            {
                DataRow dr = dt.NewRow();
                for (int i = 0; i < n; i++)
                {
                    object v = r[i];
                    if (v == null || v is DBNull) dr[i] = DBNull.Value;
                    else if (dt.Columns[i].DataType == typeof(string)) dr[i] = ToText(v);
                    else dr[i] = Convert.ChangeType(v, dt.Columns[i].DataType, Inv);
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        static bool IsNumeric(Type t)
        {
            return t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(double) || t == typeof(decimal) || t == typeof(float);
        }

        /// <summary>Value in the database's text form: numbers invariant, dates 'yyyy-MM-dd[ HH:mm:ss]'.</summary>
        public static string ToText(object v)
        {
            if (v == null || v is DBNull) return "";
            if (v is DateTime)
            {
                DateTime d = (DateTime)v;
                return d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd", Inv) : d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
            }
            if (v is double) return ((double)v).ToString("R", Inv);
            if (v is IFormattable) return ((IFormattable)v).ToString(null, Inv);
            return v.ToString();
        }

        /// <summary>Text of a SQL string literal (N'..', quotes doubled).</summary>
        public static string Quote(string s) { return s == null ? "NULL" : "N'" + s.Replace("'", "''") + "'"; }

        /// <summary>The host's error text of a failed data-API call.</summary>
        public static string LastError(Company company)
        {
            int code; string msg;
            company.GetLastError(out code, out msg);
            return code == 0 && string.IsNullOrEmpty(msg) ? "" : msg + " (" + code + ")";
        }
    }

    public class CALLAZA_DataSupplyColumn
    {
        public CALLAZA_DataSupplyColumn() { }
        public CALLAZA_DataSupplyColumn(string name, string value) { CALLAZA_p_Name = name; CALLAZA_p_Value = value; }
        public string CALLAZA_p_Name { get; set; }
        public string CALLAZA_p_Value { get; set; }
    }

    public class CALLAZA_DataSupplyColumns
    {
        readonly List<CALLAZA_DataSupplyColumn> callaza_i_list = new List<CALLAZA_DataSupplyColumn>();
        public void Add(CALLAZA_DataSupplyColumn c) { callaza_i_list.Add(c); }
        public int Count { get { return callaza_i_list.Count; } }
        /// <summary>Column by name (case-insensitive); null for an unknown name.</summary>
        public CALLAZA_DataSupplyColumn this[string name]
        {
            get
            {
                foreach (CALLAZA_DataSupplyColumn c in callaza_i_list)
                    if (string.Equals(c.CALLAZA_p_Name, name, StringComparison.OrdinalIgnoreCase)) return c;
                return null;
            }
        }
        public CALLAZA_DataSupplyColumn this[int index] { get { return callaza_i_list[index]; } }
    }

    public class CALLAZA_DataSupplyRow
    {
        public CALLAZA_DataSupplyRow() { CALLAZA_p_Columns = new CALLAZA_DataSupplyColumns(); }
        public CALLAZA_DataSupplyColumns CALLAZA_p_Columns { get; set; }
    }

    public class CALLAZA_DataSupplyRows
    {
        readonly List<CALLAZA_DataSupplyRow> callaza_i_list = new List<CALLAZA_DataSupplyRow>();
        public void Add(CALLAZA_DataSupplyRow r) { callaza_i_list.Add(r); }
        public int Count { get { return callaza_i_list.Count; } }
        public CALLAZA_DataSupplyRow this[int index] { get { return callaza_i_list[index]; } }
    }

    /// <summary>All rows of a select, each column's value as text (database form, NULL = "").</summary>
    public class CALLAZA_DataSupply : IDisposable
    {
        public CALLAZA_DataSupply(Company sboCompany, string sSelect)
        {
            CALLAZA_p_Rows = new CALLAZA_DataSupplyRows();
            using (DataTable dt = CALLAZA_DI.Query(sboCompany, sSelect))
            foreach (DataRow dr in dt.Rows)
            {
                CALLAZA_DataSupplyRow row = new CALLAZA_DataSupplyRow();
                foreach (DataColumn c in dt.Columns) row.CALLAZA_p_Columns.Add(new CALLAZA_DataSupplyColumn(c.ColumnName, CALLAZA_DI.ToText(dr[c])));
                CALLAZA_p_Rows.Add(row);
            }
        }
        public CALLAZA_DataSupplyRows CALLAZA_p_Rows { get; set; }
        public void Dispose() { }
    }
}
