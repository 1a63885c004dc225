/*
 * Builds SAP Business One documents from point-of-sale data and checks documents before they are
 * saved. CALLAZA_m_VytvorDosluPlatbu loads one invoice, down-payment invoice or credit note and
 * posts one incoming or outgoing payment against it, splitting the amount between cash and card
 * transfer. CALLAZA_m_CreateORDNfromODLN copies a delivery into an open return form and caches its
 * positive freight charges in callaza_i_alFDPRG_alExpenses. CALLAZA_m_CreateORDNExpensesfromODLN
 * must run afterwards to write those charges into the freight matrix; it then empties the shared
 * list. CALLAZA_m_TestOFA_DLM returns false and shows a message when a configured due-date or
 * amount limit is broken.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using CALLAZA.Base;
using CALLAZA.Base.Common;
using CALLAZA.Base.Logging;
using CALLAZA.Base.Application;
using CALLAZA.Base.Data;
using CALLAZA.Base.Form;
using CALLAZA.Base.Graph;

using SAPbouiCOM;
using SAPbobsCOM;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_SAPFORM : CALLAZA_Form
    {
        #region Private and Friend subroutines

        /// <summary>
        /// Creates one payment (incoming or outgoing) against a single document picked by
        /// callaza_a_sTab: "ODPI" for a down-payment invoice, "ORIN" for a credit note, anything
        /// else for an invoice. Returns the new payment key, "0" when the document was not found or
        /// a permission check failed, and "" when Add failed or an exception was thrown.
        /// </summary>
        private string CALLAZA_m_VytvorDosluPlatbu(string callaza_a_sFormTypeEx, string callaza_a_sTab)
		{
			// The result starts as "0" and keeps that value unless Add runs. A missing document or
			// a failed permission check therefore returns "0", not "".
			string callaza_l_sRValue = "0", callaza_l_sJR2, callaza_l_sRSeria2;
			bool callaza_l_bSekcia3;

			decimal callaza_l_dRCiastkaPolSK2, callaza_l_dDecRCiastkaV2, callaza_l_dDecOPlatbaNum2;
			
			// The card amount and the cash amount are read once, before any branch runs. The cash
			// total is the cash amount plus the second cash amount after it passes through
			// CALLAZA_m_ConvertSKK_EUR with the stored rate. The split logic further down only
			// tests whether each total is zero.
			decimal callaza_l_dciastkaCard = CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard;
			decimal callaza_l_dciastkaCash = CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash + 
									CALLAZA_p_Bussiness.CALLAZA_m_ConvertSKK_EUR(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCashK, CALLAZA_p_AddOn.CALLAZA_p_KurzSKK_EUR);

			Payments callaza_l_oPayment = null;
			Documents callaza_l_oDocument = null;

			int callaza_l_nBPLId = -1, callaza_l_nErrCode = 0;
			string callaza_l_sRemarks = "", callaza_l_sErrMsg = "", callaza_l_sRejected = "";
			BoObjectTypes callaza_l_BObjectTypes;
			System.Data.DataTable callaza_l_oRecordSet = null;
			
			// Everything that touches the SDK or the series table sits inside this try. Any
			// exception, including an empty series result where Rows[0] does not exist, is caught
			// below and returns "".
			try
			{
				// Zistime cislo rady v zavislosti od pouzivaneho POS
				string callaza_l_sSQL = callaza_i_sSelectSeries.Replace("callaza_parameter", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
				// The series query has its placeholder replaced by the cash-register number.
				// Rows[0] supplies the outgoing series ("srop") and the incoming series ("srdp").
				// The table is released in finally, so this assignment has to come before any code
				// that can throw.
				callaza_l_oRecordSet = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_l_sSQL);
				
				// pre dopln_prepojenie
				string callaza_l_sPaymentAddress = CALLAZA_p_Bussiness.CALLAZA_m_PaymentAddress() + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
				// Item 7 is added to the payment address on a new line after a "\r" separator, but
				// only when it is not empty.
				if(callaza_i_aDocumentItems.GetValue(7).ToString() != "")
				{
					callaza_l_sPaymentAddress += "\r" + callaza_i_aDocumentItems.GetValue(7).ToString();
				}

				// The three branches below build the same kind of payment. They differ in where
				// the card fields and remarks come from, in the invoice type, and in which sign of
				// the amount counts as incoming.
				if(callaza_a_sTab == "ODPI")
				{
                    // Knizne doklady – Zalohove faktury
                    if (CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oDownPayments", true))
                    {
                        callaza_l_oDocument = (Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oDownPayments);
                        // callaza_l_sRejected becomes "FALSE" once the document object exists and
                        // "TRUE" only when the payment is fully filled in. Add is reached only on
                        // "TRUE".
                        callaza_l_sRejected = "FALSE";
                        // Items of callaza_i_aDocumentItems as used here: 1 = DocEntry, 2 = object
                        // type, 3 = card code, 4 = card name, 5 = currency, 6 = applied amount, 7
                        // = extra address text.
                        callaza_l_bSekcia3 = callaza_l_oDocument.GetByKey(base.CALLAZA_m_ParseInt(callaza_i_aDocumentItems.GetValue(1).ToString()));
                        if (callaza_l_bSekcia3)
                        {
                            // The document's branch is kept and copied to the payment's BPLID just
                            // before Add.
                            callaza_l_nBPLId = callaza_l_oDocument.BPL_IDAssignedToInvoice;

                            // For down-payment invoices the remark is built from the passed object
                            // type and DocEntry, not read from the loaded document.
                            callaza_l_sRemarks = callaza_i_aDocumentItems.GetValue(2).ToString() + "/" + callaza_i_aDocumentItems.GetValue(1).ToString();
                            callaza_l_dRCiastkaPolSK2 = base.CALLAZA_m_ParseDecimal(callaza_i_aDocumentItems.GetValue(6).ToString());

                            // A negative applied amount on a down-payment invoice makes an
                            // outgoing payment in the outgoing series. Zero or a positive amount
                            // makes an incoming payment.
                            if (callaza_l_dRCiastkaPolSK2 < 0)
                            {
                                callaza_l_BObjectTypes = BoObjectTypes.oVendorPayments;
                                callaza_l_sJR2 = "Odoslan\u00e1 platba - " + callaza_i_aDocumentItems.GetValue(3).ToString();
                                callaza_l_sRSeria2 = callaza_l_oRecordSet.Rows[0]["srop"].ToString();
                            }
                            else
                            {
                                callaza_l_BObjectTypes = BoObjectTypes.oIncomingPayments;
                                callaza_l_sJR2 = "Do\u0161l\u00e1 platba - " + callaza_i_aDocumentItems.GetValue(3).ToString();
                                callaza_l_sRSeria2 = callaza_l_oRecordSet.Rows[0]["srdp"].ToString();
                            }
                            // The permission check uses the enum name of the chosen payment type.
                            // When it fails, no payment is built and the method returns "0".
                            if (CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission(callaza_l_BObjectTypes.ToString(), true))
                            {
                                callaza_l_oPayment = (Payments)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(callaza_l_BObjectTypes);

                                callaza_l_oPayment.DocType = BoRcptTypes.rCustomer;
                                // An empty series value leaves Series unset, so the SDK uses its
                                // default numbering.
                                if (callaza_l_sRSeria2 != "")
                                {
                                    callaza_l_oPayment.Series = base.CALLAZA_m_ParseInt(callaza_l_sRSeria2);
                                }

                                // Card code, name and currency come from the passed items here.
                                // The credit-note and invoice branches read them from the loaded
                                // document instead.
                                callaza_l_oPayment.CardCode = callaza_i_aDocumentItems.GetValue(3).ToString();
                                callaza_l_oPayment.CardName = callaza_i_aDocumentItems.GetValue(4).ToString();
                                callaza_l_oPayment.DocCurrency = callaza_i_aDocumentItems.GetValue(5).ToString();


                                callaza_l_oPayment.DocDate = DateTime.Now;
                                callaza_l_oPayment.VatDate = DateTime.Now;
                                callaza_l_oPayment.JournalRemarks = callaza_l_sJR2;
                                callaza_l_oPayment.Remarks = callaza_l_sRemarks;

                                callaza_l_oPayment.Address = callaza_l_sPaymentAddress;

                                // Cash/card split. With no card amount, all of the applied amount
                                // goes to cash. With a card amount and no cash, the full applied
                                // amount goes to transfer. With both, transfer gets the card
                                // amount and cash gets the rest. Example: applied 100, card 30,
                                // cash 50 gives TransferSum 30 and CashSum 70.
                                callaza_l_dDecRCiastkaV2 = callaza_l_dciastkaCash;
                                callaza_l_dDecOPlatbaNum2 = callaza_l_dciastkaCard;
                                // dopln_prepojenie
                                if (callaza_l_dciastkaCard != 0)
                                {
                                    if (callaza_l_dDecRCiastkaV2 == 0)
                                    {
                                        callaza_l_dDecOPlatbaNum2 = callaza_l_dRCiastkaPolSK2;
                                    }
                                    else
                                    {
                                        callaza_l_dDecRCiastkaV2 = callaza_l_dRCiastkaPolSK2 - callaza_l_dDecOPlatbaNum2;
                                    }

                                    callaza_l_oPayment.TransferAccount = CALLAZA_p_AddOn.CALLAZA_p_UctKonKA;
                                    // Sums are set as absolute values. The sign of the applied
                                    // amount only selects the payment direction, not the sign of
                                    // the posted sums.
                                    callaza_l_oPayment.TransferSum = Convert.ToDouble(Math.Abs((double)callaza_l_dDecOPlatbaNum2));
                                    // The transfer reference is the value CALLAZA_m_GetHDValue
                                    // returns for FDPRGM_CNUM, looked up with the register number
                                    // and the form type passed in.
                                    callaza_l_oPayment.TransferReference = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_CNUM).ToString();
                                }
                                else
                                {
                                    callaza_l_dDecRCiastkaV2 = callaza_l_dRCiastkaPolSK2;
                                }
                                callaza_l_oPayment.CashAccount = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;
                                callaza_l_oPayment.CashSum = Convert.ToDouble(Math.Abs((double)callaza_l_dDecRCiastkaV2));

                                callaza_l_oPayment.Invoices.SetCurrentLine(0);
                                callaza_l_oPayment.Invoices.DocEntry = base.CALLAZA_m_ParseInt(callaza_i_aDocumentItems.GetValue(1).ToString());
                                // The object type from item 2 is cast straight to BoRcptInvTypes.
                                // The number passed in must therefore match one of that enum's
                                // values.
                                BoRcptInvTypes callaza_l_oObjType = (BoRcptInvTypes)base.CALLAZA_m_ParseInt(callaza_i_aDocumentItems.GetValue(2).ToString());
                                callaza_l_oPayment.Invoices.InvoiceType = callaza_l_oObjType;
                                callaza_l_oPayment.Invoices.SumApplied = Convert.ToDouble(Math.Abs((double)callaza_l_dRCiastkaPolSK2));

                                // This is set only after every payment field is filled, which
                                // tells the block after the branches that Add may run.
                                callaza_l_sRejected = "TRUE";
                            }
                        }
                    }
                } // DPI
                else if(callaza_a_sTab == "ORIN")
				{
                    if (CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oCreditNotes", true))
                    {
                        callaza_l_oDocument = (Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oCreditNotes);
                        callaza_l_sRejected = "FALSE";
                        callaza_l_bSekcia3 = callaza_l_oDocument.GetByKey(base.CALLAZA_m_ParseInt(callaza_i_aDocumentItems.GetValue(1).ToString()));
                        if (callaza_l_bSekcia3)
                        {
                            callaza_l_nBPLId = callaza_l_oDocument.BPL_IDAssignedToInvoice;

                            callaza_l_sRemarks = callaza_l_oDocument.DocObjectCodeEx + "/" + Convert.ToString(callaza_l_oDocument.DocEntry);
                            callaza_l_dRCiastkaPolSK2 = base.CALLAZA_m_ParseDecimal(callaza_i_aDocumentItems.GetValue(6).ToString());

                            // Credit notes use the opposite sign rule: a negative amount makes an
                            // incoming payment, and zero or a positive amount makes an outgoing
                            // one.
                            if (callaza_l_dRCiastkaPolSK2 < 0)
                            {
                                callaza_l_BObjectTypes = BoObjectTypes.oIncomingPayments;
                                callaza_l_sJR2 = "Do\u0161l\u00e1 platba - " + callaza_l_oDocument.CardCode;
                                callaza_l_sRSeria2 = callaza_l_oRecordSet.Rows[0]["srdp"].ToString();
                            }
                            else
                            {
                                callaza_l_BObjectTypes = BoObjectTypes.oVendorPayments;
                                callaza_l_sJR2 = "Odoslan\u00e1 platba - " + callaza_l_oDocument.CardCode;
                                callaza_l_sRSeria2 = callaza_l_oRecordSet.Rows[0]["srop"].ToString();
                            }
                            if (CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission(callaza_l_BObjectTypes.ToString(), true))
                            {
                                callaza_l_oPayment = (Payments)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(callaza_l_BObjectTypes);

                                callaza_l_oPayment.DocType = BoRcptTypes.rCustomer;
                                if (callaza_l_sRSeria2 != "")
                                {
                                    callaza_l_oPayment.Series = base.CALLAZA_m_ParseInt(callaza_l_sRSeria2);
                                }
                                callaza_l_oPayment.CardCode = callaza_l_oDocument.CardCode;
                                callaza_l_oPayment.CardName = callaza_l_oDocument.CardName;
                                callaza_l_oPayment.DocCurrency = callaza_l_oDocument.DocCurrency;

                                callaza_l_oPayment.DocDate = DateTime.Now;
                                callaza_l_oPayment.VatDate = DateTime.Now;
                                callaza_l_oPayment.JournalRemarks = callaza_l_sJR2;
                                callaza_l_oPayment.Remarks = callaza_l_sRemarks;

                                callaza_l_oPayment.Address = callaza_l_sPaymentAddress;

                                callaza_l_dDecRCiastkaV2 = callaza_l_dciastkaCash;
                                callaza_l_dDecOPlatbaNum2 = callaza_l_dciastkaCard;
                                // dopln_prepojenie
                                if (callaza_l_dciastkaCard != 0)
                                {
                                    if (callaza_l_dDecRCiastkaV2 == 0)
                                    {
                                        callaza_l_dDecOPlatbaNum2 = callaza_l_dRCiastkaPolSK2;
                                    }
                                    else
                                    {
                                        callaza_l_dDecRCiastkaV2 = callaza_l_dRCiastkaPolSK2 - callaza_l_dDecOPlatbaNum2;
                                    }

                                    callaza_l_oPayment.TransferAccount = CALLAZA_p_AddOn.CALLAZA_p_UctKonKA;
                                    callaza_l_oPayment.TransferSum = Convert.ToDouble(Math.Abs((double)callaza_l_dDecOPlatbaNum2));
                                    callaza_l_oPayment.TransferReference = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_CNUM).ToString();
                                }
                                else
                                {
                                    callaza_l_dDecRCiastkaV2 = callaza_l_dRCiastkaPolSK2;
                                }
                                callaza_l_oPayment.CashAccount = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;
                                callaza_l_oPayment.CashSum = Convert.ToDouble(Math.Abs((double)callaza_l_dDecRCiastkaV2));

                                callaza_l_oPayment.Invoices.SetCurrentLine(0);
                                callaza_l_oPayment.Invoices.DocEntry = callaza_l_oDocument.DocEntry;
                                // The invoice type is fixed to credit note here, unlike the
                                // down-payment branch, which takes it from the passed items.
                                callaza_l_oPayment.Invoices.InvoiceType = BoRcptInvTypes.it_CredItnote;
                                callaza_l_oPayment.Invoices.SumApplied = Convert.ToDouble(Math.Abs((double)callaza_l_dRCiastkaPolSK2));

                                callaza_l_sRejected = "TRUE";
                            }
                        }
                    }
                } // RIN
                else
				{
                    // This branch handles every tab value other than "ODPI" and "ORIN". It treats
                    // the key as an A/R invoice.
                    if (CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oInvoices", true))
                    {
                        callaza_l_oDocument = (Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oInvoices);
                        callaza_l_sRejected = "FALSE";
                        callaza_l_bSekcia3 = callaza_l_oDocument.GetByKey(base.CALLAZA_m_ParseInt(callaza_i_aDocumentItems.GetValue(1).ToString()));
                        if (callaza_l_bSekcia3)
                        {
                            callaza_l_nBPLId = callaza_l_oDocument.BPL_IDAssignedToInvoice;

                            callaza_l_sRemarks = callaza_l_oDocument.DocObjectCodeEx + "/" + Convert.ToString(callaza_l_oDocument.DocEntry);
                            callaza_l_dRCiastkaPolSK2 = base.CALLAZA_m_ParseDecimal(callaza_i_aDocumentItems.GetValue(6).ToString());

                            // Invoices follow the same sign rule as down-payment invoices: a
                            // negative amount makes an outgoing payment.
                            if (callaza_l_dRCiastkaPolSK2 < 0)
                            {
                                callaza_l_BObjectTypes = BoObjectTypes.oVendorPayments;
                                callaza_l_sJR2 = "Odoslan\u00e1 platba - " + callaza_l_oDocument.CardCode;
                                callaza_l_sRSeria2 = callaza_l_oRecordSet.Rows[0]["srop"].ToString();
                            }
                            else
                            {
                                callaza_l_BObjectTypes = BoObjectTypes.oIncomingPayments;
                                callaza_l_sJR2 = "Do\u0161l\u00e1 platba - " + callaza_l_oDocument.CardCode;
                                callaza_l_sRSeria2 = callaza_l_oRecordSet.Rows[0]["srdp"].ToString();
                            }
                            if (CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission(callaza_l_BObjectTypes.ToString(), true))
                            {
                                callaza_l_oPayment = (Payments)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(callaza_l_BObjectTypes);

                                callaza_l_oPayment.DocType = BoRcptTypes.rCustomer;
                                if (callaza_l_sRSeria2 != "")
                                {
                                    callaza_l_oPayment.Series = base.CALLAZA_m_ParseInt(callaza_l_sRSeria2);
                                }
                                callaza_l_oPayment.CardCode = callaza_l_oDocument.CardCode;
                                callaza_l_oPayment.CardName = callaza_l_oDocument.CardName;
                                callaza_l_oPayment.DocCurrency = callaza_l_oDocument.DocCurrency;

                                callaza_l_oPayment.DocDate = DateTime.Now;
                                callaza_l_oPayment.VatDate = DateTime.Now;
                                callaza_l_oPayment.JournalRemarks = callaza_l_sJR2;
                                callaza_l_oPayment.Remarks = callaza_l_sRemarks;

                                callaza_l_oPayment.Address = callaza_l_sPaymentAddress;

                                callaza_l_dDecRCiastkaV2 = callaza_l_dciastkaCash;
                                callaza_l_dDecOPlatbaNum2 = callaza_l_dciastkaCard;
                                // dopln_prepojenie
                                if (callaza_l_dciastkaCard != 0)
                                {
                                    if (callaza_l_dDecRCiastkaV2 == 0)
                                    {
                                        callaza_l_dDecOPlatbaNum2 = callaza_l_dRCiastkaPolSK2;
                                    }
                                    else
                                    {
                                        callaza_l_dDecRCiastkaV2 = callaza_l_dRCiastkaPolSK2 - callaza_l_dDecOPlatbaNum2;
                                    }

                                    callaza_l_oPayment.TransferAccount = CALLAZA_p_AddOn.CALLAZA_p_UctKonKA;
                                    callaza_l_oPayment.TransferSum = Convert.ToDouble(Math.Abs((double)callaza_l_dDecOPlatbaNum2));
                                    callaza_l_oPayment.TransferReference = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_CNUM).ToString();
                                }
                                else
                                {
                                    callaza_l_dDecRCiastkaV2 = callaza_l_dRCiastkaPolSK2;
                                }
                                callaza_l_oPayment.CashAccount = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;
                                callaza_l_oPayment.CashSum = Convert.ToDouble(Math.Abs((double)callaza_l_dDecRCiastkaV2));

                                callaza_l_oPayment.Invoices.SetCurrentLine(0);
                                callaza_l_oPayment.Invoices.DocEntry = callaza_l_oDocument.DocEntry;
                                callaza_l_oPayment.Invoices.InvoiceType = BoRcptInvTypes.it_Invoice;
                                callaza_l_oPayment.Invoices.SumApplied = Convert.ToDouble(Math.Abs((double)callaza_l_dRCiastkaPolSK2));

                                callaza_l_sRejected = "TRUE";
                            }
                        }
                    }
                } // FAK ODPI, ORIN

                // Add runs only when a branch reached "TRUE", so callaza_l_oPayment is not null
                // here.
                if(callaza_l_sRejected == "TRUE")
				{
					callaza_l_oPayment.BPLID = callaza_l_nBPLId;
					callaza_l_nErrCode = callaza_l_oPayment.Add();
					// GetNewObjectCode is read even when Add fails, but the result is then
					// replaced by "" on the next lines.
					CALLAZA_p_SboCompany.GetNewObjectCode(out callaza_l_sRValue);
					if(callaza_l_nErrCode != 0)
					{
						callaza_l_sRValue = "";
						// The error code from Add is overwritten by GetLastError, which also
						// supplies the message shown to the user.
						CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetLastError(out callaza_l_nErrCode, out callaza_l_sErrMsg);
						CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_l_sErrMsg, 1, "OK", "", "");
					} // Zachytavanie Chyby pri pridani platby
				} // Doklad je splnajuci kriteria pre pridanie platby
			}
			catch(Exception ex)
			{
				callaza_l_sRValue = "";
				CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "OK", "", "");
			}
			finally
			{
				CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_oRecordSet);
			}
			// The document-exists flag is cleared on every exit path that returns normally,
			// whether a payment was added or not.
			callaza_i_bHDzExistDokl = false;
			return callaza_l_sRValue;
		} // CALLAZA_m_VytvorDosluPlatbu

        /// <summary>
        /// Fills the open return form from the delivery callaza_a_sDocEntry. It sets the header
        /// fields and item lines, and caches the freight charges for
        /// CALLAZA_m_CreateORDNExpensesfromODLN.
        /// </summary>
        private void CALLAZA_m_CreateORDNfromODLN(string callaza_a_sDocEntry, SAPbouiCOM.ItemEvent pVal)
        {
            // Errors are not handled here; they go back to the caller.
            try
            {
                SAPbouiCOM.Form callaza_l_oForm;
                SAPbouiCOM.Matrix callaza_l_callaza_l_oMatrix;
                SAPbobsCOM.Documents callaza_l_oBPOrder;

                ArrayList callaza_l_aRowValues = new ArrayList();
                ArrayList callaza_l_aMatrixColumns = new ArrayList();

                callaza_l_oForm = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(pVal.FormUID);
                // Item "38" is the return form's item matrix. Lines are written into it by 1-based
                // row number.
                callaza_l_callaza_l_oMatrix = (SAPbouiCOM.Matrix)callaza_l_oForm.Items.Item("38").Specific;
                callaza_l_oBPOrder = (SAPbobsCOM.Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oDeliveryNotes);

                // When the delivery key is not found, the form is left untouched and the freight
                // cache keeps its earlier contents.
                if (callaza_l_oBPOrder.GetByKey(base.CALLAZA_m_ParseInt(callaza_a_sDocEntry)))
                {
                    bool callaza_l_bClosed = callaza_l_oBPOrder.DocumentStatus == SAPbobsCOM.BoStatus.bost_Close;
                    // This is a query prefix for reading line status. For each line, the loop
                    // counter is appended as the LineNum value.
                    string callaza_l_sLineStatus = "SELECT LineStatus FROM DLN1 WHERE DocEntry=" + base.CALLAZA_m_ParseInt(callaza_a_sDocEntry).ToString() + " AND LineNum=";

                    // The card code is set before the other fields, so the form fills in its
                    // business-partner-dependent values first.
                    CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_l_oForm, "4", callaza_l_oBPOrder.CardCode); // aby doplnilo CFW
                    // Item "3" is set to "I" for an item-type delivery and to "S" for any other
                    // type.
                    if (callaza_l_oBPOrder.DocType == BoDocumentTypes.dDocument_Items)
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_l_oForm, "3", "I");
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_l_oForm, "3", "S");
                    }
                    CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_l_oForm, "24", callaza_l_oBPOrder.DiscountPercent);
                    // The header comment is built from the delivery DocNum and passed through
                    // CALLAZA_m_Right with a limit of 254.
                    CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_l_oForm, "16", CALLAZA_p_Bussiness.CALLAZA_m_Right("Založené na Dodávka " + Convert.ToString(callaza_l_oBPOrder.DocNum) + ". (Nie je progr.prepoj. na pôv.doklad.)", 254));


                    // Nastav aby sa tam vyplnilo CFW
                    callaza_l_oForm.DataSources.DBDataSources.Item("RDN1");
                    // The column IDs are listed in the same order as the values added per row
                    // below: item code, quantity, unit price.
                    callaza_l_aMatrixColumns.Add("1");
                    callaza_l_aMatrixColumns.Add("11");
                    callaza_l_aMatrixColumns.Add("14");

                    int callaza_l_nRowCount = 0;
                    bool callaza_l_bOpenLine = false;
                    for (int callaza_l_nCounter = 0; callaza_l_nCounter < callaza_l_oBPOrder.Lines.Count; callaza_l_nCounter++)
                    {
                        callaza_l_oBPOrder.Lines.SetCurrentLine(callaza_l_nCounter);
                        // When the delivery is closed, all lines are taken and no per-line status
                        // query runs. When it is open, each line costs one database round trip.
                        if (callaza_l_bClosed)
                        {
                            callaza_l_bOpenLine = false;
                        }
                        else
                        {
                            callaza_l_bOpenLine = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sLineStatus + callaza_l_nCounter.ToString()) == "O";
                        }

                        // A closed delivery copies all its lines. An open one copies only lines
                        // still marked "O". callaza_l_nRowCount is the 1-based matrix row number.
                        if (callaza_l_bClosed | callaza_l_bOpenLine == true)
                        {
                            callaza_l_nRowCount++;
                            callaza_l_aRowValues.Clear();
                            callaza_l_aRowValues.Add(callaza_l_oBPOrder.Lines.ItemCode);
                            // Quantity and price are converted from their ToString form with
                            // CALLAZA_m_ConvertNumberSqlToSap before they are written to the
                            // matrix.
                            callaza_l_aRowValues.Add(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_l_oBPOrder.Lines.Quantity.ToString()));
                            callaza_l_aRowValues.Add(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_l_oBPOrder.Lines.UnitPrice.ToString()));

                            CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixRowValues(callaza_l_callaza_l_oMatrix, callaza_l_aMatrixColumns, callaza_l_nRowCount, callaza_l_aRowValues);
                        }
                    }

                    // The cache is cleared first, so charges from an earlier delivery do not carry
                    // over.
                    callaza_i_alFDPRG_alExpenses.Clear();
                    SAPbobsCOM.DocumentsAdditionalExpenses callaza_l_oExpenses = callaza_l_oBPOrder.Expenses;

                    if (callaza_l_oExpenses.Count > 0)
                    {
                        for (int callaza_l_nCounter = 0; callaza_l_nCounter < callaza_l_oExpenses.Count; callaza_l_nCounter++)
                        {
                            callaza_l_oExpenses.SetCurrentLine(callaza_l_nCounter);
                            // Only charges with a positive total are cached. Each one is stored as
                            // three entries in a row: a key made of "CALLAZA_EXPENSE" plus the
                            // expense code, then the remark, then the total.
                            if (callaza_l_oExpenses.LineTotal > 0)
                            {
                                callaza_i_alFDPRG_alExpenses.Add("CALLAZA_EXPENSE" + callaza_l_oExpenses.ExpenseCode.ToString());
                                callaza_i_alFDPRG_alExpenses.Add(callaza_l_oExpenses.Remarks);
                                callaza_i_alFDPRG_alExpenses.Add(callaza_l_oExpenses.LineTotal);
                                // The flag is only set to true here, never reset. It stays true
                                // after any delivery that had a positive charge.
                                callaza_i_bFDPRG_bExpenses = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Writes the freight charges cached by CALLAZA_m_CreateORDNfromODLN into the freight
        /// matrix of the form named in pVal, then empties the cache. It has to run after that
        /// method, and a second call finds nothing to write.
        /// </summary>
        private void CALLAZA_m_CreateORDNExpensesfromODLN(SAPbouiCOM.ItemEvent pVal)
        {
            try
            {
                SAPbouiCOM.Form callaza_l_oForm;
                SAPbouiCOM.Matrix callaza_l_callaza_l_oMatrix;
                // ArrayList is a reference type, so this local variable is the shared field
                // itself. The Clear at the end empties the field.
                ArrayList callaza_l_alFDPRG_alExpenses = callaza_i_alFDPRG_alExpenses;
                ArrayList callaza_l_aRowValues = new ArrayList();
                ArrayList callaza_l_aMatrixColumns = new ArrayList();

                callaza_l_oForm = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(pVal.FormUID);
                // Item "3" on this form is the freight matrix. Its rows are numbered from 1 up to
                // RowCount.
                callaza_l_callaza_l_oMatrix = (SAPbouiCOM.Matrix)callaza_l_oForm.Items.Item("3").Specific;

                callaza_l_aMatrixColumns.Add("2");
                callaza_l_aMatrixColumns.Add("3");

                int callaza_l_nPosition = 0;
                string callaza_l_sExpenseCode;
                // Each existing matrix row is matched by its column "1" expense code. Rows with no
                // cached entry are left as they are.
                for (int callaza_l_nCounter = 1; callaza_l_nCounter <= callaza_l_callaza_l_oMatrix.RowCount; callaza_l_nCounter++)
                {
                    callaza_l_sExpenseCode = CALLAZA_p_Bussiness.CALLAZA_m_GetMatrixCellValue(callaza_l_callaza_l_oMatrix, "1", callaza_l_nCounter);
                    // IndexOf finds the key entry. The remark sits at the next index and the total
                    // at the one after, following the three-entry layout. For example, key at 3
                    // gives remark at 4 and total at 5.
                    callaza_l_nPosition = callaza_l_alFDPRG_alExpenses.IndexOf("CALLAZA_EXPENSE" + callaza_l_sExpenseCode);
                    if(callaza_l_nPosition >= 0)
                    {
                        callaza_l_aRowValues.Clear();
                        CALLAZA_p_Bussiness.CALLAZA_m_GetMatrixCellValue(callaza_l_callaza_l_oMatrix, "2", callaza_l_nCounter);
                        callaza_l_aRowValues.Add(callaza_l_alFDPRG_alExpenses[callaza_l_nPosition + 1].ToString());
                        // The total, stored as a double, is converted to the form's number format
                        // with CALLAZA_m_ConvertNumberSqlToSap and written to column "3". The
                        // remark goes to column "2".
                        callaza_l_aRowValues.Add(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_l_alFDPRG_alExpenses[callaza_l_nPosition + 2].ToString())); 
                        CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixRowValues(callaza_l_callaza_l_oMatrix, callaza_l_aMatrixColumns, callaza_l_nCounter, callaza_l_aRowValues);
                    }
                }

                callaza_l_alFDPRG_alExpenses.Clear();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

		/// <summary>
		/// Returns false when either configured rule is broken, showing a message for each rule
		/// that fails. Otherwise it returns true. Exceptions are rethrown to the caller.
		/// </summary>
		private bool CALLAZA_m_TestOFA_DLM(string callaza_a_sFormHD)
		{
			bool callaza_l_TestOFA_DLM = true;
			int callaza_l_nDateOdb;
			int callaza_l_nDateAkt;

			try
			{
				// The form is looked up only when a check can apply: either the OFA flag is false
				// or the DLM limit is above zero.
				if(!CALLAZA_p_Bussiness.CALLAZA_p_OFA || CALLAZA_p_Bussiness.CALLAZA_p_DLM > 0)
				{
					SAPbouiCOM.Form callaza_l_oForm = CALLAZA_p_SboApplication.Forms.Item(callaza_a_sFormHD);
					
					// Test na odberatela
					if(CALLAZA_p_Bussiness.CALLAZA_p_OFA == false)
					{
						// The date check applies only to these four form types. Item "10" is
						// compared with today's date.
						if(callaza_l_oForm.TypeEx == "133" || callaza_l_oForm.TypeEx == "60090" || callaza_l_oForm.TypeEx == "60091" || callaza_l_oForm.TypeEx == "179")
						{
							// Both dates are turned into integers through the SQL date conversion.
							// The comparison is right only if that form yields digits in date
							// order.
							callaza_l_nDateOdb = CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_l_oForm, "10").ToString(), false, CALLAZA_p_SboCompany));
							callaza_l_nDateAkt = CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(false));

							// A date earlier than today fails the check. Today's date or a later
							// one passes.
							if(callaza_l_nDateOdb < callaza_l_nDateAkt)
							{
								callaza_l_TestOFA_DLM = false;
								callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_TestOFA_DLM_01");
								CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
							}
						}
					}
					// Dlh Suma
					if(CALLAZA_p_Bussiness.CALLAZA_p_DLM > 0)
					{
						// The amount check applies only to forms "140" and "180". It reads item
						// "29" and removes the currency code before parsing.
						if(callaza_l_oForm.TypeEx == "140" || callaza_l_oForm.TypeEx == "180")
						{
							// The total must not exceed DLM. For example, with DLM 500, a total of
							// 500 passes and 500.01 fails.
							if((CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_l_oForm, "29").ToString())))) > CALLAZA_p_Bussiness.CALLAZA_p_DLM)
							{
								callaza_l_TestOFA_DLM = false;
								callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_TestOFA_DLM_02");
								CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				throw e;
			}

			// Both checks can run in one call. The result stays false if either one failed, even
			// if the other passed.
			return callaza_l_TestOFA_DLM;
		} // CALLAZA_m_TestOFA_DLM
        #endregion
    }
}
