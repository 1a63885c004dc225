// Stand-in of the ERP client's UI API (SAPbouiCOM): LoadBatchActions - builds forms from the host's batch XML
// (forms, data sources, choose-from-lists, items with specifics, valid values and matrix columns).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Xml;

namespace SAPbouiCOM
{
    internal static class Batch
    {
        static string A(XmlElement e, params string[] names)
        {
            if (e == null) return null;
            foreach (var n in names)
                foreach (XmlAttribute a in e.Attributes)
                    if (string.Equals(a.Name, n, StringComparison.OrdinalIgnoreCase)) return a.Value;
            return null;
        }
        static int I(XmlElement e, string name, int def)
        {
            int v; string s = A(e, name);
            return s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
        }
        static bool B(XmlElement e, string name, bool def)
        {
            string s = A(e, name);
            if (string.IsNullOrWhiteSpace(s)) return def;
            s = s.Trim();
            return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("Y", StringComparison.OrdinalIgnoreCase);
        }
        static XmlElement Child(XmlElement e, string name)
        {
            return e == null ? null : e.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>Elements named `name` inside the `action` children of `e` (type add/update or none).</summary>
        static IEnumerable<KeyValuePair<string, XmlElement>> Actions(XmlElement e, string name)
        {
            if (e == null) yield break;
            foreach (var act in e.ChildNodes.OfType<XmlElement>())
            {
                if (string.Equals(act.Name, name, StringComparison.OrdinalIgnoreCase)) { yield return new KeyValuePair<string, XmlElement>("add", act); continue; }
                if (!string.Equals(act.Name, "action", StringComparison.OrdinalIgnoreCase)) continue;
                string t = (A(act, "type") ?? "add").ToLowerInvariant();
                foreach (var x in act.ChildNodes.OfType<XmlElement>().Where(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                    yield return new KeyValuePair<string, XmlElement>(t, x);
            }
        }

        /// <summary>Loads the batch; returns the result XML (errors listed) as GetLastBatchResults gives it.</summary>
        internal static string Load(AppImpl app, string xml)
        {
            var errors = new List<string>();
            var doc = new XmlDocument();
            try { doc.LoadXml(xml); }
            catch (XmlException e) { throw Err.Make("LoadBatchActions - XML error: " + e.Message); }
            foreach (var pair in Actions(Child(doc.DocumentElement, "forms"), "form"))
            {
                var fe = pair.Value;
                try
                {
                    string uid = A(fe, "uid") ?? app.NewFormUid();
                    var f = app.Find(uid);
                    if (pair.Key == "add")
                    {
                        if (f != null) throw Err.Make("Form - Already exists (" + uid + ")");
                        f = new FormImpl(app, uid, A(fe, "FormType") ?? A(fe, "appformnumber") ?? uid);
                    }
                    else if (f == null) throw Err.Make("Form - Invalid Form (" + uid + ")");
                    BuildForm(f, fe, pair.Key == "add");
                    if (pair.Key == "add") app.AddForm(f);
                }
                catch (Exception e) { errors.Add(e.Message); HostConsole.WriteError("LoadBatchActions: " + e.Message); }
            }
            // Every failure is reported here with the same code, -7000, and only its message.
            // SAPbouiCOM reports each error with its own code.
            return "<?xml version=\"1.0\" encoding=\"UTF-16\" ?><Result><errors>" +
                string.Concat(errors.Select(m => "<error code=\"-7000\" descr=\"" + SecurityElement.Escape(m) + "\"/>")) + "</errors></Result>";
        }

        internal static void BuildForm(FormImpl f, XmlElement fe, bool add)
        {
            if (A(fe, "title") != null) f.TitleV = A(fe, "title");
            if (add)
            {
                f.VisibleV = B(fe, "visible", true);
                f.Pane = I(fe, "pane", 1);
                f.ModeV = (BoFormMode)I(fe, "mode", 1);
            }
            f.LeftV = I(fe, "left", f.LeftV); f.TopV = I(fe, "top", f.TopV);
            // The client size is taken as the outer size less a fixed frame of 16 by 38 pixels.
            // For example, width 400 with no client_width gives CW 384. SAPbouiCOM gets the client
            // area from the real window frame.
            f.CW = I(fe, "client_width", I(fe, "width", f.CW + 16) - 16);
            f.CH = I(fe, "client_height", I(fe, "height", f.CH + 38) - 38);
            if (A(fe, "default_button") != null) f.DefButtonV = A(fe, "default_button");
            var ds = Child(fe, "datasources");
            foreach (var d in Actions(Child(ds, "dbdatasources"), "datasource"))
                f.Ds.Dbds.Add(A(d.Value, "tablename") ?? "");
            foreach (var d in Actions(Child(ds, "userdatasources"), "datasource"))
                if (f.Ds.Uds.Find(A(d.Value, "uid")) == null)
                    f.Ds.Uds.Add(A(d.Value, "uid"), (BoDataType)I(d.Value, "type", 9), I(d.Value, "size", 254));
            foreach (var c in Actions(Child(fe, "ChooseFromListCollection"), "ChooseFromList"))
            {
                if (f.Cfls.Find(A(c.Value, "UniqueID")) != null) continue;
                f.Cfls.Add(new CflParams { UniqueID = A(c.Value, "UniqueID"), ObjectType = A(c.Value, "ObjectType") ?? "", MultiSelection = B(c.Value, "MultiSelection", false) });
            }
            foreach (var pair in Actions(Child(fe, "items"), "item"))
            {
                var ie = pair.Value;
                string uid = A(ie, "uid");
                var it = f.ItemsV.Find(uid, false);
                if (it == null) it = (ItemImpl)f.ItemsV.Add(uid, (BoFormItemTypes)I(ie, "type", 16));
                else if (pair.Key == "add") throw Err.Make("Item - Already exists (" + uid + ")");
                BuildItem(f, it, ie);
            }
            // option buttons and folders bound to the same data source form one group
            foreach (var g in f.ItemsV.List.Where(i => i.Group != null && i.BindV.Bound).GroupBy(i => i.TypeV + "|" + i.BindV.Table + "|" + i.BindV.AliasV))
            {
                var first = g.First();
                foreach (var o in g.Skip(1)) o.JoinGroup(first.Uid);
            }
            if (add)
            {
                var sel = f.ItemsV.List.FirstOrDefault(i => i.TypeV == BoFormItemTypes.it_FOLDER && i.FolderSelected);
                if (sel == null) { var fo = f.ItemsV.List.FirstOrDefault(i => i.TypeV == BoFormItemTypes.it_FOLDER && f.Shown(i)); if (fo != null) fo.FolderSelected = true; }
            }
        }

        static void Bind(BindImpl b, XmlElement parent)
        {
            var db = Child(parent, "databind");
            if (db == null) return;
            b.SetBound(B(db, "databound", true), A(db, "table") ?? "", A(db, "alias") ?? "");
            if (b.Bound && b.Table == "" && b.AliasV == "") b.Bound = false;
        }

        static void ValidValues(ValidValuesImpl vv, XmlElement parent)
        {
            foreach (var v in Actions(Child(parent, "ValidValues"), "ValidValue"))
            {
                string val = A(v.Value, "value") ?? "";
                if (vv.List.All(x => x.V != val)) vv.Add(val, A(v.Value, "description") ?? "");
            }
        }

        static void BuildItem(FormImpl f, ItemImpl it, XmlElement ie)
        {
            it.LeftV = I(ie, "left", it.LeftV); it.TopV = I(ie, "top", it.TopV);
            it.WidthV = I(ie, "width", it.WidthV); it.HeightV = I(ie, "height", it.HeightV);
            it.VisibleV = B(ie, "visible", it.VisibleV); it.EnabledV = B(ie, "enabled", it.EnabledV);
            it.FromP = I(ie, "from_pane", it.FromP); it.ToP = I(ie, "to_pane", it.ToP);
            if (A(ie, "description") != null) it.DescriptionV = A(ie, "description");
            it.AffectsMode = B(ie, "AffectsFormMode", it.AffectsMode);
            var sp = Child(ie, "specific");
            if (sp == null) return;
            if (A(sp, "caption") != null) it.Caption = A(sp, "caption");
            it.IsPassword = B(sp, "IsPassword", it.IsPassword);
            if (A(sp, "ChooseFromListUID") != null) it.CflUid = A(sp, "ChooseFromListUID");
            if (A(sp, "ChooseFromListAlias") != null) it.CflAlias = A(sp, "ChooseFromListAlias");
            if (A(sp, "val_on", "ValOn") != null) it.ValOn = A(sp, "val_on", "ValOn");
            if (A(sp, "val_off", "ValOff") != null) it.ValOff = A(sp, "val_off", "ValOff");
            if (A(sp, "linkedObject", "LinkedObjectType") != null) it.LinkedType = A(sp, "linkedObject", "LinkedObjectType");
            it.AffectsMode = B(sp, "AffectsFormMode", it.AffectsMode);
            if (it.TypeV == BoFormItemTypes.it_FOLDER)
            {
                it.FolderPane = I(sp, "pane", 0);
                if (it.FolderPane == 0) { int p; if (int.TryParse(it.ValOn, out p)) it.FolderPane = p; }
                if (it.FolderPane == 0) it.FolderPane = f.ItemsV.List.Count(i => i.TypeV == BoFormItemTypes.it_FOLDER && i != it) + 1;
                if (B(sp, "selected", false)) it.FolderSelected = true;
            }
            if (it.TypeV == BoFormItemTypes.it_OPTION_BUTTON && B(sp, "selected", false)) it.OptSelected = true;
            if (it.Group != null && A(sp, "GroupWith") != null && f.ItemsV.Find(A(sp, "GroupWith"), false) != null) it.JoinGroup(A(sp, "GroupWith"));
            Bind(it.BindV, sp);
            ValidValues(it.VVs, sp);
            if (it.Matrix == null) return;
            foreach (var pair in Actions(Child(sp, "columns"), "column"))
            {
                var ce = pair.Value;
                var c = it.Matrix.Cols.Find(A(ce, "uid")) ?? (ColumnImpl)it.Matrix.Cols.Add(A(ce, "uid"), (BoFormItemTypes)I(ce, "type", 16));
                if (A(ce, "title") != null) c.TitleV = A(ce, "title");
                if (A(ce, "description") != null) c.DescriptionV = A(ce, "description");
                c.WidthV = I(ce, "width", c.WidthV);
                c.EditableV = B(ce, "editable", c.EditableV);
                c.VisibleV = B(ce, "visible", c.VisibleV);
                if (A(ce, "val_on") != null) c.ValOn = A(ce, "val_on");
                if (A(ce, "val_off") != null) c.ValOff = A(ce, "val_off");
                Bind(c.BindV, ce);
                ValidValues(c.VVs, ce);
            }
        }
    }
}
