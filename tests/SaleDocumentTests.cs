// Tests of the cash sale on the host's other document types.
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace CALLAZA.Tests
{
    /// <summary>
    /// Each test starts its own AddOnProcess with register 1 taken over and FAP and PNZ switched
    /// on, runs the console as cashier kasa1, then checks both the console output and the rows left
    /// in the company file.
    /// </summary>
    public class SaleDocumentTests
    {
        /// <summary>Register 1 taken over by kasa1 (RegisterFixture.TakenOver), FISKAL also on invoices with payment (FAP) and down-payment requests (PNZ).</summary>
        static void TakenOver(AddOnProcess p)
        {
            RegisterFixture.TakenOver(p);
            // Runs after RegisterFixture.TakenOver; with no WHERE clause, every row of
            // [@CALLAZA_PNAS] gets both flags.
            Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_FAP='Y', U_CALLAZA_PNZ='Y'");
        }

        /// <summary>
        /// Splitting on part gives one more piece than there are matches: "aXbX" split on "X" gives
        /// three pieces, so the count is 2.
        /// </summary>
        static int Count(string text, string part) { return text.Split(new[] { part }, StringSplitOptions.None).Length - 1; }

        [Fact]
        public void InvoiceWithPaymentReserveInvoiceCreditMemoDownPaymentRequestAndReturnArePaidThroughPaymentMeansUpToAllocation()
        {
            using (var p = new AddOnProcess())
            {
                TakenOver(p);
                var none = new string[0];
                // There are five documents in one session. Each form F_n has its Payment Means
                // window at F_n+1, so the forms run 1, 3, 5, 7, 9 and the dialogs 1 to 5. The
                // first four pass no dialog lines and answer one empty box after OK.
                string o = p.Run("kasa1", SaleFixture.Document("60090", 1, 1, none, "")
                    .Concat(SaleFixture.Document("60091", 3, 2, none, ""))
                    .Concat(SaleFixture.Document("179", 5, 3, none, ""))
                    .Concat(SaleFixture.Document("65308", 7, 4, none, ""))
                    // return: 2.50 back on the card with its number, 1.50 in cash; the empty drawer asks (1 = pay out anyway)
                    .Concat(SaleFixture.Document("180", 9, 5, new[] { "set DLG CALLAZA_ESUMK 2.5", "set DLG CALLAZA_ECNUM 4111222233334444" }, "1", ""))
                    .Concat(new[] { "quit" }).ToArray());

                foreach (string t in new[] { "OINV", "ORIN", "ODPI", "ORDN" })
                    Assert.Contains("STATUS Warning: CALLAZA_m_LoadForm_01(" + t + ")/", o);   // the dialog built from each header table
                Assert.DoesNotContain("ERROR", o);                                                // FISKAL enabled on the request too (DP fields shown)
                // With nothing typed into the dialog, the whole 4.00 total (1.80 + 2.20 from the
                // fixture lines) goes to cash. F_2 to F_8 are the Payment Means windows of forms
                // 1, 3, 5 and 7.
                foreach (string pm in new[] { "F_2 cash=4 card=0", "F_4 cash=4 card=0", "F_6 cash=4 card=0", "F_8 cash=4 card=0" })
                    Assert.Contains("PAYMENT MEANS " + pm + " account=261000 number=", o);
                // This is the question about the empty drawer during the return's payout, answered
                // "1" by the return's first answer.
                Assert.Contains("MESSAGE: CALLAZA_m_TestHotovost_02", o);
                // The return's 4.00 minus the 2.50 typed as card leaves 1.50 in cash. The card
                // number typed in the dialog reaches Payment Means unchanged.
                Assert.Contains("PAYMENT MEANS F_10 cash=1.50 card=2.5 account=261000 number=4111222233334444", o);
                // There is one allocation error per saved document, so each of the five saves
                // reached allocation.
                Assert.Equal(5, Count(o, "Could not find stored procedure 'sp_CALLAZA_RP_AllocatePOPRG'"));
                // The invoice with payment (60090) and the reserve invoice (60091) both land in
                // OINV, hence two rows there and one row in each other table.
                foreach (var t in new[] { Tuple.Create("OINV", 2), Tuple.Create("ORIN", 1), Tuple.Create("ODPI", 1), Tuple.Create("ORDN", 1) })
                {
                    var rows = Company.Query(p.CompanyFile, "SELECT DocTotal, U_CALLAZA_REF FROM " + t.Item1);
                    Assert.Equal(t.Item2, rows.Count);
                    foreach (var r in rows)
                    {
                        Assert.Equal(4.0, Convert.ToDouble(r["DocTotal"]));
                        Assert.StartsWith("1:", r["U_CALLAZA_REF"].ToString());
                    }
                }
                // Even with five documents saved, [@CALLAZA_POPRG] holds no row after the run.
                Assert.Empty(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPRG]"));
            }
        }

        [Fact]
        public void DisplayButtonCoinCountIntoCashAndFiskalOnSavedDocumentWithOrWithoutReceipt()
        {
            using (var p = new AddOnProcess())
            {
                TakenOver(p);
                // U_CALLAZA_DSP1 supplies the display text that is later looked for in
                // display.txt.
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_PLMI='Y', U_CALLAZA_DSP1='Vitajte'");
                // The invoice gets two lines, then CALLAZA_BFMD and FISKAL are pressed. In the
                // dialog, CALLAZA_NCASH opens the count form FDGET_2, which is filled with 1 and 2
                // pieces and confirmed. The dialog is then confirmed with 3, and the box that
                // follows is answered empty. Finally FISKAL is pressed again on the saved invoice,
                // and the open forms are listed.
                string o = p.Run("kasa1", "open 133", "set F_1 4 C0001", "cell F_1 38 1 1 I001", "cell F_1 38 1 2 I002",
                    "press F_1 CALLAZA_BFMD", "press F_1 FISKAL",
                    "press CALLAZA_FDPRGM0_1 CALLAZA_NCASH", "set CALLAZA_FDGET_2 CALLAZA_EP410P 1", "set CALLAZA_FDGET_2 CALLAZA_EP407P 2",
                    "press CALLAZA_FDGET_2 1", "show CALLAZA_FDPRGM0_1", "press CALLAZA_FDPRGM0_1 3", "",
                    "press F_1 FISKAL", "forms", "quit");
                Assert.Contains("Vitajte", File.ReadAllText(Path.Combine(p.FiscalFolder, "display.txt")));
                Assert.Contains("FORM OPENED CALLAZA_FDGET_2 CALLAZA_FDGET", o);
                Assert.Contains("ITEM CALLAZA_ECASH EDIT = 12", o);                              // 1 x 10 + 2 x 1 counted
                Assert.Contains("PAYMENT MEANS F_2 cash=4 card=0", o);
                Assert.Contains("Could not find stored procedure 'sp_CALLAZA_RP_AllocatePOPRG'", o);
                // the saved, unpaid invoice without a receipt: FISKAL opens the dialog for it
                Assert.Contains("STATUS Warning: CALLAZA_m_LoadForm_01(OINV)1/1", o);
                Assert.Contains("FORM OPENED CALLAZA_FDPRGM0_3 CALLAZA_FDPRGM0", o);

                // the next invoice (number 2 of series 1) with a receipt in the register: FISKAL on it once saved offers its receipt
                Assert.Equal("1 1", string.Join(" ", Company.Query(p.CompanyFile, "SELECT DocNum, Series FROM OINV").Single().Values));
                Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_POPRG] (Code,Name,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_SDBA,U_CALLAZA_INVN,U_CALLAZA_SER,U_CALLAZA_SUMC) " +
                    "VALUES ('00000007','00000007',7,1,'OINV','2',1,1.8)");
                // The second run saves one more invoice and presses FISKAL on it. The answer "2"
                // picks the second button of the question, and the receipt form is then shown.
                o = p.Run("kasa1", "open 133", "set F_1 4 C0001", "cell F_1 38 1 1 I001", "press F_1 FISKAL", "press CALLAZA_FDPRGM0_1 3", "",
                    "press F_1 FISKAL", "2", "show CALLAZA_FDPRG_2", "quit");
                Assert.Contains("MESSAGE: Doklad je už v pokladnici. Zobraziť jeho pokladničné doklady? [1:&Nie 2:&Zobraziť doklady]", o);
                // The receipt form shows receipt 7 from the inserted row, read-only.
                Assert.Contains("ITEM CALLAZA_EOPRG EDIT (disabled) = 7", o);
            }
        }
    }
}
