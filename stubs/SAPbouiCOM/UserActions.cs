// Stand-in of the ERP client's UI API (SAPbouiCOM): what the host does when its user acts (console commands and
// Item.Click from code) - the events before and after each action, BubbleEvent honoured, and the action itself.
using System;
using System.Linq;

namespace SAPbouiCOM
{
    internal class UserError : Exception { internal UserError(string m) : base(m) { } }

    internal partial class AppImpl
    {
        internal FormImpl UserForm(string uid)
        {
            var f = Find(uid);
            if (f == null) throw new UserError("no open form " + uid);
            return f;
        }

        /// <summary>The user clicks into a form: it comes to the front (et_FORM_ACTIVATE) if it is not there.</summary>
        internal void Touch(FormImpl f)
        {
            if (!f.VisibleV) throw new UserError("form " + f.Uid + " is not visible");
            if (ActiveFormImpl != f || PendingActivate.Contains(f)) ActivateNow(f);
        }

        internal ItemImpl UserItem(FormImpl f, string uid)
        {
            var it = f.ItemsV.Find(uid, false);
            if (it == null) throw new UserError("no item " + uid + " on form " + f.Uid);
            if (!f.Shown(it)) throw new UserError("item " + uid + " is not visible");
            if (!it.EnabledV) throw new UserError("item " + uid + " is disabled");
            return it;
        }

        static void Cancelled(BoEventTypes t, FormImpl f, string item)
        {
            HostConsole.WriteLine("CANCELLED " + t + " " + f.Uid + (string.IsNullOrEmpty(item) ? "" : " " + item));
        }

        static void Modified(FormImpl f, ItemImpl it)
        {
            if (f.ModeV == BoFormMode.fm_OK_MODE && it.AffectsMode) f.ModeV = BoFormMode.fm_UPDATE_MODE;
        }

        internal void UserMenu(MenuItemImpl m)
        {
            if (!m.Enabled) throw new UserError("menu " + m.Uid + " is disabled");
            if (!FireMenu(m.Uid, true)) { HostConsole.WriteLine("CANCELLED et_MENU_CLICK " + m.Uid); return; }
            var f = ActiveFormImpl;
            if (f != null && f.Host != null)
            {
                // Only these three menu uids act on the form here: 1282 puts it in add mode, 1281
                // in find mode and 5892 opens form type 146. Any other menu only raises its two
                // menu events in this stub, including the standard record navigation menus that
                // the SAP Business One client acts on.
                if (m.Uid == "1282") f.Mode = BoFormMode.fm_ADD_MODE;
                else if (m.Uid == "1281") f.Mode = BoFormMode.fm_FIND_MODE;
                else if (m.Uid == "5892" && f.TypeExV != "146") UserOpen("146");   // payment means of the document
            }
            FireMenu(m.Uid, false);
        }

        internal void UserOpen(string type)
        {
            var f = HostForms.Create(this, type);
            if (f == null) throw new UserError("no host form of type " + type);
            if (!Fire(f, BoEventTypes.et_FORM_LOAD, true)) { Cancelled(BoEventTypes.et_FORM_LOAD, f, ""); return; }
            f.VisibleV = true;
            AddForm(f);
            PendingActivate.Remove(f);
            Fire(f, BoEventTypes.et_FORM_LOAD, false);
            Fire(f, BoEventTypes.et_FORM_ACTIVATE, true);
            Fire(f, BoEventTypes.et_FORM_ACTIVATE, false);
        }

