using System;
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
                // (code lists not imported yet: no question, see StartTests.UpgradeEntryCreatesTablesAndVersionRowAndNextStartFindsThem)
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_VRCL='1'");
                Assert.Contains(Question, p.Run("manager", "1", "", "", "quit"));

                // the older three-letter language code counts as the add-on's one
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_LNGM='SVK'");
                Assert.Contains(Question, p.Run("manager", "1", "", "", "quit"));

                // another language: no question, and the upgrade refuses with the code's message, writing no version row
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_LNGM='CZ'");
                string output = p.Run("manager", "menu CALLAZA_RP_DBGENER", "show CALLAZA_DBGENER_1", "press CALLAZA_DBGENER_1 1", "wait 2", "show CALLAZA_DBGENER_1", "quit");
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

                string output = p.Run("manager", "menu CALLAZA_RP_DBGENER", "show CALLAZA_DBGENER_1", "press CALLAZA_DBGENER_1 1", "wait 6", "quit");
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

        // The KDPH code list (FZCIS) with its row form (FDCIS): add, edit by double-click, delete the clicked row.
        [Fact]
        public void KdphListAddsEditsAndDeletesRows()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                string output = p.Run("manager", "menu CALLAZA_RP_KDPH",
                    "press CALLAZA_FZCIS_1 6", "select CALLAZA_FDCIS_2 CALLAZA_CKDP V2", "select CALLAZA_FDCIS_2 CALLAZA_CKOP I2", "press CALLAZA_FDCIS_2 1",
                    "press CALLAZA_FZCIS_1 6", "select CALLAZA_FDCIS_3 CALLAZA_CKDP V1", "select CALLAZA_FDCIS_3 CALLAZA_CKOP I1", "press CALLAZA_FDCIS_3 1",
                    "show CALLAZA_FZCIS_1",
                    "dblclick CALLAZA_FZCIS_1 CALLAZA_MKDPH Col0 2", "show CALLAZA_FDCIS_4", "select CALLAZA_FDCIS_4 CALLAZA_CKOP I0", "press CALLAZA_FDCIS_4 1",
                    "click CALLAZA_FZCIS_1 CALLAZA_MKDPH Col0 1", "press CALLAZA_FZCIS_1 5", "1",
                    "show CALLAZA_FZCIS_1", "quit");
                Assert.Contains("ROW CALLAZA_MKDPH 1: #= | Col0=V1 | Col2=DPH výstup 10 % | Col3=I1 | Col4=DPH vstup 10 %", output);
                Assert.Contains("ROW CALLAZA_MKDPH 2: #= | Col0=V2 | Col2=DPH výstup 20 % | Col3=I2 | Col4=DPH vstup 20 %", output);
                Assert.Contains("ITEM CALLAZA_CKOP COMBO = I2 (DPH vstup 20 %)", output);   // the edit form shows the stored row
                Assert.Contains("MESSAGE: CALLAZA_m_DELETECiselnik_02", output);
                Assert.Contains("ROW CALLAZA_MKDPH 1: #= | Col0=V2 | Col2=DPH výstup 20 % | Col3=I0 | Col4=DPH vstup 0 %", output);

                var rows = Company.Query(p.CompanyFile, "SELECT Code, U_CALLAZA_KDP, U_CALLAZA_KOP FROM [@CALLAZA_PKDPH]");
                Assert.Single(rows);
                Assert.Equal("V2", rows[0]["U_CALLAZA_KDP"]);
                Assert.Equal("I0", rows[0]["U_CALLAZA_KOP"]);
            }
        }

        // FDCIS refuses a row without both VAT groups; FZCIS deletes nothing without a clicked row or when the question is
        // answered "no".
        [Fact]
        public void KdphListRefusesIncompleteRowAndDeleteWithoutSelectionOrConsent()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_PKDPH] (Code, Name, U_CALLAZA_KDP, U_CALLAZA_KOP) VALUES ('00000001', '00000001', 'V1', 'I1')");
                string output = p.Run("manager", "menu CALLAZA_RP_KDPH",
                    "press CALLAZA_FZCIS_1 6", "select CALLAZA_FDCIS_2 CALLAZA_CKDP V2", "press CALLAZA_FDCIS_2 1", "", "forms",
                    "close CALLAZA_FDCIS_2",
                    "press CALLAZA_FZCIS_1 5", "",
                    "click CALLAZA_FZCIS_1 CALLAZA_MKDPH Col0 1", "press CALLAZA_FZCIS_1 5", "2", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_TestMandatoryItems_01 Vstupná skupina DPH [1:OK]", output);
                Assert.Contains("FORM CALLAZA_FDCIS_2", output.Substring(output.IndexOf("CALLAZA_m_TestMandatoryItems_01")));
                Assert.Contains("MESSAGE: CALLAZA_m_DELETECiselnik_03", output);
                Assert.Contains("MESSAGE: CALLAZA_m_DELETECiselnik_02", output);
                var rows = Company.Query(p.CompanyFile, "SELECT U_CALLAZA_KDP FROM [@CALLAZA_PKDPH]");
                Assert.Single(rows);
                Assert.Equal("V1", rows[0]["U_CALLAZA_KDP"]);
            }
        }

        // FDIC imports the shipped code list: rows, user-field valid values and the code-list version are stored; the
        // default-setup procedure is not shipped, so the import thread shows the host's error in a message box; the next
        // start finds the code lists current and asks the manager about the mode.
        [Fact]
        public void ImportOfShippedCodeListStoresVersionAndNextStartFindsItCurrent()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                string file = Path.Combine(Path.GetDirectoryName(AddOnProcess.ExePath), "CodeList", "CALLAZA_CodeList_SK.xml");
                string output = p.Run("manager", "menu CALLAZA_RP_ImportCis", "set CALLAZA_FDIC_1 CALLAZA_EC " + file, "press CALLAZA_FDIC_1 3", "wait 10", "quit");
                Assert.Contains("Could not find stored procedure 'sp_CALLAZA_RP_DefaultSetup'.", output);

                Assert.Equal(3, Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_PKDPH]").Count);
                Assert.Equal("1", Company.Query(p.CompanyFile, "SELECT U_CALLAZA_VRCL FROM [@CALLAZA_VER]")[0]["U_CALLAZA_VRCL"]);
                Assert.Equal(2, Company.Query(p.CompanyFile, "SELECT FldValue FROM UFD1 WHERE TableID='@CALLAZA_PNAS' AND FldValue IN ('Y','N') AND FieldID=(SELECT FieldID FROM CUFD WHERE TableID='@CALLAZA_PNAS' AND AliasID='CALLAZA_DPUZ')").Count);

                output = p.Run("manager", "1", "", "", "menu CALLAZA_RP_DBGENER", "show CALLAZA_DBGENER_2", "quit");
                Assert.Contains(Question, output);
                Assert.Contains("ITEM CALLAZA_ECL1 EDIT (disabled) = 1", output);
            }
        }

        // Closing FDIC while its import runs is refused until the import has ended: the import goes on to store the
        // version, and the form closes afterwards.
        [Fact]
        public void ImportGoesOnWhenFormIsClosedDuringIt()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                string file = Path.Combine(Path.GetDirectoryName(AddOnProcess.ExePath), "CodeList", "CALLAZA_CodeList_SK.xml");
                string output = p.Run("manager", "menu CALLAZA_RP_ImportCis", "set CALLAZA_FDIC_1 CALLAZA_EC " + file, "press CALLAZA_FDIC_1 3",
                    "close CALLAZA_FDIC_1", "wait 10", "", "wait 1", "close CALLAZA_FDIC_1", "quit");
                Assert.Contains("CANCELLED et_FORM_CLOSE CALLAZA_FDIC_1", output);
                Assert.Contains("FORM CLOSED CALLAZA_FDIC_1", output);
                Assert.Equal("1", Company.Query(p.CompanyFile, "SELECT U_CALLAZA_VRCL FROM [@CALLAZA_VER]")[0]["U_CALLAZA_VRCL"]);
            }
        }

        // FDIC refuses an empty or missing file name before deleting anything; a file not valid against the schema imports
        // nothing and leaves the version unchanged.
        [Fact]
        public void ImportRefusesMissingAndInvalidFiles()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                string bad = Path.Combine(p.Folder, "bad.xml");
                File.WriteAllText(bad, "<?xml version=\"1.0\"?><CodeList lng=\"SK\"><Table name=\"CALLAZA_PKDPH\"><Row Name=\"x\" U_CALLAZA_KDP=\"V9\"/></Table></CodeList>");
                string output = p.Run("manager", "menu CALLAZA_RP_ImportCis",
                    "press CALLAZA_FDIC_1 3", "",
                    "set CALLAZA_FDIC_1 CALLAZA_EC " + Path.Combine(p.Folder, "none.xml"), "press CALLAZA_FDIC_1 3", "",
                    "set CALLAZA_FDIC_1 CALLAZA_EC " + bad, "press CALLAZA_FDIC_1 3", "wait 3", "show CALLAZA_FDIC_1", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_TestFile_01 [1:OK]", output);
                Assert.Contains("MESSAGE: CALLAZA_m_TestFile_02 [1:OK]", output);
                Assert.Contains("ITEM CALLAZA_LPSS STATIC = CALLAZA_m_FillCodeList_05", output);
                Assert.Empty(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_PKDPH]"));
                Assert.Equal("", Company.Query(p.CompanyFile, "SELECT ISNULL(U_CALLAZA_VRCL,'') AS v FROM [@CALLAZA_VER]")[0]["v"]);
            }
        }

        const string SettingsRow = "INSERT INTO [@CALLAZA_PNAS] (Code, Name, U_CALLAZA_MOD, U_CALLAZA_TCN, U_CALLAZA_PLA4) VALUES ('00000001', '00000001', 'A', 'N', 'Stravné lístky')";

        // FDNAS shows the stored settings, refuses to close without the posting mode, stores the changes (the
        // password encoded) and the add-on reads them again at the next start.
        [Fact]
        public void GeneralSettingsAreStoredAndReadAgain()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                Company.Exec(p.CompanyFile, SettingsRow);
                string output = p.Run("manager", "menu CALLAZA_RP_Nastavenia", "show CALLAZA_FDNAS_1",
                    "close CALLAZA_FDNAS_1", "", "forms",
                    "select CALLAZA_FDNAS_1 CALLAZA_CDPUZ Y", "press CALLAZA_FDNAS_1 CALLAZA_F2", "set CALLAZA_FDNAS_1 CALLAZA_EPLA5 Poukážky",
                    "set CALLAZA_FDNAS_1 CALLAZA_EHES1 tajne", "set CALLAZA_FDNAS_1 CALLAZA_EHES2 tajne",
                    "press CALLAZA_FDNAS_1 CALLAZA_F3", "press CALLAZA_FDNAS_1 CALLAZA_HMDU", "set CALLAZA_FDNAS_1 CALLAZA_EMDUT 1930",
                    "press CALLAZA_FDNAS_1 1",
                    "close CALLAZA_FDNAS_1", "quit");
                Assert.Contains("MODE fm_OK_MODE PANE 1", output);
                Assert.Contains("ITEM CALLAZA_CMOD COMBO = A (Cena s DPH)", output);
                Assert.Contains("MESSAGE: CALLAZA_m_FORM_CLOSE_BeforeActionTRUE_01 [", output);
                Assert.Contains("FORM CALLAZA_FDNAS_1 CALLAZA_FDNAS", output.Substring(output.IndexOf("CALLAZA_m_FORM_CLOSE_BeforeActionTRUE_01")));
                Assert.Contains("FORM CLOSED CALLAZA_FDNAS_1", output);
                var row = Company.Query(p.CompanyFile, "SELECT U_CALLAZA_DPUZ, U_CALLAZA_PLA4, U_CALLAZA_PLA5, U_CALLAZA_HESA, U_CALLAZA_MDU, U_CALLAZA_MDUT FROM [@CALLAZA_PNAS]")[0];
                // the reminder time typed as 1930 is normalised to 19:30 and stored as the host's HHMM time
                Assert.Equal("Y", row["U_CALLAZA_MDU"]);
                Assert.Equal(1930, Convert.ToInt32(row["U_CALLAZA_MDUT"]));
                Assert.Equal("Y", row["U_CALLAZA_DPUZ"]);
                Assert.Equal("Stravné lístky", row["U_CALLAZA_PLA4"]);
                Assert.Equal("Poukážky", row["U_CALLAZA_PLA5"]);
                Assert.NotEqual("", row["U_CALLAZA_HESA"]);
                Assert.DoesNotContain("tajne", (string)row["U_CALLAZA_HESA"]);

                // with the code lists current the start-up initialisation runs: the posting mode is set, so it does not
                // send the user to the settings
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_VRCL='1'");
                output = p.Run("manager", "1", "", "menu CALLAZA_RP_Nastavenia", "show CALLAZA_FDNAS_1", "quit");
                Assert.Contains(Question, output);
                Assert.DoesNotContain("CALLAZA_m_PolozkaUctovanieD_VD_01", output);
                Assert.Contains("ITEM CALLAZA_CDPUZ COMBO = Y (Platba)", output);
            }
        }

        // After a saved password change, a change of another setting in the same open form is saved too.
        [Fact]
        public void SettingsSaveAgainAfterPasswordChange()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                Company.Exec(p.CompanyFile, SettingsRow);
                string output = p.Run("manager", "menu CALLAZA_RP_Nastavenia", "select CALLAZA_FDNAS_1 CALLAZA_CDPUZ Y", "press CALLAZA_FDNAS_1 CALLAZA_F2",
                    "set CALLAZA_FDNAS_1 CALLAZA_EHES1 tajne", "set CALLAZA_FDNAS_1 CALLAZA_EHES2 tajne", "press CALLAZA_FDNAS_1 1",
                    "set CALLAZA_FDNAS_1 CALLAZA_EPLA5 Poukážky", "press CALLAZA_FDNAS_1 1", "", "quit");
                Assert.DoesNotContain("CALLAZA_m_ValidateHESA_01", output);
                Assert.Equal("Poukážky", Company.Query(p.CompanyFile, "SELECT U_CALLAZA_PLA5 FROM [@CALLAZA_PNAS]")[0]["U_CALLAZA_PLA5"]);
            }
        }

        // The privileged-operations password changes only with the right old password and two equal new entries; a
        // cashier cannot edit the posting mode, so closing without it is only reported.
        [Fact]
        public void SettingsPasswordChangeRules()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                Company.Exec(p.CompanyFile, SettingsRow);
                string output = p.Run("kasa1", "menu CALLAZA_RP_Nastavenia", "show CALLAZA_FDNAS_1", "close CALLAZA_FDNAS_1", "", "forms", "quit");
                Assert.Contains("ITEM CALLAZA_CDPUZ COMBO (disabled) = ", output);
                Assert.Contains("MESSAGE: CALLAZA_m_FORM_CLOSE_BeforeActionTRUE_01", output);
                Assert.Contains("FORM CLOSED CALLAZA_FDNAS_1", output);

                p.Run("manager", "menu CALLAZA_RP_Nastavenia", "select CALLAZA_FDNAS_1 CALLAZA_CDPUZ N", "press CALLAZA_FDNAS_1 CALLAZA_F2",
                    "set CALLAZA_FDNAS_1 CALLAZA_EHES1 tajne", "set CALLAZA_FDNAS_1 CALLAZA_EHES2 tajne", "press CALLAZA_FDNAS_1 1", "quit");
                string first = (string)Company.Query(p.CompanyFile, "SELECT U_CALLAZA_HESA FROM [@CALLAZA_PNAS]")[0]["U_CALLAZA_HESA"];
                Assert.NotEqual("", first);

                output = p.Run("manager", "menu CALLAZA_RP_Nastavenia", "press CALLAZA_FDNAS_1 CALLAZA_F2",
                    "set CALLAZA_FDNAS_1 CALLAZA_EHES0 zle", "set CALLAZA_FDNAS_1 CALLAZA_EHES1 nove", "set CALLAZA_FDNAS_1 CALLAZA_EHES2 nove", "press CALLAZA_FDNAS_1 1", "");
                Assert.Contains("MESSAGE: CALLAZA_m_ValidateHESA_01", output);
                Assert.Equal(first, Company.Query(p.CompanyFile, "SELECT U_CALLAZA_HESA FROM [@CALLAZA_PNAS]")[0]["U_CALLAZA_HESA"]);

                output = p.Run("manager", "menu CALLAZA_RP_Nastavenia", "press CALLAZA_FDNAS_1 CALLAZA_F2",
                    "set CALLAZA_FDNAS_1 CALLAZA_EHES0 tajne", "set CALLAZA_FDNAS_1 CALLAZA_EHES1 nove", "set CALLAZA_FDNAS_1 CALLAZA_EHES2 nova", "press CALLAZA_FDNAS_1 1", "",
                    "set CALLAZA_FDNAS_1 CALLAZA_EHES2 nove", "press CALLAZA_FDNAS_1 1", "quit");
                Assert.Contains("MESSAGE: CALLAZA_m_ValidateHESA_03", output);
                string second = (string)Company.Query(p.CompanyFile, "SELECT U_CALLAZA_HESA FROM [@CALLAZA_PNAS]")[0]["U_CALLAZA_HESA"];
                Assert.NotEqual(first, second);
                Assert.NotEqual("", second);
            }
        }

        // FDNASX stores the report user and the encoded password; a wrong current password is refused; changing the
        // database login needs the add-on's procedure, which is not shipped.
        [Fact]
        public void ExtendedSettingsStoreUserAndEncodedPassword()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                string output = p.Run("manager", "menu CALLAZA_RP_NastaveniaX", "set CALLAZA_FDNASX_1 CALLAZA_ERPTN rptuser", "press CALLAZA_FDNASX_1 1",
                    "type CALLAZA_FDNASX_1 CALLAZA_ERPT1 Hes1o", "type CALLAZA_FDNASX_1 CALLAZA_ERPT2 Hes1o", "press CALLAZA_FDNASX_1 CALLAZA_BRPTP1",
                    "show CALLAZA_FDNASX_1",
                    "type CALLAZA_FDNASX_1 CALLAZA_ERPT0 zle", "type CALLAZA_FDNASX_1 CALLAZA_ERPT1 nove", "type CALLAZA_FDNASX_1 CALLAZA_ERPT2 nove", "press CALLAZA_FDNASX_1 CALLAZA_BRPTP1", "",
                    "type CALLAZA_FDNASX_1 CALLAZA_ERPT0 Hes1o", "type CALLAZA_FDNASX_1 CALLAZA_ERPT1 nove", "type CALLAZA_FDNASX_1 CALLAZA_ERPT2 nove", "press CALLAZA_FDNASX_1 CALLAZA_BRPTP", "", "quit");
                Assert.Contains("ITEM CALLAZA_ERPT0 EDIT = *****", output);
                Assert.Contains("MESSAGE: CALLAZA_m_ValidateNastavenie_01", output);
                Assert.Contains("Could not find stored procedure 'sp_CALLAZA_RP_VerifyDbUser'.", output);
                Assert.DoesNotContain("nove", output);
                var row = Company.Query(p.CompanyFile, "SELECT U_CALLAZA_RPTN, U_CALLAZA_RPTP FROM [@CALLAZA_NAS]");
                Assert.Single(row);
                Assert.Equal("rptuser", row[0]["U_CALLAZA_RPTN"]);
                string stored = (string)row[0]["U_CALLAZA_RPTP"];
                Assert.NotEqual("", stored);
                Assert.DoesNotContain("Hes1o", stored);
            }
        }

        // Switching the company re-runs the checks on the other company (log lines old/new), switching the
        // language reloads the menu, server termination writes its stop line and ends the program.
        [Fact]
        public void CompanyAndLanguageChangeAndServerTermination()
        {
            using (var p = new AddOnProcess())
            using (var other = new AddOnProcess())
            {
                Company.WithDatabase(other);
                string log = Path.Combine(Path.GetDirectoryName(AddOnProcess.ExePath), "Reports", System.DateTime.Now.ToString("yyyyMMdd") + ".LOG");
                int before = File.Exists(log) ? File.ReadAllLines(log).Length : 0;
                string output = p.Run("manager", "company " + other.CompanyFile, "menu CALLAZA_RP_DBGENER", "show CALLAZA_DBGENER_1",
                    "language EN", "menus", "terminate", "menus");
                Assert.Contains("COMPANY " + other.CompanyFile, output);
                Assert.Contains("ITEM CALLAZA_EDB1 EDIT (disabled) = 1.0.0", output);   // the checks now see the other company's database
                Assert.Contains("MODE fm_OK_MODE", output);
                Assert.Contains("LANGUAGE ln_English", output);
                Assert.Contains("MENU     CALLAZA_RP_Sprava", output.Substring(output.IndexOf("LANGUAGE ln_English")));
                var added = File.ReadAllLines(log).Skip(before).ToList();
                int old = added.FindIndex(l => l.Contains("CompanyChanged (old)"));
                Assert.True(old >= 0 && added[old + 1].Contains("CompanyChanged (new)"));
                Assert.Contains(added, l => l.Contains("LanguageChanged (ln_English)"));
                Assert.Contains(added, l => l.Contains("Stop Add-on (ServerTerminition)"));
                Assert.DoesNotContain(added, l => l.Contains("Stop Add-on (ShutDown)"));
            }
        }
    }
}
