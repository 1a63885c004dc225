/*
 * Drives cash sales on host document forms through the add-on's console as cashier kasa1, then
 * checks the console output and the company file. Each case starts its own AddOnProcess, takes
 * over register 1 with RegisterFixture.TakenOver and may apply its own SQL first. It then runs
 * console lines built by SaleFixture.Document or written out by hand. A FISKAL that is accepted
 * passes through the dialog into Payment Means and a save that reaches allocation. A refused
 * FISKAL only shows a message, and neither Payment Means nor the dialog appears.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using Xunit;

namespace CALLAZA.Tests
{
    /// <summary>Cash sale on the host's documents: FISKAL, pre-checks, payment dialog over Payment Means, save after the add.</summary>
    public class SaleTests
    {
        [Fact]
        public void FiskalPaysInvoiceAndDeliveryThroughPaymentMeansAndSavingStopsAtAllocation()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.TakenOver(p);
                // The invoice (133) on form 1 gets 1.5 on card and 3 in cash. The delivery (140)
                // on form 3 gets 5 in cash. Each answers one empty box after OK.
                string output = p.Run("kasa1", SaleFixture.Document("133", 1, 1, new[] { "set DLG CALLAZA_ESUMK 1.5", "set DLG CALLAZA_ECASH 3" }, "")
                    .Concat(SaleFixture.Document("140", 3, 2, new[] { "set DLG CALLAZA_ECASH 5" }, "")).Concat(new[] { "quit" }).ToArray());

                Assert.Contains("ITEM FISKAL BUTTON = Fiškál", output);
                Assert.Contains("FORM OPENED F_2 146 Payment Means", output);
                // 1.50 at 20 % + 2.00 at 10 % = 1.80 + 2.20
                Assert.Contains("ITEM CALLAZA_ESUMC EDIT (disabled) = 4", output);
                // The card's 1.5 leaves 4.00 − 1.5 = 2.50 for cash. Handing over 3 gives back
                // 0.50, as checked on the next line.
                Assert.Contains("PAYMENT MEANS F_2 cash=2.50 card=1.5", output);
                Assert.Contains("ITEM CALLAZA_EBACK EDIT (disabled) = 0.5", output);
                Assert.Contains("PAYMENT MEANS F_4 cash=4 card=0", output);
                // The delivery's 5 handed over for 4.00 gives back 1.
                Assert.Contains("ITEM CALLAZA_EBACK EDIT (disabled) = 1", output);
                // Two allocation errors mean both saves reached allocation.
                Assert.Equal(2, output.Split(new[] { "Could not find stored procedure 'sp_CALLAZA_RP_AllocatePOPRG'" }, StringSplitOptions.None).Length - 1);
                foreach (string table in new[] { "OINV", "ODLN" })
                {
                    var rows = Company.Query(p.CompanyFile, "SELECT DocTotal, U_CALLAZA_REF FROM " + table);
                    Assert.Single(rows);
                    Assert.Equal(4.0, Convert.ToDouble(rows[0]["DocTotal"]));
                    Assert.StartsWith("1:", rows[0]["U_CALLAZA_REF"].ToString());
                }
                Assert.Empty(Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPRG]"));
            }
        }

        [Fact]
        public void FiskalIsRefusedWithoutPartnerWithOtherCurrencyAndWithoutTakeover()
        {
            // No partner is set here, so only the partner check can refuse this case.
            string[] noPartner = { "open 133", "cell F_1 38 1 1 I001", "press F_1 FISKAL", "", "forms", "quit" };
            string[] sale = { "open 133", "set F_1 4 C0001", "cell F_1 38 1 1 I001", "press F_1 FISKAL", "", "forms", "quit" };
            // Each case holds the setup SQL (empty for none), the console lines and the message
            // expected in the output.
            var cases = new[]
            {
                Tuple.Create("", noPartner, "MESSAGE: CALLAZA_m_KontrolaDokladuPred_03"),
                Tuple.Create("UPDATE [@CALLAZA_POPKL] SET U_CALLAZA_CURR='CZK'", sale, "MESSAGE: CALLAZA_m_JeMenaDokumentuOK_01EUR!"),
                Tuple.Create("UPDATE [@CALLAZA_POHOT] SET U_CALLAZA_DAOD='" + DateTime.Today.ToString("yyyyMMdd") + "'", sale, "MESSAGE: CALLAZA_m_KontrolaDokladuPred_02"),
            };
            foreach (var c in cases)
                using (var p = new AddOnProcess())
                {
                    RegisterFixture.TakenOver(p);
                    if (c.Item1 != "") Company.Exec(p.CompanyFile, c.Item1);
                    string output = p.Run("kasa1", c.Item2);
                    Assert.Contains(c.Item3, output);
                    // Neither Payment Means nor the dialog opened, so the refusal came before
                    // both.
                    Assert.DoesNotContain("146 Payment Means", output);
                    Assert.DoesNotContain("CALLAZA_FDPRGM0", output);
                }
        }

        [Fact]
        public void FiskalIsRefusedForZeroTotalOldDateAmountLimitClosedLineAndOperationNotAllowed()
        {
            // Yesterday, in the yyyyMMdd form the SQL and the date field take.
            string past = DateTime.Today.AddDays(-1).ToString("yyyyMMdd");
            string[] none = new string[0];
            // Partner, one line of I001 (1.50 at 20 % = 1.80), FISKAL, and an empty answer to the
            // message box.
            string[] line = { "set F_1 4 C0001", "cell F_1 38 1 1 I001", "press F_1 FISKAL", "" };
            // In the last case, line.Take(3) drops the empty answer and answers "2" to the receipt
            // question instead. The inserted receipt has U_CALLAZA_PRNT 'Y' and yesterday's date.
            var cases = new[]
            {
                // partner, no line: the total is zero
                Tuple.Create(none, "133", new[] { "set F_1 4 C0001", "press F_1 FISKAL", "" }, "MESSAGE: CALLAZA_m_KontrolaDokladuPred_04"),
                // PNAS.OFA not set: an invoice dated before today
                Tuple.Create(none, "133", new[] { "set F_1 4 C0001", "set F_1 10 " + past, "cell F_1 38 1 1 I001", "press F_1 FISKAL", "" }, "MESSAGE: CALLAZA_m_TestOFA_DLM_01"),
                // PNAS.DLM 1: a delivery of 1.80
                Tuple.Create(new[] { "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_DLM=1" }, "140", line, "MESSAGE: CALLAZA_m_TestOFA_DLM_02"),
                // PNAS.MDU: a receipt printed yesterday and not yet in a closing; the question answered No
                Tuple.Create(new[] { "UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_MDU='Y'", "INSERT INTO [@CALLAZA_POPRG] (Code,Name,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_SDBA,U_CALLAZA_PRNT,U_CALLAZA_DATE,U_CALLAZA_SUMC) " +
                    "VALUES ('00000009','00000009',9,1,'OINV','Y','" + past + "',1.8)" }, "133", line.Take(3).Concat(new[] { "2" }).ToArray(), "MESSAGE: CALLAZA_m_EnabledOperation2010_01"),
            };
            foreach (var c in cases)
                using (var p = new AddOnProcess())
                {
                    RegisterFixture.TakenOver(p);
                    foreach (string sql in c.Item1) Company.Exec(p.CompanyFile, sql);
                    // Each case opens its form type, runs its lines, and lists the forms before
                    // quitting.
                    string output = p.Run("kasa1", new[] { "open " + c.Item2 }.Concat(c.Item3).Concat(new[] { "forms", "quit" }).ToArray());
                    Assert.Contains(c.Item4, output);
                    Assert.DoesNotContain("146 Payment Means", output);
                    Assert.DoesNotContain("CALLAZA_FDPRGM0", output);
                }
            // a saved delivery whose line is closed (closed as it is stored): FISKAL on it is refused
            using (var p = new AddOnProcess())
            {
                RegisterFixture.TakenOver(p);
                // the host console cannot close a line (no base documents) and the data API runs one statement at a time:
                // a trigger written straight into the company file closes the delivery's lines as they are stored
                var sqlite = Assembly.Load(typeof(SAPbobsCOM.Company).Assembly.GetReferencedAssemblies().First(a => a.Name == "Mono.Data.Sqlite"));
                using (var con = (IDbConnection)Activator.CreateInstance(sqlite.GetType("Mono.Data.Sqlite.SqliteConnection"), "Data Source=" + p.CompanyFile + ";Version=3;"))
                using (var cmd = con.CreateCommand())
                {
                    con.Open();
                    // The trigger fires after each DLN1 insert and closes every line of that
                    // delivery, so the stored delivery has only closed lines.
                    cmd.CommandText = "CREATE TRIGGER closed AFTER INSERT ON DLN1 BEGIN UPDATE DLN1 SET LineStatus='C' WHERE DocEntry=NEW.DocEntry; END";
                    cmd.ExecuteNonQuery();
                }
                // After SaleFixture.Document saves the delivery, FISKAL is pressed again on it,
                // the box is answered empty, and the forms are listed.
                string output = p.Run("kasa1", SaleFixture.Document("140", 1, 1, new string[0], "").Concat(new[] { "press F_1 FISKAL", "", "forms", "quit" }).ToArray());
                Assert.Single(Company.Query(p.CompanyFile, "SELECT DocEntry FROM ODLN"));
                // The last allocation error marks the end of the save, so the checks that follow
                // see only the output of the second FISKAL.
                string after = output.Substring(output.LastIndexOf("Could not find stored procedure 'sp_CALLAZA_RP_AllocatePOPRG'"));
                Assert.Contains("MESSAGE: CALLAZA_m_KontrolaDokladuPo_01", after);
                // No form opened after the refusal: neither the dialog nor Payment Means.
                Assert.DoesNotContain("FORM OPENED", after);
            }
        }
    }
}