        internal void UserPress(FormImpl f, ItemImpl it, bool fromCode)
        {
            if (!fromCode) Touch(f);
            if (!Fire(f, BoEventTypes.et_CLICK, true, it.Uid)) { Cancelled(BoEventTypes.et_CLICK, f, it.Uid); return; }
            Fire(f, BoEventTypes.et_CLICK, false, it.Uid);
            var t = it.TypeV;
            bool pressable = t == BoFormItemTypes.it_BUTTON || t == BoFormItemTypes.it_FOLDER || t == BoFormItemTypes.it_CHECK_BOX
                || t == BoFormItemTypes.it_OPTION_BUTTON || t == BoFormItemTypes.it_LINKED_BUTTON || t == BoFormItemTypes.it_PICTURE;
            if (!pressable) { f.ActiveItemV = it.Uid; return; }
            // as in the client, a check box shows its new state already in the before-event (undone when cancelled)
            string oldVal = it.Get();
            if (t == BoFormItemTypes.it_CHECK_BOX) it.Set(it.IsChecked ? it.ValOff : it.ValOn);
            if (!Fire(f, BoEventTypes.et_ITEM_PRESSED, true, it.Uid))
            {
                if (t == BoFormItemTypes.it_CHECK_BOX) it.Set(oldVal);
                Cancelled(BoEventTypes.et_ITEM_PRESSED, f, it.Uid); return;
            }
            bool success = true;
            if (t == BoFormItemTypes.it_CHECK_BOX) Modified(f, it);
            else if (t == BoFormItemTypes.it_OPTION_BUTTON) { it.SelectOption(); Modified(f, it); }
            else if (t == BoFormItemTypes.it_FOLDER) it.SelectFolder();
            else if (f.Host != null) success = f.Host.Press(it.Uid);
            Fire(f, BoEventTypes.et_ITEM_PRESSED, false, it.Uid, success: success);
            if (f.Closed || t != BoFormItemTypes.it_BUTTON) return;
            if (f.Host != null) { f.Host.AfterPress(it.Uid, success); return; }
            // the standard buttons of a form: "2" cancels (closes), "1" closes in OK mode and confirms an update
            if (it.Uid == "2") CloseForm(f, true);
            else if (it.Uid == "1" && success)
            {
                if (f.ModeV == BoFormMode.fm_OK_MODE) CloseForm(f, true);
                else if (f.ModeV == BoFormMode.fm_UPDATE_MODE) f.ModeV = BoFormMode.fm_OK_MODE;
            }
        }

        internal void UserSet(FormImpl f, ItemImpl it, string value)
        {
            if (it.TypeV == BoFormItemTypes.it_COMBO_BOX) { UserSelect(f, it, value); return; }
            if (it.TypeV != BoFormItemTypes.it_EDIT && it.TypeV != BoFormItemTypes.it_EXTEDIT)
                throw new UserError("item " + it.Uid + " is not an edit field");
            Touch(f);
            string old = it.Get();
            Fire(f, BoEventTypes.et_GOT_FOCUS, true, it.Uid);
            Fire(f, BoEventTypes.et_GOT_FOCUS, false, it.Uid);
            f.ActiveItemV = it.Uid;
            it.Set(value);
            if (it.CflUid != "") ChooseFromList(f, it, value);
            bool changed = it.Get() != old;
            if (changed) Modified(f, it);
            if (!Fire(f, BoEventTypes.et_VALIDATE, true, it.Uid, changed: changed)) { Cancelled(BoEventTypes.et_VALIDATE, f, it.Uid); return; }
            Fire(f, BoEventTypes.et_VALIDATE, false, it.Uid, changed: changed);
            if (changed && f.Host != null) f.Host.Changed(it.Uid, null, 0);
            Fire(f, BoEventTypes.et_LOST_FOCUS, true, it.Uid);
            Fire(f, BoEventTypes.et_LOST_FOCUS, false, it.Uid);
        }

