// Stand-in of the ERP client's UI API (SAPbouiCOM): matrix, its columns and cells; rows hold their own values and
// move to/from the bound data sources by LoadFromDataSource/FlushToDataSource/GetLineData/AddRow.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    internal class MatrixImpl : Matrix
    {
        internal readonly ItemImpl ItemV;
        internal readonly ColumnsImpl Cols;
        internal readonly List<Dictionary<string, string>> Rows = new List<Dictionary<string, string>>();
        internal MatrixImpl(ItemImpl i) { ItemV = i; Cols = new ColumnsImpl(this); }
        FormImpl F { get { return ItemV.Form; } }
        public Item Item { get { return ItemV; } }
        public Columns Columns { get { return Cols; } }
        public int RowCount { get { return Rows.Count; } }

        internal string Cell(string col, int row)
        {
            if (row < 1 || row > Rows.Count) throw Err.Make("Matrix - Row out of range (" + row + ")");
            string v; return Rows[row - 1].TryGetValue(col, out v) ? v : "";
        }
        internal void SetCell(string col, int row, string v)
        {
            if (row < 1 || row > Rows.Count) throw Err.Make("Matrix - Row out of range (" + row + ")");
            Rows[row - 1][col] = v ?? "";
        }
        Dictionary<string, string> FromSources(int dbRow)
        {
            var r = new Dictionary<string, string>();
            foreach (var c in Cols.List)
            {
                if (!c.BindV.Bound) continue;
                if (c.BindV.Table == "") { var u = F.Ds.Uds.Find(c.BindV.AliasV); if (u != null) r[c.Uid] = u.Val; }
                else { var d = F.Ds.Dbds.Find(c.BindV.Table); if (d != null && dbRow >= 0) r[c.Uid] = d.GetValue(c.BindV.AliasV, dbRow); }
            }
            return r;
        }
        public void AddRow(int RowCount = 1, int Position = -1)
        {
            for (int i = 0; i < RowCount; i++)
            {
                var r = FromSources(-1);
                if (Position < 0 || Position >= Rows.Count) Rows.Add(r); else Rows.Insert(Position + i, r);
            }
        }
        public void Clear() { Rows.Clear(); }
        public void GetLineData(int Row)
        {
            Cell("", Row);
            foreach (var c in Cols.List.Where(c => c.BindV.Bound))
            {
                string v = Cell(c.Uid, Row);
                if (c.BindV.Table == "") { var u = F.Ds.Uds.Find(c.BindV.AliasV); if (u != null) u.Val = v; }
                else { var d = F.Ds.Dbds.Find(c.BindV.Table); if (d != null) { d.Ensure(Row); d.SetValue(c.BindV.AliasV, Row - 1, v); d.OffsetV = Row - 1; } }
            }
        }
        public void LoadFromDataSource()
        {
            var d = Cols.List.Where(c => c.BindV.Bound && c.BindV.Table != "").Select(c => F.Ds.Dbds.Find(c.BindV.Table)).FirstOrDefault(x => x != null);
            int n = d != null ? d.Size : Rows.Count;
            Rows.Clear();
            for (int i = 0; i < n; i++) Rows.Add(FromSources(i));
        }
        public void FlushToDataSource()
        {
            var tables = Cols.List.Where(c => c.BindV.Bound && c.BindV.Table != "").Select(c => c.BindV.Table).Distinct().ToList();
            foreach (var t in tables)
            {
                var d = F.Ds.Dbds.Find(t);
                if (d == null) continue;
                while (d.Size > Rows.Count) d.RemoveRecord(d.Size - 1);
                d.Ensure(Rows.Count);
                for (int r = 1; r <= Rows.Count; r++)
                    foreach (var c in Cols.List.Where(c => c.BindV.Bound && c.BindV.Table == t))
                        d.SetValue(c.BindV.AliasV, r - 1, Cell(c.Uid, r));
            }
        }
        /// <summary>
        /// Does nothing in this stub; in the UI API it clears the rows selected in the matrix.
        /// </summary>
        public void ClearSelections() { }
        /// <summary>
        /// Does nothing in this stub; in the UI API it resizes the matrix columns to fit their
        /// contents.
        /// </summary>
        public void AutoResizeColumns() { }
    }

    internal class ColumnsImpl : Columns
    {
        readonly MatrixImpl m;
        internal readonly List<ColumnImpl> List = new List<ColumnImpl>();
        internal ColumnsImpl(MatrixImpl mx) { m = mx; }
        public int Count { get { return List.Count; } }
        internal ColumnImpl Find(string uid) { return List.FirstOrDefault(c => c.Uid == uid); }
        public Column Item(object Index)
        {
            ColumnImpl c = null;
            if (Index is int || Index is short) { int i = Convert.ToInt32(Index); if (i >= 0 && i < List.Count) c = List[i]; }
            else c = Find(Convert.ToString(Index));
            if (c == null) throw Err.Make("Column - Invalid column (" + Index + ")");
            return c;
        }
        public Column Add(string UniqueID, BoFormItemTypes Type)
        {
            if (Find(UniqueID) != null) throw Err.Make("Column - Already exists (" + UniqueID + ")");
            var c = new ColumnImpl(m, UniqueID, Type);
            List.Add(c);
            return c;
        }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    internal class ColumnImpl : Column
    {
        internal readonly MatrixImpl M;
        internal readonly string Uid;
        internal readonly BoFormItemTypes TypeV;
        internal string TitleV = "", DescriptionV = "", ValOn = "Y", ValOff = "N";
        internal bool EditableV = true, VisibleV = true;
        internal int WidthV = 40;
        internal readonly BindImpl BindV = new BindImpl();
        internal readonly ValidValuesImpl VVs = new ValidValuesImpl();
        internal ColumnImpl(MatrixImpl m, string uid, BoFormItemTypes t) { M = m; Uid = uid; TypeV = t; }
        public string UniqueID { get { return Uid; } }
        public BoFormItemTypes Type { get { return TypeV; } }
        public string Title { get { return TitleV; } set { TitleV = value ?? ""; } }
        public bool Visible { get { return VisibleV; } set { VisibleV = value; } }
        public int Width { get { return WidthV; } set { WidthV = value; } }
        public string Description { get { return DescriptionV; } set { DescriptionV = value ?? ""; } }
        public DataBind DataBind { get { return BindV; } }
        public ValidValues ValidValues { get { return VVs; } }
        public Cells Cells { get { return new CellsImpl(this); } }
    }

    internal class CellsImpl : Cells
    {
        readonly ColumnImpl c;
        internal CellsImpl(ColumnImpl col) { c = col; }
        public int Count { get { return c.M.RowCount; } }
        public Cell Item(object Index)
        {
            int r = Convert.ToInt32(Index);
            if (r < 1 || r > c.M.RowCount) throw Err.Make("Cell - Row out of range (" + r + ")");
            return new CellImpl(c, r);
        }
        public IEnumerator GetEnumerator() { for (int r = 1; r <= c.M.RowCount; r++) yield return new CellImpl(c, r); }
    }

    internal class CellImpl : Cell, IHolder
    {
        readonly ColumnImpl c; readonly int row;
        internal CellImpl(ColumnImpl col, int r) { c = col; row = r; }
        public object Specific
        {
            get
            {
                switch (c.TypeV)
                {
                    case BoFormItemTypes.it_COMBO_BOX: return new SpCombo(this);
                    case BoFormItemTypes.it_CHECK_BOX: return new SpCheckCell(this, c);
                    default: return new SpEdit(this);
                }
            }
        }
        /// <summary>
        /// Ignores the click entirely, so no events fire, whereas the UI API's Cell.Click performs
        /// a click on the cell as the user would.
        /// </summary>
        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular, int Modifiers = 0) { }
        public string Get() { return c.M.Cell(c.Uid, row); }
        public void Set(string v) { c.M.SetCell(c.Uid, row, v); }
        public ItemImpl OwnerItem { get { return c.M.ItemV; } }
        public ValidValuesImpl VV { get { return c.VVs; } }
        public BindImpl Bind { get { return c.BindV; } }
    }

    internal class SpCheckCell : SpBase, CheckBox
    {
        readonly ColumnImpl c;
        internal SpCheckCell(IHolder h, ColumnImpl col) : base(h) { c = col; }
        /// <summary>
        /// The setter ignores the value, and the getter returns the column title, unlike the UI API
        /// checkbox, whose caption can be set.
        /// </summary>
        public string Caption { get { return c.TitleV; } set { } }
        public bool Checked { get { return H.Get() == c.ValOn; } set { H.Set(value ? c.ValOn : c.ValOff); } }
        public string ValOn { get { return c.ValOn; } set { c.ValOn = value ?? ""; } }
    }
}
