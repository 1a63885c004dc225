// Stand-in of the ERP client's data API (SAPbobsCOM): journal entries (OJDT/JDT1).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    /// <summary>
    /// Journal entries here carry local-currency amounts only, because the lines lack the real
    /// library's FCDebit, FCCredit and FCCurrency fields. Add keeps each row that names an account
    /// or holds an amount and needs at least two such rows. It fills a blank account from the
    /// partner's DebPayAcct, or from ShortName itself when no partner matches. It rejects a row
    /// with both debit and credit, or totals more than 0.005 apart, before writing the OJDT and
    /// JDT1 rows.
    /// </summary>
    public interface JournalEntries
    {
        int JdtNum { get; }
        DateTime ReferenceDate { get; set; }
        DateTime DueDate { get; set; }
        DateTime TaxDate { get; set; }
        DateTime VatDate { get; set; }
        string Memo { get; set; }
        string Reference { get; set; }
        string Reference2 { get; set; }
        string ProjectCode { get; set; }
        JournalEntries_Lines Lines { get; }
        UserFields UserFields { get; }
        int Add();
    }

    public interface JournalEntries_Lines
    {
        int Count { get; }
        string AccountCode { get; set; }
        string ShortName { get; set; }
        string ContraAccount { get; set; }
        double Debit { get; set; }
        double Credit { get; set; }
        double BaseSum { get; set; }
        string TaxGroup { get; set; }
        string LineMemo { get; set; }
        string AdditionalReference { get; set; }
        string CostingCode { get; set; }
        string ProjectCode { get; set; }
        int BPLID { get; set; }
        DateTime ReferenceDate1 { get; set; }
        DateTime DueDate { get; set; }
        DateTime TaxDate { get; set; }
        DateTime VatDate { get; set; }
        void Add();
        void SetCurrentLine(int LineNum);
    }

    internal class JeLine
    {
        public string Acct = "", Short = "", Contra = "", Vat = "", Memo = "", Ref3 = "", Ocr = "", Prj = "";
        public double Debit, Credit, BaseSum;
        public int BPLId;
        public DateTime? RefDate, DueDate, TaxDate, VatDate;
    }

    internal class JeLinesObj : Lines<JeLine>, JournalEntries_Lines
    {
        public JeLinesObj() : base(() => new JeLine(), true) { }
        public string AccountCode { get { return C.Acct; } set { C.Acct = value ?? ""; } }
        public string ShortName { get { return C.Short; } set { C.Short = value ?? ""; } }
        public string ContraAccount { get { return C.Contra; } set { C.Contra = value ?? ""; } }
        public double Debit { get { return C.Debit; } set { C.Debit = value; } }
        public double Credit { get { return C.Credit; } set { C.Credit = value; } }
        public double BaseSum { get { return C.BaseSum; } set { C.BaseSum = value; } }
        public string TaxGroup { get { return C.Vat; } set { C.Vat = value ?? ""; } }
        public string LineMemo { get { return C.Memo; } set { C.Memo = value ?? ""; } }
        public string AdditionalReference { get { return C.Ref3; } set { C.Ref3 = value ?? ""; } }
        public string CostingCode { get { return C.Ocr; } set { C.Ocr = value ?? ""; } }
        public string ProjectCode { get { return C.Prj; } set { C.Prj = value ?? ""; } }
        public int BPLID { get { return C.BPLId; } set { C.BPLId = value; } }
        public DateTime ReferenceDate1 { get { return C.RefDate ?? DateTime.Today; } set { C.RefDate = value; } }
        public DateTime DueDate { get { return C.DueDate ?? DateTime.Today; } set { C.DueDate = value; } }
        public DateTime TaxDate { get { return C.TaxDate ?? DateTime.Today; } set { C.TaxDate = value; } }
        public DateTime VatDate { get { return C.VatDate ?? DateTime.Today; } set { C.VatDate = value; } }
    }

    internal class JournalEntriesObj : JournalEntries
    {
        readonly Company c;
        readonly JeLinesObj lines = new JeLinesObj();
        UserFieldsObj udf;

        public JournalEntriesObj(Company company)
        {
            c = company; udf = new UserFieldsObj(c, "OJDT");
            ReferenceDate = DueDate = TaxDate = VatDate = DateTime.Today;
            Memo = Reference = Reference2 = ProjectCode = "";
        }

        public int JdtNum { get; private set; }
        public DateTime ReferenceDate { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime TaxDate { get; set; }
        public DateTime VatDate { get; set; }
        public string Memo { get; set; }
        public string Reference { get; set; }
        public string Reference2 { get; set; }
        public string ProjectCode { get; set; }
        public JournalEntries_Lines Lines { get { return lines; } }
        public UserFields UserFields { get { return udf; } }

        static double R2(double v) { return Company.R2(v); }
        static KeyValuePair<string, object> KV(string k, object v) { return Company.KV(k, v); }

        public int Add()
        {
            return c.Atomic(() =>
            {
                var used = lines.L.Where(l => l.Acct != "" || l.Short != "" || l.Debit != 0 || l.Credit != 0).ToList();
                if (used.Count < 2) throw new BoError(-5002, "A journal entry must have at least two rows");
                c.CheckPeriod(ReferenceDate);
                foreach (var l in used)
                {
                    if (l.Acct == "" && l.Short != "")
                    {
                        var bp = c.Q("SELECT DebPayAcct FROM OCRD WHERE CardCode=@p0", l.Short);
                        if (bp.Rows.Count > 0) l.Acct = Convert.ToString(bp.Rows[0][0]); else l.Acct = l.Short;
                    }
                    if (l.Short == "") l.Short = l.Acct;
                    c.CheckAccount(l.Acct);
                    c.VatRate(l.Vat);
                    if (l.Debit != 0 && l.Credit != 0) throw new BoError(-5002, "A row cannot have both debit and credit amounts");
                }
                double debit = R2(used.Sum(l => l.Debit)), credit = R2(used.Sum(l => l.Credit));
                if (Math.Abs(debit - credit) > 0.005) throw new BoError(-5010, "Unbalanced transaction (debit " + debit.ToString(SqlAdapter.Inv) + ", credit " + credit.ToString(SqlAdapter.Inv) + ")");
                int id = (int)SqlAdapter.ToDouble(c.Scalar("SELECT IFNULL(MAX(TransId),0)+1 FROM OJDT"));
                var cols = new List<KeyValuePair<string, object>>
                {
                    KV("TransId", id), KV("Number", id), KV("TransType", "30"), KV("BaseRef", id.ToString()),
                    KV("RefDate", SqlAdapter.DateText(ReferenceDate)), KV("DueDate", SqlAdapter.DateText(DueDate)),
                    KV("TaxDate", SqlAdapter.DateText(TaxDate)), KV("VatDate", SqlAdapter.DateText(VatDate)),
                    KV("Memo", Memo), KV("Ref1", Reference), KV("Ref2", Reference2), KV("Project", ProjectCode), KV("LocTotal", debit),
                    KV("UserSign", c.UserSignature), KV("CreateDate", SqlAdapter.DateText(DateTime.Today)),
                };
                cols.AddRange(udf.Values(false));
                c.Insert("OJDT", cols);
                int n = 0;
                foreach (var l in used)
                {
                    c.Insert("JDT1", new List<KeyValuePair<string, object>>
                    {
                        KV("TransId", id), KV("Line_ID", n++), KV("Account", l.Acct), KV("ShortName", l.Short), KV("ContraAct", l.Contra),
                        KV("Debit", l.Debit), KV("Credit", l.Credit), KV("BaseSum", l.BaseSum), KV("VatGroup", l.Vat), KV("LineMemo", l.Memo != "" ? l.Memo : Memo),
                        KV("Ref1", Reference), KV("Ref2", Reference2), KV("Ref3Line", l.Ref3), KV("ProfitCode", l.Ocr), KV("Project", l.Prj != "" ? l.Prj : ProjectCode),
                        KV("BPLId", l.BPLId), KV("TransType", "30"),
                        KV("RefDate", SqlAdapter.DateText(l.RefDate ?? ReferenceDate)), KV("DueDate", SqlAdapter.DateText(l.DueDate ?? DueDate)),
                        KV("TaxDate", SqlAdapter.DateText(l.TaxDate ?? TaxDate)), KV("VatDate", SqlAdapter.DateText(l.VatDate ?? VatDate)),
                    });
                    // Only OACT.CurrTotal moves here; a row posted to a partner leaves that
                    // partner's OCRD balance unchanged, whereas the real server updates partner
                    // balances too.
                    c.Q("UPDATE OACT SET CurrTotal=IFNULL(CurrTotal,0)+@p0 WHERE AcctCode=@p1", l.Debit - l.Credit, l.Acct);
                }
                JdtNum = id;
                c.SetNewKey(id);
                return 0;
            });
        }

    }
}
