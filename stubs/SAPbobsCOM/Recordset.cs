// Stand-in of the ERP client's data API (SAPbobsCOM): Recordset, Fields/Field and UserFields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    public interface Field
    {
        string Name { get; }
        object Value { get; set; }
        BoFieldTypes Type { get; }
    }

    public interface Fields
    {
        int Count { get; }
        Field Item(object Index);
    }

    public interface UserFields
    {
        Fields Fields { get; }
    }

    /// <summary>
    /// Only EoF, Fields, DoQuery and MoveNext are offered in this stub, while the library's
    /// Recordset also has members such as RecordCount, BoF and MoveFirst.
    /// </summary>
    public interface Recordset
    {
        bool EoF { get; }
        Fields Fields { get; }
        void DoQuery(string QueryStr);
        void MoveNext();
    }

    internal class FieldObj : Field
    {
        public string Name { get; set; }
        public BoFieldTypes Type { get; set; }
        public Func<object> Getter;
        public object Stored;
        public bool Changed;
        public object Value
        {
            get { return Getter != null ? Getter() : Stored; }
            set { if (Getter != null) throw new COMException("Field is read-only", -1); Stored = value; Changed = true; }
        }

        internal static BoFieldTypes TypeOf(string decl, object sample)
        {
            string d = (decl ?? "").ToUpperInvariant();
            if (d.Contains("DATE")) return BoFieldTypes.db_Date;
            if (d.Contains("INT")) return BoFieldTypes.db_Numeric;
            if (d.Contains("FLOA") || d.Contains("REAL") || d.Contains("DOUB") || d.Contains("NUM") || d.Contains("DEC")) return BoFieldTypes.db_Float;
            if (d.Contains("NTEXT") || d == "TEXT") return BoFieldTypes.db_Memo;
            if (d.Length > 0) return BoFieldTypes.db_Alpha;
            if (sample is long || sample is int) return BoFieldTypes.db_Numeric;
            if (sample is double || sample is decimal) return BoFieldTypes.db_Float;
            return BoFieldTypes.db_Alpha;
        }

        /// <summary>Raw SQLite value -> value as the host gives it (no nulls: "", 0, 0.0 or 1899-12-30).</summary>
        internal static object Typed(object v, BoFieldTypes t)
        {
            switch (t)
            {
                case BoFieldTypes.db_Date:
                    return SqlAdapter.ParseDate(v) ?? new DateTime(1899, 12, 30);
                case BoFieldTypes.db_Numeric:
                    if (v == null) return 0;
                    if (v is string) { double dd = SqlAdapter.ToDouble(v); v = (long)dd; }
                    long l = Convert.ToInt64(v is double ? Math.Truncate((double)v) : v);
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                case BoFieldTypes.db_Float:
                    return SqlAdapter.ToDouble(v);
                default:
                    if (v == null) return "";
                    return v is double ? FnConvert.Text(v) : Convert.ToString(v, SqlAdapter.Inv);
            }
        }
    }

    internal class FieldsObj : Fields
    {
        public List<FieldObj> List = new List<FieldObj>();
        public int Count { get { return List.Count; } }
        public Field Item(object Index)
        {
            if (Index is string)
            {
                var f = List.FirstOrDefault(x => string.Equals(x.Name, (string)Index, StringComparison.OrdinalIgnoreCase));
                if (f == null) throw new COMException("Item - The field '" + Index + "' was not found", -1);
                return f;
            }
            int i = Convert.ToInt32(Index);
            if (i < 0 || i >= List.Count) throw new COMException("Item - The index is out of range", -1);
            return List[i];
        }
    }

    internal class RecordsetObj : Recordset
    {
        readonly Company c;
        SqlResult r;
        int pos;
        readonly FieldsObj fields = new FieldsObj();

        public RecordsetObj(Company company) { c = company; }

        int RecordCount { get { return r == null ? 0 : r.Rows.Count; } }
        public bool EoF { get { return RecordCount == 0 || pos >= RecordCount; } }
        public Fields Fields { get { return fields; } }

        /// <summary>
        /// The text runs on the local SQLite connection after SqlAdapter rewrites it, whereas the
        /// library sends it to the company database server. On failure the error is also stored on
        /// the Company and this recordset is emptied before the COMException is rethrown, so EoF is
        /// true afterwards.
        /// </summary>
        public void DoQuery(string QueryStr)
        {
            try { r = SqlAdapter.Run(c.Con, QueryStr); }
            catch (Exception e)
            {
                var ce = e as COMException ?? SqlAdapter.Error(SqlAdapter.MapMessage(e.Message));
                c.SetError(ce.ErrorCode, ce.Message); r = null; pos = 0; fields.List.Clear();
                throw ce;
            }
            pos = 0;
            fields.List.Clear();
            if (r == null) return;
            for (int i = 0; i < r.Names.Count; i++)
            {
                int k = i;
                object sample = r.Rows.Select(x => x[k]).FirstOrDefault(x => x != null);
                var t = FieldObj.TypeOf(r.DeclTypes[i], sample);
                fields.List.Add(new FieldObj
                {
                    Name = r.Names[i], Type = t,
                    Getter = () => FieldObj.Typed(pos >= 0 && pos < r.Rows.Count ? r.Rows[pos][k] : null, t)
                });
            }
        }

        public void MoveNext() { if (pos < RecordCount) pos++; }
    }

    /// <summary>U_ columns of one table row as the host's UserFields.</summary>
    internal class UserFieldsObj : UserFields
    {
        readonly FieldsObj f = new FieldsObj();
        public Fields Fields { get { return f; } }

        public UserFieldsObj(Company c, string table)
        {
            var cols = c.Q("PRAGMA table_info([" + table + "])");
            foreach (var row in cols.Rows)
            {
                string name = Convert.ToString(row[1]);
                if (!name.StartsWith("U_", StringComparison.Ordinal)) continue;
                var t = FieldObj.TypeOf(Convert.ToString(row[2]), null);
                f.List.Add(new FieldObj { Name = name, Type = t, Stored = FieldObj.Typed(null, t) });
            }
        }

        public void Load(SqlResult r, int row)
        {
            foreach (var x in f.List)
            {
                int i = r.Names.FindIndex(n => string.Equals(n, x.Name, StringComparison.OrdinalIgnoreCase));
                if (i >= 0) x.Stored = FieldObj.Typed(r.Rows[row][i], x.Type);
                x.Changed = false;
            }
        }

        /// <summary>Column names and storable values of the user fields (all, or only the changed ones).</summary>
        public IEnumerable<KeyValuePair<string, object>> Values(bool onlyChanged)
        {
            foreach (var x in f.List)
            {
                if (onlyChanged && !x.Changed) continue;
                object v = x.Stored;
                if (v is DateTime) v = ((DateTime)v).Year < 1900 ? null : (object)SqlAdapter.DateText((DateTime)v);
                else if (x.Type == BoFieldTypes.db_Date && v is string) { var d = SqlAdapter.ParseDate(v); v = d == null ? null : (object)SqlAdapter.DateText(d.Value); }
                yield return new KeyValuePair<string, object>(x.Name, v);
            }
        }
    }
}
