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

        static string LogFile(string folder)
        {
            return Path.Combine(folder, System.DateTime.Now.ToString("yyyyMMdd") + ".LOG");
        }

        static int LogLines(string folder)
        {
            return File.Exists(LogFile(folder)) ? File.ReadAllLines(LogFile(folder)).Length : 0;
        }
    }
}
