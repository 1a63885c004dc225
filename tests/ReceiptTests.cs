// Receipt list and detail: FVPRG filter -> FZPRG list with sums -> FDPRG detail, copy, storno.
using Xunit;

namespace CALLAZA.Tests
{
    /// <summary>
    /// Every test starts from Prepare's three receipts on register 1, taken over by kasa1. It then
    /// drives kasa1 through the receipt list, the detail and the storno screens.
    /// </summary>
    public class ReceiptTests
    {
        static AddOnProcess Prepare()
        {
            var p = new AddOnProcess();
            RegisterFixture.TakenOver(p);
            string today = ReceiptFixture.Today, old = System.DateTime.Today.AddDays(-3).ToString("yyyyMMdd");
            // The Line call below assumes this device-printed receipt got number 1.
            ReceiptFixture.Printed(p, 12.3m, false);                   // receipt 1 on the device, so that a copy can be printed
            ReceiptFixture.Line(p, 1, 1, "Tovar A", 2m, 5m);
            // Receipt 2 is 24.6 with 4.6 VAT, paid 4.6 in cash and 20 by card, and is already
            // cancelled (Y).
            ReceiptFixture.Receipt(p, 2, today, 24.6m, 4.6m, 4.6m, 20m, "Y", "");
            ReceiptFixture.Line(p, 2, 1, "Tovar B", 4m, 5m);
            // Receipt 3 is dated three days back, so today's filter leaves it out.
            ReceiptFixture.Receipt(p, 3, old, 100m, 0m, 100m, 0m, "N", "");
            return p;
        }

        [Fact]
        public void BrowseFiltersTodaysReceiptsWithSumsOpensDetailAndLineViewAndPrintsCountedCopy()
        {
            using (var p = Prepare())
            {
                // Script order: filter, show the list, open row 1 and show its detail. Press 7 for
                // a copy and dismiss with "". Show the detail again, then open its first line as
                // FDRIA_4.
                string output = p.Run("kasa1", "menu CALLAZA_RP_Doklady", "", "press CALLAZA_FVPRG_1 3", "show CALLAZA_FZPRG_2",
                    "dblclick CALLAZA_FZPRG_2 CALLAZA_MOPRG Col0 1", "show CALLAZA_FDPRG_3", "press CALLAZA_FDPRG_3 7", "", "show CALLAZA_FDPRG_3",
                    "dblclick CALLAZA_FDPRG_3 CALLAZA_MPRG1 Col0 1", "show CALLAZA_FDRIA_4", "quit");

                Assert.Contains("ITEM CALLAZA_MOPRG MATRIX = 2 rows", output);   // receipt 3 is outside today's dates
                // The sums cover receipts 1 and 2, including the cancelled one. Sum: 12.3 + 24.6 =
                // 36.9. VAT: 2.3 + 4.6 = 6.9. Cash: 12.3 + 4.6 = 16.9. Card: 0 + 20 = 20.
                Assert.Contains("ITEM CALLAZA_ESUM EDIT (disabled) = 36.9", output);
                Assert.Contains("ITEM CALLAZA_ESUMD EDIT (disabled) = 6.9", output);
                Assert.Contains("ITEM CALLAZA_ESUMH EDIT (disabled) = 16.9", output);
                Assert.Contains("ITEM CALLAZA_ESUMK EDIT (disabled) = 20", output);
                Assert.Contains("FORM OPENED CALLAZA_FDPRG_3", output);
                Assert.Contains("ITEM CALLAZA_EPRGN EDIT (disabled) = 1", output);
                Assert.Contains("ITEM CALLAZA_ESUMC EDIT (disabled) = 12.3", output);
                Assert.Contains("ITEM CALLAZA_LRVAT STATIC = 23%", output);
                // The values come from the fixture line: key 1 * 100 + 1 = 101, unit gross 5 *
                // 1.23 = 6.15, gross total 2 * 6.15 = 12.3, net 2 * 5 = 10.
                Assert.Contains("ROW CALLAZA_MPRG1 1: Col0=101 | Col1=Tovar A | Col2=2 | Col3=6.15 | Col4=12.3 | Col5=10 | Col6=23 | Col7=604000", output);
                Assert.DoesNotContain("ITEM 8 BUTTON = Tlač na FM", output);             // printed by the device: no late print
                string line = output.Substring(output.IndexOf("FORM CALLAZA_FDRIA_4 CALLAZA_FDRIA Riadok bločku"));
                Assert.Contains("ITEM CALLAZA_EPRG1 EDIT (disabled) = 101", line);
                Assert.Contains("ITEM CALLAZA_EDSCR EDIT (disabled) = Tovar A", line);
                Assert.Contains("ITEM CALLAZA_ECOPY EDIT (disabled) = 1", output);

                string paper = RegisterFixture.Paper(p), uid = (string)Company.Query(p.CompanyFile, "SELECT U_CALLAZA_UID FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=1")[0]["U_CALLAZA_UID"];
                // The CRLF in the search string pins the copy heading to a whole line.
                int copy = paper.IndexOf("KÓPIA DOKLADU\r\n");
                Assert.True(copy > 0, paper);                                     // after the receipt itself
                Assert.Contains("POKLADNIČNÝ DOKLAD", paper.Substring(copy));
                Assert.Contains("Doklad č. 1 ", paper.Substring(copy));
                Assert.Contains("UID: " + uid, paper.Substring(copy));
                // One copy raises the stored counter to 1.
                Assert.Equal(1, Company.Query(p.CompanyFile, "SELECT U_CALLAZA_COPY FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=1")[0]["U_CALLAZA_COPY"]);
            }
        }

