// Stand-in of the ERP client's data API (SAPbobsCOM): marketing documents (invoices, credit notes, deliveries, returns, orders, down payments).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    /// <summary>
    /// Only part of the SAPbobsCOM Documents interface is declared here; members of the real class
    /// such as NumAtCard, DocRate, JournalMemo and Cancel are absent.
    /// </summary>
    public interface Documents
    {
        int DocEntry { get; }
        object DocNum { get; }
        int Series { get; set; }
        string DocObjectCodeEx { get; }
        BoDocumentTypes DocType { get; set; }
        BoStatus DocumentStatus { get; }
        BoYesNoEnum Cancelled { get; }
        string CardCode { get; set; }
        string CardName { get; set; }
        string Address { get; set; }
        string DocCurrency { get; set; }
        DateTime DocDate { get; set; }
        DateTime DocDueDate { get; set; }
        DateTime TaxDate { get; set; }
        DateTime VatDate { get; set; }
        string Comments { get; set; }
        object DiscountPercent { get; set; }
        object DocTotal { get; set; }
        double VatSum { get; }
        object DownPaymentAmount { get; set; }
        object DownPaymentPercentage { get; set; }
        DownPaymentTypeEnum DownPaymentType { get; set; }
        object Rounding { get; set; }
        object RoundingDiffAmount { get; set; }
        string Indicator { get; set; }
        int TransportationCode { get; set; }
        int BPL_IDAssignedToInvoice { get; set; }
        Document_Lines Lines { get; }
        Document_SpecialLines SpecialLines { get; }
        DocumentsAdditionalExpenses Expenses { get; }
        UserFields UserFields { get; }
        int Add();
        bool GetByKey(int DocEntry);
        int Update();
        int Close();
    }

    public interface Document_Lines
    {
        int Count { get; }
        object LineNum { get; }
        object ItemCode { get; set; }
        object Quantity { get; set; }
        object UnitPrice { get; set; }
        double Price { get; set; }
        double DiscountPercent { get; set; }
        double LineTotal { get; set; }
        string VatGroup { get; set; }
        object Rate { get; set; }
        string AccountCode { get; set; }
        int BaseType { get; set; }
        int BaseEntry { get; set; }
        object BaseLine { get; set; }
        UserFields UserFields { get; }
        void Add();
        void SetCurrentLine(int LineNum);
    }

    public interface Document_SpecialLines
    {
        int Count { get; }
        object AfterLineNumber { get; set; }
        string LineText { get; set; }
        BoDocSpecialLineType LineType { get; set; }
        void Add();
        void SetCurrentLine(int LineNum);
    }

    public interface DocumentsAdditionalExpenses
    {
        int Count { get; }
        object ExpenseCode { get; set; }
        double LineTotal { get; set; }
        string Remarks { get; set; }
        string VatGroup { get; set; }
        void Add();
        void SetCurrentLine(int LineNum);
    }

    internal class DocLine
    {
        public int LineNum = -1;
        public string ItemCode = "", Dscription = "", VatGroup = "", Currency = "", AcctCode = "", WhsCode = "";
        public double Quantity, UnitPrice, Price, DiscPrcnt, LineTotal, VatPrcnt, VatSum, Rate, PriceAfVAT;
        public bool PriceSet, UnitPriceSet, TotalSet;
        public int BaseType = -1, BaseEntry, BaseLine = -1;
        public UserFieldsObj Udf;
    }

    internal class DocLinesObj : Lines<DocLine>, Document_Lines
    {
        public DocLinesObj(Func<UserFieldsObj> udf) : base(() => new DocLine { Udf = udf() }, true) { }
        public object LineNum { get { return C.LineNum < 0 ? cur : C.LineNum; } }
        public object ItemCode { get { return C.ItemCode; } set { C.ItemCode = value == null ? "" : Convert.ToString(value, SqlAdapter.Inv); } }
        public object Quantity { get { return C.Quantity; } set { C.Quantity = SqlAdapter.ToDouble(value); } }
        public object UnitPrice { get { return C.UnitPrice; } set { C.UnitPrice = SqlAdapter.ToDouble(value); C.UnitPriceSet = true; } }
        public double Price { get { return C.Price; } set { C.Price = value; C.PriceSet = true; } }
        public double DiscountPercent { get { return C.DiscPrcnt; } set { C.DiscPrcnt = value; } }
        public double LineTotal { get { return C.LineTotal; } set { C.LineTotal = value; C.TotalSet = true; } }
        public string VatGroup { get { return C.VatGroup; } set { C.VatGroup = value ?? ""; } }
        public object Rate { get { return C.Rate; } set { C.Rate = SqlAdapter.ToDouble(value); } }
        public string AccountCode { get { return C.AcctCode; } set { C.AcctCode = value ?? ""; } }
        public int BaseType { get { return C.BaseType; } set { C.BaseType = value; } }
        public int BaseEntry { get { return C.BaseEntry; } set { C.BaseEntry = value; } }
        public object BaseLine { get { return C.BaseLine; } set { C.BaseLine = (int)SqlAdapter.ToDouble(value); } }
        public UserFields UserFields { get { return C.Udf; } }
    }

    internal class SpecLine { public int After; public string Text = ""; public BoDocSpecialLineType Type; }

    internal class SpecLinesObj : Lines<SpecLine>, Document_SpecialLines
    {
        public SpecLinesObj() : base(() => new SpecLine(), false) { }
        public object AfterLineNumber { get { return C.After; } set { C.After = (int)SqlAdapter.ToDouble(value); } }
        public string LineText { get { return C.Text; } set { C.Text = value ?? ""; } }
        public BoDocSpecialLineType LineType { get { return C.Type; } set { C.Type = value; } }
    }

    internal class ExpLine { public int Code; public double Total; public string Remarks = "", VatGroup = ""; public double VatSum; }

    internal class ExpensesObj : Lines<ExpLine>, DocumentsAdditionalExpenses
    {
        public ExpensesObj() : base(() => new ExpLine(), false) { }
        public object ExpenseCode { get { return C.Code; } set { C.Code = (int)SqlAdapter.ToDouble(value); } }
        public double LineTotal { get { return C.Total; } set { C.Total = value; } }
        public string Remarks { get { return C.Remarks; } set { C.Remarks = value ?? ""; } }
        public string VatGroup { get { return C.VatGroup; } set { C.VatGroup = value ?? ""; } }
    }

    internal class DocumentsObj : Documents
    {
        /// <summary>Object type -> header table, table prefix of lines (x1), expenses (x3), special lines (x10), drawn down payments (x11).</summary>
        internal static readonly Dictionary<int, string[]> Tables = new Dictionary<int, string[]>
        {
            { 13, new[] { "OINV", "INV" } }, { 14, new[] { "ORIN", "RIN" } }, { 15, new[] { "ODLN", "DLN" } },
            { 16, new[] { "ORDN", "RDN" } }, { 203, new[] { "ODPI", "DPI" } },
        };

        readonly Company c;
        readonly int obj;
        readonly string H, P;
        readonly DocLinesObj lines;
        SpecLinesObj spec = new SpecLinesObj();
        ExpensesObj exp = new ExpensesObj();
        UserFieldsObj udf;
        bool loaded, totalSet;
        double docTotal, discPrcnt, dpmAmnt, dpmPrcnt, roundDif;
        int docNum;
        BoYesNoEnum rounding = BoYesNoEnum.tNO;

        static BoYesNoEnum YesNo(object v)
        {
            if (v is BoYesNoEnum) return (BoYesNoEnum)v;
            string s = Convert.ToString(v, SqlAdapter.Inv);
            return s == "Y" || s == "tYES" || s == "1" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
        }

        public DocumentsObj(Company company, int objType)
        {
            // Only object types 13, 14, 15, 16 and 203 are in Tables, so any other type, such as
            // sales orders (17), throws KeyNotFoundException here, while SAPbobsCOM supports many
            // more document object types.
            c = company; obj = objType; H = Tables[objType][0]; P = Tables[objType][1];
            udf = new UserFieldsObj(c, H);
            lines = new DocLinesObj(() => new UserFieldsObj(c, P + "1"));
            DocDate = DateTime.Today; DocDueDate = DateTime.Today; TaxDate = DateTime.Today; VatDate = DateTime.Today;
            DocCurrency = ""; CardCode = ""; CardName = ""; Comments = ""; Indicator = ""; Address = "";
            DownPaymentType = DownPaymentTypeEnum.dptRequest; BPL_IDAssignedToInvoice = 0;
        }

        public int DocEntry { get; private set; }
        public object DocNum { get { return docNum; } }
        public int Series { get; set; }
        public string DocObjectCodeEx { get { return obj.ToString(); } }
        public BoDocumentTypes DocType { get; set; }
        public BoStatus DocumentStatus { get; private set; }
        public BoYesNoEnum Cancelled { get; private set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public string Address { get; set; }
        public string DocCurrency { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime DocDueDate { get; set; }
        public DateTime TaxDate { get; set; }
        public DateTime VatDate { get; set; }
        public string Comments { get; set; }
        public object DiscountPercent { get { return discPrcnt; } set { discPrcnt = SqlAdapter.ToDouble(value); } }
        public object DocTotal { get { return docTotal; } set { docTotal = SqlAdapter.ToDouble(value); totalSet = true; } }
        public double VatSum { get; private set; }
        public object DownPaymentAmount { get { return dpmAmnt; } set { dpmAmnt = SqlAdapter.ToDouble(value); } }
        public object DownPaymentPercentage { get { return dpmPrcnt; } set { dpmPrcnt = SqlAdapter.ToDouble(value); } }
        public DownPaymentTypeEnum DownPaymentType { get; set; }
        public object Rounding { get { return rounding; } set { rounding = YesNo(value); } }
        public object RoundingDiffAmount { get { return roundDif; } set { roundDif = SqlAdapter.ToDouble(value); } }
        public string Indicator { get; set; }
        public int TransportationCode { get; set; }
        public int BPL_IDAssignedToInvoice { get; set; }
        public Document_Lines Lines { get { return lines; } }
        public Document_SpecialLines SpecialLines { get { return spec; } }
        public DocumentsAdditionalExpenses Expenses { get { return exp; } }
        public UserFields UserFields { get { return udf; } }

        static double R2(double v) { return Company.R2(v); }
        static KeyValuePair<string, object> KV(string k, object v) { return Company.KV(k, v); }
        void Insert(string table, List<KeyValuePair<string, object>> cols) { c.Insert(table, cols); }
        static string S(object v) { return v == null ? "" : Convert.ToString(v, SqlAdapter.Inv); }
        static double D(object v) { return SqlAdapter.ToDouble(v); }
        static int I(object v) { return (int)SqlAdapter.ToDouble(v); }

        public int Add()
        {
            if (loaded) return c.SetError(-5002, "Document already exists; use Update");
            return c.Atomic(() =>
            {
                var bp = c.Q("SELECT CardName, Address, Currency FROM OCRD WHERE CardCode=@p0", CardCode);
                if (bp.Rows.Count == 0) throw new BoError(-10, "Invalid BP code '" + CardCode + "'");
                if (CardName == "") CardName = S(bp.Rows[0][0]);
                if (Address == "") Address = S(bp.Rows[0][1]);
                string local = S(c.Scalar("SELECT MainCurncy FROM OADM"));
                if (DocCurrency == "") DocCurrency = local;
                c.CheckPeriod(DocDate);
                int series = Series, docNum = c.NextNumber(obj, ref series);
                Series = series;
                int entry = I(c.Scalar("SELECT IFNULL(MAX(DocEntry),0)+1 FROM " + H));

                // lines
                var used = lines.L.Where(l => l.ItemCode != "" || l.BaseEntry > 0 || l.Dscription != "" || l.LineTotal != 0).ToList();
                if (used.Count == 0) throw new BoError(-5002, "Document must contain at least one row");
                double sub = 0, vat = 0; int n = 0;
                var bases = new HashSet<string>();
                foreach (var l in used)
                {
                    if (l.BaseEntry > 0 && l.BaseType > 0)
                    {
                        if (!Tables.ContainsKey(l.BaseType)) throw new BoError(-5002, "Invalid base document type " + l.BaseType);
                        string bt = Tables[l.BaseType][1] + "1";
                        var b = c.Q("SELECT ItemCode, Dscription, Quantity, Price, PriceBefDi, DiscPrcnt, VatGroup, LineTotal, LineStatus, AcctCode FROM " + bt + " WHERE DocEntry=@p0 AND LineNum=@p1", l.BaseEntry, l.BaseLine < 0 ? 0 : l.BaseLine);
                        if (b.Rows.Count == 0) throw new BoError(-5002, "Base document line not found (" + l.BaseType + "/" + l.BaseEntry + "/" + l.BaseLine + ")");
                        var br = b.Rows[0];
                        if (S(br[8]) == "C") throw new BoError(-5002, "Base document line is closed (" + l.BaseType + "/" + l.BaseEntry + "/" + l.BaseLine + ")");
                        if (l.ItemCode == "") l.ItemCode = S(br[0]);
                        if (l.Dscription == "") l.Dscription = S(br[1]);
                        if (l.Quantity == 0) l.Quantity = D(br[2]);
                        if (!l.PriceSet && !l.UnitPriceSet && !l.TotalSet) { l.Price = D(br[3]); l.UnitPrice = D(br[4]); l.PriceSet = l.UnitPriceSet = true; l.DiscPrcnt = D(br[5]); }
                        if (l.VatGroup == "") l.VatGroup = S(br[6]);
                        if (l.AcctCode == "") l.AcctCode = S(br[9]);
                        bases.Add(l.BaseType + "/" + l.BaseEntry + "/" + (l.BaseLine < 0 ? 0 : l.BaseLine));
                    }
                    if (DocType == BoDocumentTypes.dDocument_Items)
                    {
                        var it = c.Q("SELECT ItemName, VatGourpSa FROM OITM WHERE ItemCode=@p0", l.ItemCode);
                        if (it.Rows.Count == 0) throw new BoError(-5002, "Invalid item code '" + l.ItemCode + "'");
                        if (l.Dscription == "") l.Dscription = S(it.Rows[0][0]);
                        if (l.VatGroup == "") l.VatGroup = S(it.Rows[0][1]);
                        // The default unit price is always read from price list 1, whatever the
                        // business partner's own price list is, unlike SAPbobsCOM, which takes it
                        // from the price list assigned to the business partner.
                        if (!l.PriceSet && !l.UnitPriceSet && !l.TotalSet) { l.UnitPrice = D(c.Scalar("SELECT Price FROM ITM1 WHERE ItemCode=@p0 AND PriceList=1", l.ItemCode)); l.UnitPriceSet = true; }
                    }
                    if (l.Quantity == 0) l.Quantity = 1;
                    if (l.PriceSet && !l.UnitPriceSet) l.UnitPrice = l.DiscPrcnt == 100 ? l.Price : l.Price / (1 - l.DiscPrcnt / 100);
                    else if (!l.PriceSet && l.UnitPriceSet) l.Price = l.UnitPrice * (1 - l.DiscPrcnt / 100);
                    else if (!l.PriceSet && l.TotalSet) { l.Price = l.LineTotal / l.Quantity; l.UnitPrice = l.Price; }
                    if (!l.TotalSet) l.LineTotal = R2(l.Quantity * l.Price);
                    l.VatPrcnt = c.VatRate(l.VatGroup);
                    l.VatSum = R2(l.LineTotal * l.VatPrcnt / 100);
                    l.PriceAfVAT = R2(l.Price * (1 + l.VatPrcnt / 100));
                    if (l.Currency == "") l.Currency = DocCurrency;
                    l.LineNum = n++;
                    sub += l.LineTotal; vat += l.VatSum;
                }
                double discSum = R2(sub * discPrcnt / 100);
                double vatTotal = R2(vat * (1 - discPrcnt / 100));
                double expTotal = 0;
                foreach (var e in exp.L) { e.VatSum = R2(e.Total * c.VatRate(e.VatGroup) / 100); expTotal += e.Total; vatTotal += e.VatSum; }
                double total = R2(sub - discSum + vatTotal + expTotal + (rounding == BoYesNoEnum.tYES ? roundDif : 0));
                if (obj == 203 && dpmPrcnt > 0 && dpmPrcnt < 100 && !totalSet) total = R2(total * dpmPrcnt / 100);
                if (totalSet && docTotal != 0) total = R2(docTotal);

                // DocRate is always written as 1.0 and no amount is converted, even when
                // DocCurrency differs from the local currency, unlike SAPbobsCOM, which takes the
                // exchange rate for a foreign-currency document.
                var cols = new List<KeyValuePair<string, object>>
                {
                    KV("DocEntry", entry), KV("DocNum", docNum), KV("Series", Series), KV("ObjType", obj.ToString()),
                    KV("DocType", DocType == BoDocumentTypes.dDocument_Items ? "I" : "S"), KV("CANCELED", "N"), KV("DocStatus", "O"),
                    KV("DocDate", SqlAdapter.DateText(DocDate)), KV("DocDueDate", SqlAdapter.DateText(DocDueDate)),
                    KV("TaxDate", SqlAdapter.DateText(TaxDate)), KV("VatDate", SqlAdapter.DateText(VatDate)),
                    KV("CardCode", CardCode), KV("CardName", CardName), KV("Address", Address), KV("NumAtCard", ""),
                    KV("DocCur", DocCurrency), KV("DocRate", 1.0), KV("DiscPrcnt", discPrcnt), KV("DiscSum", discSum),
                    KV("VatSum", vatTotal), KV("TotalExpns", expTotal), KV("DocTotal", total), KV("PaidToDate", 0.0),
                    KV("RoundDif", rounding == BoYesNoEnum.tYES ? roundDif : 0), KV("Rounding", rounding == BoYesNoEnum.tYES ? "Y" : "N"),
                    KV("DpmPrcnt", dpmPrcnt), KV("DpmAmnt", obj == 203 ? (dpmAmnt != 0 ? dpmAmnt : total) : dpmAmnt),
                    KV("Comments", Comments), KV("JrnlMemo", ""), KV("Indicator", Indicator), KV("TrnspCode", TransportationCode),
                    KV("BPLId", BPL_IDAssignedToInvoice), KV("UserSign", c.UserSignature), KV("CreateDate", SqlAdapter.DateText(DateTime.Today)),
                    KV("DocTime", DateTime.Now.Hour * 100 + DateTime.Now.Minute),
                };
                if (obj == 203) cols.Add(KV("DpmType", DownPaymentType == DownPaymentTypeEnum.dptInvoice ? "I" : "R"));
                cols.AddRange(udf.Values(false));
                Insert(H, cols);
                foreach (var l in used)
                {
                    var lc = new List<KeyValuePair<string, object>>
                    {
                        KV("DocEntry", entry), KV("LineNum", l.LineNum), KV("VisOrder", l.LineNum), KV("ObjType", obj.ToString()),
                        KV("ItemCode", l.ItemCode), KV("Dscription", l.Dscription), KV("Quantity", l.Quantity), KV("OpenQty", l.Quantity),
                        KV("PriceBefDi", l.UnitPrice), KV("Price", l.Price), KV("DiscPrcnt", l.DiscPrcnt), KV("LineTotal", l.LineTotal),
                        KV("VatGroup", l.VatGroup), KV("VatPrcnt", l.VatPrcnt), KV("VatSum", l.VatSum), KV("GTotal", R2(l.LineTotal + l.VatSum)),
                        KV("PriceAfVAT", l.PriceAfVAT), KV("Currency", l.Currency), KV("Rate", l.Rate), KV("AcctCode", l.AcctCode),
                        KV("WhsCode", l.WhsCode), KV("LineStatus", "O"), KV("DocDate", SqlAdapter.DateText(DocDate)),
                        KV("BaseType", l.BaseEntry > 0 ? l.BaseType : -1), KV("BaseEntry", l.BaseEntry > 0 ? (object)l.BaseEntry : null),
                        KV("BaseLine", l.BaseEntry > 0 ? (object)(l.BaseLine < 0 ? 0 : l.BaseLine) : null),
                        KV("BaseRef", l.BaseEntry > 0 ? S(c.Scalar("SELECT DocNum FROM " + Tables[l.BaseType][0] + " WHERE DocEntry=@p0", l.BaseEntry)) : null),
                    };
                    lc.AddRange(l.Udf.Values(false));
                    Insert(P + "1", lc);
                }
                int sl = 0;
                foreach (var s in spec.L)
                    Insert(P + "10", new List<KeyValuePair<string, object>> { KV("DocEntry", entry), KV("LineSeq", sl++), KV("AftLineNum", s.After), KV("LineType", s.Type == BoDocSpecialLineType.dslt_Subtotal ? "S" : "T"), KV("LineText", s.Text), KV("ObjType", obj.ToString()) });
                int el = 0;
                foreach (var e in exp.L)
                    Insert(P + "3", new List<KeyValuePair<string, object>> { KV("DocEntry", entry), KV("LineNum", el++), KV("ExpnsCode", e.Code), KV("LineTotal", e.Total), KV("Comments", e.Remarks), KV("VatGroup", e.VatGroup), KV("VatSum", e.VatSum), KV("ObjType", obj.ToString()) });
                // base documents: copied lines close, a document without open lines closes
                foreach (var b in bases)
                {
                    var p = b.Split('/'); var t = Tables[int.Parse(p[0])];
                    // Each copied base line is closed outright with OpenQty set to 0, whatever
                    // quantity was copied, unlike SAPbobsCOM, which lowers the open quantity by
                    // the copied quantity and leaves the base line open while some remains.
                    c.Q("UPDATE " + t[1] + "1 SET LineStatus='C', OpenQty=0, TargetType=@p0, TrgetEntry=@p1 WHERE DocEntry=@p2 AND LineNum=@p3", obj, entry, int.Parse(p[1]), int.Parse(p[2]));
                    if (c.Q("SELECT 1 FROM " + t[1] + "1 WHERE DocEntry=@p0 AND LineStatus='O'", int.Parse(p[1])).Rows.Count == 0)
                        c.Q("UPDATE " + t[0] + " SET DocStatus='C' WHERE DocEntry=@p0", int.Parse(p[1]));
                }
                c.SetNewKey(entry);
                return 0;
            });
        }

        public bool GetByKey(int DocEntry)
        {
            var h = c.Q("SELECT * FROM " + H + " WHERE DocEntry=@p0", DocEntry);
            if (h.Rows.Count == 0) { c.SetError(-2028, "No matching records found"); return false; }
            Func<string, object> g = n => Row.Get(h, 0, n);
            this.DocEntry = I(g("DocEntry")); docNum = I(g("DocNum")); Series = I(g("Series"));
            DocType = S(g("DocType")) == "S" ? BoDocumentTypes.dDocument_Service : BoDocumentTypes.dDocument_Items;
            DocumentStatus = S(g("DocStatus")) == "C" ? BoStatus.bost_Close : BoStatus.bost_Open;
            Cancelled = S(g("CANCELED")) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
            CardCode = S(g("CardCode")); CardName = S(g("CardName")); Address = S(g("Address"));
            DocCurrency = S(g("DocCur"));
            DocDate = SqlAdapter.ParseDate(g("DocDate")) ?? DateTime.Today; DocDueDate = SqlAdapter.ParseDate(g("DocDueDate")) ?? DocDate;
            TaxDate = SqlAdapter.ParseDate(g("TaxDate")) ?? DocDate; VatDate = SqlAdapter.ParseDate(g("VatDate")) ?? DocDate;
            Comments = S(g("Comments")); discPrcnt = D(g("DiscPrcnt"));
            docTotal = D(g("DocTotal")); totalSet = false; VatSum = D(g("VatSum"));
            dpmAmnt = D(g("DpmAmnt")); dpmPrcnt = D(g("DpmPrcnt"));
            DownPaymentType = S(g("DpmType")) == "I" ? DownPaymentTypeEnum.dptInvoice : DownPaymentTypeEnum.dptRequest;
            rounding = S(g("Rounding")) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO; roundDif = D(g("RoundDif"));
            Indicator = S(g("Indicator")); TransportationCode = I(g("TrnspCode")); BPL_IDAssignedToInvoice = I(g("BPLId"));
            udf = new UserFieldsObj(c, H); udf.Load(h, 0);

            var ls = c.Q("SELECT * FROM " + P + "1 WHERE DocEntry=@p0 ORDER BY LineNum", DocEntry);
            var list = new List<DocLine>();
            for (int r = 0; r < ls.Rows.Count; r++)
            {
                Func<string, object> f = n => Row.Get(ls, r, n);
                var l = new DocLine
                {
                    LineNum = I(f("LineNum")), ItemCode = S(f("ItemCode")), Dscription = S(f("Dscription")), Quantity = D(f("Quantity")),
                    UnitPrice = D(f("PriceBefDi")), Price = D(f("Price")), DiscPrcnt = D(f("DiscPrcnt")), LineTotal = D(f("LineTotal")),
                    VatGroup = S(f("VatGroup")), VatPrcnt = D(f("VatPrcnt")), VatSum = D(f("VatSum")), PriceAfVAT = D(f("PriceAfVAT")),
                    Currency = S(f("Currency")), Rate = D(f("Rate")), AcctCode = S(f("AcctCode")), WhsCode = S(f("WhsCode")),
                    BaseType = f("BaseType") == null ? -1 : I(f("BaseType")), BaseEntry = I(f("BaseEntry")), BaseLine = f("BaseLine") == null ? -1 : I(f("BaseLine")),
                    Udf = new UserFieldsObj(c, P + "1")
                };
                l.Udf.Load(ls, r);
                list.Add(l);
            }
            lines.Reset(list);
            spec = new SpecLinesObj();
            foreach (var row in c.Q("SELECT AftLineNum, LineType, LineText FROM " + P + "10 WHERE DocEntry=@p0 ORDER BY LineSeq", DocEntry).Rows)
                spec.L.Add(new SpecLine { After = I(row[0]), Type = S(row[1]) == "S" ? BoDocSpecialLineType.dslt_Subtotal : BoDocSpecialLineType.dslt_Text, Text = S(row[2]) });
            exp = new ExpensesObj();
            foreach (var row in c.Q("SELECT ExpnsCode, LineTotal, Comments, VatGroup, VatSum FROM " + P + "3 WHERE DocEntry=@p0 ORDER BY LineNum", DocEntry).Rows)
                exp.L.Add(new ExpLine { Code = I(row[0]), Total = D(row[1]), Remarks = S(row[2]), VatGroup = S(row[3]), VatSum = D(row[4]) });
            loaded = true;
            return true;
        }

        public int Update()
        {
            if (!loaded) return c.SetError(-5002, "No document is loaded; use GetByKey first");
            return c.Atomic(() =>
            {
                // Update saves only these header fields and the header user fields, then line
                // descriptions and line user fields; other changed properties, such as line
                // quantities or prices, are left unsaved without an error, while SAPbobsCOM also
                // saves the other fields it allows to be updated.
                var cols = new List<KeyValuePair<string, object>>
                {
                    KV("Comments", Comments), KV("Address", Address),
                    KV("DocDueDate", SqlAdapter.DateText(DocDueDate)), KV("Indicator", Indicator), KV("TrnspCode", TransportationCode),
                };
                cols.AddRange(udf.Values(true));
                var args = cols.Select(x => x.Value).ToList(); args.Add(DocEntry);
                c.Q("UPDATE " + H + " SET " + string.Join(",", cols.Select((x, i) => "[" + x.Key + "]=@p" + i)) + ", UpdateDate=@p" + cols.Count + " WHERE DocEntry=@p" + (cols.Count + 1),
                    args.Take(cols.Count).Concat(new object[] { SqlAdapter.DateText(DateTime.Today), DocEntry }).ToArray());
                foreach (var l in lines.L.Where(x => x.LineNum >= 0))
                {
                    var lc = l.Udf.Values(true).ToList();
                    lc.Add(KV("Dscription", l.Dscription));
                    c.Q("UPDATE " + P + "1 SET " + string.Join(",", lc.Select((x, i) => "[" + x.Key + "]=@p" + i)) + " WHERE DocEntry=@p" + lc.Count + " AND LineNum=@p" + (lc.Count + 1),
                        lc.Select(x => x.Value).Concat(new object[] { DocEntry, l.LineNum }).ToArray());
                }
                c.SetNewKey(DocEntry);
                return 0;
            });
        }

        public int Close()
        {
            if (!loaded) return c.SetError(-5002, "No document is loaded; use GetByKey first");
            if (DocumentStatus == BoStatus.bost_Close) return c.SetError(-5002, "Document is already closed");
            int rc = c.Atomic(() =>
            {
                c.Q("UPDATE " + H + " SET DocStatus='C' WHERE DocEntry=@p0", DocEntry);
                c.Q("UPDATE " + P + "1 SET LineStatus='C' WHERE DocEntry=@p0", DocEntry);
                return 0;
            });
            if (rc == 0) DocumentStatus = BoStatus.bost_Close;
            return rc;
        }

    }
}
