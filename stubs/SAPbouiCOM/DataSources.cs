// Stand-in of the ERP client's UI API (SAPbouiCOM): form data sources (DB, user, data tables), query conditions
// and choose-from-lists; DB data sources and data tables read the company through the data API stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SAPbouiCOM
{
    internal class DataSourcesImpl : IDataSource
    {
        internal readonly DbdsCollection Dbds = new DbdsCollection();
        internal readonly UdsCollection Uds = new UdsCollection();
        internal readonly DataTablesImpl Tables = new DataTablesImpl();
        internal DataSourcesImpl(FormImpl f) { }
        public IDBDataSources DBDataSources { get { return Dbds; } }
        public UserDataSources UserDataSources { get { return Uds; } }
        public DataTables DataTables { get { return Tables; } }
    }

    internal class DbdsCollection : DBDataSources
    {
        internal readonly List<DbdsImpl> List = new List<DbdsImpl>();
        public int Count { get { return List.Count; } }
        internal DbdsImpl Find(string table) { return List.FirstOrDefault(d => string.Equals(d.Table, table, StringComparison.OrdinalIgnoreCase)); }
        public DBDataSource Item(object Index)
        {
            DbdsImpl d = null;
            if (Index is int) { int i = (int)Index; if (i >= 0 && i < List.Count) d = List[i]; }
            else d = Find(Convert.ToString(Index));
            if (d == null) throw Err.Make("DBDataSources - Invalid data source (" + Index + ")");
            return d;
        }
        public DBDataSource Add(string TableName)
        {
            var d = Find(TableName);
            if (d != null) return d;
            d = new DbdsImpl(TableName);
            List.Add(d);
            return d;
        }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    internal class DbdsImpl : DBDataSource
    {
        internal readonly string Table;
        internal readonly List<string> Columns = new List<string>();
        internal readonly List<Dictionary<string, string>> Rows = new List<Dictionary<string, string>>();
        internal int OffsetV;
        internal DbdsImpl(string t) { Table = t; }
        public string TableName { get { return Table; } }
        public int Size { get { return Rows.Count; } }
        public int Offset { get { return OffsetV; } set { OffsetV = value; } }
        string Col(object index)
        {
            if (index is int) { int i = (int)index; if (i < 0 || i >= Columns.Count) throw Err.Make("DBDataSource - Invalid field index"); return Columns[i]; }
            return Convert.ToString(index);
        }
        public string GetValue(object Index, int RecordNumber)
        {
            if (RecordNumber < 0 || RecordNumber >= Rows.Count) return "";
            string v; return Rows[RecordNumber].TryGetValue(Col(Index), out v) ? v : "";
        }
        public void SetValue(object Index, int RecordNumber, string NewVal)
        {
            if (RecordNumber < 0) throw Err.Make("DBDataSource - Invalid record number");
            Ensure(RecordNumber + 1);
            string c = Col(Index);
            if (!Columns.Contains(c, StringComparer.OrdinalIgnoreCase)) Columns.Add(c);
            Rows[RecordNumber][c] = NewVal ?? "";
        }
        internal void Ensure(int size) { while (Rows.Count < size) Rows.Add(NewRow()); }
        Dictionary<string, string> NewRow() { return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); }
        public void Query(Conditions pConditions = null)
        {
            string sql = "SELECT * FROM [" + Table + "]";
            var w = ConditionsImpl.Where(pConditions as ConditionsImpl);
            if (w != "") sql += " WHERE " + w;
            var res = Di.Query(AppImpl.Current.DiCompany, sql);
            Rows.Clear(); Columns.Clear(); OffsetV = 0;
            Columns.AddRange(res.Columns);
            foreach (var r in res.Rows)
            {
                var d = NewRow();
                for (int i = 0; i < res.Columns.Count; i++) d[res.Columns[i]] = Di.Text(r[i]);
                Rows.Add(d);
            }
        }
        public void Clear() { Rows.Clear(); OffsetV = 0; }
        public void InsertRecord(int RecordNumber)
        {
            if (RecordNumber < 0 || RecordNumber > Rows.Count) RecordNumber = Rows.Count;
            Rows.Insert(RecordNumber, NewRow());
        }
        public void RemoveRecord(int RecordNumber)
        {
            if (RecordNumber < 0 || RecordNumber >= Rows.Count) throw Err.Make("DBDataSource - Invalid record number");
            Rows.RemoveAt(RecordNumber);
        }
    }

    internal class UdsCollection : UserDataSources
    {
        internal readonly List<UdsImpl> List = new List<UdsImpl>();
        public int Count { get { return List.Count; } }
        internal UdsImpl Find(string uid) { return List.FirstOrDefault(u => u.Uid == uid); }
        public UserDataSource Item(object Index)
        {
            UdsImpl u = null;
            if (Index is int) { int i = (int)Index; if (i >= 0 && i < List.Count) u = List[i]; }
            else u = Find(Convert.ToString(Index));
            if (u == null) throw Err.Make("UserDataSources - Invalid data source (" + Index + ")");
            return u;
        }
        public UserDataSource Add(string UID, BoDataType DataType, int Length = 10)
        {
            if (Find(UID) != null) throw Err.Make("UserDataSources - Already exists (" + UID + ")");
            var u = new UdsImpl { Uid = UID, Type = DataType, Len = Length };
            List.Add(u);
            return u;
        }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    internal class UdsImpl : UserDataSource
    {
        internal string Uid, Val = "";
        internal BoDataType Type;
        internal int Len;
        public string UID { get { return Uid; } }
        public BoDataType DataType { get { return Type; } }
        public int Length { get { return Len; } }
        public string Value { get { return Val; } set { Val = value ?? ""; } }
        public string ValueEx { get { return Val; } set { Val = value ?? ""; } }
    }

    internal class DataTablesImpl : DataTables
    {
        internal readonly List<DataTableImpl> List = new List<DataTableImpl>();
        public int Count { get { return List.Count; } }
        public DataTable Item(object Index)
        {
            DataTableImpl t = null;
            if (Index is int) { int i = (int)Index; if (i >= 0 && i < List.Count) t = List[i]; }
            else t = List.FirstOrDefault(x => x.Uid == Convert.ToString(Index));
            if (t == null) throw Err.Make("DataTables - Invalid data table (" + Index + ")");
            return t;
        }
        public DataTable Add(string UniqueID)
        {
            if (List.Any(x => x.Uid == UniqueID)) throw Err.Make("DataTables - Already exists (" + UniqueID + ")");
            var t = new DataTableImpl(UniqueID);
            List.Add(t);
            return t;
        }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    internal class DataTableImpl : DataTable, DataColumns, DataRows
    {
        internal readonly string Uid;
        internal readonly List<DataColumnImpl> Cols = new List<DataColumnImpl>();
        internal readonly List<object[]> RowList = new List<object[]>();
        internal DataTableImpl(string uid) { Uid = uid; }
        public string UniqueID { get { return Uid; } }
        public DataColumns Columns { get { return this; } }
        public DataRows Rows { get { return this; } }
        public bool IsEmpty { get { return RowList.Count == 0; } }
        int ColIndex(object c)
        {
            int i = c is int ? (int)c : Cols.FindIndex(x => string.Equals(x.NameV, Convert.ToString(c), StringComparison.OrdinalIgnoreCase));
            if (i < 0 || i >= Cols.Count) throw Err.Make("DataTable - Invalid column (" + c + ")");
            return i;
        }
        public object GetValue(object Column, int rowIndex)
        {
            int c = ColIndex(Column);
            if (rowIndex < 0 || rowIndex >= RowList.Count) throw Err.Make("DataTable - Row out of range (" + rowIndex + ")");
            return RowList[rowIndex][c] ?? "";
        }
        public void SetValue(object Column, int rowIndex, object Value)
        {
            int c = ColIndex(Column);
            if (rowIndex < 0 || rowIndex >= RowList.Count) throw Err.Make("DataTable - Row out of range (" + rowIndex + ")");
            RowList[rowIndex][c] = Value;
        }
        public void ExecuteQuery(string Query)
        {
            var res = Di.Query(AppImpl.Current.DiCompany, Query);
            Cols.Clear(); RowList.Clear();
            foreach (var c in res.Columns) Cols.Add(new DataColumnImpl { NameV = c, TypeV = BoFieldsType.ft_AlphaNumeric });
            for (int i = 0; i < res.Columns.Count; i++)
            {
                var first = res.Rows.Select(r => r[i]).FirstOrDefault(v => v != null && !(v is DBNull));
                if (first is int || first is long || first is short) Cols[i].TypeV = BoFieldsType.ft_Integer;
                else if (first is double || first is decimal || first is float) Cols[i].TypeV = BoFieldsType.ft_Float;
                else if (first is DateTime) Cols[i].TypeV = BoFieldsType.ft_Date;
            }
            foreach (var r in res.Rows) RowList.Add(r.Select(v => v is DBNull ? null : v).ToArray());
        }
        public void Clear() { Cols.Clear(); RowList.Clear(); }
        // DataColumns
        int DataColumns.Count { get { return Cols.Count; } }
        public DataColumn Item(object Index) { return Cols[ColIndex(Index)]; }
        public DataColumn Add(string UID, BoFieldsType ColFieldType, int MaxLength = 0)
        {
            var c = new DataColumnImpl { NameV = UID, TypeV = ColFieldType };
            Cols.Add(c);
            for (int i = 0; i < RowList.Count; i++) { var a = RowList[i]; Array.Resize(ref a, Cols.Count); RowList[i] = a; }
            return c;
        }
        public IEnumerator GetEnumerator() { return Cols.GetEnumerator(); }
        // DataRows
        int DataRows.Count { get { return RowList.Count; } }
        public void Add(int Count = 1) { for (int i = 0; i < Count; i++) RowList.Add(new object[Cols.Count]); }
        public void Remove(int Row) { RowList.RemoveAt(Row); }
    }

    internal class DataColumnImpl : DataColumn
    {
        internal string NameV; internal BoFieldsType TypeV;
        public string Name { get { return NameV; } }
        public BoFieldsType Type { get { return TypeV; } }
    }

    internal class ConditionsImpl : Conditions
    {
        internal readonly List<CondImpl> List = new List<CondImpl>();
        public int Count { get { return List.Count; } }
        public Condition Item(object Index) { return List[Convert.ToInt32(Index)]; }
        public Condition Add() { var c = new CondImpl(); List.Add(c); return c; }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }

        static string Q(string v) { return "'" + (v ?? "").Replace("'", "''") + "'"; }
        /// <summary>SQL WHERE text of the conditions ("" when none).</summary>
        internal static string Where(ConditionsImpl cs)
        {
            if (cs == null || cs.List.Count == 0) return "";
            var sb = new StringBuilder();
            for (int i = 0; i < cs.List.Count; i++)
            {
                var c = cs.List[i];
                if (i > 0) sb.Append(cs.List[i - 1].Rel == BoConditionRelationship.cr_OR ? " OR " : " AND ");
                sb.Append(new string('(', Math.Max(0, c.Open)));
                string a = "[" + c.AliasV + "]";
                switch (c.Op)
                {
                    case BoConditionOperation.co_GRATER_THAN: sb.Append(a + " > " + Q(c.Val)); break;
                    case BoConditionOperation.co_LESS_THAN: sb.Append(a + " < " + Q(c.Val)); break;
                    case BoConditionOperation.co_GRATER_EQUAL: sb.Append(a + " >= " + Q(c.Val)); break;
                    case BoConditionOperation.co_LESS_EQUAL: sb.Append(a + " <= " + Q(c.Val)); break;
                    case BoConditionOperation.co_NOT_EQUAL: sb.Append(a + " <> " + Q(c.Val)); break;
                    case BoConditionOperation.co_CONTAIN: sb.Append(a + " LIKE " + Q("%" + c.Val + "%")); break;
                    case BoConditionOperation.co_NOT_CONTAIN: sb.Append(a + " NOT LIKE " + Q("%" + c.Val + "%")); break;
                    case BoConditionOperation.co_START: sb.Append(a + " LIKE " + Q(c.Val + "%")); break;
                    case BoConditionOperation.co_END: sb.Append(a + " LIKE " + Q("%" + c.Val)); break;
                    case BoConditionOperation.co_BETWEEN: sb.Append(a + " BETWEEN " + Q(c.Val) + " AND " + Q(c.EndVal)); break;
                    case BoConditionOperation.co_NOT_BETWEEN: sb.Append(a + " NOT BETWEEN " + Q(c.Val) + " AND " + Q(c.EndVal)); break;
                    case BoConditionOperation.co_IS_NULL: sb.Append(a + " IS NULL"); break;
                    case BoConditionOperation.co_NOT_NULL: sb.Append(a + " IS NOT NULL"); break;
                    default: sb.Append(a + " = " + Q(c.Val)); break;
                }
                sb.Append(new string(')', Math.Max(0, c.Close)));
            }
            return sb.ToString();
        }
    }

    internal class CondImpl : Condition
    {
        internal string AliasV = "", Val = "", EndVal = "";
        internal BoConditionOperation Op = BoConditionOperation.co_EQUAL;
        internal BoConditionRelationship Rel;
        internal int Open, Close;
        public string Alias { get { return AliasV; } set { AliasV = value ?? ""; } }
        public BoConditionOperation Operation { get { return Op; } set { Op = value; } }
        public string CondVal { get { return Val; } set { Val = value ?? ""; } }
        public string CondEndVal { get { return EndVal; } set { EndVal = value ?? ""; } }
        public BoConditionRelationship Relationship { get { return Rel; } set { Rel = value; } }
        public int BracketOpenNum { get { return Open; } set { Open = value; } }
        public int BracketCloseNum { get { return Close; } set { Close = value; } }
    }

    internal class CflParams : ChooseFromListCreationParams
    {
        public string UniqueID { get; set; }
        public string ObjectType { get; set; }
        public bool MultiSelection { get; set; }
    }

    internal class CflCollection : ChooseFromListCollection
    {
        internal readonly List<CflImpl> List = new List<CflImpl>();
        public int Count { get { return List.Count; } }
        internal CflImpl Find(string uid) { return List.FirstOrDefault(c => c.Uid == uid); }
        public ChooseFromList Item(object Index)
        {
            CflImpl c = Index is int ? (((int)Index >= 0 && (int)Index < List.Count) ? List[(int)Index] : null) : Find(Convert.ToString(Index));
            if (c == null) throw Err.Make("ChooseFromList - Invalid choose from list (" + Index + ")");
            return c;
        }
        public ChooseFromList Add(ChooseFromListCreationParams p)
        {
            if (Find(p.UniqueID) != null) throw Err.Make("ChooseFromList - Already exists (" + p.UniqueID + ")");
            var c = new CflImpl { Uid = p.UniqueID, ObjType = p.ObjectType ?? "", Multi = p.MultiSelection };
            List.Add(c);
            return c;
        }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    internal class CflImpl : ChooseFromList
    {
        internal string Uid, ObjType;
        internal bool Multi;
        internal ConditionsImpl Conds = new ConditionsImpl();
        public string UniqueID { get { return Uid; } }
        public string ObjectType { get { return ObjType; } }
        public bool MultiSelection { get { return Multi; } }
        public Conditions GetConditions()
        {
            var c = new ConditionsImpl();
            foreach (var x in Conds.List) c.List.Add((CondImpl)x.MemberwiseCloneCond());
            return c;
        }
        public void SetConditions(Conditions Conditions) { Conds = (Conditions as ConditionsImpl) ?? new ConditionsImpl(); }

        /// <summary>Host table and key column of the object types a list can offer.</summary>
        internal static bool Table(string objType, out string table, out string key)
        {
            switch (objType)
            {
                case "1": table = "OACT"; key = "AcctCode"; return true;
                case "2": table = "OCRD"; key = "CardCode"; return true;
                case "4": table = "OITM"; key = "ItemCode"; return true;
                case "5": table = "OVTG"; key = "Code"; return true;
                case "12": table = "OUSR"; key = "USER_CODE"; return true;
                default: table = key = null; return false;
            }
        }
    }

    internal static class CondClone
    {
        internal static CondImpl MemberwiseCloneCond(this CondImpl c)
        {
            return new CondImpl { AliasV = c.AliasV, Val = c.Val, EndVal = c.EndVal, Op = c.Op, Rel = c.Rel, Open = c.Open, Close = c.Close };
        }
    }
}
