/*
 * Drives the add-on through its licence menu as a scripted session and checks the text it prints
 * for each shown form and message, plus the request file written to disk. Each test starts a fresh
 * AddOnProcess with the company database attached. It feeds Run a list of commands: menu, set,
 * press and wait, with bare lines as answers to prompts and messages. After picks out the part of
 * the output that follows a marker, so an assertion only sees what was shown from that point on.
 * One test covers the licence form and two cover the request form.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace CALLAZA.Tests
{
    /// <summary>Licence screens: FDLIC (licence file refused, demo mode stays), FDLICR with FDLICP (request file).</summary>
    public class LicenceTests
    {
        /// <summary>
        /// Both dates are taken from the local date when the class is first used. They use the
        /// yyyyMMdd form the script types into the date fields and expects back in LStart and
        /// LStop.
        /// </summary>
        static readonly string Today = DateTime.Today.ToString("yyyyMMdd");
        static readonly string NextYear = DateTime.Today.AddYears(1).ToString("yyyyMMdd");

        // Lines of the output after the first one starting with marker.
        static string[] After(string output, string marker)
        {
            // Lines are split on \n alone and then lose any trailing \r and spaces. This lets
            // whole-line strings match with Assert.Contains whatever the line endings are.
            var lines = output.Split('\n').Select(l => l.TrimEnd('\r', ' ')).ToArray();
            // Only the first matching line counts, and later lines with the same marker stay
            // inside the slice. StartsWith lets a marker be the start of a longer line, such as a
            // message followed by its button list.
            int i = Array.FindIndex(lines, l => l.StartsWith(marker));
            // An absent marker fails here, with the whole transcript in the message. Returning an
            // empty slice instead would let a later DoesNotContain pass on nothing.
            Assert.True(i >= 0, marker + " not in output:\n" + output);
            // The marker line itself is dropped. The slice runs to the end of the output, so it
            // also holds every dump made after later commands.
            return lines.Skip(i + 1).ToArray();
        }

        [Fact]
        public void LicenceFormShowsNumbersAndRefusesLicenceFile()
        {
            using (var p = new AddOnProcess())
            {
                // The numbers checked as disabled fields below are never typed by the script, so
                // they come from this setup.
                Company.WithDatabase(p);
                string dfl = Path.Combine(p.Folder, "REGPOKLADNA.DFL");
                // The file is well-formed XML placed at the path the picker answer will type.
                // Registering it therefore gets past the missing-file check and reaches the parse
                // refusal.
                File.WriteAllText(dfl, "<licence/>");
                // Script order: show the form and set ELF to none.DFL, which does not exist. Press
                // 1 and dismiss the refusal with "". Press BLF to open the picker and answer its
                // prompt with the dfl path. Show the form, press 1 again, dismiss the refusal and
                // show the form once more.
                string output = p.Run("manager", "menu CALLAZA_RP_Licencia", "show CALLAZA_FDLIC_1",
                    "set CALLAZA_FDLIC_1 CALLAZA_ELF " + Path.Combine(p.Folder, "none.DFL"), "press CALLAZA_FDLIC_1 1", "",
                    "press CALLAZA_FDLIC_1 CALLAZA_BLF", "wait 0.5", dfl, "wait 0.5", "show CALLAZA_FDLIC_1",
                    "press CALLAZA_FDLIC_1 1", "", "show CALLAZA_FDLIC_1", "quit");

                // This is the first dump of the form, made before any file is picked.
                var shown = After(output, "FORM OPENED CALLAZA_FDLIC_1");
                Assert.Contains("ITEM CALLAZA_EVAD EDIT (disabled) = 1.0.0", shown);
                Assert.Contains("ITEM CALLAZA_EVDB EDIT (disabled) = 1.0.0", shown);
                Assert.Contains("ITEM CALLAZA_ECI EDIT (disabled) = 0020000001", shown);
                Assert.Contains("ITEM CALLAZA_ECS EDIT (disabled) = 000000000312345678", shown);
                Assert.Contains("ITEM CALLAZA_EHWK EDIT (disabled) = S0000000001", shown);
                // After trims trailing spaces, so a line ending right at "=" means the field is
                // empty: no licence is registered yet.
                Assert.Contains("ITEM CALLAZA_ELIC EDIT (disabled) =", shown);
                // a file that does not exist is refused before registering
                Assert.Contains("MESSAGE: CALLAZA_m_TestFile_02 [1:OK]", shown);
                // the picked file goes to the field; registering it ends in the refusal, nothing is registered
                var picked = After(output, "PROMPT: CALLAZA_m_SetFile_01");
                // The path typed at the picker prompt lands in ELF, so the second press of 1 works
                // on that file.
                Assert.Contains("ITEM CALLAZA_ELF EDIT = " + dfl, picked);
                // Only the lines after the parse refusal are searched. No registration message may
                // follow it, and the dump made afterwards must still show ELIC, EOD, EDO and EICO
                // empty.
                var refused = After(output, "MESSAGE: CALLAZA_m_ParseLicenceDFL_01");
                Assert.DoesNotContain(refused, l => l.Contains("CALLAZA_m_RegistryLicenceKey_01"));
                Assert.Contains("ITEM CALLAZA_ELIC EDIT (disabled) =", refused);
                Assert.Contains("ITEM CALLAZA_EOD EDIT (disabled) =", refused);
                Assert.Contains("ITEM CALLAZA_EDO EDIT (disabled) =", refused);
                Assert.Contains("ITEM CALLAZA_EICO EDIT (disabled) =", refused);
            }
        }

        [Fact]
        public void LicenceRequestWritesRequestFileWithEnteredDataAndOrder()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                string dir = Path.Combine(p.Folder, "out");
                // The folder must exist before its path is typed as the answer to the folder
                // prompt.
                Directory.CreateDirectory(dir);
                // Script order: BLR opens FDLICR_2, and four fields are filled in it. BOBJ opens
                // FDLICP_3, which is confirmed with button 1. HYES is then pressed, and BDFLR
                // starts the write. The folder prompt gets dir, and two "" answers dismiss the
                // messages that follow. "forms" lists the forms still open.
                string output = p.Run("manager", "menu CALLAZA_RP_Licencia", "press CALLAZA_FDLIC_1 CALLAZA_BLR",
                    "set CALLAZA_FDLICR_2 CALLAZA_EPARN Partner s.r.o.", "set CALLAZA_FDLICR_2 CALLAZA_EEMP podpora@partner.example",
                    "set CALLAZA_FDLICR_2 CALLAZA_EOD " + Today, "set CALLAZA_FDLICR_2 CALLAZA_EDO " + NextYear,
                    "press CALLAZA_FDLICR_2 CALLAZA_BOBJ", "press CALLAZA_FDLICP_3 1",
                    "press CALLAZA_FDLICR_2 CALLAZA_HYES", "press CALLAZA_FDLICR_2 CALLAZA_BDFLR",
                    "wait 0.5", dir, "wait 0.5", "", "wait 0.5", "", "wait 0.5", "forms", "quit");

                // The file name is REGPOKLADNA and the ClientID asserted below, joined by an
                // underscore, with the .dflr extension.
                string file = Path.Combine(dir, "REGPOKLADNA_12345678.dflr");
                // The transcript is the failure message, so a missing file shows what the session
                // printed.
                Assert.True(File.Exists(file), output);
                Assert.Contains("MESSAGE: CALLAZA_m_SendLicenceRequest_03", output);
                Assert.Contains("FORM CLOSED CALLAZA_FDLICR_2", output);
                // The request is an XML document whose root holds a row element. Casting an absent
                // child element to string gives null, so a missing element fails as a mismatch
                // instead of throwing.
                var row = XDocument.Load(file).Root.Element("row");
                Assert.Equal("REGPOKLADNA", (string)row.Element("AddOnName"));
                Assert.Equal("12345678", (string)row.Element("ClientID"));
                Assert.Equal("Vzorová firma s.r.o.", (string)row.Element("ClientName"));
                Assert.Equal("Partner s.r.o.", (string)row.Element("PartnerN"));
                Assert.Equal("Ján Manažér", (string)row.Element("SenderN"));
                Assert.Equal("0020000001", (string)row.Element("InstNr"));
                Assert.Equal(Today, (string)row.Element("LStart"));
                Assert.Equal(NextYear, (string)row.Element("LStop"));
                Assert.Equal("Y", (string)row.Element("Lic"));
                // the confirmed order (FDLICP) is the request's order text
                string order = (string)row.Element("TextOBJ");
                Assert.Contains("Partner s.r.o.", order);
                Assert.Contains(DateTime.Today.AddYears(1).ToString("dd.MM.yyyy"), order);
            }
        }

        [Fact]
        public void LicenceRequestRefusesMissingFieldsPastEndAndMailWithoutServer()
        {
            using (var p = new AddOnProcess())
            {
                Company.WithDatabase(p);
                string dir = Path.Combine(p.Folder, "out");
                Directory.CreateDirectory(dir);
                // BOBJ is pressed while the fields are still empty, and "" dismisses its message.
                // The end date 20200101 lies in the past. The first BDFLR press answers the folder
                // prompt with dir. The later presses answer only the refusal that each one raises.
                string output = p.Run("manager", "menu CALLAZA_RP_Licencia", "press CALLAZA_FDLIC_1 CALLAZA_BLR",
                    "press CALLAZA_FDLICR_2 CALLAZA_BOBJ", "",
                    "set CALLAZA_FDLICR_2 CALLAZA_EPARN Partner s.r.o.", "set CALLAZA_FDLICR_2 CALLAZA_EOD " + Today,
                    "set CALLAZA_FDLICR_2 CALLAZA_EDO 20200101", "press CALLAZA_FDLICR_2 CALLAZA_HYES",
                    // support e-mail missing
                    "press CALLAZA_FDLICR_2 CALLAZA_BDFLR", "wait 0.5", dir, "wait 0.5", "",
                    // licence ending in the past
                    "set CALLAZA_FDLICR_2 CALLAZA_EEMP podpora@partner.example", "press CALLAZA_FDLICR_2 CALLAZA_BDFLR", "wait 0.5", "",
                    // e-mail chosen without a server
                    "set CALLAZA_FDLICR_2 CALLAZA_EDO " + NextYear, "press CALLAZA_FDLICR_2 CALLAZA_HSMYN",
                    "press CALLAZA_FDLICR_2 CALLAZA_BDFLR", "wait 0.5", "", "forms", "quit");

                // Pressing BOBJ with empty fields gives only this message, and FDLICP never opens.
                Assert.Contains("MESSAGE: CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_01 [1:OK]", output);
                Assert.DoesNotContain("FORM OPENED CALLAZA_FDLICP", output);
                // These are the message lines after the first folder prompt, in order. Exactly
                // three refusals must appear, one per BDFLR press: e-mail missing, end in the
                // past, then e-mail without a server.
                var refusals = After(output, "PROMPT: CALLAZA_m_ThreadSetFolder_01").Where(l => l.StartsWith("MESSAGE:")).ToList();
                Assert.Equal(new[] { "MESSAGE: CALLAZA_m_SendLicenceRequest_01 [1:OK]", "MESSAGE: CALLAZA_m_SendLicenceRequest_02 [1:OK]",
                    "MESSAGE: CALLAZA_m_SendLicenceRequest_07 [1:OK]" }, refusals);
                // The forms listing still shows the request form, so none of the refusals closed
                // it.
                Assert.Contains("FORM CALLAZA_FDLICR_2 CALLAZA_FDLICR Žiadosť o licenciu", output);
                // None of the three attempts wrote a file.
                Assert.Empty(Directory.GetFiles(dir));
            }
        }
    }
}
