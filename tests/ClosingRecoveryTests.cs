using System.IO;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using CALLAZA.FiskalnyModul.Easypos;
using Xunit;

namespace CALLAZA.Tests
{
    // Daily closing beyond its main path: the cash withdrawal offered before a full closing (FDVV from FDDUM), the
    // closing's values typed by hand when the device's answer is lost (FDGET pane 6), the later posting of a closing's
    // differences (FDDU "BZAUC"), the recovery of a closing the database lacks (FZDU "BZU", EasyPos 2010 only, panes
    // 7-8). Register 1 is taken over by kasa1 (RegisterFixture.TakenOver); receipts are printed on the device stand-in and
    // stored as the sale stores them (ReceiptFixture.Printed).
    public class ClosingRecoveryTests
    {
        static readonly string Today = ReceiptFixture.Today;

        static AddOnProcess WithReceipts()
        {
            var p = new AddOnProcess();
            RegisterFixture.TakenOver(p);
            ReceiptFixture.Printed(p, 10m, false);
            ReceiptFixture.Printed(p, 5.5m, true);
            return p;
        }

        static int Seq(string output, params string[] parts)
        {
            int at = 0;
            foreach (string s in parts) { at = output.IndexOf(s, at, StringComparison.Ordinal); if (at < 0) return -1; at += s.Length; }
            return at;
        }

        [Fact]
        public void FullClosingOffersTheCashWithdrawalWhoseOkGoesOnToPrintTheClosingUpToAllocation()
        {
            using (var p = WithReceipts())
            {
                // OK in update mode only switches FDVV to OK mode (the host's button 1); the second OK withdraws and closes it
                string o = p.Run("kasa1", "menu CALLAZA_RP_DUUplna", "press CALLAZA_FDDUM_1 3", "show CALLAZA_FDVV_2",
                    "press CALLAZA_FDVV_2 1", "show CALLAZA_FDVV_2", "press CALLAZA_FDVV_2 1", "", "", "", "quit");
                Assert.Contains("ITEM CALLAZA_EHOT2 EDIT = 10.00", o);          // the cash of the drawer offered
                Assert.Contains("ITEM CALLAZA_EDISP EDIT (disabled) = 10.00", o);
                Assert.Contains("MODE fm_OK_MODE", o.Substring(o.LastIndexOf("FORM CALLAZA_FDVV_2")));
                Assert.True(Seq(o, "sp_CALLAZA_RP_AllocatePOPRG", "FORM CLOSED CALLAZA_FDVV_2", "sp_CALLAZA_RP_AllocatePODUZ",
                    "FORM CLOSED CALLAZA_FDDUM_1", "sp_CALLAZA_RP_AllocatePOPRG") > 0, o);   // withdrawal, closing, cash carried over
                Assert.Contains("DENNÁ UZÁVIERKA (Z)", RegisterFixture.Paper(p));
                Assert.Empty(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_PODUZ]"));
                Assert.Equal(2, Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPRG]").Count);
            }
        }

