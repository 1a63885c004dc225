// Stand-in of the ERP client's data API (SAPbobsCOM): enumerations with the host's published values.
namespace SAPbobsCOM
{
    public enum BoDataServerTypes { dst_MSSQL = 1, dst_DB_2 = 2, dst_SYBASE = 3, dst_MSSQL2005 = 4, dst_MAXDB = 5, dst_MSSQL2008 = 6, dst_MSSQL2012 = 7, dst_MSSQL2014 = 8, dst_HANADB = 9, dst_MSSQL2016 = 10, dst_MSSQL2017 = 11, dst_MSSQL2019 = 15 }

    public enum BoDocSpecialLineType { dslt_Text = 0, dslt_Subtotal = 1 }

    public enum BoDocumentTypes { dDocument_Items = 0, dDocument_Service = 1 }

    // oReturnNotes: name the add-on uses for the sales return object (same object as oReturns).
    public enum BoObjectTypes
    {
        /// <summary>
        /// Only a subset of the library's object types is defined here; the real enumeration has
        /// many more members.
        /// </summary>
        oChartOfAccounts = 1, oBusinessPartners = 2, oItems = 4, oVatGroups = 5, oUsers = 12,
        oInvoices = 13, oCreditNotes = 14, oDeliveryNotes = 15, oReturns = 16, oReturnNotes = 16,
        oIncomingPayments = 24, oJournalEntries = 30, oVendorPayments = 46,
        oUserFields = 152, oUserTables = 153, oDownPayments = 203, BoRecordset = 300
    }

    public enum BoPaymentsObjectType { bopot_IncomingPayments = 24, bopot_OutgoingPayments = 46 }

    public enum BoRcptInvTypes { it_AllTransactions = -1, it_Invoice = 13, it_CredItnote = 14, it_PurchaseInvoice = 18, it_PurchaseCreditNote = 19, it_Receipt = 24, it_JournalEntry = 30, it_PaymentAdvice = 46, it_DownPayment = 203, it_PurchaseDownPayment = 204 }

    public enum BoRcptTypes { rCustomer = 0, rAccount = 1, rSupplier = 2 }

    public enum BoStatus { bost_Open = 0, bost_Close = 1, bost_Paid = 2, bost_Delivered = 3 }

    public enum BoWfTransOpt { wf_RollBack = 0, wf_Commit = 1 }

    public enum BoYesNoEnum { tNO = 0, tYES = 1 }

    public enum DownPaymentTypeEnum { dptRequest = 0, dptInvoice = 1 }

    public enum BoFieldTypes { db_Alpha = 0, db_Memo = 1, db_Numeric = 2, db_Date = 3, db_Float = 4 }

    public enum BoFldSubTypes { st_None = 0, st_Phone = 35, st_Percentage = 37, st_Address = 63, st_Link = 66, st_Image = 73, st_Measurement = 77, st_Price = 80, st_Quantity = 81, st_Rate = 82, st_Sum = 83, st_Time = 84 }

    public enum BoUTBTableType { bott_NoObject = 0, bott_MasterData = 1, bott_MasterDataLines = 2, bott_Document = 3, bott_DocumentLines = 4, bott_NoObjectAutoIncrement = 5 }
}
