// Stand-in of the ERP client's data API (SAPbobsCOM): company service (admin info from OADM, posting periods from OFPR/OACP).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    public interface CompanyService
    {
        AdminInfo GetAdminInfo();
        PeriodCategoryParamsCollection GetPeriods();
        PeriodCategory GetPeriod(PeriodCategoryParams pPeriodCategoryParams);
    }

    /// <summary>OADM as the host's AdminInfo; the property names are the codes the add-on asks for.</summary>
    public interface AdminInfo
    {
        string CompanyName { get; }
        string Address { get; }
        string Country { get; }
        string PrintingHeader { get; }
        string PhoneNumber1 { get; }
        string LocalCurrency { get; }
        BoYesNoEnum DirectIndirectRate { get; }
        string FederalTaxID { get; }
        string FederalTaxID2 { get; }
        string FederalTaxID3 { get; }
        int TotalsAccuracy { get; }
        int PriceAccuracy { get; }
        int RateAccuracy { get; }
        int AccuracyofQuantities { get; }
        int PercentageAccuracy { get; }
        BoYesNoEnum EnableBranches { get; }
        BoYesNoEnum DisplayPriceforPriceOnly { get; }
        string TaxDefinitionforVatitem { get; }
    }

    public interface PeriodCategoryParams
    {
        int AbsEntry { get; set; }
        string PeriodCategory { get; }
    }

    public interface PeriodCategoryParamsCollection
    {
        int Count { get; }
        PeriodCategoryParams Item(object Index);
    }

    public interface PeriodCategory
    {
        int AbsEntry { get; }
        string PeriodCategory { get; }
        string PeriodName { get; }
        DateTime FromPostingDate { get; }
        DateTime ToPostingDate { get; }
        string AccountforCashReceipt { get; }
        string RoundingAccount { get; }
        string InvoicePaymentBP { get; }
    }

    /// <summary>
    /// ChartOfAccounts and Items declare no members in this stub, unlike SAPbobsCOM, where they
    /// carry the account and item master-data properties and methods such as GetByKey, Add and
    /// Update.
    /// </summary>
    public interface ChartOfAccounts { }
    public interface Items { }

    internal static class Row
    {
        internal static object Get(SqlResult r, int row, string name)
        {
            int i = r.Names.FindIndex(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
            return i < 0 ? null : r.Rows[row][i];
        }
        internal static string S(SqlResult r, string name) { return r.Rows.Count == 0 ? "" : Convert.ToString(Get(r, 0, name) ?? "", SqlAdapter.Inv); }
        internal static int I(SqlResult r, string name) { return r.Rows.Count == 0 ? 0 : (int)SqlAdapter.ToDouble(Get(r, 0, name)); }
        internal static BoYesNoEnum YN(SqlResult r, string name) { return S(r, name) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO; }
    }

    internal class AdminInfoObj : AdminInfo
    {
        readonly SqlResult r;
        public AdminInfoObj(Company c) { r = c.Q("SELECT * FROM OADM"); }
        public string CompanyName { get { return Row.S(r, "CompnyName"); } }
        public string Address { get { return Row.S(r, "CompnyAddr"); } }
        public string Country { get { return Row.S(r, "Country"); } }
        public string PrintingHeader { get { return Row.S(r, "PrintHeadr"); } }
        public string PhoneNumber1 { get { return Row.S(r, "Phone1"); } }
        public string LocalCurrency { get { return Row.S(r, "MainCurncy"); } }
        public BoYesNoEnum DirectIndirectRate { get { return Row.YN(r, "DirectRate"); } }
        public string FederalTaxID { get { return Row.S(r, "TaxIdNum"); } }
        public string FederalTaxID2 { get { return Row.S(r, "TaxIdNum2"); } }
        public string FederalTaxID3 { get { return Row.S(r, "TaxIdNum3"); } }
        public int TotalsAccuracy { get { return Row.I(r, "SumDec"); } }
        public int PriceAccuracy { get { return Row.I(r, "PriceDec"); } }
        public int RateAccuracy { get { return Row.I(r, "RateDec"); } }
        public int AccuracyofQuantities { get { return Row.I(r, "QtyDec"); } }
        public int PercentageAccuracy { get { return Row.I(r, "PercentDec"); } }
        public BoYesNoEnum EnableBranches { get { return Row.YN(r, "MltpBrnchs"); } }
        public BoYesNoEnum DisplayPriceforPriceOnly { get { return Row.YN(r, "DspPrcOnly"); } }
        public string TaxDefinitionforVatitem { get { return Row.S(r, "VatItmDef"); } }
    }

    internal class PeriodParamsObj : PeriodCategoryParams
    {
        public int AbsEntry { get; set; }
        public string PeriodCategory { get; set; }
    }

    internal class PeriodParamsCollObj : PeriodCategoryParamsCollection
    {
        internal readonly List<PeriodParamsObj> L = new List<PeriodParamsObj>();
        public int Count { get { return L.Count; } }
        public PeriodCategoryParams Item(object Index)
        {
            int i = Convert.ToInt32(Index);
            if (i < 0 || i >= L.Count) throw new COMException("Item - The index is out of range", -1);
            return L[i];
        }
    }

    internal class PeriodObj : PeriodCategory
    {
        public int AbsEntry { get; set; }
        public string PeriodCategory { get; set; }
        public string PeriodName { get; set; }
        public DateTime FromPostingDate { get; set; }
        public DateTime ToPostingDate { get; set; }
        public string AccountforCashReceipt { get; set; }
        public string RoundingAccount { get; set; }
        public string InvoicePaymentBP { get; set; }
    }

    internal class CompanyServiceObj : CompanyService
    {
        readonly Company c;
        public CompanyServiceObj(Company company) { c = company; }

        public AdminInfo GetAdminInfo() { return new AdminInfoObj(c); }

        public PeriodCategoryParamsCollection GetPeriods()
        {
            var col = new PeriodParamsCollObj();
            foreach (var row in c.Q("SELECT AbsEntry, Category FROM OFPR ORDER BY F_RefDate").Rows)
                col.L.Add(new PeriodParamsObj { AbsEntry = (int)SqlAdapter.ToDouble(row[0]), PeriodCategory = Convert.ToString(row[1]) });
            return col;
        }

        public PeriodCategory GetPeriod(PeriodCategoryParams pPeriodCategoryParams)
        {
            var r = c.Q("SELECT P.AbsEntry, P.Category, P.Name, P.F_RefDate, P.T_RefDate, A.LinkAct_3, A.LinkAct_24, A.DfltCard FROM OFPR P LEFT JOIN OACP A ON A.PeriodCat=P.Category WHERE P.AbsEntry=@p0", pPeriodCategoryParams.AbsEntry);
            if (r.Rows.Count == 0) throw new COMException("No matching records found", -2028);
            var x = r.Rows[0];
            return new PeriodObj
            {
                AbsEntry = (int)SqlAdapter.ToDouble(x[0]), PeriodCategory = Convert.ToString(x[1]), PeriodName = Convert.ToString(x[2]),
                FromPostingDate = SqlAdapter.ParseDate(x[3]) ?? DateTime.MinValue, ToPostingDate = SqlAdapter.ParseDate(x[4]) ?? DateTime.MinValue,
                AccountforCashReceipt = Convert.ToString(x[5] ?? ""), RoundingAccount = Convert.ToString(x[6] ?? ""), InvoicePaymentBP = Convert.ToString(x[7] ?? ""),
            };
        }
    }

    /// <summary>The add-on only asks for the object (a permission check).</summary>
    internal class ChartOfAccountsObj : ChartOfAccounts { }
}