        /// <summary>Typing into a field with a choose-from-list: the list opens filtered by the text and the match is taken.</summary>
        void ChooseFromList(FormImpl f, ItemImpl it, string value)
        {
            var cfl = f.Cfls.Find(it.CflUid);
            if (cfl == null) return;
            if (!Fire(f, BoEventTypes.et_CHOOSE_FROM_LIST, true, it.Uid, more: e => e.CflUid = cfl.Uid)) { Cancelled(BoEventTypes.et_CHOOSE_FROM_LIST, f, it.Uid); return; }
            string table, key;
            DataTableImpl dt = null;
            if (CflImpl.Table(cfl.ObjType, out table, out key))
            {
                string alias = it.CflAlias != "" ? it.CflAlias : key, w = ConditionsImpl.Where(cfl.Conds);
                string q = "'" + value.Replace("'", "''");
                dt = new DataTableImpl();
                // The stub picks the entry itself, with no list shown: first an exact match of the
                // typed text, else the first entry by key that starts with it. The SAP Business
                // One client instead opens its choose-from-list window for the user to pick when
                // the text does not settle on one entry.
                foreach (var cond in new[] { "[" + alias + "] = " + q + "'", "[" + alias + "] LIKE " + q + "%'" })
                {
                    dt.ExecuteQuery("SELECT * FROM [" + table + "] WHERE " + cond + (w == "" ? "" : " AND (" + w + ")") + " ORDER BY [" + key + "]");
                    if (dt.RowList.Count > 0) break;
                }
                if (dt.RowList.Count == 0) { HostConsole.WriteLine("CHOOSE: no entry of list " + cfl.Uid + " matches " + value); dt = null; }
                else
                {
                    if (!cfl.Multi) dt.RowList.RemoveRange(1, dt.RowList.Count - 1);
                    it.Set(Di.Text(dt.GetValue(alias, 0)));
                }
            }
            else HostConsole.WriteLine("CHOOSE: object type " + cfl.ObjType + " is not offered by the stand-in");
            var sel = dt;
            Fire(f, BoEventTypes.et_CHOOSE_FROM_LIST, false, it.Uid, success: sel != null, more: e => { e.CflUid = cfl.Uid; e.Selected = sel; });
        }

        internal void UserSelect(FormImpl f, ItemImpl it, string value)
        {
            if (it.TypeV != BoFormItemTypes.it_COMBO_BOX) throw new UserError("item " + it.Uid + " is not a combo box");
            var vv = it.VVs.List.FirstOrDefault(v => v.V == value) ?? it.VVs.List.FirstOrDefault(v => string.Equals(v.D, value, StringComparison.OrdinalIgnoreCase));
            if (vv == null) throw new UserError("combo box " + it.Uid + " has no value " + value);
            Touch(f);
            if (!Fire(f, BoEventTypes.et_COMBO_SELECT, true, it.Uid)) { Cancelled(BoEventTypes.et_COMBO_SELECT, f, it.Uid); return; }
            bool changed = it.Get() != vv.V;
            it.Set(vv.V);
            if (changed) Modified(f, it);
            Fire(f, BoEventTypes.et_COMBO_SELECT, false, it.Uid, changed: changed);
            if (changed && f.Host != null) f.Host.Changed(it.Uid, null, 0);
        }

