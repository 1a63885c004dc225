// Stand-in of the ERP client's UI API (SAPbouiCOM): the console through which a person (or a test) plays the host's
// user - one command a line from stdin, output on stdout; answers of message boxes and prompts come from the same input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace SAPbouiCOM
{
    internal static class HostConsole
    {
        static readonly TextReader input = Console.In;
        static readonly TextWriter output = TextWriter.Synchronized(Console.Out);
        static readonly object gate = new object();
        static readonly Queue<string> lines = new Queue<string>();
        static bool pumping, eof, started;
        static int waitingAnswers;
        static SynchronizationContext ui;


        internal static void WriteLine(string s) { output.WriteLine(s); output.Flush(); }
        internal static void WriteError(string s) { try { Console.Error.WriteLine(s); } catch { } }

        /// <summary>Starts the console thread once; commands run on the thread that connected (the add-on's UI thread).</summary>
        internal static void Start()
        {
            lock (gate) { if (started) return; started = true; pumping = true; }
            ui = SynchronizationContext.Current;
            new Thread(Pump) { IsBackground = true, Name = "HostConsole input" }.Start();
            new Thread(Loop) { IsBackground = true, Name = "HostConsole" }.Start();
        }

        static void Pump()
        {
            while (true)
            {
                string l;
                try { l = input.ReadLine(); } catch { l = null; }
                lock (gate)
                {
                    if (l == null) eof = true; else lines.Enqueue(l);
                    Monitor.PulseAll(gate);
                    if (l == null) return;
                }
            }
        }

        /// <summary>Next line for a message box or prompt; null at end of input.</summary>
        internal static string ReadAnswer()
        {
            lock (gate)
            {
                if (!pumping) return input.ReadLine();
                waitingAnswers++;
                try
                {
                    while (true)
                    {
                        while (lines.Count == 0 && !eof) Monitor.Wait(gate);
                        if (lines.Count == 0) return null;
                        // a "wait" line is the user waiting for the dialog, a "show" line the user looking at a form
                        // behind it: neither is its answer
                        string l = lines.Dequeue();
                        string cmd = l.Trim().Split(' ')[0].ToLowerInvariant();
                        if (cmd == "show")
                        {
                            try { Show(AppImpl.Current.UserForm(l.Trim().Substring(4).Trim())); } catch (Exception e) { WriteLine("ERROR: " + e.Message); }
                            continue;
                        }
                        if (cmd != "wait") return l;
                    }
                }
                finally { waitingAnswers--; Monitor.PulseAll(gate); }
            }
        }

        static string NextCommand()
        {
            lock (gate)
            {
                while ((lines.Count == 0 || waitingAnswers > 0) && !(eof && lines.Count == 0)) Monitor.Wait(gate);
                return lines.Count > 0 ? lines.Dequeue() : null;
            }
        }

        static void OnUi(Action a)
        {
            if (ui == null) { a(); return; }
            Exception err = null;
            ui.Send(_ => { try { a(); } catch (Exception e) { err = e; } }, null);
            if (err != null) WriteLine("ERROR: " + err.Message);
        }

        static void Loop()
        {
            // the add-on's start-up (the call that connected) ends before the first command runs
            OnUi(() => { var app = AppImpl.Current; if (app != null) app.FlushPending(); });
            string l;
            while ((l = NextCommand()) != null)
            {
                bool quit = false;
                string line = l;
                // "wait [seconds]": the user waits for what the add-on does in the background (dialogs, long jobs)
                string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length > 0 && w[0].ToLowerInvariant() == "wait")
                {
                    double sec;
                    Thread.Sleep((int)(1000 * (w.Length > 1 && double.TryParse(w[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sec) ? sec : 1)));
                    continue;
                }
                OnUi(() => quit = Run(line));
                if (quit) return;
            }
            OnUi(() => Run("quit"));
        }

        static bool Run(string commandLine)
        {
            var app = AppImpl.Current;
            string line = (commandLine ?? "").Trim();
            if (line == "" || line.StartsWith("#")) return false;
            if (app == null) { WriteLine("ERROR: not connected"); return false; }
            bool quit = false;
            try { quit = Command(app, line); }
            catch (UserError e) { WriteLine("ERROR: " + e.Message); }
            catch (Exception e) { WriteLine("ERROR: " + e.GetType().Name + ": " + e.Message); WriteError(e.ToString()); }
            try { app.FlushPending(); } catch (Exception e) { WriteLine("ERROR: " + e.Message); }
            return quit;
        }

        static string[] Split(string line, int n)
        {
            var parts = new List<string>();
            string rest = line;
            while (parts.Count < n - 1)
            {
                rest = rest.TrimStart();
                if (rest == "") break;
                int i = rest.IndexOf(' ');
                if (i < 0) { parts.Add(rest); rest = ""; break; }
                parts.Add(rest.Substring(0, i)); rest = rest.Substring(i + 1);
            }
            if (parts.Count == n - 1) parts.Add(rest);
            return parts.ToArray();
        }

        static string[] Args(string line, int n, string usage)
        {
            var a = Split(line, n);
            if (a.Length < n || a.Take(n - 1).Any(x => x == "")) throw new UserError("usage: " + usage);
            return a;
        }

        static int Int(string s)
        {
            int i;
            if (!int.TryParse(s, out i)) throw new UserError("not a number: " + s);
            return i;
        }

        static bool Command(AppImpl app, string line)
        {
            string cmd = Split(line, 2)[0].ToLowerInvariant();
            string[] a;
            switch (cmd)
            {
                case "menus": foreach (var m in app.Roots.List) PrintMenu(m, 0); break;
                case "menu":
                    a = Args(line, 2, "menu <MenuUID>");
                    MenuItemImpl mi;
                    if (!app.AllMenus.TryGetValue(a[1].Trim(), out mi)) throw new UserError("no menu " + a[1].Trim());
                    app.UserMenu(mi);
                    break;
                case "open": a = Args(line, 2, "open <form type>"); app.UserOpen(a[1].Trim()); break;
                case "forms":
                    foreach (var f in app.Open) WriteLine("FORM " + f.Uid + " " + f.TypeExV + " " + f.TitleV + (f.VisibleV ? "" : " (hidden)"));
                    break;
                case "show": a = Args(line, 2, "show <FormUID>"); Show(app.UserForm(a[1].Trim())); break;
                case "set":
                    a = Args(line, 4, "set <FormUID> <ItemUID> <value>");
                    { var f = app.UserForm(a[1]); app.UserSet(f, app.UserItem(f, a[2]), a[3]); }
                    break;
                case "select":
                    a = Args(line, 4, "select <FormUID> <ItemUID> <value>");
                    { var f = app.UserForm(a[1]); app.UserSelect(f, app.UserItem(f, a[2]), a[3]); }
                    break;
                case "type":
                    a = Args(line, 4, "type <FormUID> <ItemUID> <text>");
                    { var f = app.UserForm(a[1]); app.UserType(f, app.UserItem(f, a[2]), a[3]); }
                    break;
                case "press":
                    a = Args(line, 3, "press <FormUID> <ItemUID>");
                    { var f = app.UserForm(a[1]); app.UserPress(f, app.UserItem(f, a[2].Trim()), false); }
                    break;
                case "cell":
                    a = Args(line, 6, "cell <FormUID> <MatrixUID> <ColUID> <row> <value>");
                    app.UserCell(app.UserForm(a[1]), a[2], a[3], Int(a[4]), a[5]);
                    break;
                case "click":
                    a = Split(line, 5);
                    if (a.Length != 3 && a.Length != 5) throw new UserError("usage: click <FormUID> <ItemUID> [<ColUID> <row>]");
                    app.UserClick(app.UserForm(a[1]), a[2].Trim(), a.Length == 5 ? a[3] : null, a.Length == 5 ? Int(a[4].Trim()) : 0);
                    break;
                case "dblclick":
                    a = Args(line, 5, "dblclick <FormUID> <MatrixUID> <ColUID> <row>");
                    app.UserDblClick(app.UserForm(a[1]), a[2], a[3], Int(a[4].Trim()));
                    break;
                case "close": a = Args(line, 2, "close <FormUID>"); app.CloseForm(app.UserForm(a[1].Trim()), true); break;
                case "company":
                    a = Args(line, 2, "company <company file>");
                    app.ConnectCompany(a[1].Trim(), app.Comp.User);
                    WriteLine("COMPANY " + app.Comp.File + " " + app.Comp.NameV);
                    app.FireApp(BoAppEventTypes.aet_CompanyChanged);
                    break;
                case "language":
                    a = Args(line, 2, "language <code>");
                    app.Lang = Language(a[1].Trim());
                    WriteLine("LANGUAGE " + app.Lang);
                    app.FireApp(BoAppEventTypes.aet_LanguageChanged);
                    break;
                case "terminate":
                    app.FireApp(BoAppEventTypes.aet_ServerTerminition);
                    return true;
                case "quit":
                case "exit":
                    app.FireApp(BoAppEventTypes.aet_ShutDown);
                    return true;
                default: throw new UserError("unknown command " + cmd);
            }
            return false;
        }

        static BoLanguages Language(string code)
        {
            switch (code.ToUpperInvariant())
            {
                case "SK": return BoLanguages.ln_Slovak_Sk;
                case "EN": case "US": return BoLanguages.ln_English;
                case "GB": return BoLanguages.ln_English_Gb;
                case "CZ": case "CS": return BoLanguages.ln_Czech_Cz;
                case "DE": return BoLanguages.ln_German;
                case "HU": return BoLanguages.ln_Hungarian;
                case "PL": return BoLanguages.ln_Polish;
            }
            BoLanguages l;
            if (Enum.TryParse(code, true, out l) || Enum.TryParse("ln_" + code, true, out l)) return l;
            throw new UserError("unknown language " + code);
        }

        static void PrintMenu(MenuItemImpl m, int depth)
        {
            WriteLine("MENU " + new string(' ', 2 * depth) + m.Uid + " " + m.Caption + (m.Enabled ? "" : " (disabled)"));
            foreach (var s in m.Subs.List) PrintMenu(s, depth + 1);
        }

        internal static string TypeName(BoFormItemTypes t)
        {
            switch (t)
            {
                case BoFormItemTypes.it_COMBO_BOX: return "COMBO";
                case BoFormItemTypes.it_CHECK_BOX: return "CHECK";
                case BoFormItemTypes.it_OPTION_BUTTON: return "OPTION";
                case BoFormItemTypes.it_LINKED_BUTTON: return "LINK";
                default: return t.ToString().Substring(3);
            }
        }

        static string ItemValue(ItemImpl it)
        {
            switch (it.TypeV)
            {
                case BoFormItemTypes.it_EDIT: case BoFormItemTypes.it_EXTEDIT:
                    string v = it.Get();
                    return it.IsPassword ? new string('*', v.Length) : v;
                case BoFormItemTypes.it_COMBO_BOX:
                    var s = ((ComboBox)it.Specific).Selected;
                    return s == null ? it.Get() : s.Value + " (" + s.Description + ")";
                case BoFormItemTypes.it_CHECK_BOX: return (it.IsChecked ? "Y" : "N") + " " + it.Caption;
                case BoFormItemTypes.it_OPTION_BUTTON: return (it.IsOptSelected ? "Y" : "N") + " " + it.Caption;
                case BoFormItemTypes.it_FOLDER: return (it.FolderSelected ? "Y" : "N") + " " + it.Caption;
                case BoFormItemTypes.it_STATIC: return ((StaticText)it.Specific).Caption;
                case BoFormItemTypes.it_MATRIX: case BoFormItemTypes.it_GRID: return it.Matrix.RowCount + " rows";
                default: return it.Caption;
            }
        }

        /// <summary>FORM line, MODE line, one ITEM line per shown item, one ROW line per matrix row (visible columns).</summary>
        static void Show(FormImpl f)
        {
            WriteLine("FORM " + f.Uid + " " + f.TypeExV + " " + f.TitleV);
            WriteLine("MODE " + f.ModeV + " PANE " + f.Pane);
            foreach (var it in f.ItemsV.List)
            {
                if (!f.Shown(it) || it.TypeV == BoFormItemTypes.it_RECTANGLE) continue;
                WriteLine("ITEM " + it.Uid + " " + TypeName(it.TypeV) + (it.EnabledV ? "" : " (disabled)") + " = " + ItemValue(it));
                if (it.Matrix == null) continue;
                var cols = it.Matrix.Cols.List.Where(c => c.VisibleV).ToList();
                for (int r = 1; r <= it.Matrix.RowCount; r++)
                {
                    var sb = new StringBuilder("ROW " + it.Uid + " " + r + ":");
                    for (int i = 0; i < cols.Count; i++) sb.Append((i > 0 ? " |" : "") + " " + cols[i].Uid + "=" + it.Matrix.Cell(cols[i].Uid, r));
                    WriteLine(sb.ToString());
                }
            }
        }
    }
}
