using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using CALLAZA.FiskalnyModul.Easypos;

namespace CALLAZA.Tests
{
    /// <summary>
    /// A company with this PC's cash register initialised through the program: the add-on's database (upgrade entry),
    /// the code-list version in the version row as the code-list import writes it, a general-settings row with a
    /// posting mode, then manager initialises the register from the service menu (FVSERVIS), stores VAT codes and
    /// accounts (cash 211000, card 261000, rounding 648000, differences 548000, down payments 324000, deposits 395000)
    /// in FDREGPO, and one more start lets the code complete the record from the device and store this PC's
    /// name. Made once per run (company file and device files), copied for each test. Afterwards a start as manager
    /// asks only "režim bez fiškálneho modulu?" (answer 2 = with the module) and runs on register 1.
    /// </summary>
    public static class RegisterFixture
    {
        /// <summary>Company with the database, code-list version and general settings row (posting mode Y/N).</summary>
        public static void Prepared(AddOnProcess p, string postingMode = "Y")
        {
            Company.WithDatabase(p);
            Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_VRCL='" + CodeListVersion() + "'");
            if (Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_PNAS]").Count == 0)
                Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_PNAS] (Code, Name, U_CALLAZA_DPUZ) VALUES ('1', '1', '" + postingMode + "')");
            else
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_DPUZ='" + postingMode + "'");
        }

        /// <summary>Console lines: manager initialises the register in FVSERVIS and saves FDREGPO with VAT codes and accounts.</summary>
        public static readonly string[] InitialiseLines =
        {
            "2",            // režim bez fiškálneho modulu? -> Nie
            "1",            // no register for this PC: connection type NTS
            "",             // register not initialised (NastavGlobPokladnica_10)
            "menu CALLAZA_RP_Servis",
            "press CALLAZA_FVSERVIS_1 CALLAZA_OFMC2",
            "press CALLAZA_FVSERVIS_1 3",
            "press CALLAZA_FDREGPO_2 CALLAZA_FZAKL",
            "set CALLAZA_FDREGPO_2 CALLAZA_EDSC Pokladna 1",
            "set CALLAZA_FDREGPO_2 CALLAZA_EPLOM P-001",
            "select CALLAZA_FDREGPO_2 CALLAZA_CV0K V0", "select CALLAZA_FDREGPO_2 CALLAZA_CV0U 343100",
            "select CALLAZA_FDREGPO_2 CALLAZA_CV1K V2", "select CALLAZA_FDREGPO_2 CALLAZA_CV1U 343120",
            "select CALLAZA_FDREGPO_2 CALLAZA_CV2K V2", "select CALLAZA_FDREGPO_2 CALLAZA_CV2U 343120",
            "select CALLAZA_FDREGPO_2 CALLAZA_CV3K V1", "select CALLAZA_FDREGPO_2 CALLAZA_CV3U 343110",
            "select CALLAZA_FDREGPO_2 CALLAZA_CV4K V2", "select CALLAZA_FDREGPO_2 CALLAZA_CV4U 343120",
            "select CALLAZA_FDREGPO_2 CALLAZA_CV5K V1", "select CALLAZA_FDREGPO_2 CALLAZA_CV5U 343110",
            "press CALLAZA_FDREGPO_2 CALLAZA_FUCT",    // accounts through their choose-from-lists
            "set CALLAZA_FDREGPO_2 CALLAZA_EUKA 261000", "set CALLAZA_FDREGPO_2 CALLAZA_EUHV 648000",
            "set CALLAZA_FDREGPO_2 CALLAZA_EUZA 548000", "set CALLAZA_FDREGPO_2 CALLAZA_EUDP 324000",
            "set CALLAZA_FDREGPO_2 CALLAZA_EUVV 395000",
            "press CALLAZA_FDREGPO_2 1",
            "", "",         // UpdatePokladnica_01, _02
        };