        [Fact]
        public void CancelledOnlyFilterListsOnlyTheCancelledReceipt()
        {
            using (var p = Prepare())
            {
                // HCANC is pressed before the filter runs. The only row listed is receipt 2, and
                // the sum shown is its own.
                string output = p.Run("kasa1", "menu CALLAZA_RP_Doklady", "", "press CALLAZA_FVPRG_1 CALLAZA_HCANC", "press CALLAZA_FVPRG_1 3",
                    "show CALLAZA_FZPRG_2", "quit");

                Assert.Contains("ITEM CALLAZA_MOPRG MATRIX = 1 rows", output);
                Assert.Contains("ROW CALLAZA_MOPRG 1: Col0=2 ", output);
                Assert.Contains("ITEM CALLAZA_ESUM EDIT (disabled) = 24.6", output);
            }
        }

        [Fact]
        public void StornoRefusesCancelledReceiptAndStopsAtNumberAllocationForOpenOne()
        {
            using (var p = Prepare())
            {
                // Receipt 2 is already cancelled and is refused at once. Receipt 1 is confirmed
                // with "1" and goes on to number allocation, and the final "" dismisses the error
                // message.
                string output = p.Run("kasa1", "menu CALLAZA_RP_Storno", "", "press CALLAZA_FVPRG_1 3",
                    "dblclick CALLAZA_FZPRG_2 CALLAZA_MOPRG Col0 2", "press CALLAZA_FDPRG_3 5", "press CALLAZA_FDGET_4 1", "",
                    "press CALLAZA_FVPRG_1 3", "dblclick CALLAZA_FZPRG_5 CALLAZA_MOPRG Col0 1", "press CALLAZA_FDPRG_6 5", "press CALLAZA_FDGET_7 1", "1", "",
                    "quit");

                Assert.Contains("FORM CLOSED CALLAZA_FZPRG_2", output);   // the storno list closes when the receipt opens
                Assert.Contains("MESSAGE: Pokladničný doklad č. 2 už bol raz stornovaný.", output);
                Assert.Contains("stornovaný pokladničný doklad č. 1 [1:&Áno 2:&Nie]", output);
                Assert.Contains("MESSAGE: CALLAZA_m_AllocateRecords_01", output);
                // The allocation call fails with this database error, and the storno stops there.
                Assert.Contains("Could not find stored procedure 'sp_CALLAZA_RP_AllocatePOPRG'.", output);
                // Receipt 1 stays N and no storno row is added, so there are still three rows.
                Assert.Equal("N", Company.Query(p.CompanyFile, "SELECT U_CALLAZA_CANC FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=1")[0]["U_CALLAZA_CANC"]);
                Assert.Equal(3, Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPRG]").Count);
            }
        }
    }
}
