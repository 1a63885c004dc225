// Stand-in of the ERP client's UI API (SAPbouiCOM): SboGuiApi, the application (company, forms, menus, status bar,
// message boxes, batch loading, events) and the user actions the console performs, raising the host's events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    public class SboGuiApi
    {
        /// <summary>Connection string of the stand-in: "db=&lt;company file&gt;;user=&lt;user name&gt;".</summary>
        public void Connect(string connectionString)
        {
            // The stub opens a company file itself rather than attaching to a running client with
            // the client's connection string, so it reads its own db and user keys. A missing user
            // key falls back to "manager", and a missing db key throws.
            string db = "", user = "manager";
            foreach (var part in (connectionString ?? "").Split(';'))
            {
                int i = part.IndexOf('=');
                if (i < 0) continue;
                string k = part.Substring(0, i).Trim().ToLowerInvariant(), v = part.Substring(i + 1).Trim();
                if (k == "db") db = v; else if (k == "user") user = v;
            }
            if (db == "") throw Err.Make("Connection - Could not find SBO that match the connection string");
            var app = AppImpl.Current ?? new AppImpl();
            app.ConnectCompany(db, user);
            AppImpl.Current = app;
            HostConsole.Start();
        }
        public Application GetApplication(int Id = -1)
        {
            if (AppImpl.Current == null) throw Err.Make("Connection - not connected");
            return AppImpl.Current;
        }
    }

    internal class CompanyImpl : Company
    {
        internal string NameV = "", User = "", File = "";
        internal object Di;
        public string Name { get { return NameV; } }
        public string UserName { get { return User; } }
        public object GetDICompany() { return Di; }
        // Licence numbers the real client reports (read by name by the framework): plain stand-in values.
        public string InstallationId { get { return "0020000001"; } }
        public string SystemId { get { return "000000000312345678"; } }
        public string HardwareKey { get { return "S0000000001"; } }
    }

    internal class StatusBarImpl : StatusBar
    {
        public void SetText(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error)
        {
            // The text goes to the console with the message type's name, and Seconds is ignored,
            // while the client shows the text in its status bar for that time.
            HostConsole.WriteLine("STATUS " + Type.ToString().Substring(4) + ": " + Text);
        }
    }

    internal class MenuCreationParamsImpl : MenuCreationParams
    {
        public string UniqueID { get; set; }
        public string String { get; set; }
        public BoMenuType Type { get; set; }
        public int Position { get; set; } = -1;
        public bool Enabled { get; set; } = true;
        public bool Checked { get; set; }
        public string Image { get; set; }
    }

    internal class MenuItemImpl : MenuItem
    {
        internal AppImpl App; internal string Uid, Caption = ""; internal BoMenuType TypeV; internal MenuItemImpl Parent;
        internal readonly MenusImpl Subs;
        internal MenuItemImpl(AppImpl app, string uid, string caption, BoMenuType t) { App = app; Uid = uid; Caption = caption ?? ""; TypeV = t; Subs = new MenusImpl(app, this); }
        public string UID { get { return Uid; } }
        public string String { get { return Caption; } set { Caption = value ?? ""; } }
        public BoMenuType Type { get { return TypeV; } }
        public bool Enabled { get; set; } = true;
        public bool Checked { get; set; }
        public string Image { get; set; }
        public Menus SubMenus { get { return Subs; } }
    }

    /// <summary>A menu's sub-entries; the application's collection (owner null) finds and removes entries anywhere.</summary>
    internal class MenusImpl : Menus
    {
        readonly AppImpl app; readonly MenuItemImpl owner;
        internal readonly List<MenuItemImpl> List = new List<MenuItemImpl>();
        internal MenusImpl(AppImpl a, MenuItemImpl o) { app = a; owner = o; }
        public int Count { get { return List.Count; } }
        public bool Exists(string UID) { return app.AllMenus.ContainsKey(UID ?? ""); }
        public MenuItem Item(object Index)
        {
            if (Index is int) { int i = (int)Index; if (i >= 0 && i < List.Count) return List[i]; throw Err.Make("Menu - Invalid index"); }
            MenuItemImpl m;
            if (app.AllMenus.TryGetValue(Convert.ToString(Index), out m)) return m;
            throw Err.Make("Menu - Not found (" + Index + ")");
        }
        public MenuItem Add(string UniqueID, string String, BoMenuType Type, int Position)
        {
            if (owner == null) throw Err.Make("Menu - Add an entry under a menu's SubMenus");
            if (app.AllMenus.ContainsKey(UniqueID)) throw Err.Make("Menu - Already exists (" + UniqueID + ")");
            var m = new MenuItemImpl(app, UniqueID, String, Type) { Parent = owner };
            if (Position < 0 || Position >= List.Count) List.Add(m); else List.Insert(Position, m);
            app.AllMenus[UniqueID] = m;
            return m;
        }
        public MenuItem AddEx(MenuCreationParams p)
        {
            var m = (MenuItemImpl)Add(p.UniqueID, p.String, p.Type, p.Position);
            m.Enabled = p.Enabled; m.Checked = p.Checked; m.Image = p.Image;
            return m;
        }
        public void RemoveEx(string UID)
        {
            MenuItemImpl m;
            if (!app.AllMenus.TryGetValue(UID ?? "", out m)) throw Err.Make("Menu - Not found (" + UID + ")");
            app.Forget(m);
            (m.Parent != null ? m.Parent.Subs.List : app.Roots.List).Remove(m);
        }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    internal class FormsImpl : Forms
    {
        readonly AppImpl app;
        internal FormsImpl(AppImpl a) { app = a; }
        public int Count { get { return app.Open.Count; } }
        public Form Item(object Index)
        {
            FormImpl f = null;
            if (Index is int) { int i = (int)Index; if (i >= 0 && i < app.Open.Count) f = app.Open[i]; }
            else f = app.Find(Convert.ToString(Index));
            if (f == null) throw Err.Make("Form - Invalid Form");
            return f;
        }
        public Form GetForm(string Type, int Count)
        {
            var f = app.Open.FirstOrDefault(x => x.TypeExV == Type && x.TypeCountV == Count);
            if (f == null) throw Err.Make("Form - Invalid Form");
            return f;
        }
        public IEnumerator GetEnumerator() { return app.Open.ToList().GetEnumerator(); }
    }

    internal class ItemEventImpl : ItemEvent, IChooseFromListEvent
    {
        internal BoEventTypes Type; internal bool Before, Success, Changed;
        internal string Form = "", FormTypeExV = "", Item = "", Col = "", CflUid = "";
        internal int Mode, RowV = -1, Char;
        internal BoModifiersEnum Mods;
        internal DataTable Selected;
        public BoEventTypes EventType { get { return Type; } }
        public bool BeforeAction { get { return Before; } }
        public bool ActionSuccess { get { return Success; } }
        public string FormUID { get { return Form; } }
        public string FormTypeEx { get { return FormTypeExV; } }
        public int FormMode { get { return Mode; } }
        public string ItemUID { get { return Item; } }
        public string ColUID { get { return Col; } }
        public int Row { get { return RowV; } }
        public int CharPressed { get { return Char; } }
        public BoModifiersEnum Modifiers { get { return Mods; } }
        public bool ItemChanged { get { return Changed; } }
        public string ChooseFromListUID { get { return CflUid; } }
        public DataTable SelectedObjects { get { return Selected; } }
    }

    internal class MenuEventImpl : MenuEvent
    {
        internal string Uid; internal bool Before;
        public string MenuUID { get { return Uid; } }
        public bool BeforeAction { get { return Before; } }
    }

    internal class BusinessObjectInfoImpl : BusinessObjectInfo
    {
        internal string Form = "", FormTypeExV = "", ObjType = "";
        internal BoEventTypes EvType; internal bool Before, Success;
        public string FormUID { get { return Form; } }
        public string FormTypeEx { get { return FormTypeExV; } }
        public string Type { get { return ObjType; } }
        public BoEventTypes EventType { get { return EvType; } }
        public bool BeforeAction { get { return Before; } }
        public bool ActionSuccess { get { return Success; } }
    }

    internal partial class AppImpl : Application
    {
        internal static AppImpl Current;
        internal readonly CompanyImpl Comp = new CompanyImpl();
        internal readonly List<FormImpl> Open = new List<FormImpl>();     // open forms, last = front
        internal readonly Dictionary<string, MenuItemImpl> AllMenus = new Dictionary<string, MenuItemImpl>();
        internal readonly MenusImpl Roots;
        internal readonly List<FormImpl> PendingActivate = new List<FormImpl>();
        readonly FormsImpl forms;
        readonly StatusBarImpl status = new StatusBarImpl();
        /// <summary>
        /// The language is fixed, while the client reports the language of the logged-on session.
        /// </summary>
        internal BoLanguages Lang = BoLanguages.ln_Slovak_Sk;
        string lastBatch = "<?xml version=\"1.0\" encoding=\"UTF-16\" ?><Result><errors></errors></Result>";
        int formSeq;

        internal AppImpl()
        {
            forms = new FormsImpl(this);
            Roots = new MenusImpl(this, null);
            // Only these root menus and the three Data entries exist, so other standard menu UIDs
            // give "Not found" from Item, RemoveEx and ActivateMenuItem, unlike the client's full
            // menu tree.
            var modules = new MenuItemImpl(this, "43520", "Modules", BoMenuType.mt_POPUP);
            var data = new MenuItemImpl(this, "1280", "Data", BoMenuType.mt_POPUP);
            Roots.List.Add(modules); Roots.List.Add(data);
            AllMenus[modules.Uid] = modules; AllMenus[data.Uid] = data;
            data.Subs.Add("1281", "Find", BoMenuType.mt_STRING, -1);
            data.Subs.Add("1282", "Add", BoMenuType.mt_STRING, -1);
            data.Subs.Add("5892", "Payment Means", BoMenuType.mt_STRING, -1);
        }

        internal object DiCompany { get { return Comp.Di; } }
        internal void ConnectCompany(string file, string user)
        {
            string err;
            var di = Di.Connect(file, user, out err);
            if (di == null) throw Err.Make("Connection - " + err);
            Comp.Di = di; Comp.File = file; Comp.User = user; Comp.NameV = Di.CompanyName(di);
        }

        public Company Company { get { return Comp; } }
        public BoLanguages Language { get { return Lang; } }
        public Forms Forms { get { return forms; } }
        public Menus Menus { get { return Roots; } }
        public StatusBar StatusBar { get { return status; } }
        public bool MetadataAutoRefresh { get; set; }
        public object CreateObject(BoCreatableObjectType Object)
        {
            // Only three creatable types are supported, and any other, such as form creation
            // parameters, throws, unlike the client, which creates those too.
            switch (Object)
            {
                case BoCreatableObjectType.cot_MenuCreationParams: return new MenuCreationParamsImpl();
                case BoCreatableObjectType.cot_Conditions: return new ConditionsImpl();
                case BoCreatableObjectType.cot_ChooseFromListCreationParams: return new CflParams();
                default: throw Err.Make("CreateObject - not supported by the stand-in: " + Object);
            }
        }
        /// <summary>
        /// The stub prints the text with numbered buttons and reads an answer, not a modal dialog.
        /// A button number or caption (case-insensitive) selects a button, and end of input or any
        /// other answer gives DefaultBtn, which becomes 1 when out of range. For example, buttons
        /// "Yes" and "No" with answer "no" return 2.
        /// </summary>
        public int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "")
        {
            var btns = new[] { Btn1Caption, Btn2Caption, Btn3Caption }.TakeWhile(b => !string.IsNullOrEmpty(b)).ToList();
            if (btns.Count == 0) btns.Add("Ok");
            var sb = new System.Text.StringBuilder("MESSAGE: " + Text + " [");
            for (int i = 0; i < btns.Count; i++) sb.Append((i > 0 ? " " : "") + (i + 1) + ":" + btns[i]);
            HostConsole.WriteLine(sb.Append("]").ToString());
            string a = HostConsole.ReadAnswer();
            if (DefaultBtn < 1 || DefaultBtn > btns.Count) DefaultBtn = 1;
            if (a == null) return DefaultBtn;
            a = a.Trim();
            int n;
            if (int.TryParse(a, out n) && n >= 1 && n <= btns.Count) return n;
            int k = btns.FindIndex(b => string.Equals(b, a, StringComparison.OrdinalIgnoreCase));
            return k >= 0 ? k + 1 : DefaultBtn;
        }
        public string PromptLine(string title)
        {
            HostConsole.WriteLine("PROMPT: " + title);
            return HostConsole.ReadAnswer() ?? "";
        }
        public void LoadBatchActions(ref string Actions) { lastBatch = Batch.Load(this, Actions); }
        public string GetLastBatchResults() { return lastBatch; }
        public void ActivateMenuItem(string MenuUID)
        {
            MenuItemImpl m;
            if (!AllMenus.TryGetValue(MenuUID ?? "", out m)) throw Err.Make("Menu - Not found (" + MenuUID + ")");
            UserMenu(m);
        }
        /// <summary>
        /// The keys are only printed, not sent to the client as the UI API does.
        /// </summary>
        public void SendKeys(string Keys) { HostConsole.WriteLine("SENDKEYS: " + Keys); }

        public event _IApplicationEvents_ItemEventEventHandler ItemEvent;
        public event _IApplicationEvents_MenuEventEventHandler MenuEvent;
        public event _IApplicationEvents_AppEventEventHandler AppEvent;
        public event _IApplicationEvents_FormDataEventEventHandler FormDataEvent;

        internal void Forget(MenuItemImpl m) { AllMenus.Remove(m.Uid); foreach (var s in m.Subs.List) Forget(s); }
        internal FormImpl Find(string uid) { return Open.FirstOrDefault(f => f.Uid == uid); }
        internal FormImpl ActiveFormImpl { get { return Open.LastOrDefault(f => f.VisibleV); } }
        internal string NewFormUid() { return "F_" + (++formSeq); }

        // ---------------- event raising ----------------
        static void Report(Exception e)
        {
            var x = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            HostConsole.WriteLine("ERROR: " + x.GetType().Name + ": " + x.Message);
            HostConsole.WriteError(x.ToString());
        }

        /// <summary>Raises an item event to every handler; false when a handler cancelled a before-action event.</summary>
        internal bool Fire(FormImpl f, BoEventTypes t, bool before, string item = "", string col = "", int row = -1,
            int ch = 0, bool changed = false, bool success = true, Action<ItemEventImpl> more = null)
        {
            var e = new ItemEventImpl
            {
                Type = t, Before = before, Success = !before && success, Form = f.Uid, FormTypeExV = f.TypeExV,
                Mode = (int)f.ModeV, Item = item ?? "", Col = col ?? "", RowV = row, Char = ch, Changed = changed
            };
            if (more != null) more(e);
            return Raise(ItemEvent, before, (Delegate d, out bool b) => { ItemEvent ev = e; ((_IApplicationEvents_ItemEventEventHandler)d)(f.Uid, ref ev, out b); });
        }

        internal bool FireMenu(string uid, bool before)
        {
            return Raise(MenuEvent, before, (Delegate d, out bool b) =>
            { MenuEvent ev = new MenuEventImpl { Uid = uid, Before = before }; ((_IApplicationEvents_MenuEventEventHandler)d)(ref ev, out b); });
        }

        internal bool FireData(FormImpl f, BoEventTypes t, bool before, string objType, bool success)
        {
            return Raise(FormDataEvent, before, (Delegate d, out bool b) =>
            {
                BusinessObjectInfo ev = new BusinessObjectInfoImpl
                { Form = f.Uid, FormTypeExV = f.TypeExV, ObjType = objType, EvType = t, Before = before, Success = !before && success };
                ((_IApplicationEvents_FormDataEventEventHandler)d)(ref ev, out b);
            });
        }

        internal void FireApp(BoAppEventTypes t)
        {
            Raise(AppEvent, false, (Delegate d, out bool b) => { b = true; ((_IApplicationEvents_AppEventEventHandler)d)(t); });
        }

        delegate void Call(Delegate d, out bool bubble);
        /// <summary>Calls every handler of an event; false when one cancelled a before-action event.</summary>
        static bool Raise(Delegate h, bool before, Call call)
        {
            if (h == null) return true;
            bool ok = true;
            foreach (Delegate d in h.GetInvocationList())
            {
                bool b = true;
                try { call(d, out b); } catch (Exception ex) { Report(ex); }
                if (!b) ok = false;
            }
            return ok || !before;
        }

        // ---------------- forms: open, activate, close ----------------
        internal void AddForm(FormImpl f)
        {
            f.TypeCountV = 1;
            while (Open.Any(x => x.TypeExV == f.TypeExV && x.TypeCountV == f.TypeCountV)) f.TypeCountV++;
            Open.Add(f);
            HostConsole.WriteLine("FORM OPENED " + f.Uid + " " + f.TypeExV + " " + f.TitleV);
            if (f.VisibleV) ActivateLater(f);
        }

        /// <summary>Brings a form to the front now; its et_FORM_ACTIVATE comes when the current action ends.</summary>
        internal void ActivateLater(FormImpl f)
        {
            if (f.Closed) return;
            Open.Remove(f); Open.Add(f);
            if (!PendingActivate.Contains(f)) PendingActivate.Add(f);
        }

        internal void ActivateNow(FormImpl f)
        {
            if (f.Closed || ActiveFormImpl == f && !PendingActivate.Contains(f)) return;
            PendingActivate.Remove(f);
            Open.Remove(f); Open.Add(f);
            Fire(f, BoEventTypes.et_FORM_ACTIVATE, true);
            Fire(f, BoEventTypes.et_FORM_ACTIVATE, false);
        }

        internal void FlushPending()
        {
            while (PendingActivate.Count > 0)
            {
                var f = PendingActivate[0];
                PendingActivate.RemoveAt(0);
                if (f.Closed || !f.VisibleV) continue;
                Fire(f, BoEventTypes.et_FORM_ACTIVATE, true);
                Fire(f, BoEventTypes.et_FORM_ACTIVATE, false);
            }
        }

        /// <summary>Closes a form: et_FORM_CLOSE (a user close honours BubbleEvent), et_FORM_UNLOAD, then the next form is activated.</summary>
        internal bool CloseForm(FormImpl f, bool byUser)
        {
            if (f.Closed) return true;
            if (f.Closing) { f.ForceClose = true; return true; }
            f.Closing = true;
            try
            {
                bool ok = Fire(f, BoEventTypes.et_FORM_CLOSE, true);
                if (!ok && byUser && !f.ForceClose) { HostConsole.WriteLine("CANCELLED et_FORM_CLOSE " + f.Uid); return false; }
                Fire(f, BoEventTypes.et_FORM_CLOSE, false);
                Fire(f, BoEventTypes.et_FORM_UNLOAD, true);
                bool wasActive = ActiveFormImpl == f;
                Open.Remove(f); f.Closed = true; PendingActivate.Remove(f);
                HostConsole.WriteLine("FORM CLOSED " + f.Uid);
                Fire(f, BoEventTypes.et_FORM_UNLOAD, false);
                var next = ActiveFormImpl;
                if (wasActive && next != null) ActivateLater(next);
                return true;
            }
            finally { f.Closing = false; }
        }
    }
}