        [Fact]
        public void CashWithdrawalOfferedAfterTheDeviceDateChangedIsNotMadeByOk()
        {
            using (var p = WithReceipts())
            {
                // an open delivery asks whether to go on (SPAR 4); while the question waits, the device's day changes
                Company.Exec(p.CompanyFile, "INSERT INTO ODLN (DocEntry, DocNum, ObjType, DocStatus, DocDate, CardCode, DocTotal) VALUES (1, 501, '15', 'O', '" + Today + "', 'C0000', 10)");
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_SDBA='ODLN', U_CALLAZA_OINV=1");
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_SPAR=4");
                string state = Path.Combine(p.FiscalFolder, "state.xml");
                string o = p.Run("kasa1", new[] { "menu CALLAZA_RP_DUUplna", "press CALLAZA_FDDUM_1 3" }, "CALLAZA_m_KontrolaPredDU_08",
                    () => File.WriteAllText(state, File.ReadAllText(state).Replace("<ClockOffset>0</ClockOffset>", "<ClockOffset>172800</ClockOffset>")),
                    "1", "", "show CALLAZA_FDVV_2", "press CALLAZA_FDVV_2 1", "", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_CompareDates_01", o);
                Assert.Contains("MODE fm_OK_MODE", o.Substring(o.LastIndexOf("FORM CALLAZA_FDVV_2")));
                Assert.DoesNotContain("sp_CALLAZA_RP_AllocatePOPRG", o);      // no withdrawal without the date check
            }
        }

        [Fact]
        public void LostClosingAnswerOffersTheValuesInFdgetPane6AndItsOkStoresThemUpToAllocation()
        {
            using (var p = WithReceipts())
            {
                // once started, every device command fails
                string o = p.Run("kasa1", new[] { "menus" }, "MENU 43520", () => RegisterFixture.SetDevice(p, "error", "3"),
                    "menu CALLAZA_RP_DUPriebezna", "press CALLAZA_FDDUM_1 3", "", "show CALLAZA_FDBLK_2", "2",   // "no": nothing to type
                    "menu CALLAZA_RP_DUPriebezna", "press CALLAZA_FDDUM_3 3", "", "1", "show CALLAZA_FDGET_5",
                    "set CALLAZA_FDGET_5 CALLAZA_EP608 15.5", "press CALLAZA_FDGET_5 1", "", "quit");
                Assert.Contains("MESSAGE: Chyba 3:", o);
                Assert.True(Seq(o, "FORM OPENED CALLAZA_FDBLK_2", "MESSAGE: CALLAZA_m_DisplayLastRecordFM_01", "FORM CLOSED CALLAZA_FDDUM_1", "FORM OPENED CALLAZA_FDDUM_3") > 0, o);
                // behind the question FDBLK shows the last document the device printed (EASYPOS.LDX beside the exe)
                string ldx = File.ReadAllText(Path.Combine(Path.GetDirectoryName(AddOnProcess.ExePath), "EASYPOS.LDX"));
                Assert.Contains("ITEM CALLAZA_T EXTEDIT", o);
                string line = ldx.Split('\n').Select(l => l.Trim()).First(l => l.Length > 0 && l.All(c => c < 128));
                Assert.Contains(line, o.Substring(o.IndexOf("ITEM CALLAZA_T EXTEDIT")));
                Assert.DoesNotContain("FORM OPENED CALLAZA_FDGET_2", o);
                string get = o.Substring(o.IndexOf("FORM CALLAZA_FDGET_5"));
                Assert.Contains("MODE fm_OK_MODE PANE 6", get);
                Assert.Contains("ITEM CALLAZA_EP603 EDIT = 15.50", get);           // the device's day turnover before the closing
                Assert.Contains("ITEM CALLAZA_EP610 EDIT = 12.60", get);           // base and VAT of 23 %
                Assert.Contains("ITEM CALLAZA_EP611 EDIT = 2.90", get);
                Assert.Contains("ITEM CALLAZA_EP620 EDIT = 0", get);
                Assert.True(Seq(get, "sp_CALLAZA_RP_AllocatePODUZ", "FORM CLOSED CALLAZA_FDGET_5") > 0, o);
                Assert.DoesNotContain("UZÁVIERKA (X)", RegisterFixture.Paper(p));
                Assert.Empty(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_PODUZ]"));
            }
        }

        [Fact]
        public void ClosingDifferencesArePostedLaterAsJournalEntryUnlessSettingNzrBarsIt()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.TakenOver(p);
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_NZR='N'");   // the fixture's settings bar the posting (NZR Y)
                // two unposted full closings with differences: sum = base + VAT (rate 1)
                ClosingFixture.ClosingRow(p, 1, 1, Today, false, 15.5m, 0);
                ClosingFixture.ClosingRow(p, 2, 2, Today, false, 15.5m, 0);
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_PODUZ] SET U_CALLAZA_RDDU=0.05, U_CALLAZA_RZDU0=0, U_CALLAZA_RZDU1=0.04, U_CALLAZA_RZDU2=0, U_CALLAZA_RZDU3=0, " +
                    "U_CALLAZA_RZDU4=0, U_CALLAZA_RZDU5=0, U_CALLAZA_RVDU=0.01, U_CALLAZA_RVDU2=0, U_CALLAZA_RVDU3=0, U_CALLAZA_RVDU4=0, U_CALLAZA_RVDU5=0, U_CALLAZA_UPGR=70");
                string o = p.Run("kasa1", "menu CALLAZA_RP_DUPrehlad", "press CALLAZA_FVDU_1 3", "dblclick CALLAZA_FZDU_2 CALLAZA_MODUZ Col0 1",
                    "press CALLAZA_FDDU_3 CALLAZA_BZAUC", "", "show CALLAZA_FDDU_3", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE_01", o);
                Assert.Contains("ITEM CALLAZA_EODUZ EDIT (disabled) = 2", o);
                Assert.Contains("ITEM CALLAZA_EZAUC EDIT (disabled) = Y", o);
                Assert.Contains("ITEM CALLAZA_BZAUC BUTTON (disabled)", o);
                var je = Company.Query(p.CompanyFile, "SELECT Account, Debit, Credit, VatGroup FROM JDT1 ORDER BY Line_ID");
                Assert.Equal(new[] { "261000 0.05 0", "648000 0 0.04", "343120 0 0.01" },
                    je.Select(r => r["Account"] + " " + Convert.ToDecimal(r["Debit"]).ToString("0.##", CultureInfo.InvariantCulture) + " " + Convert.ToDecimal(r["Credit"]).ToString("0.##", CultureInfo.InvariantCulture)));
                Assert.Equal("V2", je[2]["VatGroup"]);
                var row = Company.Query(p.CompanyFile, "SELECT U_CALLAZA_ZAUC, U_CALLAZA_RVAT, U_CALLAZA_DPD FROM [@CALLAZA_PODUZ] WHERE Code='2'").Single();   // the list shows the newest first
                Assert.Equal("Y", row["U_CALLAZA_ZAUC"]);
                Assert.Equal(Convert.ToDouble(Company.Query(p.CompanyFile, "SELECT TransId FROM OJDT").Single()["TransId"]), Convert.ToDouble(row["U_CALLAZA_RVAT"]));

                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_NZR='Y'");
                o = p.Run("kasa1", "menu CALLAZA_RP_DUPrehlad", "press CALLAZA_FVDU_1 3", "dblclick CALLAZA_FZDU_2 CALLAZA_MODUZ Col0 2", "show CALLAZA_FDDU_3", "quit");
                Assert.Contains("ITEM CALLAZA_EODUZ EDIT (disabled) = 1", o);
                Assert.Contains("ITEM CALLAZA_BZAUC BUTTON (disabled)", o);
            }
        }

        [Fact]
        public void EasyPos2010RecoversAMissingClosingThroughFdgetPanes7And8UpToAllocation()
        {
            using (var p = WithReceipts())
            {
                RegisterFixture.SetDevice(p, "version", "20100");                // an EasyPos 2010 device: FZDU shows "BZU"; the start re-reads the register record ("", "")
                Environment.SetEnvironmentVariable("CALLAZA_FM_DIR", p.FiscalFolder);   // full closing 1 over the two receipts, not in the database
                Hashtable post = new Hashtable(), result = new Hashtable();
                new CALLAZA_EasyPos2010().TlacUzavierkaFM("", "DZ", ref post, ref result, "");
                string o = p.Run("kasa1", "", "", "menu CALLAZA_RP_DUPrehlad", "press CALLAZA_FVDU_1 3", "show CALLAZA_FZDU_2",
                    "press CALLAZA_FZDU_2 CALLAZA_BZU", "show CALLAZA_FDGET_3", "set CALLAZA_FDGET_3 CALLAZA_EP701 1", "press CALLAZA_FDGET_3 1",
                    "show CALLAZA_FDGET_4", "set CALLAZA_FDGET_4 CALLAZA_EP802 " + Today, "set CALLAZA_FDGET_4 CALLAZA_EP803 18", "press CALLAZA_FDGET_4 1", "",
                    "press CALLAZA_FZDU_2 CALLAZA_BZU", "set CALLAZA_FDGET_5 CALLAZA_EP701 9", "press CALLAZA_FDGET_5 1", "", "quit");
                Assert.Contains("ITEM CALLAZA_BZU BUTTON = ", o);
                Assert.Contains("MODE fm_OK_MODE PANE 7", o);                     // number of the missing closing
                string get = o.Substring(o.IndexOf("FORM CALLAZA_FDGET_4"));
                Assert.Contains("MODE fm_OK_MODE PANE 8", get);                   // its values read from the device, date and time typed
                Assert.Contains("ITEM CALLAZA_EP801 EDIT (disabled) = 1", get);
                Assert.Contains("ITEM CALLAZA_EP806 EDIT (disabled) = 2", get);       // its receipts and sales
                Assert.Contains("ITEM CALLAZA_EP807 EDIT (disabled) = 15.50", get);
                Assert.True(Seq(get, "FORM CLOSED CALLAZA_FDGET_4", "sp_CALLAZA_RP_AllocatePODUZ") > 0, o);
                Assert.Empty(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_PODUZ]"));
                Assert.Contains("MESSAGE: CALLAZA_m_ReadDZ_01", get);              // closing 9 was never made
            }
        }
    }
}
