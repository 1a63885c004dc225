using System;
using System.IO;

namespace CALLAZA.Tests
{
    /// <summary>
    /// A register for this PC taken over by the cashier, prepared "by hand" until the registration, takeover and setup
    /// jobs are merged: the add-on's database, code-list version, settings row (FISKAL on invoices and deliveries, prices
    /// with VAT), a @CALLAZA_POPKL row naming this machine (NTS, eKasa, the device stand-in's serial), card payments on, an open
    /// @CALLAZA_POHOT takeover. POPKL.FMD is made a text column (the device's FM serial number goes there). One start lets
    /// the initialisation rewrite the row from the device; that company and device.ini are copied for each test.
    /// </summary>
    public static class SaleFixture
    {
        static string db, ini;

        public static void TakenOverRegister(AddOnProcess p)
        {
            if (db == null)
            {
                using (var g = new AddOnProcess())
                {
                    Company.WithDatabase(g);
                    string pc = Environment.MachineName.ToUpper().Replace("'", "''");
                    string cdb = Path.GetFileNameWithoutExtension(g.CompanyFile);
                    foreach (string sql in new[] {
                        "UPDATE [@CALLAZA_VER] SET U_CALLAZA_VRCL='1'",
                        "DROP TRIGGER [@CALLAZA_POPKL_U_CALLAZA_FMD_i]", "DROP TRIGGER [@CALLAZA_POPKL_U_CALLAZA_FMD_u]",
                        "ALTER TABLE [@CALLAZA_POPKL] DROP COLUMN U_CALLAZA_FMD", "ALTER TABLE [@CALLAZA_POPKL] ADD COLUMN U_CALLAZA_FMD NVARCHAR(30)",
                        "INSERT INTO [@CALLAZA_PNAS] (Code,Name,U_CALLAZA_DPUZ,U_CALLAZA_HESA,U_CALLAZA_PVFM,U_CALLAZA_PDB,U_CALLAZA_TPOP,U_CALLAZA_TMIN,U_CALLAZA_FAK,U_CALLAZA_DOD,U_CALLAZA_MOD,U_CALLAZA_JCD) " +
                            "VALUES ('1','1','N','','35010','" + cdb + "','Y','Y','Y','Y','A','Y')",
                        "INSERT INTO [@CALLAZA_POPKL] (Code,Name,U_CALLAZA_OPKL,U_CALLAZA_MPKL,U_CALLAZA_USRC,U_CALLAZA_ITP,U_CALLAZA_FMC,U_CALLAZA_SN,U_CALLAZA_CURR,U_CALLAZA_VFM," +
                            "U_CALLAZA_UCT,U_CALLAZA_UKA,U_CALLAZA_UHV,U_CALLAZA_UZA,U_CALLAZA_UDP,U_CALLAZA_UVV,U_CALLAZA_UDO,U_CALLAZA_V0U,U_CALLAZA_V0K,U_CALLAZA_V1U,U_CALLAZA_V1K," +
                            "U_CALLAZA_V2U,U_CALLAZA_V2K,U_CALLAZA_V3U,U_CALLAZA_V3K,U_CALLAZA_V4U,U_CALLAZA_V4K,U_CALLAZA_V5U,U_CALLAZA_V5K,U_CALLAZA_KAR) " +
                            "VALUES ('1','1',1,1,N'" + pc + "','NTS','1','EP0001234567','EUR','35010','211000','261000','211000','648000','343000','395000','504000'," +
                            "'343100','V0','343120','V2','343120','V2','343110','V1','343120','V2','343110','V1','Y')",
                        "INSERT INTO [@CALLAZA_POHOT] (Code,Name,U_CALLAZA_OHOT,U_CALLAZA_OPKL,U_CALLAZA_DAPR,U_CALLAZA_TIPR,U_CALLAZA_USP,U_CALLAZA_VST) " +
                            "VALUES ('1','1',1,1,'" + DateTime.Today.ToString("yyyyMMdd") + "',800,'kasa1',0)" })
                        Company.Exec(g.CompanyFile, sql);
                    string output = g.Run("kasa1", "", "quit");
                    if (!output.Contains("CALLAZA_m_InitializeEasyPos_01")) throw new InvalidOperationException("register not started:\n" + output);
                    db = Path.Combine(Path.GetTempPath(), "regpokladna-sale-" + Guid.NewGuid().ToString("N") + ".db");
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
