/*
 * xUnit tests that each start the add-on in its own process and temporary company folder through
 * AddOnProcess. Fixtures prepare the database first, then a script of host-console command lines
 * drives the add-on. Each test checks the printed output, rows read back from the company file and
 * files under the fiscal folder. Every script goes through the local Run, so it runs as kasa1 and
 * ends with quit. Menu listings are compared by splitting the output on MENU 43520: index 0 is the
 * text before the first listing, and each later piece holds one listing in the order of the menus
 * commands.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace CALLAZA.Tests
{
    public class CashTests
    {
        /// <summary>
        /// Appends quit as the last console line so the add-on is told to end after the script. The
        /// user kasa1 is what the handover test later expects in U_CALLAZA_USP and U_CALLAZA_USO.
        /// </summary>
        static string Run(AddOnProcess p, params string[] lines)
        {
            return p.Run("kasa1", lines.Concat(new[] { "quit" }).ToArray());
        }

        [Fact]
        public void CompanyChangeDropsTheExtendedMenuOfTheTakenOverRegisterAndLoadsItBack()
        {
            using (var p = new AddOnProcess())
            using (var other = new AddOnProcess())
            {
                // p gets a register that is already taken over, while other only gets a database
                // of its own with no takeover, so switching between the two company files shows
                // whether the extended menu follows the company.
                RegisterFixture.TakenOver(p);
                Company.WithDatabase(other);
                // Three listings: after the language change, after moving to the other company,
                // and after moving back to the first one.
                string o = Run(p, "language EN", "menus", "company " + other.CompanyFile, "menus", "company " + p.CompanyFile, "menus");
                string[] menus = o.Split(new[] { "MENU 43520" }, StringSplitOptions.None);
                Assert.Contains("CALLAZA_RP_Vklad", menus[1]);                   // kept by the language change
                Assert.DoesNotContain("CALLAZA_RP_Vklad", menus[2]);             // no register taken over in the other company
                Assert.Contains("CALLAZA_RP_Vklad", menus[3]);
            }
        }

        [Fact]
        public void TakeoverWithCoinCountPrintsSlipAndLoadsExtendedMenuHandoverComputesDifferenceAndRemovesIt()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Configured(p);
                ReceiptFixture.Receipt(p, 1, ReceiptFixture.Today, 12.10m, 2.26m, 12.10m, 0, "N", "");
                // The 12.10 of this receipt is what U_CALLAZA_SPU must hold below and what the
                // expected cash at handover adds on top of the coin count.
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_TIME=2359");   // a cash receipt after the takeover
                // The takeover opens the coin count form from CALLAZA_NVST, fills two coin lines,
                // confirms it twice and takes over with button 3. A second takeover is tried after
                // the next menus listing, then the handover enters 104.5 as the counted cash and
                // confirms with button 4.
                string o = Run(p, "menus",
                    "menu CALLAZA_RP_Prevzatie", "press CALLAZA_FDSPR_1 CALLAZA_NVST",
                    "set CALLAZA_FDGET_2 CALLAZA_EP412P 2", "set CALLAZA_FDGET_2 CALLAZA_EP410P 1",
                    "press CALLAZA_FDGET_2 1", "press CALLAZA_FDGET_2 1", "show CALLAZA_FDSPR_1", "press CALLAZA_FDSPR_1 3", "",
                    "menus", "menu CALLAZA_RP_Prevzatie", "",
                    "menu CALLAZA_RP_Odovzdanie", "press CALLAZA_FDSPR_3 5", "set CALLAZA_FDSPR_3 CALLAZA_EVYS 104.5",
                    "show CALLAZA_FDSPR_3", "press CALLAZA_FDSPR_3 4", "", "menus");
                // Three menus commands give four pieces: menus[1] before the takeover, menus[2]
                // after it, and menus[3] after the handover.
                string[] menus = o.Split(new[] { "MENU 43520" }, StringSplitOptions.None);
                Assert.Equal(4, menus.Length);
                Assert.DoesNotContain("CALLAZA_RP_Vklad", menus[1]);
                Assert.Contains("CALLAZA_RP_Vklad", menus[2]);
                Assert.Contains("CALLAZA_RP_Odovzdanie", menus[2]);
                Assert.DoesNotContain("CALLAZA_RP_Odovzdanie", menus[3]);

                Assert.Contains("ITEM CALLAZA_EVST EDIT = 110", o);                 // coin count 2 x 50 + 1 x 10
                Assert.Contains("MESSAGE: Pokladnica číslo 1 bola úspešne prevzatá.", o);
                Assert.Contains("MESSAGE: CALLAZA_m_HandleMenu_01", o);           // second takeover refused
                // Expected cash is the coin count plus the cash receipt, 110 + 12.10 = 122.1, and
                // the difference is counted minus expected, 104.5 - 122.1 = -17.6.
                Assert.Contains("ITEM CALLAZA_EPVYS EDIT (disabled) = 122.1", o);
                Assert.Contains("ITEM CALLAZA_EROZ EDIT (disabled) = -17.6", o);
                Assert.Contains("MESSAGE: Pokladnica bola úspešne odovzdaná.", o);

                // Single also proves that the takeover and the handover end up in one row and that
                // the refused second takeover added none.
                var row = Company.Query(p.CompanyFile, "SELECT * FROM [@CALLAZA_POHOT]").Single();
                Assert.Equal(1, Convert.ToInt32(row["U_CALLAZA_OPKL"]));
                Assert.Equal(110.0, Convert.ToDouble(row["U_CALLAZA_VST"]));
                Assert.Equal(104.5, Convert.ToDouble(row["U_CALLAZA_VYS"]));
                Assert.Equal(12.1, Convert.ToDouble(row["U_CALLAZA_SPU"]));
                Assert.Equal(122.1, Convert.ToDouble(row["U_CALLAZA_PVYS"]));
                Assert.Equal(-17.6, Convert.ToDouble(row["U_CALLAZA_ROZ"]));
                Assert.Equal("kasa1", row["U_CALLAZA_USP"]);
                Assert.Equal("kasa1", row["U_CALLAZA_USO"]);
                Assert.Equal("EUR", row["U_CALLAZA_LC"]);
                Assert.Equal(DateTime.Today, (DateTime)row["U_CALLAZA_DAOD"]);

                string paper = RegisterFixture.Paper(p);
                Assert.Contains("CALLAZA_m_UlozHotovost_01", paper);               // takeover slip with the coin count
                // The count line for the two 50 coins: 2 x 50 = 100.00 EUR.
                Assert.Contains("CALLAZA_m_MincovkaEUR_12  2     100.00 EUR", paper);
                Assert.Contains("CALLAZA_m_UpdateHotovost_01", paper);             // handover slip
                Assert.Contains("104.50 EUR", paper);
            }
        }

        [Fact]
        public void DepositRunsUpToAllocationAndEmptyAmountOrWithdrawalAboveCashAreRefused()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.TakenOver(p);   // the start loads the extended menu
                // An empty deposit is pressed first and refused, then 50 is entered and confirmed
                // twice, and a withdrawal of 10 is tried on the second form.
                string o = Run(p,
                    "menu CALLAZA_RP_Vklad", "press CALLAZA_FDVV_1 1", "",
                    "set CALLAZA_FDVV_1 CALLAZA_ESUM 50", "press CALLAZA_FDVV_1 1", "press CALLAZA_FDVV_1 1", "",
                    "menu CALLAZA_RP_Vyber", "set CALLAZA_FDVV_2 CALLAZA_EHOT2 10", "show CALLAZA_FDVV_2", "press CALLAZA_FDVV_2 1", "");

                Assert.Contains("MESSAGE: CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_01", o);     // empty deposit
                // A deposit with an amount gets as far as calling this stored procedure, which the
                // test company database does not have, so the database error appears in the
                // output.
                Assert.Contains("Could not find stored procedure 'sp_CALLAZA_RP_AllocatePOPRG'.", o);
                Assert.Contains("ITEM CALLAZA_EDISP EDIT (disabled) = 0.00", o);
                // The stub prints a cancelled event as CANCELLED, the event type, the form uid and
                // the item uid, so this line means the add-on refused the value 10 in its before
                // validate event.
                Assert.Contains("CANCELLED et_VALIDATE CALLAZA_FDVV_2 CALLAZA_EHOT2", o);       // above the cash in the device
                Assert.Contains("MESSAGE: CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_02", o);
                // An empty [@CALLAZA_POPRG] shows that neither the deposit nor the withdrawal was
                // stored.
                Assert.Empty(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPRG]"));
            }
        }
        [Fact]
        public void TenderCorrectionNeedsThePasswordAndStoresNewTotalsInTheDevice()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Configured(p);
                // The stored password is encrypted with the add-on's own routine from the
                // arguments A and tajne, so the script has to type tajne to unlock the correction
                // fields.
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_HESA='" + new CALLAZA.Base.Bussiness.CALLAZA_GlobalCrypting().CALLAZA_m_EncryptDataG("A", "tajne") + "'");
                // First a wrong password, then an edit of a locked field, then the right password,
                // two new totals and confirmation with button 1; opening the form again shows the
                // values read back.
                string o = Run(p,
                    "menu CALLAZA_RP_Korekcia", "press CALLAZA_FDKOR_1 CALLAZA_BHESA", "set CALLAZA_FDKOR_1 CALLAZA_EHESA zle", "",
                    "set CALLAZA_FDKOR_1 CALLAZA_EPLA12 1",
                    "press CALLAZA_FDKOR_1 CALLAZA_BHESA", "set CALLAZA_FDKOR_1 CALLAZA_EHESA tajne",
                    "set CALLAZA_FDKOR_1 CALLAZA_EPLA12 100", "set CALLAZA_FDKOR_1 CALLAZA_EPLA42 7.5", "press CALLAZA_FDKOR_1 1", "",
                    "menu CALLAZA_RP_Korekcia", "show CALLAZA_FDKOR_2");

                Assert.Contains("MESSAGE: CALLAZA_m_VALIDATE_BeforeActionFALSE_01", o);   // wrong password
                // This is the stub's UserError text for a disabled item, printed after ERROR:, so
                // the field stayed locked after the wrong password.
                Assert.Contains("ERROR: item CALLAZA_EPLA12 is disabled", o);
                Assert.Contains("MESSAGE: CALLAZA_m_NoveHodnoty_03", o);
                Assert.Contains("ITEM CALLAZA_EPLA11 EDIT (disabled) = 100.00", o);          // read back from the device
                Assert.Contains("ITEM CALLAZA_EPLA41 EDIT (disabled) = 7.50", o);
                Assert.Contains("ITEM CALLAZA_EPLA21 EDIT (disabled) = 0.00", o);
            }
        }

        [Fact]
        public void ControlTapeCopyIsWrittenAndShownAndDeviceClockIsSet()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Configured(p);
                // Sets clock_offset to 3600 so that setting the clock through CALLAZA_RP_NastavCas
                // has to bring the ClockOffset in state.xml back to 0, as checked at the end.
                RegisterFixture.SetDevice(p, "clock_offset", "3600");
                // The copy is expected in the fiscal folder as KP_ plus today's date as yyyyMMdd
                // plus .TX. The same path is later typed as a console line while
                // CALLAZA_RP_PaskaZobr runs.
                string tape = Path.Combine(p.FiscalFolder, "KP_" + DateTime.Today.ToString("yyyyMMdd") + ".TX");
                string o = Run(p,
                    "menu CALLAZA_RP_NastavCas",
                    "menu CALLAZA_RP_PaskaVytv", "set CALLAZA_FVKP_1 CALLAZA_EDAT " + DateTime.Today.ToString("dd.MM.yyyy"), "press CALLAZA_FVKP_1 3",
                    "menu CALLAZA_RP_PaskaZobr", "wait 2", tape, "wait 2", "show CALLAZA_FDBLK_2");

                Assert.Contains("FORM CLOSED CALLAZA_FVKP_1", o);
                Assert.True(File.Exists(tape));
                // TrimStart drops a UTF-8 byte order mark the file may begin with before the
                // heading is compared.
                Assert.StartsWith("KÓPIA KONTROLNÉHO ZÁZNAMU " + DateTime.Today.ToString("dd.MM.yyyy"), File.ReadAllText(tape).TrimStart('\uFEFF'));
                // Assert.True with the output as its message prints the whole output when the text
                // is missing.
                Assert.True(o.Contains("ITEM CALLAZA_T EXTEDIT (disabled) = KÓPIA KONTROLNÉHO ZÁZNAMU"), o);
                Assert.Contains("<ClockOffset>0</ClockOffset>", File.ReadAllText(Path.Combine(p.FiscalFolder, "state.xml")));
            }
        }

        [Fact]
        public void OpenDeliveriesAndReturnsOfTheRegisterUpToTheDateAreClosedLaterOrHostOnesStayOpen()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Configured(p);
                // d(n) is the date n days from today as yyyyMMdd, e.g. d(-10) for ten days ago.
                Func<int, string> d = n => DateTime.Today.AddDays(n).ToString("yyyyMMdd");
                // Deliveries 1 (ten days ago) and 2 (six days ago) carry a reference and lie
                // before the cut-off five days ago; 3 is dated today and 4 has no reference.
                Company.Exec(p.CompanyFile, "INSERT INTO ODLN (DocEntry,DocNum,ObjType,DocType,CANCELED,DocStatus,DocDate,CardCode,DocCur,DocTotal,U_CALLAZA_REF) VALUES " +
                    "(1,1,'15','I','N','O','" + d(-10) + "','C0001','EUR',10,'1:20200101120000000'),(2,2,'15','I','N','O','" + d(-6) + "','C0001','EUR',20,'POPRG-2')," +
                    "(3,3,'15','I','N','O','" + d(0) + "','C0001','EUR',30,'1:20200101120000001'),(4,4,'15','I','N','O','" + d(-8) + "','C0001','EUR',40,NULL)");   // 4: entered in the host
                // The only return is dated yesterday, after the cut-off, so it must stay open.
                Company.Exec(p.CompanyFile, "INSERT INTO ORDN (DocEntry,DocNum,ObjType,DocType,CANCELED,DocStatus,DocDate,CardCode,DocCur,DocTotal,U_CALLAZA_REF) VALUES " +
                    "(1,1,'16','I','N','O','" + d(-1) + "','C0001','EUR',5,'POPRG-3')");
                string upTo = DateTime.Today.AddDays(-5).ToString("dd.MM.yyyy");
                // Closing is tried with no dates, then with both dates set to the cut-off, then
                // once more to see that nothing is left to close.
                string o = Run(p,
                    "menu CALLAZA_RP_ZatvorDodavky", "press CALLAZA_FVZD_1 3", "",
                    "set CALLAZA_FVZD_1 CALLAZA_EDD " + upTo, "set CALLAZA_FVZD_1 CALLAZA_EDVD " + upTo, "press CALLAZA_FVZD_1 3", "show CALLAZA_FVZD_1",
                    "press CALLAZA_FVZD_1 3", "show CALLAZA_FVZD_1");

                Assert.Contains("MESSAGE: CALLAZA_m_ZatvorDod_01", o);                        // no date given
                // 2/2 comes from deliveries 1 and 2, the only ones on or before the cut-off with a
                // reference; 3 is later and 4, entered in the host, is left alone.
                Assert.Contains("ITEM CALLAZA_ESD EDIT (disabled) = 2/2", o);
                Assert.Contains("ITEM CALLAZA_ESD EDIT (disabled) = 0", o);                   // nothing left to close
                Assert.Contains("ITEM CALLAZA_ESVD EDIT (disabled) = 0", o);                  // the return is later than the date
                var st = Company.Query(p.CompanyFile, "SELECT DocEntry, DocStatus FROM ODLN ORDER BY DocEntry").Select(r => (string)r["DocStatus"]).ToArray();
                // Ordered by DocEntry: 1 and 2 are closed, while 3 and 4 are still open.
                Assert.Equal(new[] { "C", "C", "O", "O" }, st);
                Assert.Equal("O", Company.Query(p.CompanyFile, "SELECT DocStatus FROM ORDN")[0]["DocStatus"]);
            }
        }
    }
}
