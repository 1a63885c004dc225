using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using CALLAZA.FiskalnyModul.Easypos;

namespace CALLAZA.Tests
{
    /// <summary>
    /// State the closing jobs start from, made "by hand" until the register, takeover and setup jobs are merged: the
    /// add-on's database, the settings row, register 1 of this PC (NTS, eKasa device of the stand-in's device.ini),
    /// an open takeover by kasa1 and the code-list version; one first start lets the add-on read the device into its
    /// register row. Made once per run, copied for each test. Receipts are printed by driving the device stand-in.
    /// </summary>
    public static class ClosingFixture
    {
        static string template;

        public static void Registered(AddOnProcess p)
        {
            if (template == null)
            {
                using (var g = new AddOnProcess())
                {
                    Company.WithDatabase(g);
                    string today = DateTime.Now.ToString("yyyyMMdd");
                    Company.Exec(g.CompanyFile, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_VRCL='1'");
                    Company.Exec(g.CompanyFile, "INSERT INTO [@CALLAZA_PNAS] (Code, Name, U_CALLAZA_DPUZ, U_CALLAZA_PVFM, U_CALLAZA_SPAR, U_CALLAZA_PDU, U_CALLAZA_NZR, U_CALLAZA_PDB) " +
                        "VALUES ('1', '1', 'Y', '35001', 0, 0, 'Y', '" + Path.GetFileNameWithoutExtension(g.CompanyFile) + "')");
                    Company.Exec(g.CompanyFile, "INSERT INTO [@CALLAZA_POPKL] (Code, Name, U_CALLAZA_OPKL, U_CALLAZA_MPKL, U_CALLAZA_USRC, U_CALLAZA_ITP, U_CALLAZA_FMC, " +
                        "U_CALLAZA_SN, U_CALLAZA_VFM, U_CALLAZA_TEST, U_CALLAZA_DSC, U_CALLAZA_CURR, U_CALLAZA_UCT, U_CALLAZA_UKA, U_CALLAZA_UHV, U_CALLAZA_UZA, U_CALLAZA_UDP, U_CALLAZA_UVV, " +
                        "U_CALLAZA_V0, U_CALLAZA_V0U, U_CALLAZA_V0K, U_CALLAZA_V1, U_CALLAZA_V1U, U_CALLAZA_V1K, U_CALLAZA_V2, U_CALLAZA_V2U, U_CALLAZA_V2K) " +
                        "VALUES ('1', '1', 1, 1, N'" + Environment.MachineName.ToUpper() + "', 'NTS', '1', 'EP0001234567', '35010', 'N', 'Pokladna 1', 'EUR', " +
                        "'211000', '261000', '211000', '548000', '324000', '211000', 0, '343100', 'V0', 10, '343110', 'V1', 20, '343120', 'V2')");
                    Company.Exec(g.CompanyFile, "INSERT INTO [@CALLAZA_POHOT] (Code, Name, U_CALLAZA_OHOT, U_CALLAZA_OPKL, U_CALLAZA_DAPR, U_CALLAZA_TIPR, U_CALLAZA_USP, U_CALLAZA_VST) " +
                        "VALUES ('1', '1', 1, 1, '" + today + "', 800, 'kasa1', 0)");
                    string output = g.Run("kasa1", "", "quit");
                    if (!output.Contains("CALLAZA_m_InitializeEasyPos_01")) throw new InvalidOperationException("register not started:\n" + output);
                    template = Path.Combine(Path.GetTempPath(), "regpokladna-closing-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(template);
                    File.Copy(g.CompanyFile, Path.Combine(template, "company.db"));
                    Copy(g.FiscalFolder, Path.Combine(template, "FM"));
                }
            }
            File.Copy(Path.Combine(template, "company.db"), p.CompanyFile, true);
            Copy(Path.Combine(template, "FM"), p.FiscalFolder);
        }

        /// <summary>Prints a receipt of one line (23 % VAT, price with VAT) paid in cash or by card on p's device; returns its number.</summary>
        public static int PrintReceipt(AddOnProcess p, decimal dPrice, bool bCard)
        {
            Environment.SetEnvironmentVariable("CALLAZA_FM_DIR", p.FiscalFolder);
            var dt = new DataTable();
            foreach (string c in new[] { "ln", "text", "pk", "jc", "sdph", "kodfm" }) dt.Columns.Add(c);
            dt.Rows.Add("1", "Tovar", "1", dPrice.ToString(CultureInfo.InvariantCulture), "23", "");
            var ht = new Hashtable { { "0", "" }, { CALLAZA_EasyPoseKasa.GetValue.Doklad, "" } };
            new CALLAZA_EasyPoseKasa().TlacParagonFM(dt, "", "PB", null, bCard ? new[] { "0", dPrice.ToString(CultureInfo.InvariantCulture) } : null, "", ref ht, null, true, false, "", "");
            if ((string)ht["0"] != "0") throw new InvalidOperationException("device error " + ht["0"]);
            return int.Parse((string)ht[CALLAZA_EasyPoseKasa.GetValue.Doklad]);
        }

        /// <summary>The receipt's row as the sale would store it (posted or not, cash or card), today.</summary>
        public static void ReceiptRow(AddOnProcess p, int iOPRG, int iPRGN, decimal dSum, bool bCard, bool bPosted)
        {
            string s = dSum.ToString(CultureInfo.InvariantCulture), c = bCard ? "0" : s;
            Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_POPRG] (Code, Name, U_CALLAZA_OPRG, U_CALLAZA_OPKL, U_CALLAZA_LPKL, U_CALLAZA_SDBA, U_CALLAZA_PRGN, U_CALLAZA_SUM, U_CALLAZA_CASH, U_CALLAZA_CARD, " +
                "U_CALLAZA_ZAUC, U_CALLAZA_PRNT, U_CALLAZA_CANC, U_CALLAZA_DATE, U_CALLAZA_TIME, U_CALLAZA_USER) VALUES ('" + iOPRG + "', '" + iOPRG + "', " + iOPRG + ", 1, 1, 'OINV', " + iPRGN + ", " +
                s + ", " + c + ", " + (bCard ? s : "0") + ", '" + (bPosted ? "Y" : "N") + "', 'Y', 'N', '" + DateTime.Now.ToString("yyyyMMdd") + "', 1000, 'kasa1')");
        }

        /// <summary>A closing row of register 1 as the closing would store it.</summary>
        public static void ClosingRow(AddOnProcess p, int iODUZ, int iNUZ, string sDate, bool bInterim, decimal dTurnover, int iOMUZ)
        {
            Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_PODUZ] (Code, Name, U_CALLAZA_ODUZ, U_CALLAZA_OPKL, U_CALLAZA_NUZ, U_CALLAZA_DATE, U_CALLAZA_TIME, U_CALLAZA_NZM, " +
                "U_CALLAZA_DSF, U_CALLAZA_USER, U_CALLAZA_PRED, U_CALLAZA_VFM, U_CALLAZA_NPRG, U_CALLAZA_RDDU, U_CALLAZA_OMUZ, U_CALLAZA_ZAUC) VALUES ('" + iODUZ + "', '" + iODUZ + "', " +
                iODUZ + ", 1, " + iNUZ + ", '" + sDate + "', 1800, 1, " + dTurnover.ToString(CultureInfo.InvariantCulture) + ", 'kasa1', '" + (bInterim ? "Y" : "N") + "', '35010', 1, 0, " + iOMUZ + ", 'N')");
        }

        public static string Paper(AddOnProcess p)
        {
            string f = Path.Combine(p.FiscalFolder, "paper.txt");
            return File.Exists(f) ? File.ReadAllText(f) : "";
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
        }
    }
}
