// Tests of the EasyPos 2010 device type (the device stand-in set up with a version below 30001).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using CALLAZA.FiskalnyModul.Easypos;
using Xunit;

namespace CALLAZA.Tests
{
    public class Device2010Tests
    {
        const string Reminder = "STATUS Error: CALLAZA_m_PripomienkaDU_01";

        // On a 2010 device: FVSERVIS reads the registration through the 2010 library, the next start finds the
        // register by the device's serial number and finds it equal to the device, FDSTAV shows database and device values.
        [Fact]
        public void ManagerInitialises2010RegisterNextStartComparesItAndStatusAgrees()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Prepared(p);
                RegisterFixture.Device2010(p);
                RegisterFixture.SetDevice(p, "registered", "0");                // an unregistered device is refused
                string output = p.Run("manager", RegisterFixture.InitialiseLines.Take(6).Concat(new[] { "", "quit" }).ToArray());
                Assert.Contains("MESSAGE: CALLAZA_m_Inicializacia_01", output);
                Assert.Empty(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL]"));
                RegisterFixture.SetDevice(p, "registered", "1");
                output = p.Run("manager", RegisterFixture.InitialiseLines.Concat(new[] { "quit" }).ToArray());
                Assert.Contains("FORM OPENED CALLAZA_FDREGPO_2 CALLAZA_FDREGPO", output);
                var r = Company.Query(p.CompanyFile, "SELECT * FROM [@CALLAZA_POPKL]").Single();
                Assert.Equal("EASY-POS.2010", r["U_CALLAZA_FMC"]);
                Assert.Equal(RegisterFixture.Version2010, r["U_CALLAZA_VFM"]);
                Assert.Equal(RegisterFixture.Device(p, "serial"), r["U_CALLAZA_SN"]);
                Assert.Equal(RegisterFixture.Device(p, "dkp"), r["U_CALLAZA_DKP"]);
                // only the 2010 branch reads the third and fourth rate (keys 12, 13)
                Assert.Equal(Rate(p, "vat4"), Convert.ToDecimal(r["U_CALLAZA_V4"]));
                Assert.Equal("company", Company.Query(p.CompanyFile, "SELECT U_CALLAZA_PDB FROM [@CALLAZA_PNAS]")[0]["U_CALLAZA_PDB"]);

