// Stand-in of the ERP client's data API (SAPbobsCOM): skeleton of the members the add-on uses.
using System;
using System.Collections;

namespace SAPbobsCOM
{
    public interface AdminInfo
    {
        string Address { get; }
        BoYesNoEnum DisplayPriceforPriceOnly { get; }
        BoYesNoEnum EnableBranches { get; }
        string TaxDefinitionforVatitem { get; }
    }

    public interface ChartOfAccounts
    {
    }

    public interface Company : ICompany 
    {
    }

    public interface CompanyService
    {
        AdminInfo GetAdminInfo();
        PeriodCategory GetPeriod(PeriodCategoryParams clsPeriod);
        PeriodCategoryParamsCollection GetPeriods();
    }

    public interface Document_Lines
    {
        int BaseEntry { set; }
        object BaseLine { set; }
        int BaseType { set; }
        int Count { get; }
        object ItemCode { get; }
        object LineNum { get; }
        object Quantity { get; }
        object Rate { get; set; }
        object UnitPrice { get; }
        void Add();
        void SetCurrentLine(int nCounter);
    }

    public interface Document_SpecialLines
    {
        object AfterLineNumber { get; set; }
        int Count { get; }
        string LineText { get; set; }
        BoDocSpecialLineType LineType { get; set; }
        void Add();
        void SetCurrentLine(int p0);
    }

    public interface Documents
    {
        int BPL_IDAssignedToInvoice { get; set; }
        string CardCode { get; set; }
        string CardName { get; }
        string Comments { get; set; }
        object DiscountPercent { get; }
        string DocCurrency { get; }
        DateTime DocDate { set; }
        DateTime DocDueDate { set; }
        int DocEntry { get; }
        object DocNum { get; }
        string DocObjectCodeEx { get; }
        object DocTotal { get; set; }
        BoDocumentTypes DocType { get; set; }
        BoStatus DocumentStatus { get; }
        object DownPaymentAmount { get; set; }
        object DownPaymentPercentage { get; set; }
        DownPaymentTypeEnum DownPaymentType { set; }
        DocumentsAdditionalExpenses Expenses { get; }
        string Indicator { set; }
        Document_Lines Lines { get; }
        object Rounding { get; set; }
        object RoundingDiffAmount { get; set; }
        Document_SpecialLines SpecialLines { get; }
        DateTime TaxDate { set; }
        int TransportationCode { set; }
        DateTime VatDate { set; }
        int Add();
        int Close();
        bool GetByKey(int p0);
        int Update();
    }

    public interface DocumentsAdditionalExpenses
    {
        int Count { get; }
        object ExpenseCode { get; }
        int LineTotal { get; }
        string Remarks { get; }
        void SetCurrentLine(int nCounter);
    }

    public interface ICompany
    {
        string CompanyDB { get; }
        string CompanyName { get; }
        bool Connected { get; }
        object DbServerType { get; }
        bool InTransaction { get; }
        string Server { get; }
        string UserName { get; }
        object UserSignature { get; }
        object Version { get; }
        void EndTransaction(BoWfTransOpt wfTransOpt);
        object GetBusinessObject(BoObjectTypes objectTypes);
        CompanyService GetCompanyService();
        void GetLastError(out int p0, out string sErrMsg);
        void GetNewObjectCode(out string sTransId);
        void StartTransaction();
    }

    public interface Items
    {
    }

    public interface JournalEntries
    {
        DateTime DueDate { get; set; }
        JournalEntries_Lines Lines { get; }
        string Memo { set; }
        string ProjectCode { set; }
        string Reference { set; }
        string Reference2 { set; }
        DateTime ReferenceDate { get; set; }
        DateTime TaxDate { get; set; }
        DateTime VatDate { get; set; }
        int Add();
    }

    public interface JournalEntries_Lines
    {
        string AccountCode { get; set; }
        string AdditionalReference { set; }
        int BPLID { set; }
        double BaseSum { get; set; }
        string ContraAccount { set; }
        string CostingCode { set; }
        double Credit { get; set; }
        double Debit { get; set; }
        DateTime DueDate { set; }
        string LineMemo { set; }
        string ProjectCode { set; }
        DateTime ReferenceDate1 { set; }
        string ShortName { set; }
        DateTime TaxDate { set; }
        string TaxGroup { get; set; }
        DateTime VatDate { set; }
        void Add();
        void SetCurrentLine(int iRadka);
    }

    public interface Payments
    {
        Payments_Accounts AccountPayments { get; }
        string Address { set; }
        BoYesNoEnum ApplyVAT { set; }
        int BPLID { set; }
        string CardCode { set; }
        string CardName { set; }
        string CashAccount { set; }
        double CashSum { set; }
        string DocCurrency { set; }
        DateTime DocDate { set; }
        BoPaymentsObjectType DocObjectCode { set; }
        BoRcptTypes DocType { set; }
        DateTime DueDate { set; }
        Payments_Invoices Invoices { get; }
        string JournalRemarks { set; }
        BoYesNoEnum LocalCurrency { set; }
        string ProjectCode { set; }
        string Reference1 { set; }
        string Reference2 { set; }
        string Remarks { set; }
        int Series { set; }
        DateTime TaxDate { set; }
        string TransferAccount { set; }
        DateTime TransferDate { set; }
        string TransferReference { set; }
        double TransferSum { set; }
        DateTime VatDate { set; }
        int Add();
        bool GetByKey(int p0);
        void Update();
    }

    public interface Payments_Accounts
    {
        string AccountCode { set; }
        string Decription { set; }
        string ProfitCenter { set; }
        string ProjectCode { set; }
        double SumPaid { set; }
        string VatGroup { set; }
        void Add();
        void SetCurrentLine(int iCounter);
    }

    public interface Payments_Invoices
    {
        int DocEntry { set; }
        BoRcptInvTypes InvoiceType { set; }
        double SumApplied { set; }
        void SetCurrentLine(int p0);
    }

    public interface PeriodCategory
    {
        string AccountforCashReceipt { get; }
        DateTime FromPostingDate { get; }
        string InvoicePaymentBP { get; }
        string RoundingAccount { get; }
        DateTime ToPostingDate { get; }
    }

    public interface PeriodCategoryParams
    {
    }

    public interface PeriodCategoryParamsCollection
    {
        int Count { get; }
        PeriodCategoryParams Item(int p0);
    }

    public interface Recordset
    {
        void DoQuery(string sSQLCommand);
    }

    public enum BoDataServerTypes { dst_MSSQL, dst_DB_2, dst_SYBASE, dst_MSSQL2005, dst_MAXDB, dst_MSSQL2008 }

    public enum BoDocSpecialLineType { dslt_Subtotal, dslt_Text }

    public enum BoDocumentTypes { dDocument_Items }

    public enum BoObjectTypes { BoRecordset, oIncomingPayments, oDeliveryNotes, oReturns, oVendorPayments, oJournalEntries, oDownPayments, oCreditNotes, oInvoices, oReturnNotes, oChartOfAccounts }

    public enum BoPaymentsObjectType { bopot_OutgoingPayments, bopot_IncomingPayments }

    public enum BoRcptInvTypes { it_CredItnote, it_Invoice }

    public enum BoRcptTypes { rAccount, rCustomer }

    public enum BoStatus { bost_Close }

    public enum BoWfTransOpt { wf_Commit, wf_RollBack }

    public enum BoYesNoEnum { tYES, tNO }

    public enum DownPaymentTypeEnum { dptInvoice }
}
