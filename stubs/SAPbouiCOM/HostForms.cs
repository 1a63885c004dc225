// Stand-in of the ERP client's UI API (SAPbouiCOM): the host's own document forms the add-on hooks (A/R invoice 133,
// 60090, 60091, credit memo 179, down-payment request 65308, delivery 140, return 180, payment means 146) - their
// batch XML, line/total calculation as the host does it, and button "1" adding the document through the data API.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace SAPbouiCOM
{
    internal static class HostForms
    {
        // type, title, header table, lines prefix, data API object type, object code
        static readonly string[][] Docs =
        {
            new[] { "133", "A/R Invoice", "OINV", "INV", "13" },
            new[] { "60090", "A/R Invoice + Payment", "OINV", "INV", "13" },
            new[] { "60091", "A/R Reserve Invoice", "OINV", "INV", "13" },
            new[] { "179", "A/R Credit Memo", "ORIN", "RIN", "14" },
            new[] { "65308", "A/R Down Payment Request", "ODPI", "DPI", "203" },
            new[] { "140", "Delivery", "ODLN", "DLN", "15" },
            new[] { "180", "Return", "ORDN", "RDN", "16" },
        };

        static string Item(string uid, int type, string caption = "", string table = null, string alias = null, bool visible = true, bool enabled = true, string extra = "")
        {
            var sb = new StringBuilder("<item uid=\"" + uid + "\" type=\"" + type + "\" visible=\"" + (visible ? 1 : 0) + "\" enabled=\"" + (enabled ? 1 : 0) + "\"><specific caption=\"" + caption + "\"" + extra + ">");
            if (alias != null) sb.Append("<databind databound=\"1\" table=\"" + table + "\" alias=\"" + alias + "\"/>");
            return sb.Append("</specific></item>").ToString();
        }
        static string Col(string uid, string title, string table, string alias, bool editable = true, int type = 16, bool visible = true)
        {
            return "<column uid=\"" + uid + "\" type=\"" + type + "\" title=\"" + title + "\" editable=\"" + (editable ? 1 : 0) + "\" visible=\"" + (visible ? 1 : 0) + "\">" +
                (alias == null ? "" : "<databind databound=\"1\" table=\"" + table + "\" alias=\"" + alias + "\"/>") + "</column>";
        }

        internal static FormImpl Create(AppImpl app, string type)
        {
            string xml;
            var d = Docs.FirstOrDefault(x => x[0] == type);
            if (d != null)
            {
                string h = d[2], l = d[3] + "1";
                // The form gets only these items and matrix columns, and the payment means form
                // below gets only its few fields; the host's own forms carry many more, so any
                // other item or column uid is absent here.
                xml = "<form FormType=\"" + type + "\" title=\"" + d[1] + "\" mode=\"3\"><datasources><dbdatasources><action type=\"add\">" +
                    "<datasource tablename=\"" + h + "\"/><datasource tablename=\"" + l + "\"/><datasource tablename=\"" + d[3] + "3\"/><datasource tablename=\"" + d[3] + "11\"/>" +
                    "</action></dbdatasources></datasources><items><action type=\"add\">" +
                    Item("4", 16, "", h, "CardCode") + Item("54", 16, "", h, "CardName") + Item("8", 16, "", h, "DocNum") + Item("88", 16, "", h, "Series") +
                    Item("3", 113, "", h, "DocType", extra: "").Replace("</specific>", "<ValidValues><action type=\"add\"><ValidValue value=\"I\" description=\"Item\"/><ValidValue value=\"S\" description=\"Service\"/></action></ValidValues></specific>") +
                    Item("10", 16, "", h, "DocDate") + Item("12", 16, "", h, "DocDueDate") + Item("63", 16, "", h, "DocCur", enabled: false) +
                    Item("16", 118, "", h, "Comments") + Item("222", 16, "", null, null, enabled: false) + Item("17", 8, "") +
                    Item("22", 16, "", null, null, enabled: false) + Item("24", 16, "", h, "DiscPrcnt") + Item("27", 16, "", h, "VatSum", enabled: false) +
                    Item("29", 16, "", h, "DocTotal", enabled: false) + Item("31", 16, "", h, "DpmAmnt", visible: type == "65308") + Item("33", 16, "", h, "DpmPrcnt", visible: type == "65308") +
                    "<item uid=\"38\" type=\"127\"><specific><columns><action type=\"add\">" + Col("0", "#", "", null, false) +
                    Col("1", "Item No.", l, "ItemCode") + Col("3", "Description", l, "Dscription") + Col("11", "Quantity", l, "Quantity") +
                    Col("212", "UoM", l, "unitMsr", false) + Col("14", "Unit Price", l, "PriceBefDi") + Col("17", "Price after Discount", l, "Price", false) +
                    Col("18", "Tax Code", l, "VatGroup", type: 113) + Col("20", "Gross Price", l, "PriceAfVAT", false) + Col("21", "Total (LC)", l, "LineTotal", false) +
                    Col("288", "Gross Total", l, "GTotal", false) + Col("29", "G/L Account", l, "AcctCode", false) +
                    Col("39", "", l, null, false, visible: false) + Col("2", "", l, "BaseRef", false, visible: false) + Col("43", "", l, "BaseType", false, visible: false) +
                    Col("45", "", l, "BaseEntry", false, visible: false) + Col("46", "", l, "BaseLine", false, visible: false) +
                    "</action></columns></specific></item>" +
                    Item("1", 4, "Add") + Item("2", 4, "Cancel") + "</action></items></form>";
            }
            else if (type == "146")
                xml = "<form FormType=\"146\" title=\"Payment Means\" mode=\"1\" pane=\"2\"><items><action type=\"add\">" +
                    Item("4", 99, "Credit Card", extra: " pane=\"1\"") + Item("6", 99, "Cash", extra: " pane=\"2\"") +
                    "<item uid=\"26\" type=\"16\" from_pane=\"1\" to_pane=\"1\"/><item uid=\"30\" type=\"16\" from_pane=\"1\" to_pane=\"1\"/>" +
                    "<item uid=\"34\" type=\"16\" from_pane=\"1\" to_pane=\"1\"/><item uid=\"38\" type=\"16\" from_pane=\"2\" to_pane=\"2\"/>" +
                    Item("12", 16, "", enabled: false) + Item("1", 4, "OK") + Item("2", 4, "Cancel") + "</action></items></form>";
            else return null;
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var f = new FormImpl(app, app.NewFormUid(), type);
            Batch.BuildForm(f, doc.DocumentElement, true);
            f.Host = new HostDocument(f, d);
            if (d != null)
            {
                var vat = f.ItemsV.Find("38", true).Matrix.Cols.Find("18").VVs;   // tax code: a combo of the VAT groups
                foreach (var r in Di.Query(app.DiCompany, "SELECT Code, Name FROM OVTG ORDER BY Code").Rows) vat.Add(Di.Text(r[0]), Di.Text(r[1]));
                f.Host.NewDocument();
            }
            else { f.ItemsV.Find("6", true).SelectFolder(); }
            return f;
        }
    }

    internal class HostDocument
    {
        readonly FormImpl f; readonly string[] d;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        internal HostDocument(FormImpl form, string[] doc) { f = form; d = doc; }
        DbdsImpl H { get { return f.Ds.Dbds.Find(d[2]); } }
        DbdsImpl L { get { return f.Ds.Dbds.Find(d[3] + "1"); } }
        MatrixImpl M { get { return f.ItemsV.Find("38", true).Matrix; } }
        static double N(string s) { double v; return double.TryParse((s ?? "").Trim(), NumberStyles.Float, Inv, out v) ? v : 0; }
        static string S(double v) { return Math.Round(v, 6).ToString("0.######", Inv); }
        string Scalar(string sql)
        {
            try { var r = Di.Query(f.App.DiCompany, sql); return r.Rows.Count > 0 ? Di.Text(r.Rows[0][0]) : ""; }
            catch (Exception e) { HostConsole.WriteError("host form query: " + e.Message); return ""; }
        }
        static string Q(string v) { return "'" + (v ?? "").Replace("'", "''") + "'"; }

        internal void NewDocument()
        {
            if (d == null) return;
            foreach (var x in f.Ds.Dbds.List) x.Clear();
            var h = H;
            h.Ensure(1);
            h.SetValue("DocType", 0, "I");
            h.SetValue("DocDate", 0, DateTime.Today.ToString("yyyyMMdd", Inv));
            h.SetValue("DocDueDate", 0, DateTime.Today.ToString("yyyyMMdd", Inv));
            h.SetValue("VatDate", 0, DateTime.Today.ToString("yyyyMMdd", Inv));
            h.SetValue("DocCur", 0, Scalar("SELECT MainCurncy FROM OADM"));
            foreach (var c in new[] { "DiscPrcnt", "DiscSum", "DpmAmnt", "DpmPrcnt", "TotalExpns", "RoundDif", "VatSum", "DocTotal" }) h.SetValue(c, 0, "0");
            f.ItemsV.Find("222", true).Val = f.App.Comp.User;
            M.Clear();
            M.AddRow();
            Totals();
        }

        internal void NewRow(MatrixImpl m) { if (d != null && m == M) m.AddRow(); }

        internal void ModeChanged(BoFormMode mode) { if (mode == BoFormMode.fm_ADD_MODE) NewDocument(); }

        /// <summary>After the user changed a field: fill an item's data on a line, recalculate lines and totals.</summary>
        internal void Changed(string itemUid, string col, int row)
        {
            if (d == null) return;
            var m = M;
            if (itemUid == "38" && col == "1" && m.Cell("1", row) != "")
            {
                string code = Q(m.Cell("1", row));
                m.SetCell("3", row, Scalar("SELECT ItemName FROM OITM WHERE ItemCode=" + code));
                m.SetCell("18", row, Scalar("SELECT VatGourpSa FROM OITM WHERE ItemCode=" + code));
                m.SetCell("212", row, Scalar("SELECT SalUnitMsr FROM OITM WHERE ItemCode=" + code));
                if (N(m.Cell("11", row)) == 0) m.SetCell("11", row, "1");
                // The unit price comes from price list 1 for every customer, whereas the host
                // takes it from the price list assigned to the business partner on the document.
                if (m.Cell("14", row) == "") m.SetCell("14", row, S(N(Scalar("SELECT Price FROM ITM1 WHERE PriceList=1 AND ItemCode=" + code))));
                if (row == m.RowCount) m.AddRow();
            }
            if (itemUid == "4")
                H.SetValue("CardName", 0, Scalar("SELECT CardName FROM OCRD WHERE CardCode=" + Q(H.GetValue("CardCode", 0))));
            Totals();
        }

        void Totals()
        {
            var m = M; var h = H;
            double sub = 0, vat = 0;
            for (int r = 1; r <= m.RowCount; r++)
            {
                if (m.Cell("1", r) == "") continue;
                double price = N(m.Cell("14", r)), qty = N(m.Cell("11", r));
                double rate = N(Scalar("SELECT Rate FROM OVTG WHERE Code=" + Q(m.Cell("18", r))));
                // No line discount is applied: the line total is unit price times quantity, and
                // the price after discount is set equal to the unit price, unlike the host, which
                // applies each line's discount percent.
                double total = Math.Round(price * qty, 2);
                m.SetCell("17", r, S(price));
                m.SetCell("20", r, S(Math.Round(price * (1 + rate / 100), 6)));
                m.SetCell("21", r, S(total));
                m.SetCell("288", r, S(Math.Round(total * (1 + rate / 100), 2)));
                sub += total; vat += total * rate / 100;
            }
            double disc = N(h.GetValue("DiscPrcnt", 0));
            double discSum = Math.Round(sub * disc / 100, 2), vatSum = Math.Round(vat * (1 - disc / 100), 2);
            h.SetValue("DiscSum", 0, S(discSum));
            h.SetValue("VatSum", 0, S(vatSum));
            h.SetValue("DocTotal", 0, S(sub - discSum + vatSum));
            f.ItemsV.Find("22", true).Val = S(sub);
            m.FlushToDataSource();
            var l = L;   // the host keeps no empty line in the lines data source
            for (int i = l.Size - 1; i >= 0; i--) if (l.GetValue("ItemCode", i) == "") l.RemoveRecord(i);
        }

        static DateTime Date(string s)
        {
            DateTime t;
            if (DateTime.TryParseExact((s ?? "").Trim(), new[] { "yyyyMMdd", "yyyy-MM-dd", "dd.MM.yyyy", "d.M.yyyy", "dd.MM.yy" }, Inv, DateTimeStyles.None, out t)) return t;
            return DateTime.Today;
        }

        /// <summary>Button action between et_ITEM_PRESSED before and after; false = the action failed.</summary>
        internal bool Press(string uid)
        {
            if (d == null || uid != "1" || f.ModeV != BoFormMode.fm_ADD_MODE) return true;
            var app = f.App;
            if (!app.FireData(f, BoEventTypes.et_FORM_DATA_ADD, true, d[4], false))
            {
                HostConsole.WriteLine("CANCELLED et_FORM_DATA_ADD " + f.Uid);
                return false;
            }
            var h = H; var m = M;
            var doc = new DocData
            {
                CardCode = h.GetValue("CardCode", 0), Comments = h.GetValue("Comments", 0), DocDate = Date(h.GetValue("DocDate", 0)),
                DueDate = Date(h.GetValue("DocDueDate", 0)), DiscPrcnt = N(h.GetValue("DiscPrcnt", 0)),
                Reserve = d[0] == "60091", DownPaymentRequest = d[0] == "65308"
            };
            foreach (var c in h.Columns) if (c.StartsWith("U_", StringComparison.Ordinal) && h.GetValue(c, 0) != "") doc.Udf[c] = h.GetValue(c, 0);
            for (int r = 1; r <= m.RowCount; r++)
                if (m.Cell("1", r) != "")
                    doc.Lines.Add(new DocLine { ItemCode = m.Cell("1", r), Quantity = N(m.Cell("11", r)), Price = N(m.Cell("14", r)), VatGroup = m.Cell("18", r) });
            int key;
            try
            {
                if (doc.Lines.Count == 0) throw Err.Make("Document has no lines");
                key = Di.AddDocument(app.DiCompany, (SAPbobsCOM.BoObjectTypes)int.Parse(d[4]), doc);
            }
            catch (Exception e)
            {
                app.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                app.FireData(f, BoEventTypes.et_FORM_DATA_ADD, false, d[4], false);
                return false;
            }
            Load(key);
            justAdded = true;
            app.FireData(f, BoEventTypes.et_FORM_DATA_ADD, false, d[4], true);
            app.StatusBar.SetText("Operation completed successfully", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
            return true;
        }

        /// <summary>Shows an added document: data sources read back from the company, form in OK mode.</summary>
        void Load(int key)
        {
            var c = new ConditionsImpl();
            var cond = (CondImpl)c.Add(); cond.AliasV = "DocEntry"; cond.Val = key.ToString(Inv);
            foreach (var x in f.Ds.Dbds.List) x.Query(c);
            M.LoadFromDataSource();
            f.ItemsV.Find("22", true).Val = S(Enumerable.Range(0, L.Size).Sum(i => N(L.GetValue("LineTotal", i))));
            f.ModeV = BoFormMode.fm_OK_MODE;
        }

        internal void AfterPress(string uid, bool success)
        {
            if (uid == "2") { f.App.CloseForm(f, true); return; }
            if (uid != "1" || !success) return;
            if (d == null)
            {
                // Pressing OK on the payment means form only writes the entered values to the
                // console and closes the form; in the host these entries become the payment of the
                // document being added.
                HostConsole.WriteLine("PAYMENT MEANS " + f.Uid + " cash=" + f.ItemsV.Find("38", true).Get() + " card=" + f.ItemsV.Find("34", true).Get() +
                    " account=" + f.ItemsV.Find("26", true).Get() + " number=" + f.ItemsV.Find("30", true).Get());
                f.App.CloseForm(f, true);
            }
            else if (f.ModeV == BoFormMode.fm_UPDATE_MODE) f.ModeV = BoFormMode.fm_OK_MODE;
            else if (f.ModeV == BoFormMode.fm_OK_MODE && f.App.Find(f.Uid) != null && !justAdded) f.App.CloseForm(f, true);
            justAdded = false;
        }
        bool justAdded;
    }
}
