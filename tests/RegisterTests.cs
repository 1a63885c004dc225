/*
 * Tests that drive the add-on through AddOnProcess runs with scripted console lines, then check
 * the printed output and the register rows in @CALLAZA_POPKL against the device settings file read
 * by RegisterFixture.Device. Each test makes its own AddOnProcess inside a using block and starts
 * from a RegisterFixture state copied into it, so tests share no company file or device files.
 * Runs within one test follow each other: a later run sees the database and device files the
 * earlier run left behind. The first answer "2" in each run keeps the start with the fiscal
 * module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace CALLAZA.Tests
{
    public class RegisterTests
    {
        /// <summary>
        /// Upper-cased machine name, the form in which the fixture's queries look up
        /// U_CALLAZA_USRC; the tests expect the stored name in exactly this case.
        /// </summary>
        static readonly string Pc = Environment.MachineName.ToUpper();

        /// <summary>
        /// Appends extra script lines to a fixed script, e.g. InitialiseLines plus "forms", "quit";
        /// InitialiseLines has no "quit", so every caller must add one to end the run.
        /// </summary>
        static string[] Lines(IEnumerable<string> a, params string[] b)
        {
            return a.Concat(b).ToArray();
        }

        /// <summary>
        /// Looks a register up by its number U_CALLAZA_OPKL; Single throws when there is no such
        /// row or more than one, so each call also asserts that the register is unique.
        /// </summary>
        static Dictionary<string, object> Register(AddOnProcess p, int opkl)
        {
            return Company.Query(p.CompanyFile, "SELECT * FROM [@CALLAZA_POPKL] WHERE U_CALLAZA_OPKL=" + opkl).Single();
        }

        [Fact]
        public void ManagerInitialisesRegisterFromServiceMenuStoresSettingsAndNextStartFindsIt()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Prepared(p);
                // "forms" before "quit" adds the form listing that the FORM OPENED check below
                // reads.
                string output = p.Run("manager", Lines(RegisterFixture.InitialiseLines, "forms", "quit"));

                // The connection-type prompt offers 1:NTS, 2:TSL and 3:TSR; the script's second
                // line "1" picks NTS, which is checked in U_CALLAZA_ITP.
                Assert.Contains("MESSAGE: m_GetInitInfo_01 [1:NTS 2:TSL 3:TSR]", output);
                Assert.Contains("FORM OPENED CALLAZA_FDREGPO_2 CALLAZA_FDREGPO", output);
                Assert.DoesNotContain("CALLAZA_m_Inicializacia_03", output);      // tax ids agree: no question
                Assert.Contains("MESSAGE: CALLAZA_m_UpdatePokladnica_01", output);
                var r = Register(p, 1);
                // The code is the register number padded to eight digits: register 1 gives
                // "00000001".
                Assert.Equal("00000001", r["Code"]);
                // The fields read from the device must equal the device settings file, key by key.
                Assert.Equal(RegisterFixture.Device(p, "serial"), r["U_CALLAZA_SN"]);
                Assert.Equal(RegisterFixture.Device(p, "dkp"), r["U_CALLAZA_DKP"]);
                Assert.Equal(RegisterFixture.Device(p, "fm_serial"), r["U_CALLAZA_FMD"]);
                Assert.Equal(RegisterFixture.Device(p, "dic"), r["U_CALLAZA_DIC"]);
                Assert.Equal(RegisterFixture.Device(p, "icdph"), r["U_CALLAZA_ICDPH"]);
                Assert.Equal("NTS", r["U_CALLAZA_ITP"]);
                Assert.Equal("Pokladna 1", r["U_CALLAZA_DSC"]);
                Assert.Equal("P-001", r["U_CALLAZA_PLOM"]);
                // Slot 1 was given V2 and 343120 by the script, so this checks that the FDREGPO
                // selections reach their columns.
                Assert.Equal("V2", r["U_CALLAZA_V1K"]);
                Assert.Equal("343120", r["U_CALLAZA_V1U"]);
                Assert.Equal("261000", r["U_CALLAZA_UKA"]);
                Assert.Equal("324000", r["U_CALLAZA_UDP"]);
                // ISNULL turns NULL into '', so this one check rejects both a NULL and an empty
                // value; index 0 relies on the settings row that Prepared writes.
                Assert.NotEqual("", Company.Query(p.CompanyFile, "SELECT ISNULL(U_CALLAZA_PDB,'') AS p FROM [@CALLAZA_PNAS]")[0]["p"]);

                // first start on it: connection type for this PC, record completed from the device
                output = p.Run("manager", "2", "1", "", "quit");
                // The second start gets "2", then "1" when the connection type is asked again for
                // this PC, then an empty line for the message that follows.
                Assert.Contains("STATUS Success: CALLAZA_m_InitializeEasyPos_01", output);
                Assert.Contains("MESSAGE: CALLAZA_m_NastavGlobPokladnica_07", output);
                r = Register(p, 1);
                Assert.Equal(Pc, r["U_CALLAZA_USRC"]);
                Assert.Equal(RegisterFixture.Device(p, "model"), r["U_CALLAZA_MCHDU"]);
                Assert.Equal(RegisterFixture.Device(p, "valid_to"), r["U_CALLAZA_DSE"]);
                // The VAT rate is parsed with the invariant culture and the stored value converted
                // to decimal, so "23" and "23.00" compare equal.
                Assert.Equal(decimal.Parse(RegisterFixture.Device(p, "vat3"), System.Globalization.CultureInfo.InvariantCulture), Convert.ToDecimal(r["U_CALLAZA_V3"]));
            }
        }

        // a PC whose locale writes a decimal comma initialises the register as well
        [Fact]
        public void ManagerInitialisesRegisterOnPcWithDecimalComma()
        {
            // A Slovak locale makes this PC format numbers with a decimal comma.
            using (var p = new AddOnProcess { Locale = "sk_SK.UTF-8" })
            {
                RegisterFixture.Prepared(p);
                // No "forms" here: this test only checks that no error text appears and that the
                // register row exists.
                string output = p.Run("manager", Lines(RegisterFixture.InitialiseLines, "quit"));

                Assert.DoesNotContain("values for", output);     // the exchange rate 30.1260 written as 30,1260
                Assert.Equal("00000001", Register(p, 1)["Code"]);
            }
        }

        [Fact]
        public void RegisteredStartAgreesWithDeviceStatusShowsBothAndDeinitialisationAsksForInitAgain()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Registered(p);
                // The script opens the state window, prints a coin count with 2 and 3 in two FDGET
                // fields, then deinitialises with two confirmations; "menus" appears both before
                // and after so each menu state can be checked.
                string output = p.Run("manager", "2", "menus", "menu CALLAZA_RP_Stav", "show CALLAZA_FDSTAV_1",
                                      "press CALLAZA_FDSTAV_1 CALLAZA_BTM", "set CALLAZA_FDGET_2 CALLAZA_EP409P 2", "set CALLAZA_FDGET_2 CALLAZA_EP407P 3", "press CALLAZA_FDGET_2 1",
                                      "menu CALLAZA_RP_Deinit", "show CALLAZA_FDDEI_3", "press CALLAZA_FDDEI_3 3", "", "", "menus", "quit");

                // found by this PC's name, compared with the device: nothing to ask or to rewrite
                Assert.DoesNotContain("m_GetInitInfo_01", output);
                // The prefix without a number catches every message of that family, both the
                // rewrite (07) and the not-initialised one (10).
                Assert.DoesNotContain("CALLAZA_m_NastavGlobPokladnica_", output);
                Assert.DoesNotContain("POZOR", output);
                Assert.Contains("STATUS Success: CALLAZA_m_InitializeEasyPos_01", output);
                // not taken over: the extended menu stays unloaded
                Assert.DoesNotContain("CALLAZA_RP_Vklad", output);

                // The window shows register number 1 in a disabled field.
                Assert.Contains("ITEM CALLAZA_ECISPK EDIT (disabled) = 1", output);
                Assert.Contains("ITEM CALLAZA_EVFM EDIT (disabled) = " + RegisterFixture.Device(p, "version"), output);
                // Each pair holds the same amount. Comparing parsed decimals avoids false failures
                // when one value prints as "0" and the other as "0.00".
                Assert.Equal(Amount(output, "CALLAZA_EHOT"), Amount(output, "CALLAZA_EHOTF"));
                Assert.Equal(Amount(output, "CALLAZA_ETRZ"), Amount(output, "CALLAZA_ETRZF"));
                // coin count printed on the device as a non-fiscal slip: 2 x 5 + 3 x 1
                Assert.Contains("FORM CLOSED CALLAZA_FDGET_2", output);
                // Read directly, so the test throws if nothing was printed, where
                // RegisterFixture.Paper would return "".
                string paper = System.IO.File.ReadAllText(System.IO.Path.Combine(p.FiscalFolder, "paper.txt"));
                Assert.Contains("CALLAZA_m_TlacMincovky_01", paper);
                Assert.Contains("13.00 EUR", paper);

                Assert.Contains("ITEM CALLAZA_ESN EDIT (disabled) = " + RegisterFixture.Device(p, "serial"), output);
                Assert.Contains("MESSAGE: CALLAZA_m_Deinicializacia_04", output);
                // Deinitialisation deletes the register row, so a lookup with Register would now
                // throw.
                Assert.Empty(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL]"));

                // The next start finds no register, so it asks for the connection type and reports
                // the register as not initialised.
                output = p.Run("manager", "2", "1", "", "quit");
                Assert.Contains("MESSAGE: m_GetInitInfo_01", output);
                Assert.Contains("MESSAGE: CALLAZA_m_NastavGlobPokladnica_10", output);
            }
        }

        /// <summary>
        /// Takes the first output line starting with "ITEM &lt;item&gt; "; the trailing space keeps
        /// CALLAZA_EHOT from matching CALLAZA_EHOTF. The text after " = " is parsed with the
        /// invariant culture: "... = 12.50" gives 12.50. First throws when the item was never
        /// shown.
        /// </summary>
        static decimal Amount(string output, string item)
        {
            string line = output.Split('\n').First(l => l.StartsWith("ITEM " + item + " "));
            return decimal.Parse(line.Substring(line.IndexOf(" = ") + 3).Trim(), System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void TaxIdMismatchAsksAndStoresOnlyWhenConfirmed()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Prepared(p);
                // The company tax id is changed so that it no longer agrees with the device's.
                Company.Exec(p.CompanyFile, "UPDATE OADM SET TaxIdNum='2029999999'");
                // The first attempt answers the tax-id question with "2" and stores nothing; the
                // form opens again as FVSERVIS_2 and the second attempt answers "1".
                string output = p.Run("manager", "2", "1", "",
                                      "menu CALLAZA_RP_Servis", "press CALLAZA_FVSERVIS_1 CALLAZA_OFMC2", "press CALLAZA_FVSERVIS_1 3", "2", "",
                                      "forms", "menu CALLAZA_RP_Servis", "press CALLAZA_FVSERVIS_2 CALLAZA_OFMC2", "press CALLAZA_FVSERVIS_2 3", "1",
                                      "forms", "quit");

                Assert.Contains("MESSAGE: CALLAZA_m_Inicializacia_03", output);
                Assert.Contains("MESSAGE: CALLAZA_m_Inicializacia_02", output);     // refused: nothing stored
                Assert.Contains("FORM CLOSED CALLAZA_FVSERVIS_1", output);
                Assert.Contains("FORM OPENED CALLAZA_FDREGPO_3 CALLAZA_FDREGPO", output);
                // Exactly one row shows that the refused attempt left nothing behind and the
                // confirmed one stored a register.
                Assert.Single(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL]"));
            }
        }

        [Fact]
        public void SameDeviceIsRefusedLocallyAndBecomesSubRegisterOfMasterUnderTerminalServices()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Registered(p);
                // this PC again, locally (NTS): the device's serial number is taken
                string output = p.Run("manager", "2", "menu CALLAZA_RP_Servis", "press CALLAZA_FVSERVIS_1 CALLAZA_OFMC2", "press CALLAZA_FVSERVIS_1 3", "", "quit");
                // Initialising the same device locally again is refused, and the row count stays
                // at one.
                Assert.Contains("MESSAGE: CALLAZA_m_VlozZaznamPokladnica_01", output);
                Assert.Single(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL]"));

                // the master belongs to another PC; this one connects through terminal services (TSL) to the same device
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_POPKL] SET U_CALLAZA_USRC='OTHERPC'");
                // An empty Easycomm.exe is written so that the folder entered at the prompt
                // contains that file.
                string easyComm = System.IO.Path.Combine(p.Folder, "EasyComm");
                System.IO.Directory.CreateDirectory(easyComm);
                System.IO.File.WriteAllText(System.IO.Path.Combine(easyComm, "Easycomm.exe"), "");
                // Answers: "2" for the module, "2" for TSL, then the folder path at the prompt,
                // two confirmations, and "1" during initialisation to accept the sub-register.
                output = p.Run("manager", "2", "2", easyComm, "", "",
                               "menu CALLAZA_RP_Servis", "press CALLAZA_FVSERVIS_1 CALLAZA_OFMC2", "press CALLAZA_FVSERVIS_1 3", "1", "forms", "quit");
                Assert.Contains("PROMPT:", output);
                Assert.Contains("MESSAGE: CALLAZA_m_VlozZaznamPokladnica_02", output);
                Assert.Contains("FORM OPENED CALLAZA_FDREGPO_2 CALLAZA_FDREGPO", output);
                // The sub-register gets the next number, 2, and points to register 1 through
                // U_CALLAZA_MPKL.
                var sub = Register(p, 2);
                Assert.Equal(1, Convert.ToInt32(sub["U_CALLAZA_MPKL"]));
                Assert.Equal("TSL", sub["U_CALLAZA_ITP"]);
                Assert.Equal(Pc, sub["U_CALLAZA_USRC"]);
                Assert.Equal(easyComm, sub["U_CALLAZA_DIR"]);
                // Convert.ToString turns a NULL into "", so an empty or missing serial number both
                // pass.
                Assert.Equal("", Convert.ToString(sub["U_CALLAZA_SN"]));
                // Register 1 keeps the other PC's name; only the new row holds this PC.
                Assert.Equal("OTHERPC", Register(p, 1)["U_CALLAZA_USRC"]);
            }
        }

        [Fact]
        public void StartRewritesRecordThatDiffersFromDeviceAndDoesNotFindRegisterOfAnotherDevice()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Registered(p);
                // Two fields are set apart from the device so the start has something to rewrite.
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_POPKL] SET U_CALLAZA_DKP='99900000000000000', U_CALLAZA_V1=21");
                string output = p.Run("manager", "2", "", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_NastavGlobPokladnica_07", output);
                var r = Register(p, 1);
                Assert.Equal(RegisterFixture.Device(p, "dkp"), r["U_CALLAZA_DKP"]);
                Assert.Equal(decimal.Parse(RegisterFixture.Device(p, "vat1"), System.Globalization.CultureInfo.InvariantCulture), Convert.ToDecimal(r["U_CALLAZA_V1"]));

                // another device on this PC: its serial number has no register
                string serial = RegisterFixture.Device(p, "serial");
                // The serial is changed only in the device file; the stored register keeps the old
                // one, checked below.
                RegisterFixture.SetDevice(p, "serial", "EP0009999999");
                output = p.Run("manager", "2", "", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_NastavGlobPokladnica_10", output);
                Assert.Equal(serial, Register(p, 1)["U_CALLAZA_SN"]);

                // a device error: the start's reads fail
                RegisterFixture.SetDevice(p, "error", "3");
                // The extra empty lines answer the messages that the failing reads raise.
                output = p.Run("manager", "2", "", "", "", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_NastavGlobPokladnica_01", output);
            }
        }

        // eKasa register: the confirmed switch of the register's test flag keeps the start with the device (the time can
        // be set), on the production database (flag cleared) and on a copy of it (flag set)
        [Fact]
        public void ConfirmedTestModeSwitchOnEKasaRegisterKeepsTheDevice()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Registered(p);
                // The test flag is set on the register before the start so that the start handles
                // the switch.
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_POPKL] SET U_CALLAZA_TEST='Y'");
                string output = p.Run("manager", "2", "1", "menu CALLAZA_RP_NastavCas", "", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_HandleProdDB_08", output);
                // After the confirmed switch on this database, the flag reads N.
                Assert.Equal("N", Register(p, 1)["U_CALLAZA_TEST"]);
                Assert.DoesNotContain("CALLAZA_m_NastavCas_01", output);

                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_PDB='PRODUKCIA'");
                output = p.Run("manager", "2", "1", "menu CALLAZA_RP_NastavCas", "", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_HandleProdDB_06", output);
                // With PDB set, the same confirmed switch sets the flag back to Y.
                Assert.Equal("Y", Register(p, 1)["U_CALLAZA_TEST"]);
                Assert.DoesNotContain("CALLAZA_m_NastavCas_01", output);
            }
        }

        // the device fails after the start: the state window reports the failed read once and shows zeros
        [Fact]
        public void StatusWindowShowsZerosWhenTheDeviceReadFails()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Registered(p);
                // The device error is set from the callback tied to the menu listing text, so the
                // start before it reads the device normally and only the state window meets the
                // failure.
                string output = p.Run("manager", new[] { "2", "menus" }, "MENU CALLAZA_RP_Stav ", () => RegisterFixture.SetDevice(p, "error", "3"),
                                      "menu CALLAZA_RP_Stav", "", "show CALLAZA_FDSTAV_1", "quit");
                Assert.Contains("MESSAGE: GetSumaVPokladni_01", output);
                // The window stays open after the failed read instead of closing.
                Assert.DoesNotContain("FORM CLOSED CALLAZA_FDSTAV_1", output);
                Assert.Contains("ITEM CALLAZA_ETRZF EDIT (disabled) = 0", output);
            }
        }

        [Fact]
        public void DeinitialisationIsRefusedWhileTakenOverOrWhileSubRegistersExist()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Registered(p);
                // An open takeover of register 1 (handover date still NULL) is inserted directly,
                // dated today, with no starting cash.
                Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_POHOT] (Code, Name, U_CALLAZA_OHOT, U_CALLAZA_OPKL, U_CALLAZA_DAPR, U_CALLAZA_VST) VALUES ('00000001', '00000001', 1, 1, '" + DateTime.Today.ToString("yyyyMMdd") + "', 0)");
                string output = p.Run("manager", "2", "menus", "menu CALLAZA_RP_Deinit", "press CALLAZA_FDDEI_1 3", "", "quit");
                Assert.Contains("CALLAZA_RP_Vklad", output);                      // taken over: extended menu loaded at start
                Assert.Contains("MESSAGE: CALLAZA_m_Deinicializacia_01", output);
                Assert.Single(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL]"));

                // handed over, but another PC has a sub-register of it
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_POHOT] SET U_CALLAZA_DAOD='" + DateTime.Today.ToString("yyyyMMdd") + "'");
                // The sub-register row for another PC is inserted directly and points to register
                // 1 through U_CALLAZA_MPKL.
                Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_POPKL] (Code, Name, U_CALLAZA_OPKL, U_CALLAZA_MPKL, U_CALLAZA_ITP, U_CALLAZA_USRC) VALUES ('00000002', '00000002', 2, 1, 'TSL', 'OTHERPC')");
                output = p.Run("manager", "2", "menus", "menu CALLAZA_RP_Deinit", "press CALLAZA_FDDEI_1 3", "", "quit");
                Assert.DoesNotContain("CALLAZA_RP_Vklad", output);
                Assert.Contains("MESSAGE: CALLAZA_m_Deinicializacia_02", output);
                // Both rows remain, so the refused deinitialisation deleted nothing.
                Assert.Equal(2, Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL]").Count);
            }
        }

        [Fact]
        public void FolderChosenOnCommunicationPaneIsSaved()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Registered(p);
                string easyComm = System.IO.Path.Combine(p.Folder, "EasyComm");
                System.IO.Directory.CreateDirectory(easyComm);
                System.IO.File.WriteAllText(System.IO.Path.Combine(easyComm, "Easycomm.exe"), "");
                // On the communication pane TSL is selected, the folder path answers the prompt,
                // the form is saved, and two messages are confirmed.
                p.Run("manager", "2", "menu CALLAZA_RP_NastavPokl", "press CALLAZA_FDREGPO_1 CALLAZA_FKOM",
                      "select CALLAZA_FDREGPO_1 CALLAZA_CITP TSL", easyComm, "press CALLAZA_FDREGPO_1 1", "", "", "quit");
                // The folder entered at the prompt is stored unchanged in U_CALLAZA_DIR.
                Assert.Equal(easyComm, Register(p, 1)["U_CALLAZA_DIR"]);
            }
        }
    }
}
