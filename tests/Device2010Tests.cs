// Tests of the EasyPos 2010 device type (issues 12 and 20 on the device stand-in set up with a version below 30001).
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

        // Issue 12 on a 2010 device: FVSERVIS reads the registration through the 2010 library, the next start finds the
        // register by the device's serial number and finds it equal to the device, FDSTAV shows database and device values.
        [Fact]
        public void ManagerInitialises2010RegisterNextStartComparesItAndStatusAgrees()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.Prepared(p);
                RegisterFixture.Device2010(p);
                string output = p.Run("manager", RegisterFixture.InitialiseLines.Concat(new[] { "quit" }).ToArray());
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
