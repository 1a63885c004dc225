// Stand-in of the ERP client's UI API (SAPbouiCOM): forms, items and the item kinds (edit, static, button, combo,
// check box, option button, linked button); values live in the item or in its bound data source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPbouiCOM
{
    internal static class Err
    {
        internal static COMException Make(string text) { return new COMException(text, -7000); }
    }

    internal class FormImpl : Form
    {
        internal AppImpl App;
        internal string Uid, TypeExV, TitleV = "";
        internal int TypeCountV = 1, Pane = 1, LeftV, TopV, CW = 400, CH = 300, FreezeCount;
        internal BoFormMode ModeV = BoFormMode.fm_OK_MODE;
        internal bool VisibleV = true, Closing, ForceClose, Closed;
        internal string ActiveItemV = "", DefButtonV = "";
        internal readonly ItemsImpl ItemsV;
        internal readonly DataSourcesImpl Ds;
        internal readonly CflCollection Cfls = new CflCollection();
        internal HostDocument Host;    // host document behaviour (stand-in forms 133, 179, 146 ...), null for add-on forms

        internal FormImpl(AppImpl app, string uid, string typeEx)
        {
            App = app; Uid = uid; TypeExV = typeEx; ItemsV = new ItemsImpl(this); Ds = new DataSourcesImpl(this);
        }
        public string UniqueID { get { return Uid; } }
        public string TypeEx { get { return TypeExV; } }
        public int Type { get { int t; return int.TryParse(TypeExV, out t) ? t : 0; } }
        public string Title { get { return TitleV; } set { TitleV = value ?? ""; } }
        public BoFormMode Mode
        {
            get { return ModeV; }
            set { var old = ModeV; ModeV = value; if (Host != null && old != value) Host.ModeChanged(value); }
        }
        public int PaneLevel { get { return Pane; } set { Pane = value; } }
        public bool Visible
        {
            get { return VisibleV; }
            set { bool show = value && !VisibleV; VisibleV = value; if (show) App.ActivateLater(this); }
        }
        public bool Selected { get { return App.ActiveFormImpl == this; } }
        public int Left { get { return LeftV; } set { LeftV = value; } }
        public int Top { get { return TopV; } set { TopV = value; } }
        public int ClientWidth { get { return CW; } set { CW = value; } }
        public int ClientHeight { get { return CH; } set { CH = value; } }
        public string ActiveItem { get { return ActiveItemV; } set { ItemsV.Find(value, true); ActiveItemV = value; } }
        public string DefButton { get { return DefButtonV; } set { DefButtonV = value ?? ""; } }
        public Items Items { get { Check(); return ItemsV; } }
        public IDataSource DataSources { get { Check(); return Ds; } }
        public ChooseFromListCollection ChooseFromLists { get { return Cfls; } }
        public void Close() { Check(); App.CloseForm(this, false); }
        public void Freeze(bool newVal) { FreezeCount += newVal ? 1 : -1; if (FreezeCount < 0) FreezeCount = 0; }
        /// <summary>
        /// Refresh does nothing in this stub because nothing is drawn; in the UI API it redraws the
        /// form.
        /// </summary>
        public void Refresh() { }
        public void Select() { Check(); if (!VisibleV) VisibleV = true; App.ActivateNow(this); }
        /// <summary>
        /// Update also does nothing here; in the UI API it brings the form's display up to date
        /// after changes.
        /// </summary>
        public void Update() { }
        void Check() { if (Closed) throw Err.Make("Form - Invalid Form"); }

        /// <summary>Item shown at the current pane (visible flag and pane range).</summary>
        internal bool Shown(ItemImpl it)
        {
            return it.VisibleV && (it.FromP == 0 && it.ToP == 0 || Pane >= it.FromP && Pane <= it.ToP);
        }
    }

    internal class ItemsImpl : Items
    {
        readonly FormImpl form;
        internal readonly List<ItemImpl> List = new List<ItemImpl>();
        internal ItemsImpl(FormImpl f) { form = f; }
        public int Count { get { return List.Count; } }
        internal ItemImpl Find(string uid, bool mustExist)
        {
            var it = List.FirstOrDefault(i => i.Uid == uid);
            if (it == null && mustExist) throw Err.Make("Item - Invalid item (" + uid + ")");
            return it;
        }
        public Item Item(object Index)
        {
            if (Index is int || Index is short || Index is long)
            {
                int i = Convert.ToInt32(Index);
                if (i < 0 || i >= List.Count) throw Err.Make("Item - Invalid index");
                return List[i];
            }
            return Find(Convert.ToString(Index), true);
        }
        public Item Add(string UniqueID, BoFormItemTypes Type)
        {
            if (Find(UniqueID, false) != null) throw Err.Make("Item - Already exists (" + UniqueID + ")");
            var it = new ItemImpl(form, UniqueID, Type);
            List.Add(it);
            return it;
        }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    /// <summary>Something holding one value: an item or a matrix cell.</summary>
    internal interface IHolder
    {
        string Get();
        void Set(string v);
        ItemImpl OwnerItem { get; }
        ValidValuesImpl VV { get; }
        BindImpl Bind { get; }
    }

    internal class BindImpl : DataBind
    {
        internal bool Bound; internal string Table = "", AliasV = "";
        public bool DataBound { get { return Bound; } }
        public string TableName { get { return Table; } }
        public string Alias { get { return AliasV; } }
        public void SetBound(bool Bound, string TableName = "", string Alias = "")
        {
            this.Bound = Bound; Table = TableName ?? ""; AliasV = Alias ?? "";
        }
    }

    internal class ItemImpl : Item, IHolder
    {
        internal readonly FormImpl Form;
        internal readonly string Uid;
        internal readonly BoFormItemTypes TypeV;
        internal bool VisibleV = true, EnabledV = true, AffectsMode = true, IsPassword, OptSelected, FolderSelected;
        internal int LeftV, TopV, WidthV = 80, HeightV = 14, FromP, ToP, Back = -1, Style, FolderPane;
        internal string DescriptionV = "", Caption = "", Val = "", ValOn = "Y", ValOff = "N";
        internal string CflUid = "", CflAlias = "", LinkedType = "";
        internal readonly BindImpl BindV = new BindImpl();
        internal readonly ValidValuesImpl VVs = new ValidValuesImpl();
        internal List<ItemImpl> Group;
        internal MatrixImpl Matrix;
        object specific;

        internal ItemImpl(FormImpl f, string uid, BoFormItemTypes t)
        {
            Form = f; Uid = uid; TypeV = t;
            if (t == BoFormItemTypes.it_MATRIX || t == BoFormItemTypes.it_GRID) Matrix = new MatrixImpl(this);
            if (t == BoFormItemTypes.it_OPTION_BUTTON || t == BoFormItemTypes.it_FOLDER) Group = new List<ItemImpl> { this };
        }
        public string UniqueID { get { return Uid; } }
        public BoFormItemTypes Type { get { return TypeV; } }
        public bool Visible { get { return VisibleV; } set { VisibleV = value; } }
        public bool Enabled { get { return EnabledV; } set { EnabledV = value; } }
        public int Left { get { return LeftV; } set { LeftV = value; } }
        public int Top { get { return TopV; } set { TopV = value; } }
        public int Width { get { return WidthV; } set { WidthV = value; } }
        public int Height { get { return HeightV; } set { HeightV = value; } }
        public string Description { get { return DescriptionV; } set { DescriptionV = value ?? ""; } }
        public bool AffectsFormMode { get { return AffectsMode; } set { AffectsMode = value; } }
        public int BackColor { get { return Back; } set { Back = value; } }
        public int TextStyle { get { return Style; } set { Style = value; } }
        public object Specific
        {
            get
            {
                if (specific != null) return specific;
                switch (TypeV)
                {
                    case BoFormItemTypes.it_EDIT: case BoFormItemTypes.it_EXTEDIT: specific = new SpEdit(this); break;
                    case BoFormItemTypes.it_STATIC: specific = new SpStatic(this); break;
                    case BoFormItemTypes.it_BUTTON: specific = new SpButton(this); break;
                    case BoFormItemTypes.it_COMBO_BOX: specific = new SpCombo(this); break;
                    case BoFormItemTypes.it_CHECK_BOX: specific = new SpCheck(this); break;
                    case BoFormItemTypes.it_OPTION_BUTTON: specific = new SpOption(this); break;
                    case BoFormItemTypes.it_FOLDER: specific = new SpFolder(this); break;
                    case BoFormItemTypes.it_LINKED_BUTTON: specific = new SpLinked(this); break;
                    case BoFormItemTypes.it_MATRIX: case BoFormItemTypes.it_GRID: specific = Matrix; break;
                    // Rectangles, pictures, ActiveX items and pane combo boxes get a StaticText
                    // wrapper in this stub, while the UI API gives each item type its own specific
                    // object.
                    default: specific = new SpStatic(this); break;
                }
                return specific;
            }
        }
        /// <summary>Click from code: the same as the user pressing the item.</summary>
        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular) { Form.App.UserPress(Form, this, true); }
        /// <summary>
        /// Empty in this stub; in the UI API it redraws the item.
        /// </summary>
        public void Refresh() { }

        // value holder
        public ItemImpl OwnerItem { get { return this; } }
        public ValidValuesImpl VV { get { return VVs; } }
        public BindImpl Bind { get { return BindV; } }
        public string Get()
        {
            if (BindV.Bound)
            {
                if (BindV.Table == "") { var u = Form.Ds.Uds.Find(BindV.AliasV); if (u != null) return u.Val; }
                else { var d = Form.Ds.Dbds.Find(BindV.Table); if (d != null) return d.GetValue(BindV.AliasV, d.OffsetV); }
            }
            return Val;
        }
        public void Set(string v)
        {
            v = v ?? "";
            if (BindV.Bound)
            {
                if (BindV.Table == "") { var u = Form.Ds.Uds.Find(BindV.AliasV); if (u != null) { u.Val = v; return; } }
                else { var d = Form.Ds.Dbds.Find(BindV.Table); if (d != null) { d.SetValue(BindV.AliasV, d.OffsetV, v); return; } }
            }
            Val = v;
        }
        internal bool IsChecked { get { return Get() == ValOn; } }
        internal bool IsOptSelected { get { return BindV.Bound ? Get() == ValOn : OptSelected; } }
        internal void SelectOption()
        {
            if (BindV.Bound) Set(ValOn);
            foreach (var o in Group) o.OptSelected = o == this;
        }
        internal void SelectFolder()
        {
            foreach (var o in Form.ItemsV.List.Where(i => i.TypeV == BoFormItemTypes.it_FOLDER)) o.FolderSelected = false;
            FolderSelected = true;
            if (BindV.Bound) Set(ValOn);
            if (FolderPane > 0) Form.Pane = FolderPane;
        }
        internal void JoinGroup(string uid)
        {
            var other = Form.ItemsV.Find(uid, true);
            if (other.Group == null || other.Group == Group) return;
            foreach (var o in Group) { if (!other.Group.Contains(o)) other.Group.Add(o); o.Group = other.Group; }
        }
    }

    internal class ValidValueImpl : ValidValue
    {
        internal string V, D;
        public string Value { get { return V; } }
        public string Description { get { return D; } }
    }

    internal class ValidValuesImpl : ValidValues
    {
        internal readonly List<ValidValueImpl> List = new List<ValidValueImpl>();
        public int Count { get { return List.Count; } }
        internal ValidValueImpl Find(object index, BoSearchKey key)
        {
            if (key == BoSearchKey.psk_Index)
            {
                int i = Convert.ToInt32(index);
                return i >= 0 && i < List.Count ? List[i] : null;
            }
            string s = Convert.ToString(index);
            return List.FirstOrDefault(v => key == BoSearchKey.psk_ByValue ? v.V == s : v.D == s);
        }
        public ValidValue Item(object Index)
        {
            var v = Index is string ? Find(Index, BoSearchKey.psk_ByValue) : Find(Index, BoSearchKey.psk_Index);
            if (v == null) throw Err.Make("ValidValues - Invalid index (" + Index + ")");
            return v;
        }
        public ValidValue Add(string Value, string Description)
        {
            if (List.Any(v => v.V == Value)) throw Err.Make("ValidValues - Value already exists (" + Value + ")");
            var n = new ValidValueImpl { V = Value ?? "", D = Description ?? "" };
            List.Add(n);
            return n;
        }
        public void Remove(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            var v = Find(Index, SearchKey);
            if (v == null) throw Err.Make("ValidValues - Invalid index (" + Index + ")");
            List.Remove(v);
        }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    internal abstract class SpBase
    {
        internal readonly IHolder H;
        internal SpBase(IHolder h) { H = h; }
        public Item Item { get { return H.OwnerItem; } }
        public DataBind DataBind { get { return H.Bind; } }
    }

    internal class SpEdit : SpBase, EditText
    {
        internal SpEdit(IHolder h) : base(h) { }
        /// <summary>
        /// Value and String read and write the same stored text here; in the UI API, String is the
        /// displayed, formatted text and Value the underlying data value, so dates and numbers can
        /// differ between them.
        /// </summary>
        public string Value { get { return H.Get(); } set { H.Set(value); } }
        public string String { get { return H.Get(); } set { H.Set(value); } }
        public bool IsPassword { get { return H.OwnerItem.IsPassword; } set { H.OwnerItem.IsPassword = value; } }
        public string ChooseFromListUID { get { return H.OwnerItem.CflUid; } set { H.OwnerItem.CflUid = value ?? ""; } }
        public string ChooseFromListAlias { get { return H.OwnerItem.CflAlias; } set { H.OwnerItem.CflAlias = value ?? ""; } }
    }

    internal class SpStatic : SpBase, StaticText
    {
        internal SpStatic(ItemImpl i) : base(i) { }
        public string Caption
        {
            get { var i = H.OwnerItem; return i.BindV.Bound ? i.Get() : i.Caption; }
            set { var i = H.OwnerItem; if (i.BindV.Bound) i.Set(value); else i.Caption = value ?? ""; }
        }
    }

    internal class SpButton : SpBase, Button
    {
        internal SpButton(ItemImpl i) : base(i) { }
        public string Caption { get { return H.OwnerItem.Caption; } set { H.OwnerItem.Caption = value ?? ""; } }
    }

    internal class SpLinked : SpBase, LinkedButton
    {
        internal SpLinked(ItemImpl i) : base(i) { }
        public BoLinkedObject LinkedObject
        {
            get { int t; return int.TryParse(H.OwnerItem.LinkedType, out t) ? (BoLinkedObject)t : BoLinkedObject.lf_None; }
            set { H.OwnerItem.LinkedType = ((int)value).ToString(); }
        }
        public string LinkedObjectType { get { return H.OwnerItem.LinkedType; } set { H.OwnerItem.LinkedType = value ?? ""; } }
    }

    /// <summary>
    /// The UI API's Folder has Caption and Select; this stub exposes neither, so selecting a folder
    /// goes through SelectFolder on the item.
    /// </summary>
    internal class SpFolder : SpBase, Folder { internal SpFolder(ItemImpl i) : base(i) { } }

    internal class SpCombo : SpBase, ComboBox
    {
        internal SpCombo(IHolder h) : base(h) { }
        public ValidValues ValidValues { get { return H.VV; } }
        public ValidValue Selected { get { string v = H.Get(); return H.VV.List.FirstOrDefault(x => x.V == v); } }
        public string Value { get { return H.Get(); } }
        /// <summary>
        /// ExpandType is only stored here; neither the combo's value nor the console display
        /// depends on it, while in the UI API it chooses whether the combo shows values,
        /// descriptions or both.
        /// </summary>
        public BoExpandType ExpandType { get; set; }
        public void Select(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            var v = H.VV.Find(Index, SearchKey);
            if (v == null) throw Err.Make("ComboBox - Invalid value (" + Index + ")");
            H.Set(v.V);
        }
        public void SelectExclusive(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index) { Select(Index, SearchKey); }
    }

    internal class SpCheck : SpBase, CheckBox
    {
        internal SpCheck(IHolder h) : base(h) { }
        public string Caption { get { return H.OwnerItem.Caption; } set { H.OwnerItem.Caption = value ?? ""; } }
        public bool Checked { get { return H.Get() == ValOn; } set { H.Set(value ? ValOn : H.OwnerItem.ValOff); } }
        /// <summary>
        /// Only ValOn is exposed here; the unchecked value is kept in ValOff on the item, which the
        /// UI API's CheckBox exposes as its own property.
        /// </summary>
        public string ValOn { get { return H.OwnerItem.ValOn; } set { H.OwnerItem.ValOn = value ?? ""; } }
    }

    internal class SpOption : SpBase, OptionBtn
    {
        internal SpOption(ItemImpl i) : base(i) { }
        ItemImpl I { get { return H.OwnerItem; } }
        public string Caption { get { return I.Caption; } set { I.Caption = value ?? ""; } }
        public bool Selected
        {
            get { return I.IsOptSelected; }
            set { if (value) I.SelectOption(); else { I.OptSelected = false; if (I.BindV.Bound && I.Get() == I.ValOn) I.Set(I.ValOff); } }
        }
        public string ValOn { get { return I.ValOn; } set { I.ValOn = value ?? ""; } }
    }
}
