/*
 * Integration tests run the add-on as a separate process through AddOnProcess, feed it scripted
 * commands and check its text output, the company file it uses and the daily log in the Reports
 * folder next to the executable. The first test starts from a new company, while the second first
 * prepares one with Company.WithDatabase and then reads tables back with SQL queries before
 * starting the add-on.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace CALLAZA.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewCompanyStartsWithoutAddOnTablesListsMenuAndShutsDown()
        {
            using (var p = new AddOnProcess())
            {
                string log = Path.Combine(Path.GetDirectoryName(AddOnProcess.ExePath), "Reports");
                // Count the lines before Run so that Skip(before) further down checks only the
                // lines this run appends, since the same day's log may already hold entries from
                // earlier runs.
                int before = LogLines(log);
                string output = p.Run("manager", "menus", "quit");

                Assert.True(File.Exists(p.CompanyFile));
                Assert.Contains("CALLAZA_RP_DBGENER", output);
                Assert.Contains("CALLAZA_RP_Prevzatie", output);
                // without the add-on's tables the checks put it in the mode without the fiscal module: no question asked
                Assert.DoesNotContain("MESSAGE:", output);
                var added = File.ReadAllLines(LogFile(log)).Skip(before).ToList();
                Assert.Contains(added, l => l.Contains("Start Add-on"));
                Assert.Contains(added, l => l.Contains("Stop Add-on (ShutDown)"));
            }
        }

        [Fact]
        public void UpgradeEntryCreatesTablesAndVersionRowAndNextStartFindsThem()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                Assert.NotEmpty(Company.Query(p.CompanyFile, "SELECT TableName FROM OUTB WHERE TableName='CALLAZA_POPRG'"));
                Assert.NotEmpty(Company.Query(p.CompanyFile, "SELECT AliasID FROM CUFD WHERE TableID='OINV' AND AliasID='CALLAZA_REF'"));
                // Indexing ver[0] throws when the version table is empty, so these two checks also
                // require at least one row.
                var ver = Company.Query(p.CompanyFile, "SELECT U_CALLAZA_VRAD, U_CALLAZA_VRDB, U_CALLAZA_ACOD FROM [@CALLAZA_VER]");
                Assert.Equal("1.0.0", ver[0]["U_CALLAZA_VRAD"]);
                Assert.Equal("RP", ver[0]["U_CALLAZA_ACOD"]);

                // code lists not imported yet: mode without the fiscal module, no question; the database itself is up to date
                string output = p.Run("manager", "menu CALLAZA_RP_DBGENER", "show CALLAZA_DBGENER_1", "quit");
                Assert.DoesNotContain("MESSAGE:", output);
                Assert.Contains("MODE fm_OK_MODE", output);
                Assert.Contains("ITEM CALLAZA_EAD1 EDIT (disabled) = 1.0.0", output);
                Assert.Contains("ITEM CALLAZA_EDB1 EDIT (disabled) = 1.0.0", output);
            }
        }

        /// <summary>
        /// The name is the current date formatted as yyyyMMdd, which is eight digits, followed by
        /// .LOG.
        /// </summary>
        static string LogFile(string folder)
        {
            return Path.Combine(folder, System.DateTime.Now.ToString("yyyyMMdd") + ".LOG");
        }

        static int LogLines(string folder)
        {
            // Returns 0 when no log exists yet, so Skip(0) keeps every line of the new file.
            return File.Exists(LogFile(folder)) ? File.ReadAllLines(LogFile(folder)).Length : 0;
        }
    }
}