                output = p.Run("manager", "2", "1", "quit");
                Assert.Contains("STATUS Success: CALLAZA_m_InitializeEasyPos_01", output);
                Assert.DoesNotContain("CALLAZA_m_NastavGlobPokladnica_", output);   // record and device agree
                Assert.DoesNotContain("CALLAZA_m_HandleProdDB_", output);           // production database, device not in test mode
                Assert.DoesNotContain("POZOR", output);
                // no other message: the service-date check reads the register's empty service date
                Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("MESSAGE:")));
                Assert.Equal(Environment.MachineName.ToUpper(), Company.Query(p.CompanyFile, "SELECT U_CALLAZA_USRC FROM [@CALLAZA_POPKL]")[0]["U_CALLAZA_USRC"]);

                // taken over by kasa1, one cash receipt on the device (2010 library) and its row in the database
                output = p.Run("kasa1", "menu CALLAZA_RP_Prevzatie", "set CALLAZA_FDSPR_1 CALLAZA_EVST 0", "press CALLAZA_FDSPR_1 3", "", "quit");
                Assert.Contains("MESSAGE: Pokladnica číslo 1 bola úspešne prevzatá.", output);
                Print(p, 12.30m);
                ReceiptFixture.Receipt(p, 1, ReceiptFixture.Today, 12.30m, 2.30m, 12.30m, 0m, "N", "U1");
                // the receipt used device memory: the start rewrites the record from the device (_07)
                output = p.Run("kasa1", "", "menu CALLAZA_RP_Stav", "show CALLAZA_FDSTAV_1", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_NastavGlobPokladnica_07", output);
                Assert.Contains("ITEM CALLAZA_EVFM EDIT (disabled) = " + RegisterFixture.Version2010, output);
                Assert.Equal(12.30m, Amount(output, "CALLAZA_EHOTF"));
                Assert.Equal(Amount(output, "CALLAZA_EHOT"), Amount(output, "CALLAZA_EHOTF"));
                Assert.Equal(Amount(output, "CALLAZA_ETRZ"), Amount(output, "CALLAZA_ETRZF"));
            }
        }

        // CALLAZA_m_HandleProdDB2010: the register's production database against the device's test mode, switched on the
        // device through NastavTestRezim; refusing to switch leaves the add-on in the mode without the fiscal module.
        [Fact]
        public void ProductionOrTestDatabaseSwitchesTheDevicesTestModeOrRunsWithoutIt()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Registered2010(p);
                // production database, device left in test mode: switched off
                SetTest(p, true);
                string output = p.Run("manager", "2", "1", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_HandleProdDB_08", output);
                Assert.False(Test(p));
                Assert.Contains(Reminder, output);

                // the company is a copy of the production database: the device is switched to test mode
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_PDB='PRODUKCIA'");
                output = p.Run("manager", "2", "1", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_HandleProdDB_06", output);
                Assert.True(Test(p));
                // test database, device in test mode: only told
                output = p.Run("manager", "2", "", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_HandleProdDB_07", output);
                Assert.True(Test(p));

                // refused: the device stays in production, the add-on runs without the fiscal module (no reminder at shutdown)
                SetTest(p, false);
                output = p.Run("manager", "2", "2", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_HandleProdDB_06", output);
                Assert.False(Test(p));
                Assert.DoesNotContain(Reminder, output);
            }
        }

        // Shutdown shows the daily-closing reminder on the status bar only when running with the device; never
        // in the mode without the fiscal module and never on an eKasa device.
        [Fact]
        public void ShutdownRemindsOfDailyClosingOnlyWithThe2010Device()
        {
            using (var p = new AddOnProcess())
            using (var e = new AddOnProcess())
            {
                RegisterFixture.Registered2010(p);
                string log = Path.Combine(Path.GetDirectoryName(AddOnProcess.ExePath), "Reports", DateTime.Now.ToString("yyyyMMdd") + ".LOG");
                int before = File.Exists(log) ? File.ReadAllLines(log).Length : 0;
                string output = p.Run("manager", "2", "quit");
                Assert.Contains(Reminder, output);
                Assert.True(output.IndexOf(Reminder) > output.IndexOf("STATUS Success: CALLAZA_m_InitializeEasyPos_01"));
                Assert.Contains(File.ReadAllLines(log).Skip(before), l => l.Contains("Stop Add-on (ShutDown)"));

                // mode without the fiscal module
                output = p.Run("manager", "1", "", "quit");
                Assert.Contains("MESSAGE: V tomto režime nemožno vytvárať pokladničné doklady", output);
                Assert.DoesNotContain(Reminder, output);

                // the same start on an eKasa device
                RegisterFixture.Registered(e);
                output = e.Run("manager", "2", "quit");
                Assert.Contains("STATUS Success: CALLAZA_m_InitializeEasyPos_01", output);
                Assert.DoesNotContain(Reminder, output);
            }
        }

        // Test mode of p's device through the 2010 library (status word, key 1).
        static bool Test(AddOnProcess p)
        {
            Environment.SetEnvironmentVariable("CALLAZA_FM_DIR", p.FiscalFolder);
            var ht = new Hashtable { { "1", "" } };
            new CALLAZA_EasyPos2010().NacitajHodnotyZapisaneNaFM(ref ht);
            return bool.Parse((string)CALLAZA_EasyPos2010.VratHodnotyZRegFM((string)ht["1"])["TS"]);
        }

        static void SetTest(AddOnProcess p, bool test)
        {
            Environment.SetEnvironmentVariable("CALLAZA_FM_DIR", p.FiscalFolder);
            var ht = new Hashtable { { "1", "" } };
            new CALLAZA_EasyPos2010().NastavTestRezim(test, "", ref ht);
        }

        static decimal Rate(AddOnProcess p, string key)
        {
            return decimal.Parse(RegisterFixture.Device(p, key), CultureInfo.InvariantCulture);
        }

        static decimal Amount(string output, string item)
        {
            string line = output.Split('\n').First(l => l.StartsWith("ITEM " + item + " "));
            return decimal.Parse(line.Substring(line.IndexOf(" = ") + 3).Trim(), CultureInfo.InvariantCulture);
        }

        // A cash receipt of one line (first VAT rate, price with VAT) printed on p's device through the 2010 library.
        static void Print(AddOnProcess p, decimal price)
        {
            Environment.SetEnvironmentVariable("CALLAZA_FM_DIR", p.FiscalFolder);
            var dt = new DataTable();
            foreach (string c in new[] { "ln", "text", "pk", "jc", "sdph", "kodfm" }) dt.Columns.Add(c);
            dt.Rows.Add("1", "Tovar", "1", price.ToString(CultureInfo.InvariantCulture), RegisterFixture.Device(p, "vat1"), "");
            var ht = new Hashtable { { "0", "" } };
            new CALLAZA_EasyPos2010().TlacParagonFM(dt, "", "PB", null, null, "", ref ht, null, true, false, "", "");
            Assert.Equal("0", ht["0"]);
        }
    }
}
