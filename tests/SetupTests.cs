using System.IO;
using System.Linq;
using Xunit;

namespace CALLAZA.Tests
{
    public class SetupTests
    {
        const string Question = "MESSAGE: Chcete režim bez fiškálneho modulu?";

        // Start-up checks: the manager is asked about the mode without the fiscal module only when the database is at the
        // add-on's version, in the add-on's language, and the code lists are at the embedded version.
        [Fact]
        public void StartupChecksFollowTheVersionRow()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                // code lists not imported yet: mode without the fiscal module, no question; the database itself is up to date
                string output = p.Run("manager", "menu CALLAZA_RP_DBGENER", "show CALLAZA_DBGENER_1", "quit");
                Assert.DoesNotContain("MESSAGE:", output);
                Assert.Contains("MODE fm_OK_MODE", output);

                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_VRCL='1'");
                Assert.Contains(Question, p.Run("manager", "1", "", "", "quit"));

                // the older three-letter language code counts as the add-on's one
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_LNGM='SVK'");
                Assert.Contains(Question, p.Run("manager", "1", "", "", "quit"));

                // another language: no question, and the upgrade refuses with the code's message, writing no version row
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_LNGM='CZ'");
                output = p.Run("manager", "menu CALLAZA_RP_DBGENER", "show CALLAZA_DBGENER_1", "press CALLAZA_DBGENER_1 1", "wait 2", "show CALLAZA_DBGENER_1", "quit");
                Assert.DoesNotContain(Question, output);
                Assert.Contains("MODE fm_UPDATE_MODE", output);
                Assert.Contains("ITEM CALLAZA_EPS EDIT (disabled) = CALLAZA_m_VerifyLngSpec_01", output);
                Assert.Single(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_VER]"));
            }
        }

        // An older add-on version in the version row makes the checks test the schema; the upgrade then creates only what
        // is missing and writes a new version row.
        [Fact]
        public void OlderVersionRowRunsSchemaTestAndUpgradeCreatesWhatIsMissing()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_VRAD='0.9.0', U_CALLAZA_VRCL='1'");
                Company.Exec(p.CompanyFile, "DELETE FROM CUFD WHERE TableID='@CALLAZA_PKDPH'");
                Company.Exec(p.CompanyFile, "DELETE FROM OUTB WHERE TableName='CALLAZA_PKDPH'");
                Company.Exec(p.CompanyFile, "DROP TABLE [@CALLAZA_PKDPH]");
                string reports = Path.Combine(Path.GetDirectoryName(AddOnProcess.ExePath), "Reports");
                var logsBefore = Directory.GetFiles(reports, "DBGENER_*.LOG");

                string output = p.Run("manager", "menu CALLAZA_RP_DBGENER", "show CALLAZA_DBGENER_1", "press CALLAZA_DBGENER_1 1", "wait 4", "quit");
                Assert.DoesNotContain(Question, output);
                Assert.Contains("MODE fm_UPDATE_MODE", output);
                Assert.Contains("ITEM CALLAZA_EAD1 EDIT (disabled) = 0.9.0", output);

                Assert.NotEmpty(Company.Query(p.CompanyFile, "SELECT TableName FROM OUTB WHERE TableName='CALLAZA_PKDPH'"));
                Assert.Equal(3, Company.Query(p.CompanyFile, "SELECT AliasID FROM CUFD WHERE TableID='@CALLAZA_PKDPH'").Count);
                var ver = Company.Query(p.CompanyFile, "SELECT U_CALLAZA_VRAD, U_CALLAZA_VRCL FROM [@CALLAZA_VER] ORDER BY U_CALLAZA_VER");
                Assert.Equal(2, ver.Count);
                Assert.Equal("1.0.0", ver[1]["U_CALLAZA_VRAD"]);
                Assert.Equal("1", ver[1]["U_CALLAZA_VRCL"]);
                string log = File.ReadAllText(Directory.GetFiles(reports, "DBGENER_*.LOG").Except(logsBefore).Single());
                Assert.Matches(@"@CALLAZA_PKDPH \.+ OK", log);
                Assert.Matches(@"@CALLAZA_POPRG \.+ exists", log);

                // the next start finds the database at the add-on's version and the code lists current
                Assert.Contains(Question, p.Run("manager", "1", "", "", "quit"));
            }
        }
    }
}
