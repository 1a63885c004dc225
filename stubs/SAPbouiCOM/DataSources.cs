// Stand-in of the ERP client's UI API (SAPbouiCOM): form data sources (DB, user), query conditions, choose-from-lists
// and the rows a list hands over; DB data sources and lists read the company through the data API stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    internal class DataSourcesImpl : IDataSource
    {
        internal readonly DbdsCollection Dbds = new DbdsCollection();
        internal readonly UdsCollection Uds = new UdsCollection();
        internal DataSourcesImpl(FormImpl f) { }
        public IDBDataSources DBDataSources { get { return Dbds; } }
        public UserDataSources UserDataSources { get { return Uds; } }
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
            // A record number out of range gives an empty string here. SAPbouiCOM reports an error
            // instead.
            if (RecordNumber < 0 || RecordNumber >= Rows.Count) return "";
            string v; return Rows[RecordNumber].TryGetValue(Col(Index), out v) ? v : "";
        }
        public void SetValue(object Index, int RecordNumber, string NewVal)
        {
            if (RecordNumber < 0) throw Err.Make("DBDataSource - Invalid record number");
            // Writing past the last record silently adds empty rows up to it, and an unknown field
            // name becomes a new column. SAPbouiCOM needs the record to exist first and rejects
            // fields the table does not have.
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

    /// <summary>The rows a choose-from-list hands over (SelectedObjects).</summary>
    internal class DataTableImpl : DataTable
    {
        internal readonly List<string> Cols = new List<string>();
        internal readonly List<object[]> RowList = new List<object[]>();
        public object GetValue(object Column, int rowIndex)
        {
            int c = Column is int ? (int)Column : Cols.FindIndex(x => string.Equals(x, Convert.ToString(Column), StringComparison.OrdinalIgnoreCase));
            if (c < 0 || c >= Cols.Count) throw Err.Make("DataTable - Invalid column (" + Column + ")");
            if (rowIndex < 0 || rowIndex >= RowList.Count) throw Err.Make("DataTable - Row out of range (" + rowIndex + ")");
            return RowList[rowIndex][c] ?? "";
        }
        internal void ExecuteQuery(string Query)
        {
            var res = Di.Query(AppImpl.Current.DiCompany, Query);
            Cols.Clear(); RowList.Clear();
            Cols.AddRange(res.Columns);
            foreach (var r in res.Rows) RowList.Add(r.Select(v => v is DBNull ? null : v).ToArray());
        }
    }

    internal class ConditionsImpl : Conditions
    {
        internal readonly List<CondImpl> List = new List<CondImpl>();
        public int Count { get { return List.Count; } }
        public Condition Item(object Index) { return List[Convert.ToInt32(Index)]; }
        public Condition Add() { var c = new CondImpl(); List.Add(c); return c; }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }

        /// <summary>SQL WHERE text of the conditions ("" when none): the add-on sets only co_EQUAL conditions joined by AND.</summary>
        internal static string Where(ConditionsImpl cs)
        {
            // Each condition's Operation is ignored, so every one becomes an equality test.
            // SAPbouiCOM applies the operation and relationship set on each condition.
            return cs == null ? "" : string.Join(" AND ", cs.List.Select(c => "[" + c.AliasV + "] = '" + c.Val.Replace("'", "''") + "'"));
        }
    }

    internal class CondImpl : Condition
    {
        internal string AliasV = "", Val = "";
        public string Alias { get { return AliasV; } set { AliasV = value ?? ""; } }
        public BoConditionOperation Operation { get; set; } = BoConditionOperation.co_EQUAL;
        public string CondVal { get { return Val; } set { Val = value ?? ""; } }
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
            foreach (var x in Conds.List) c.List.Add(new CondImpl { AliasV = x.AliasV, Val = x.Val, Operation = x.Operation });
            return c;
        }
        public void SetConditions(Conditions Conditions) { Conds = (Conditions as ConditionsImpl) ?? new ConditionsImpl(); }

        /// <summary>Host table and key column of the object types a list can offer.</summary>
        internal static bool Table(string objType, out string table, out string key)
        {
            // Only these five object types resolve to a table here, and any other gives false.
            // SAPbouiCOM choose-from-lists cover many more object types.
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
}
