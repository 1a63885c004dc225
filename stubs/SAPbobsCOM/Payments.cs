// Stand-in of the ERP client's data API (SAPbobsCOM): incoming (ORCT) and vendor/outgoing (OVPM) payments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    /// <summary>
    /// Payments here support cash and bank-transfer means only: the interface has no Checks or
    /// CreditCards collections and no Cancel method, all of which the real library offers. Add
    /// checks the partner, or for account payments checks that the rows plus their VAT equal cash
    /// plus transfer. It refuses to apply more than a document's open amount, then writes the
    /// header, the RCT2/VPM2 and RCT4/VPM4 rows, and raises PaidToDate. Object type 24 selects ORCT
    /// and any other value selects OVPM. GetByKey reloads these tables, and Update rewrites only
    /// remarks, references, transfer reference, address and user fields.
    /// </summary>
    public interface Payments
    {
        int DocEntry { get; }
        int DocNum { get; }
        int Series { get; set; }
        BoRcptTypes DocType { get; set; }
        BoPaymentsObjectType DocObjectCode { get; set; }
        string CardCode { get; set; }
        string CardName { get; set; }
        string Address { get; set; }
        string DocCurrency { get; set; }
        BoYesNoEnum LocalCurrency { get; set; }
        DateTime DocDate { get; set; }
        DateTime DueDate { get; set; }
        DateTime TaxDate { get; set; }
        DateTime VatDate { get; set; }
        BoYesNoEnum ApplyVAT { get; set; }
        string CashAccount { get; set; }
        double CashSum { get; set; }
        string TransferAccount { get; set; }
        double TransferSum { get; set; }
        DateTime TransferDate { get; set; }
        string TransferReference { get; set; }
        string Reference1 { get; set; }
        string Reference2 { get; set; }
        string Remarks { get; set; }
        string JournalRemarks { get; set; }
        string ProjectCode { get; set; }
        int BPLID { get; set; }
        BoYesNoEnum Cancelled { get; }
        Payments_Invoices Invoices { get; }
        Payments_Accounts AccountPayments { get; }
        UserFields UserFields { get; }
        int Add();
        bool GetByKey(int DocEntry);
        int Update();
    }

    public interface Payments_Invoices
    {
        int Count { get; }
        int DocEntry { get; set; }
        BoRcptInvTypes InvoiceType { get; set; }
        double SumApplied { get; set; }
        void Add();
        void SetCurrentLine(int LineNum);
    }

    public interface Payments_Accounts
    {
        int Count { get; }
        string AccountCode { get; set; }
        string Decription { get; set; }
        double SumPaid { get; set; }
        string VatGroup { get; set; }
        string ProfitCenter { get; set; }
        string ProjectCode { get; set; }
        void Add();
        void SetCurrentLine(int LineNum);
    }

    internal class PayInv { public int DocEntry; public BoRcptInvTypes Type = BoRcptInvTypes.it_Invoice; public double Sum; }
    internal class PayAcc { public string Acct = "", Descr = "", Vat = "", Ocr = "", Prj = ""; public double Sum; }

    internal class PayInvoicesObj : Lines<PayInv>, Payments_Invoices
    {
        public PayInvoicesObj() : base(() => new PayInv(), true) { }
        public int DocEntry { get { return C.DocEntry; } set { C.DocEntry = value; } }
        public BoRcptInvTypes InvoiceType { get { return C.Type; } set { C.Type = value; } }
        public double SumApplied { get { return C.Sum; } set { C.Sum = value; } }
    }

    internal class PayAccountsObj : Lines<PayAcc>, Payments_Accounts
    {
        public PayAccountsObj() : base(() => new PayAcc(), true) { }
        public string AccountCode { get { return C.Acct; } set { C.Acct = value ?? ""; } }
        public string Decription { get { return C.Descr; } set { C.Descr = value ?? ""; } }
        public double SumPaid { get { return C.Sum; } set { C.Sum = value; } }
        public string VatGroup { get { return C.Vat; } set { C.Vat = value ?? ""; } }
        public string ProfitCenter { get { return C.Ocr; } set { C.Ocr = value ?? ""; } }
        public string ProjectCode { get { return C.Prj; } set { C.Prj = value ?? ""; } }
    }

    internal class PaymentsObj : Payments
    {
        readonly Company c;
        readonly int obj;
        readonly string H, P;
        PayInvoicesObj inv = new PayInvoicesObj();
        PayAccountsObj acc = new PayAccountsObj();
        UserFieldsObj udf;
        bool loaded;

        public PaymentsObj(Company company, int objType)
        {
            c = company; obj = objType; H = obj == 24 ? "ORCT" : "OVPM"; P = obj == 24 ? "RCT" : "VPM";
            udf = new UserFieldsObj(c, H);
            DocDate = DueDate = TaxDate = VatDate = TransferDate = DateTime.Today;
            CardCode = CardName = Address = DocCurrency = CashAccount = TransferAccount = TransferReference = Reference1 = Reference2 = Remarks = JournalRemarks = ProjectCode = "";
            LocalCurrency = BoYesNoEnum.tYES; ApplyVAT = BoYesNoEnum.tNO;
            DocObjectCode = (BoPaymentsObjectType)obj;
        }

        public int DocEntry { get; private set; }
        public int DocNum { get; private set; }
        public int Series { get; set; }
        public BoRcptTypes DocType { get; set; }
        public BoPaymentsObjectType DocObjectCode { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public string Address { get; set; }
        public string DocCurrency { get; set; }
        public BoYesNoEnum LocalCurrency { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime TaxDate { get; set; }
        public DateTime VatDate { get; set; }
        public BoYesNoEnum ApplyVAT { get; set; }
        public string CashAccount { get; set; }
        public double CashSum { get; set; }
        public string TransferAccount { get; set; }
        public double TransferSum { get; set; }
        public DateTime TransferDate { get; set; }
        public string TransferReference { get; set; }
        public string Reference1 { get; set; }
        public string Reference2 { get; set; }
        public string Remarks { get; set; }
        public string JournalRemarks { get; set; }
        public string ProjectCode { get; set; }
        public int BPLID { get; set; }
        public BoYesNoEnum Cancelled { get; private set; }
        public Payments_Invoices Invoices { get { return inv; } }
        public Payments_Accounts AccountPayments { get { return acc; } }
        public UserFields UserFields { get { return udf; } }

        static double R2(double v) { return Company.R2(v); }
        static string S(object v) { return v == null ? "" : Convert.ToString(v, SqlAdapter.Inv); }
        static KeyValuePair<string, object> KV(string k, object v) { return Company.KV(k, v); }

        /// <summary>VAT added to an account row (its SumPaid is the net amount).</summary>
        double Vat(PayAcc a)
        {
            if (ApplyVAT != BoYesNoEnum.tYES || a.Vat == "") return 0;
            return R2(a.Sum * c.VatRate(a.Vat) / 100);
        }

        public int Add()
        {
            if (loaded) return c.SetError(-5002, "Payment already exists");
            // Unlike the real server, Add posts no journal entry and changes neither account nor
            // partner balances; only the payment tables and the paid documents' PaidToDate change.
            return c.Atomic(() =>
            {
                string typ = DocType == BoRcptTypes.rAccount ? "A" : DocType == BoRcptTypes.rSupplier ? "S" : "C";
                if (typ != "A")
                {
                    var bp = c.Q("SELECT CardName FROM OCRD WHERE CardCode=@p0", CardCode);
                    if (bp.Rows.Count == 0) throw new BoError(-10, "Invalid BP code '" + CardCode + "'");
                    if (CardName == "") CardName = S(bp.Rows[0][0]);
                }
                c.CheckPeriod(DocDate);
                if (CashSum != 0) c.CheckAccount(CashAccount);
                if (TransferSum != 0) c.CheckAccount(TransferAccount);
                double total = R2(CashSum + TransferSum);
                if (total <= 0) throw new BoError(-5002, "Enter payment amount");
                var invs = typ == "A" ? new List<PayInv>() : inv.L.Where(x => x.DocEntry > 0).ToList();
                var accs = typ == "A" ? acc.L.Where(x => x.Acct != "" || x.Sum != 0).ToList() : new List<PayAcc>();
                if (typ == "A")
                {
                    if (accs.Count == 0) throw new BoError(-5002, "Enter at least one G/L account row");
                    foreach (var a in accs) { c.CheckAccount(a.Acct); c.VatRate(a.Vat); }
                    double gross = R2(accs.Sum(a => a.Sum + Vat(a)));
                    if (Math.Abs(gross - total) > 0.005) throw new BoError(-5002, "Payment total (" + total + ") does not equal the sum of the account rows (" + gross + ")");
                }
                else
                {
                    double applied = R2(invs.Sum(x => x.Sum));
                    if (applied - total > 0.005) throw new BoError(-5002, "Amount applied to documents (" + applied + ") exceeds the payment total (" + total + ")");
                }
                int series = Series, num = c.NextNumber(obj, ref series);
                Series = series;
                int entry = (int)SqlAdapter.ToDouble(c.Scalar("SELECT IFNULL(MAX(DocEntry),0)+1 FROM " + H));
                string cur = DocCurrency != "" ? DocCurrency : S(c.Scalar("SELECT MainCurncy FROM OADM"));
                var cols = new List<KeyValuePair<string, object>>
                {
                    KV("DocEntry", entry), KV("DocNum", num), KV("Series", Series), KV("ObjType", obj.ToString()), KV("DocType", typ),
                    KV("Canceled", "N"), KV("DocDate", SqlAdapter.DateText(DocDate)), KV("DocDueDate", SqlAdapter.DateText(DueDate)),
                    KV("TaxDate", SqlAdapter.DateText(TaxDate)), KV("VatDate", SqlAdapter.DateText(VatDate)),
                    KV("CardCode", CardCode), KV("CardName", CardName), KV("Address", Address), KV("DocCurr", cur),
                    KV("CashAcct", CashAccount), KV("CashSum", CashSum), KV("TrsfrAcct", TransferAccount), KV("TrsfrSum", TransferSum),
                    KV("TrsfrDate", TransferSum != 0 ? SqlAdapter.DateText(TransferDate) : null), KV("TrsfrRef", TransferReference),
                    KV("DocTotal", total), KV("Ref1", Reference1 != "" ? Reference1 : num.ToString()), KV("Ref2", Reference2),
                    KV("Comments", Remarks), KV("JrnlMemo", JournalRemarks), KV("PrjCode", ProjectCode), KV("ApplyVAT", ApplyVAT == BoYesNoEnum.tYES ? "Y" : "N"),
                    KV("BPLId", BPLID), KV("UserSign", c.UserSignature), KV("CreateDate", SqlAdapter.DateText(DateTime.Today)),
                    KV("DocTime", DateTime.Now.Hour * 100 + DateTime.Now.Minute),
                };
                cols.AddRange(udf.Values(false));
                c.Insert(H, cols);
                int n = 0;
                foreach (var x in invs)
                {
                    int t = (int)x.Type;
                    if (!DocumentsObj.Tables.ContainsKey(t)) throw new BoError(-5002, "Invalid document type " + t + " in payment row");
                    string dt = DocumentsObj.Tables[t][0];
                    var d = c.Q("SELECT DocTotal, PaidToDate, DocStatus, CANCELED, DocNum FROM " + dt + " WHERE DocEntry=@p0", x.DocEntry);
                    if (d.Rows.Count == 0) throw new BoError(-5002, "Document " + dt + " " + x.DocEntry + " not found");
                    if (S(d.Rows[0][3]) == "Y") throw new BoError(-5002, "Document " + dt + " " + x.DocEntry + " is cancelled");
                    double open = R2(SqlAdapter.ToDouble(d.Rows[0][0]) - SqlAdapter.ToDouble(d.Rows[0][1]));
                    if (x.Sum - open > 0.005) throw new BoError(-5002, "Amount applied (" + x.Sum + ") exceeds the open amount (" + open + ") of " + dt + " " + x.DocEntry);
                    c.Insert(P + "2", new List<KeyValuePair<string, object>> { KV("DocNum", entry), KV("InvoiceId", n++), KV("DocEntry", x.DocEntry), KV("InvType", t.ToString()), KV("SumApplied", x.Sum), KV("DocLine", 0), KV("ObjType", obj.ToString()) });
                    c.Q("UPDATE " + dt + " SET PaidToDate=PaidToDate+@p0 WHERE DocEntry=@p1", x.Sum, x.DocEntry);
                    // Only invoices, credit notes and down payments close when fully paid; the
                    // real server also closes other paid documents such as purchase invoices,
                    // which stay open in this stub.
                    if (t == 13 || t == 14 || t == 203)
                        c.Q("UPDATE " + dt + " SET DocStatus='C' WHERE DocEntry=@p0 AND PaidToDate>=DocTotal-0.005", x.DocEntry);
                }
                n = 0;
                foreach (var a in accs)
                {
                    double rate = c.VatRate(a.Vat), vat = Vat(a);
                    c.Insert(P + "4", new List<KeyValuePair<string, object>> { KV("DocNum", entry), KV("LineId", n++), KV("AcctCode", a.Acct), KV("SumApplied", a.Sum), KV("Descrip", a.Descr), KV("VatGroup", a.Vat), KV("VatPrcnt", rate), KV("VatAmnt", vat), KV("OcrCode", a.Ocr), KV("Project", a.Prj) });
                }
                c.SetNewKey(entry);
                DocEntry = entry; DocNum = num;
                return 0;
            });
        }

        public bool GetByKey(int DocEntry)
        {
            var h = c.Q("SELECT * FROM " + H + " WHERE DocEntry=@p0", DocEntry);
            if (h.Rows.Count == 0) { c.SetError(-2028, "No matching records found"); return false; }
            Func<string, object> g = n => Row.Get(h, 0, n);
            this.DocEntry = DocEntry; DocNum = (int)SqlAdapter.ToDouble(g("DocNum")); Series = (int)SqlAdapter.ToDouble(g("Series"));
            string t = S(g("DocType")); DocType = t == "A" ? BoRcptTypes.rAccount : t == "S" ? BoRcptTypes.rSupplier : BoRcptTypes.rCustomer;
            CardCode = S(g("CardCode")); CardName = S(g("CardName")); Address = S(g("Address")); DocCurrency = S(g("DocCurr"));
            DocDate = SqlAdapter.ParseDate(g("DocDate")) ?? DateTime.Today; DueDate = SqlAdapter.ParseDate(g("DocDueDate")) ?? DocDate;
            TaxDate = SqlAdapter.ParseDate(g("TaxDate")) ?? DocDate; VatDate = SqlAdapter.ParseDate(g("VatDate")) ?? DocDate;
            CashAccount = S(g("CashAcct")); CashSum = SqlAdapter.ToDouble(g("CashSum")); TransferAccount = S(g("TrsfrAcct")); TransferSum = SqlAdapter.ToDouble(g("TrsfrSum"));
            TransferDate = SqlAdapter.ParseDate(g("TrsfrDate")) ?? DocDate; TransferReference = S(g("TrsfrRef"));
            Reference1 = S(g("Ref1")); Reference2 = S(g("Ref2")); Remarks = S(g("Comments")); JournalRemarks = S(g("JrnlMemo")); ProjectCode = S(g("PrjCode"));
            ApplyVAT = S(g("ApplyVAT")) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO; BPLID = (int)SqlAdapter.ToDouble(g("BPLId"));
            Cancelled = S(g("Canceled")) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
            udf = new UserFieldsObj(c, H); udf.Load(h, 0);
            inv = new PayInvoicesObj();
            inv.Reset(c.Q("SELECT DocEntry, InvType, SumApplied FROM " + P + "2 WHERE DocNum=@p0 ORDER BY InvoiceId", DocEntry).Rows
                .Select(r => new PayInv { DocEntry = (int)SqlAdapter.ToDouble(r[0]), Type = (BoRcptInvTypes)(int)SqlAdapter.ToDouble(r[1]), Sum = SqlAdapter.ToDouble(r[2]) }));
            acc = new PayAccountsObj();
            acc.Reset(c.Q("SELECT AcctCode, SumApplied, Descrip, VatGroup, OcrCode, Project FROM " + P + "4 WHERE DocNum=@p0 ORDER BY LineId", DocEntry).Rows
                .Select(r => new PayAcc { Acct = S(r[0]), Sum = SqlAdapter.ToDouble(r[1]), Descr = S(r[2]), Vat = S(r[3]), Ocr = S(r[4]), Prj = S(r[5]) }));
            loaded = true;
            return true;
        }

        public int Update()
        {
            if (!loaded) return c.SetError(-5002, "No payment is loaded; use GetByKey first");
            return c.Atomic(() =>
            {
                var cols = new List<KeyValuePair<string, object>> { KV("Comments", Remarks), KV("JrnlMemo", JournalRemarks), KV("Ref2", Reference2), KV("TrsfrRef", TransferReference), KV("Address", Address) };
                cols.AddRange(udf.Values(true));
                c.Q("UPDATE " + H + " SET " + string.Join(",", cols.Select((x, i) => "[" + x.Key + "]=@p" + i)) + " WHERE DocEntry=@p" + cols.Count,
                    cols.Select(x => x.Value).Concat(new object[] { DocEntry }).ToArray());
                c.SetNewKey(DocEntry);
                return 0;
            });
        }

    }
}
