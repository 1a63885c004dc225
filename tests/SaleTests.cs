using System;
using System.Linq;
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
                string output = p.Run("kasa1", SaleFixture.Document("133", 1, 1, new[] { "set DLG CALLAZA_ESUMK 1.5", "set DLG CALLAZA_ECASH 3" }, "")
                    .Concat(SaleFixture.Document("140", 3, 2, new[] { "set DLG CALLAZA_ECASH 5" }, "")).Concat(new[] { "quit" }).ToArray());

                Assert.Contains("ITEM FISKAL BUTTON = Fiškál", output);
                Assert.Contains("FORM OPENED F_2 146 Payment Means", output);
                // 1.50 at 20 % + 2.00 at 10 % = 1.80 + 2.20
                Assert.Contains("ITEM CALLAZA_ESUMC EDIT (disabled) = 4", output);
                Assert.Contains("PAYMENT MEANS F_2 cash=2.50 card=1.5", output);
                Assert.Contains("ITEM CALLAZA_EBACK EDIT (disabled) = 0.5", output);
                Assert.Contains("PAYMENT MEANS F_4 cash=4 card=0", output);
                Assert.Contains("ITEM CALLAZA_EBACK EDIT (disabled) = 1", output);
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
            string[] noPartner = { "open 133", "cell F_1 38 1 1 I001", "press F_1 FISKAL", "", "forms", "quit" };
            string[] sale = { "open 133", "set F_1 4 C0001", "cell F_1 38 1 1 I001", "press F_1 FISKAL", "", "forms", "quit" };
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
                    Assert.DoesNotContain("146 Payment Means", output);
                    Assert.DoesNotContain("CALLAZA_FDPRGM0", output);
                }
        }
    }
}