        /// <summary>
        /// Company of p with this PC's register initialised and completed (see the class); the device files go to
        /// p.FiscalFolder. Posting mode "Y" (payment).
        /// </summary>
        public static void Registered(AddOnProcess p)
        {
            FromTemplate("registered", p, g =>
            {
                Prepared(g);
                var lines = new List<string>(InitialiseLines) { "quit" };
                string output = g.Run("manager", lines.ToArray());
                if (Company.Query(g.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL]").Count != 1) throw new InvalidOperationException("register not initialised:\n" + output);
                // first start on it: connection type asked once more (this PC's name is stored), record completed from the device
                output += g.Run("manager", "2", "1", "", "quit");
                if (Company.Query(g.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL] WHERE U_CALLAZA_USRC=N'" + Environment.MachineName.ToUpper().Replace("'", "''") + "'").Count != 1)
                    throw new InvalidOperationException("register not found at start:\n" + output);
            });
        }

        /// <summary>
        /// Registered, then set up for the sale, cash and closing jobs. Through the program (manager): FDNAS prices with
        /// VAT (MOD A, JCD), FDREGPO card payments (KAR). FDNAS has no items for the rest, so they are written into its
        /// settings row: FISKAL on invoices and deliveries (FAK, DOD), takeover/handover slips with the coin count
        /// (TPOP, TMIN), closing differences recorded, not posted (NZR), item property 1 marks down-payment items (ZALO;
        /// the receipt detail and its copy read it).
        /// </summary>
        public static void Configured(AddOnProcess p)
        {
            FromTemplate("configured", p, g =>
            {
                Registered(g);
                string output = g.Run("manager", "2",
                    "menu CALLAZA_RP_Nastavenia", "select CALLAZA_FDNAS_1 CALLAZA_CMOD A", "press CALLAZA_FDNAS_1 CALLAZA_HJCD", "press CALLAZA_FDNAS_1 1", "close CALLAZA_FDNAS_1",
                    "menu CALLAZA_RP_NastavPokl", "press CALLAZA_FDREGPO_2 CALLAZA_FOPT", "press CALLAZA_FDREGPO_2 CALLAZA_HKAR", "press CALLAZA_FDREGPO_2 1",
                    "", "",        // UpdatePokladnica_01, _02
                    "quit");
                if (Company.Query(g.CompanyFile, "SELECT Code FROM [@CALLAZA_PNAS] WHERE U_CALLAZA_MOD='A' AND U_CALLAZA_JCD='Y'").Count != 1
                    || Company.Query(g.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL] WHERE U_CALLAZA_KAR='Y'").Count != 1)
                    throw new InvalidOperationException("settings not stored:\n" + output);
                Company.Exec(g.CompanyFile, "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_FAK='Y', U_CALLAZA_DOD='Y', U_CALLAZA_TPOP='Y', U_CALLAZA_TMIN='Y', U_CALLAZA_NZR='Y', U_CALLAZA_ZALO='1'");
            });
        }

        /// <summary>
        /// Configured, and register 1 taken over by kasa1 in FDSPR (menu "Prevzatie pokladnice", no starting cash; the
        /// slip is printed), then one start that brings the register record in line with the device.
        /// </summary>
        public static void TakenOver(AddOnProcess p)
        {
            FromTemplate("takenover", p, g =>
            {
                Configured(g);
                string output = g.Run("kasa1", "menu CALLAZA_RP_Prevzatie", "set CALLAZA_FDSPR_1 CALLAZA_EVST 0", "press CALLAZA_FDSPR_1 3", "", "quit");
                if (!output.Contains("MESSAGE: Pokladnica číslo 1 bola úspešne prevzatá.")
                    || Company.Query(g.CompanyFile, "SELECT Code FROM [@CALLAZA_POHOT] WHERE U_CALLAZA_USP='kasa1' AND U_CALLAZA_DAOD IS NULL").Count != 1)
                    throw new InvalidOperationException("register not taken over:\n" + output);
                // the slip used device memory: one more start rewrites the register record from the device (free memory)
                output = g.Run("kasa1", "", "quit");
                if (!output.Contains("CALLAZA_m_NastavGlobPokladnica_07")) throw new InvalidOperationException("record not rewritten:\n" + output);
            });
        }

        // Each state is made once per run (company file and device files) and copied into p.
        static readonly Dictionary<string, string> templates = new Dictionary<string, string>();

        static void FromTemplate(string name, AddOnProcess p, Action<AddOnProcess> make)
        {
            string folder;
            if (!templates.TryGetValue(name, out folder))
            {
                using (var g = new AddOnProcess())
                {
                    make(g);
                    folder = Path.Combine(Path.GetTempPath(), "regpokladna-" + name + "-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(Path.Combine(folder, "FM"));
                    File.Copy(g.CompanyFile, Path.Combine(folder, "company.db"));
                    foreach (string f in Directory.GetFiles(g.FiscalFolder)) File.Copy(f, Path.Combine(folder, "FM", Path.GetFileName(f)));
                }
                templates[name] = folder;
            }
            File.Copy(Path.Combine(folder, "company.db"), p.CompanyFile, true);
            Directory.CreateDirectory(p.FiscalFolder);
            foreach (string f in Directory.GetFiles(p.FiscalFolder)) File.Delete(f);
            foreach (string f in Directory.GetFiles(Path.Combine(folder, "FM"))) File.Copy(f, Path.Combine(p.FiscalFolder, Path.GetFileName(f)), true);
        }

        /// <summary>A value of the device stand-in's settings file (device.ini) of p.</summary>
        public static string Device(AddOnProcess p, string key)
        {
            foreach (string l in File.ReadAllLines(Path.Combine(p.FiscalFolder, "device.ini")))
                if (l.StartsWith(key + "=")) return l.Substring(key.Length + 1);
            return null;
        }

        /// <summary>Sets a value in the device stand-in's settings file of p.</summary>
        public static void SetDevice(AddOnProcess p, string key, string value)
        {
            string file = Path.Combine(p.FiscalFolder, "device.ini");
            string[] lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++) if (lines[i].StartsWith(key + "=")) lines[i] = key + "=" + value;
            File.WriteAllLines(file, lines);
        }

        /// <summary>What the device stand-in of p has printed (paper.txt; "" before the first print).</summary>
        public static string Paper(AddOnProcess p)
        {
            string f = Path.Combine(p.FiscalFolder, "paper.txt");
            return File.Exists(f) ? File.ReadAllText(f) : "";
        }

        /// <summary>
        /// Prints a receipt of one line (23 % VAT, price with VAT) paid in cash or by card on p's device through the
        /// device library, as the sale would after its number allocation (not shipped); returns its number and UID.
        /// </summary>
        public static int PrintReceipt(AddOnProcess p, decimal dPrice, bool bCard, out string uid)
        {
            Environment.SetEnvironmentVariable("CALLAZA_FM_DIR", p.FiscalFolder);
            var dt = new DataTable();
            foreach (string c in new[] { "ln", "text", "pk", "jc", "sdph", "kodfm" }) dt.Columns.Add(c);
            dt.Rows.Add("1", "Tovar", "1", dPrice.ToString(CultureInfo.InvariantCulture), "23", "");
            var ht = new Hashtable { { "0", "" }, { CALLAZA_EasyPoseKasa.GetValue.Doklad, "" } };
            new CALLAZA_EasyPoseKasa().TlacParagonFM(dt, "", "PB", null, bCard ? new[] { "0", dPrice.ToString(CultureInfo.InvariantCulture) } : null, "", ref ht, null, true, false, "", "");
            if ((string)ht["0"] != "0") throw new InvalidOperationException("device error " + ht["0"]);
            var x = new XmlDocument();
            x.Load(Path.Combine(p.FiscalFolder, "state.xml"));
            uid = x.DocumentElement.SelectSingleNode("LastUID").InnerText;
            return int.Parse((string)ht[CALLAZA_EasyPoseKasa.GetValue.Doklad]);
        }

        // The code-list version the add-on expects (its embedded CALLAZA_Addon.xml), as the code-list import stores it.
        static string CodeListVersion()
        {
            string src = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(AddOnProcess.ExePath))), "Resources", "CALLAZA_Addon.xml");
            var x = new XmlDocument();
            x.Load(src);
            return x.SelectSingleNode("//clversion/version").InnerText.Trim();
        }

