/*
 * Each test builds its own AddOnProcess with register 1 taken over, runs a scripted session as
 * kasa1 through p.Run, and then checks three things: the run's transcript (forms, items,
 * messages), the device's printout read back by RegisterFixture.Paper, and the company's rows via
 * Company.Query. A daily closing that gets as far as number allocation ends with the allocation
 * error, so the closing table stays empty. The list tests therefore insert their closing rows with
 * ClosingFixture.ClosingRow. Every process is disposed by its using block, so no state carries
 * from one test to the next.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace CALLAZA.Tests
{
    // Daily closing (FDDUM) and its lists (FVDU -> FZDU -> FDDU); interval closing (FDMUM) and its lists (FVMU -> FZMU -> FDMU).
    // All start from register 1 taken over by kasa1 (RegisterFixture.TakenOver); receipts are printed on its device through
    // the device library and their rows inserted as the sale would store them. An interval closing on a register with
    // receipts asks first whether to go on ("1" = yes).
    public class ClosingTests
    {
        /// <summary>
        /// Error text the run prints when a closing reaches number allocation; counting it tells
        /// how many closings got that far.
        /// </summary>
        const string Allocation = "Could not find stored procedure 'sp_CALLAZA_RP_AllocatePODUZ'";
        static readonly string Today = ReceiptFixture.Today;

        /// <summary>
        /// One receipt is printed per sum, in the given order, so their numbers run 1..n; all of
        /// them share the payment kind bCard.
        /// </summary>
        static AddOnProcess WithReceipts(bool bCard, params decimal[] sums)
        {
            var p = new AddOnProcess();
            RegisterFixture.TakenOver(p);
            foreach (decimal sum in sums) ReceiptFixture.Printed(p, sum, bCard);
            return p;
        }

        [Fact]
        public void InterimAndFullDailyClosingPrintTheDevicesTotalsAndStopAtAllocation()
        {
            // Two card receipts: 10 + 5.5 = 15.50, which both the X and the Z printout must show.
            using (var p = WithReceipts(true, 10m, 5.5m))
            {
                string output = p.Run("kasa1", "menu CALLAZA_RP_DUPriebezna", "press CALLAZA_FDDUM_1 3", "",
                    "menu CALLAZA_RP_DUUplna", "press CALLAZA_FDDUM_2 3", "", "quit");
                string paper = RegisterFixture.Paper(p);
                // The X closing runs first, so its text must lie before the Z text; the turnover
                // is searched only between the two headings.
                int x = paper.IndexOf("PRIEBEŽNÁ UZÁVIERKA (X)"), z = paper.IndexOf("DENNÁ UZÁVIERKA (Z)");
                Assert.True(x > 0 && z > x, output + paper);
                Assert.Matches(@"Obrat dňa:\s+15\.50", paper.Substring(x, z - x));
                Assert.Matches(@"Karta\s+15\.50", paper.Substring(z));
                Assert.Contains("Uzávierka č. 1", paper.Substring(z));
                // Both the interim and the full closing reach allocation, giving exactly two
                // matches.
                Assert.Equal(2, Regex.Matches(output, Regex.Escape(Allocation)).Count);
                Assert.Empty(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_PODUZ]"));
            }
        }

        [Fact]
        public void UnpostedReceiptStopsTheFullClosingAndIsListed()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.TakenOver(p);
                // Going by the test's name, the last argument stores the receipt as not yet
                // posted; the full closing lists it in FZPRG instead of printing.
                ReceiptFixture.Printed(p, 10m, true, false);
                string output = p.Run("kasa1", "menu CALLAZA_RP_DUUplna", "press CALLAZA_FDDUM_1 3", "show CALLAZA_FZPRG_2", "quit");
                Assert.Contains("FORM OPENED CALLAZA_FZPRG_2", output);
                Assert.DoesNotContain("DENNÁ UZÁVIERKA", RegisterFixture.Paper(p));
            }
        }

        // a cash receipt printed on the device whose row was never stored: the drawer's cash differs, the full closing stops
        [Fact]
        public void CashOnTheDeviceOtherThanInTheDatabaseBlocksTheFullClosing()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.TakenOver(p);
                string uid;
                // Only the device gets this receipt; uid is not used afterwards.
                RegisterFixture.PrintReceipt(p, 10m, false, out uid);
                string output = p.Run("kasa1", "menu CALLAZA_RP_DUUplna", "press CALLAZA_FDDUM_1 3", "", "quit");
                Assert.Contains("CALLAZA_m_KontrolaPredDU_04", output);
                // Database cash 0 against device cash 10, as the check prints them.
                Assert.Contains("0.000000   10.000000", output);
                Assert.DoesNotContain("FORM OPENED CALLAZA_FDVV", output);
            }
        }

        [Fact]
        public void OpenDeliveryBlocksTheFullClosingUnlessSettingSpar4LetsTheUserGoOn()
        {
            // Each setting gets a fresh process: with SPAR 0 the open delivery ends the closing
            // (_09), with SPAR 4 the "1" answer goes on (_08) and the Z closing prints.
            foreach (int spar in new[] { 0, 4 })
                using (var p = WithReceipts(true, 10m))
                {
                    // An open delivery numbered 501 dated today; the receipt row is pointed at it
                    // through SDBA/OINV so the pre-closing check finds it and names 501.
                    Company.Exec(p.CompanyFile, "INSERT INTO ODLN (DocEntry, DocNum, ObjType, DocStatus, DocDate, CardCode, DocTotal) VALUES (1, 501, '15', 'O', '" + Today + "', 'C0000', 10)");
                    Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_SDBA='ODLN', U_CALLAZA_OINV=1");
                    Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_SPAR=" + spar);
                    string output = p.Run("kasa1", "menu CALLAZA_RP_DUUplna", "press CALLAZA_FDDUM_1 3", "1", "", "quit");
                    Assert.Contains("CALLAZA_m_KontrolaPredDU_02", output);
                    Assert.Contains("501", output);
                    Assert.Contains(spar == 4 ? "CALLAZA_m_KontrolaPredDU_08" : "CALLAZA_m_KontrolaPredDU_09", output);
                    Assert.Equal(spar == 4, RegisterFixture.Paper(p).Contains("DENNÁ UZÁVIERKA (Z)"));
                }
        }

        [Fact]
        public void ClosingsAreListedByTheFilterCopiedOnTheDeviceAndShownWithLinks()
        {
            using (var p = WithReceipts(true, 10m))
            {
                // Closing 1 must really exist on the device so its copy can be printed; the rows
                // are inserted after it: 1 full, 2 interim (number 0), 3 full with an old date.
                p.Run("kasa1", "menu CALLAZA_RP_DUUplna", "press CALLAZA_FDDUM_1 3", "", "quit");   // closing 1 on the device
                ClosingFixture.ClosingRow(p, 1, 1, Today, false, 10m, 0);
                ClosingFixture.ClosingRow(p, 2, 0, Today, true, 4m, 0);
                ClosingFixture.ClosingRow(p, 3, 7, "20000105", false, 9m, 0);
                // Matrix row 2 is closing 1, since the newest is listed first; BC prints the copy,
                // and HPRED switches the filter to interim closings.
                string output = p.Run("kasa1", "menu CALLAZA_RP_DUPrehlad", "press CALLAZA_FVDU_1 3", "show CALLAZA_FZDU_2",
                    "dblclick CALLAZA_FZDU_2 CALLAZA_MODUZ Col0 2", "show CALLAZA_FDDU_3", "close CALLAZA_FDDU_3",
                    "press CALLAZA_FZDU_2 CALLAZA_BC", "close CALLAZA_FZDU_2",
                    "press CALLAZA_FVDU_1 CALLAZA_HPRED", "press CALLAZA_FVDU_1 3", "show CALLAZA_FZDU_4", "quit");
                // Only the full closings 1 and 3 are listed; the interim one appears only after
                // the switch.
                Assert.Contains("CALLAZA_MODUZ MATRIX = 2 rows", output);
                Assert.Contains("ROW CALLAZA_MODUZ 2: Col0=1 | Col1=" + Today + " | Col2=1 | Col3=1", output);
                Assert.Contains("ITEM CALLAZA_ENUZ EDIT (disabled) = 1", output);
                Assert.Contains("ITEM CALLAZA_NOPKL LINK", output);
                Assert.Contains("ITEM CALLAZA_NOMUZ LINK", output);
                string paper = RegisterFixture.Paper(p);
                Assert.Contains("KÓPIA UZÁVIERKY", paper);
                Assert.Contains("Uzávierka č. 1", paper.Substring(paper.IndexOf("KÓPIA UZÁVIERKY")));
                string interim = output.Substring(output.IndexOf("FORM CALLAZA_FZDU_4"));
                Assert.Contains("CALLAZA_MODUZ MATRIX = 1 rows", interim);
                Assert.Contains("Col0=2 ", interim);
            }
        }

        [Fact]
        public void IntervalClosingsByDatesAndByNumbersPrintTheTotalsOfTheDevicesReceiptsInRange()
        {
            // Three cash receipts, 10, 5.5 and 2: by today's date all three (17.50); by numbers 2
            // to 3 only 5.5 + 2 = 7.50.
            using (var p = WithReceipts(false, 10m, 5.5m, 2m))
            {
                // OMI switches the form from the date range to document numbers.
                string output = p.Run("kasa1", "menu CALLAZA_RP_MUTlac",
                    "set CALLAZA_FDMUM_1 CALLAZA_EDAT1 " + Today, "set CALLAZA_FDMUM_1 CALLAZA_EDAT2 " + Today, "press CALLAZA_FDMUM_1 3", "1",
                    "menu CALLAZA_RP_MUTlac", "press CALLAZA_FDMUM_2 CALLAZA_OMI",
                    "set CALLAZA_FDMUM_2 CALLAZA_EDOK1 2", "set CALLAZA_FDMUM_2 CALLAZA_EDOK2 3", "press CALLAZA_FDMUM_2 3", "1", "quit");
                string paper = RegisterFixture.Paper(p);
                // The date-range closing prints first, so its section is the text up to the
                // numbers heading.
                int d = paper.IndexOf("INTERVALOVÁ UZÁVIERKA - " + DateTime.Now.ToString("dd.MM.yyyy")), n = paper.IndexOf("INTERVALOVÁ UZÁVIERKA - doklady 2 až 3");
                Assert.True(d > 0 && n > d, output + paper);
                Assert.Contains("Počet dokladov: 3", paper.Substring(d, n - d));
                Assert.Contains("SPOLU: 17.50", paper.Substring(d, n - d));
                Assert.Contains("Počet dokladov: 2", paper.Substring(n));
                Assert.Contains("SPOLU: 7.50", paper.Substring(n));
            }
        }

        [Fact]
        public void IntervalClosingRefusesAReversedOrEmptyRange()
        {
            using (var p = WithReceipts(false, 10m))
            {
                string yesterday = DateTime.Now.AddDays(-1).ToString("yyyyMMdd");
                // Three refused attempts follow: dates from today back to yesterday, numbers 3 to
                // 1, and an empty first number; each is answered with one refusal message.
                string output = p.Run("kasa1", "menu CALLAZA_RP_MUTlac",
                    "set CALLAZA_FDMUM_1 CALLAZA_EDAT1 " + Today, "set CALLAZA_FDMUM_1 CALLAZA_EDAT2 " + yesterday, "press CALLAZA_FDMUM_1 3", "1", "",
                    "press CALLAZA_FDMUM_1 CALLAZA_OMI", "set CALLAZA_FDMUM_1 CALLAZA_EDOK1 3", "set CALLAZA_FDMUM_1 CALLAZA_EDOK2 1", "press CALLAZA_FDMUM_1 3", "1", "",
                    "set CALLAZA_FDMUM_1 CALLAZA_EDOK1 ", "press CALLAZA_FDMUM_1 3", "1", "", "quit");
                Assert.Equal(3, Regex.Matches(output, "MESSAGE: CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE_01").Count);
                Assert.DoesNotContain("INTERVALOVÁ", RegisterFixture.Paper(p));
            }
        }

        [Fact]
        public void IntervalClosingsAreListedAndTheDetailLinksToTheRegister()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.TakenOver(p);
                // Closings 1 and 2 carry interval closing 7 and closing 3 carries 0, so the list
                // shows the single interval closing 7 with 2 closings summing to 10 + 5.5 = 15.5.
                ClosingFixture.ClosingRow(p, 1, 1, Today, false, 10m, 7);
                ClosingFixture.ClosingRow(p, 2, 2, Today, false, 5.5m, 7);
                ClosingFixture.ClosingRow(p, 3, 3, Today, false, 3m, 0);
                // NOPKL on the detail opens the register form; ECISMU 2 then filters the list by
                // closing 2.
                string output = p.Run("kasa1", "menu CALLAZA_RP_MUPrehlad", "press CALLAZA_FVMU_1 3", "show CALLAZA_FZMU_2",
                    "dblclick CALLAZA_FZMU_2 CALLAZA_MOMUZ Col0 1", "show CALLAZA_FDMU_3", "press CALLAZA_FDMU_3 CALLAZA_NOPKL",
                    "set CALLAZA_FVMU_1 CALLAZA_ECISMU 2", "press CALLAZA_FVMU_1 3", "show CALLAZA_FZMU_5", "quit");
                Assert.Contains("CALLAZA_MOMUZ MATRIX = 1 rows", output);
                Assert.Contains("ROW CALLAZA_MOMUZ 1: Col0=7 | Col1=1", output);
                Assert.Contains("ITEM CALLAZA_EPOCET EDIT (disabled) = 2", output);
                Assert.Contains("ITEM CALLAZA_EDSF EDIT (disabled) = 15.5", output);
                Assert.Contains("FORM OPENED CALLAZA_FDREGPO_4", output);
                Assert.Contains("Col4=1 | Col5=2 | Col6=2 | Col7=15.5", output.Substring(output.IndexOf("FORM CALLAZA_FZMU_5")));   // closing 2 lists its interval closing whole
            }
        }
    }
}
