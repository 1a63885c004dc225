using System;
using System.IO;
using System.Xml;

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
        static string cachedFolder;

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
            if (cachedFolder == null)
            {
                using (var g = new AddOnProcess())
                {
                    Prepared(g);
                    var lines = new System.Collections.Generic.List<string>(InitialiseLines) { "quit" };
                    string output = g.Run("manager", lines.ToArray());
                    if (Company.Query(g.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL]").Count != 1) throw new InvalidOperationException("register not initialised:\n" + output);
                    // first start on it: connection type asked once more (this PC's name is stored), record completed from the device
                    output += g.Run("manager", "2", "1", "", "quit");
                    if (Company.Query(g.CompanyFile, "SELECT Code FROM [@CALLAZA_POPKL] WHERE U_CALLAZA_USRC=N'" + Environment.MachineName.ToUpper().Replace("'", "''") + "'").Count != 1)
                        throw new InvalidOperationException("register not found at start:\n" + output);
                    string folder = Path.Combine(Path.GetTempPath(), "regpokladna-reg-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(Path.Combine(folder, "FM"));
                    File.Copy(g.CompanyFile, Path.Combine(folder, "company.db"));
                    foreach (string f in Directory.GetFiles(g.FiscalFolder)) File.Copy(f, Path.Combine(folder, "FM", Path.GetFileName(f)));
                    cachedFolder = folder;
                }
            }
            File.Copy(Path.Combine(cachedFolder, "company.db"), p.CompanyFile, true);
            Directory.CreateDirectory(p.FiscalFolder);
            foreach (string f in Directory.GetFiles(Path.Combine(cachedFolder, "FM"))) File.Copy(f, Path.Combine(p.FiscalFolder, Path.GetFileName(f)), true);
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

        // The code-list version the add-on expects (its embedded CALLAZA_Addon.xml), as the code-list import stores it.
        static string CodeListVersion()
        {
            string src = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(AddOnProcess.ExePath))), "Resources", "CALLAZA_Addon.xml");
            var x = new XmlDocument();
            x.Load(src);
            return x.SelectSingleNode("//clversion/version").InnerText.Trim();
        }
    }
}