        /// <summary>Version of the device stand-in set up as an EasyPos 2010 device (below 30001: the 2010 library).</summary>
        public const string Version2010 = "20100";

        /// <summary>Device files of p with the stand-in's defaults, the device set up as an EasyPos 2010 device.</summary>
        public static void Device2010(AddOnProcess p)
        {
            Environment.SetEnvironmentVariable("CALLAZA_FM_DIR", p.FiscalFolder);
            new CALLAZA_EasyPos2010().StartLibProcedure();
            SetDevice(p, "version", Version2010);
        }

        /// <summary>As Registered, on a 2010 device (Device2010): initialised in FVSERVIS, one start stores this PC's name.</summary>
        public static void Registered2010(AddOnProcess p)
        {
            FromTemplate("registered2010", p, g =>
            {
                Prepared(g);
                Device2010(g);
                var lines = new List<string>(InitialiseLines) { "quit" };
                string output = g.Run("manager", lines.ToArray()) + g.Run("manager", "2", "1", "quit");
                if (Company.Query(g.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL] WHERE U_CALLAZA_VFM='" + Version2010 + "' AND U_CALLAZA_USRC=N'" + Environment.MachineName.ToUpper().Replace("'", "''") + "'").Count != 1)
                    throw new InvalidOperationException("2010 register not initialised:\n" + output);
            });
        }
    }
}
