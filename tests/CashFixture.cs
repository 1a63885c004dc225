using System;
using System.IO;

namespace CALLAZA.Tests
{
    /// <summary>
    /// A register registered "by hand" for this PC (until the registration job's fixture exists): the add-on's database,
    /// the code-list version, a settings row (posting mode 1, slip printing) and a @CALLAZA_POPKL row naming this machine
    /// (connection NTS, eKasa type "1", the device stand-in's serial number, accounts and VAT codes). One start of the
    /// add-on then lets its initialisation rewrite the row from the device; that company and device.ini are copied
    /// for each test.
    /// </summary>
    public static class CashFixture
    {
        static string db, ini;

        public static void RegisteredRegister(AddOnProcess p)
        {
            if (db == null)
            {
                using (var g = new AddOnProcess())
                {
                    // the upgrade run waits a fixed time for the generation: on a busy machine it is tried again
                    for (int i = 0; ; i++)
                    {
                        try { Company.WithDatabase(g); break; }
                        catch (Exception) { if (i == 2) throw; }
                    }
                    string pc = Environment.MachineName.ToUpper().Replace("'", "''");
                    string cdb = Path.GetFileNameWithoutExtension(g.CompanyFile);
                    Company.Exec(g.CompanyFile, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_VRCL='1'");
                    Company.Exec(g.CompanyFile, "INSERT INTO [@CALLAZA_PNAS] (Code,Name,U_CALLAZA_DPUZ,U_CALLAZA_HESA,U_CALLAZA_PVFM,U_CALLAZA_PDB,U_CALLAZA_TPOP,U_CALLAZA_TMIN) " +
                        "VALUES ('1','1','1','','35010','" + cdb + "','Y','Y')");
                    Company.Exec(g.CompanyFile, "INSERT INTO [@CALLAZA_POPKL] (Code,Name,U_CALLAZA_OPKL,U_CALLAZA_MPKL,U_CALLAZA_USRC,U_CALLAZA_ITP,U_CALLAZA_FMC," +
                        "U_CALLAZA_SN,U_CALLAZA_CURR,U_CALLAZA_VFM,U_CALLAZA_UCT,U_CALLAZA_UKA,U_CALLAZA_UHV,U_CALLAZA_UZA,U_CALLAZA_UDP,U_CALLAZA_UVV,U_CALLAZA_UDO," +
                        "U_CALLAZA_V0U,U_CALLAZA_V0K,U_CALLAZA_V1U,U_CALLAZA_V1K,U_CALLAZA_V2U,U_CALLAZA_V2K,U_CALLAZA_V3U,U_CALLAZA_V3K,U_CALLAZA_V4U,U_CALLAZA_V4K,U_CALLAZA_V5U,U_CALLAZA_V5K) " +
                        "VALUES ('1','1',1,1,N'" + pc + "','NTS','1','EP0001234567','EUR','35010','211000','261000','211000','648000','343000','395000','504000'," +
                        "'343100','V0','343120','V2','343120','V2','343110','V1','343120','V2','343110','V1')");
                    string output = g.Run("kasa1", "", "quit");
                    if (!output.Contains("CALLAZA_m_InitializeEasyPos_01")) throw new InvalidOperationException("register not started:\n" + output);
                    db = Path.Combine(Path.GetTempPath(), "regpokladna-reg-" + Guid.NewGuid().ToString("N") + ".db");
                    File.Copy(g.CompanyFile, db);
                    ini = File.ReadAllText(Path.Combine(g.FiscalFolder, "device.ini"));
                }
            }
            File.Copy(db, p.CompanyFile, true);
            Directory.CreateDirectory(p.FiscalFolder);
            File.WriteAllText(Path.Combine(p.FiscalFolder, "device.ini"), ini);
        }
    }
}