        internal void UserType(FormImpl f, ItemImpl it, string text)
        {
            Touch(f);
            f.ActiveItemV = it.Uid;
            bool edit = it.TypeV == BoFormItemTypes.it_EDIT || it.TypeV == BoFormItemTypes.it_EXTEDIT;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char n = text[++i];
                    c = n == 't' ? '\t' : n == 'n' || n == 'r' ? '\r' : n == 'b' ? '\b' : n == 's' ? ' ' : n;
                }
                int code = c;
                if (!Fire(f, BoEventTypes.et_KEY_DOWN, true, it.Uid, ch: code)) { Cancelled(BoEventTypes.et_KEY_DOWN, f, it.Uid); continue; }
                if (edit)
                {
                    string v = it.Get();
                    if (c == '\b') { if (v.Length > 0) it.Set(v.Substring(0, v.Length - 1)); }
                    else if (c >= ' ') it.Set(v + c);
                    if (c == '\b' || c >= ' ') Modified(f, it);
                }
                Fire(f, BoEventTypes.et_KEY_DOWN, false, it.Uid, ch: code);
            }
        }

        internal MatrixImpl UserMatrix(FormImpl f, string uid)
        {
            var it = f.ItemsV.Find(uid, false);
            if (it == null || it.Matrix == null) throw new UserError("no matrix " + uid + " on form " + f.Uid);
            if (!f.Shown(it)) throw new UserError("matrix " + uid + " is not visible");
            return it.Matrix;
        }

        internal void UserCell(FormImpl f, string mUid, string col, int row, string value)
        {
            var m = UserMatrix(f, mUid);
            if (!m.ItemV.EnabledV) throw new UserError("matrix " + mUid + " is disabled");
            var c = m.Cols.Find(col);
            if (c == null || !c.VisibleV) throw new UserError("no visible column " + col + " in matrix " + mUid);
            if (!c.EditableV) throw new UserError("column " + col + " is not editable");
            if (row == m.RowCount + 1 && f.Host != null) f.Host.NewRow(m);
            if (row < 1 || row > m.RowCount) throw new UserError("matrix " + mUid + " has no row " + row);
            Touch(f);
            string old = m.Cell(col, row);
            if (c.TypeV == BoFormItemTypes.it_COMBO_BOX)
            {
                var vv = c.VVs.List.FirstOrDefault(v => v.V == value) ?? c.VVs.List.FirstOrDefault(v => string.Equals(v.D, value, StringComparison.OrdinalIgnoreCase));
                if (vv == null) throw new UserError("column " + col + " has no value " + value);
                value = vv.V;
            }
            m.SetCell(col, row, value);
            bool changed = old != value;
            if (changed) Modified(f, m.ItemV);
            if (!Fire(f, BoEventTypes.et_VALIDATE, true, mUid, col, row, changed: changed)) { Cancelled(BoEventTypes.et_VALIDATE, f, mUid); return; }
            Fire(f, BoEventTypes.et_VALIDATE, false, mUid, col, row, changed: changed);
            if (changed && f.Host != null) f.Host.Changed(mUid, col, row);
        }

        /// <summary>A single click on an item, or on a matrix cell.</summary>
        internal void UserClick(FormImpl f, string uid, string col, int row)
        {
            if (col == null) { UserItem(f, uid); Touch(f); }
            else
            {
                var m = UserMatrix(f, uid);
                if (m.Cols.Find(col) == null) throw new UserError("no column " + col + " in matrix " + uid);
                if (row < 0 || row > m.RowCount) throw new UserError("matrix " + uid + " has no row " + row);
                Touch(f);
            }
            if (!Fire(f, BoEventTypes.et_CLICK, true, uid, col ?? "", col == null ? -1 : row)) { Cancelled(BoEventTypes.et_CLICK, f, uid); return; }
            if (col == null) f.ActiveItemV = uid;
            Fire(f, BoEventTypes.et_CLICK, false, uid, col ?? "", col == null ? -1 : row);
        }

        internal void UserDblClick(FormImpl f, string mUid, string col, int row)
        {
            var m = UserMatrix(f, mUid);
            if (col != "" && m.Cols.Find(col) == null) throw new UserError("no column " + col + " in matrix " + mUid);
            if (row < 0 || row > m.RowCount) throw new UserError("matrix " + mUid + " has no row " + row);
            Touch(f);
            if (!Fire(f, BoEventTypes.et_CLICK, true, mUid, col, row)) { Cancelled(BoEventTypes.et_CLICK, f, mUid); return; }
            Fire(f, BoEventTypes.et_CLICK, false, mUid, col, row);
            if (!Fire(f, BoEventTypes.et_DOUBLE_CLICK, true, mUid, col, row)) { Cancelled(BoEventTypes.et_DOUBLE_CLICK, f, mUid); return; }
            Fire(f, BoEventTypes.et_DOUBLE_CLICK, false, mUid, col, row);
        }
    }
}
