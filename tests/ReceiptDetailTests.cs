// Receipt detail CALLAZA_FDPRG: late print of a receipt the device did not print, values typed by hand
// after a device error (FDGET pane 5), deposit/withdrawal posted afterwards (CALLAZA_BVV), payment cancellation refused
// without a payment (CALLAZA_BPP), storno buttons only for an open receipt, link from a storno row to its original,
// storno of a card receipt refused without the register's card account; CALLAZA_FDRIA: opening-cash records of the
// register from the state window's cash detail.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace CALLAZA.Tests
{
    /// <summary>
    /// Each test seeds receipt rows straight into the company database and runs a scripted session
    /// through the receipt menus. It then checks the form dumps, the paper the register's device
    /// printed, and the rows written back.
    /// </summary>
    public class ReceiptDetailTests
    {
        /// <summary>This PC's register (RegisterFixture) with receipt 1 (invoice receipt, 12.30 EUR cash) not printed by the device.</summary>
        static AddOnProcess Prepare()
        {
            var p = new AddOnProcess();
            RegisterFixture.Registered(p);
            // Receipt 1 has a sum of 12.30 with 2.30 VAT, all paid in cash, not cancelled, with an
            // empty UID. Receipt also stores its INVN as "10" + oprg, which is 101 here.
            ReceiptFixture.Receipt(p, 1, ReceiptFixture.Today, 12.3m, 2.3m, 12.3m, 0m, "N", "");
            ReceiptFixture.Line(p, 1, 1, "Tovar A", 2m, 5m);
            // This overrides what Receipt writes. ZAUC and PRNT set to N mark the receipt as
            // neither posted nor printed, and that is the state in which the detail offers late
            // print, button 8.
            Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_ZAUC='N', U_CALLAZA_PRNT='N', U_CALLAZA_USER='manager' WHERE U_CALLAZA_OPRG=1");
            // The caller owns the returned process and disposes it with using.
            return p;
        }

        /// <summary>Manager starts, opens today's receipts and the detail of row <paramref name="row"/> (FDPRG_3), then the given lines.</summary>
        static string Run(AddOnProcess p, int row, params string[] lines)
        {
            // Every session starts with the same prefix: a first answer, the receipts menu, an
            // empty reply, button 3 of the filter form, then a double click on list row "row". The
            // detail therefore opens as FDPRG_3, and later forms take higher suffixes.
            var all = new List<string> { "2", "menu CALLAZA_RP_Doklady", "", "press CALLAZA_FVPRG_1 3",
                "dblclick CALLAZA_FZPRG_2 CALLAZA_MOPRG Col0 " + row };
            all.AddRange(lines);
            // quit is appended last, so the session ends after the caller's lines.
            all.Add("quit");
            return p.Run("manager", all.ToArray());
        }

        /// <summary>Columns of receipt row <paramref name="oprg"/> as text.</summary>
        static Dictionary<string, string> Row(AddOnProcess p, int oprg)
        {
            // Single fails if no row or several rows carry this number. Values become
            // invariant-culture text and keys ignore case, so tests compare strings such as "12.3"
            // whatever the machine's culture.
            return Company.Query(p.CompanyFile, "SELECT * FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + oprg).Single()
                .ToDictionary(c => c.Key, c => Convert.ToString(c.Value, CultureInfo.InvariantCulture), StringComparer.OrdinalIgnoreCase);
        }

        [Fact]
        public void LatePrintPrintsReceiptOnDeviceAndWritesDeviceValuesBack()
        {
            using (var p = Prepare())
            {
                // The script shows the detail, presses button 8 to print late, and shows the
                // detail again after it reloads.
                string output = Run(p, 1, "show CALLAZA_FDPRG_3", "press CALLAZA_FDPRG_3 8", "show CALLAZA_FDPRG_3");

                Assert.Contains("ITEM CALLAZA_CZAUC COMBO (disabled) = N (Nie)", output);
                Assert.Contains("ITEM 8 BUTTON = Tlač na FM", output);
                string paper = RegisterFixture.Paper(p);
                Assert.Contains("Tovar A", paper);
                // This is the fixture line: 2 x 5.00 gives 10.00 at 23 %. SPOLU then shows the
                // gross sum of 12.30.
                Assert.Contains("  2 x 5.00                       10.00 23% LL", paper);
                Assert.Contains("SPOLU                            12.30 EUR", paper);
                // issuer not printed (register setting PUS off): the document's note once in the footer
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(paper, "Manuálne 101"));
                var r = Row(p, 1);
                // After the print, both ZAUC and PRNT read U. The device's UID, beginning with O-,
                // is stored and is also the UID printed on the paper.
                Assert.Equal("U", r["U_CALLAZA_ZAUC"]);
                Assert.Equal("U", r["U_CALLAZA_PRNT"]);
                Assert.StartsWith("O-", r["U_CALLAZA_UID"]);
                Assert.Contains("UID: " + r["U_CALLAZA_UID"], paper);
                // Row returns text, so SDEN is parsed back as a double and compared to 2 decimal
                // places.
                Assert.Equal(12.3, double.Parse(r["U_CALLAZA_SDEN"], CultureInfo.InvariantCulture), 2);
                // the detail is reloaded: printed now, so no late print but storno offered
                Assert.Contains("ITEM CALLAZA_CZAUC COMBO (disabled) = U (Ručne)", output);
                // Only the output after the last FDPRG_3 dump is searched. The first dump, made
                // before printing, does show button 8.
                Assert.DoesNotContain("ITEM 8 BUTTON = Tlač na FM", output.Substring(output.LastIndexOf("FORM CALLAZA_FDPRG_3")));
            }
        }

        [Fact]
        public void DeviceErrorAtLatePrintTakesTheValuesTypedByHand()
        {
            using (var p = Prepare())
            {
                // the device does not know the receipt's rate (23 %): its first rate, as the register's, is 21 %
                RegisterFixture.SetDevice(p, "vat1", "21");
                // The register row's first rate is set to 21 as well, so the register agrees with
                // the device and only the receipt's 23 % line makes the device fail.
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_POPKL] SET U_CALLAZA_V1=21");
                // Script order: press 8, then "" dismisses the device error and 1 picks the first
                // button of the follow-up question. FDGET_4 then takes the number 7 and the UID by
                // hand, and button 1 confirms them.
                string output = Run(p, 1, "press CALLAZA_FDPRG_3 8", "", "1", "show CALLAZA_FDGET_4",
                    "set CALLAZA_FDGET_4 CALLAZA_EP501 7", "set CALLAZA_FDGET_4 CALLAZA_EP509 O-ABCDEF", "press CALLAZA_FDGET_4 1", "show CALLAZA_FDPRG_3");

                Assert.Contains("MESSAGE: Chyba 3: neznáma sadzba DPH v položke dokladu [1:OK]", output);
                Assert.Contains("MESSAGE: Bola kópia dokladu vytlačená správne? [1:&Áno 2:&Nie]", output);
                // pane 5 offers the receipt's own values
                Assert.Contains("MODE fm_OK_MODE PANE 5", output);
                // The fields are prefilled from the receipt: 12.3 gross, a base of 10 (ZAKL1 =
                // 12.3 - 2.3) and 2.3 VAT.
                Assert.Contains("ITEM CALLAZA_EP502 EDIT = 12.3", output);
                Assert.Contains("ITEM CALLAZA_EP504Z EDIT = 10", output);
                Assert.Contains("ITEM CALLAZA_EP504D EDIT = 2.3", output);
                Assert.Contains("FORM CLOSED CALLAZA_FDGET_4", output);
                // The failed print put nothing of the item line on the paper.
                Assert.DoesNotContain("Tovar A", RegisterFixture.Paper(p));
                var r = Row(p, 1);
                // The typed values are stored: PRGN 7 and the typed UID, with ZAUC set to U as
                // after a device print.
                Assert.Equal("7", r["U_CALLAZA_PRGN"]);
                Assert.Equal("O-ABCDEF", r["U_CALLAZA_UID"]);
                Assert.Equal("U", r["U_CALLAZA_ZAUC"]);
                Assert.Contains("ITEM CALLAZA_EPRGN EDIT (disabled) = 7", output);
            }
        }

        [Fact]
        public void DepositWithoutPaymentIsPostedAfterwardsAndPaymentCancellationNeedsAPayment()
        {
            using (var p = Prepare())
            {
                string t = ReceiptFixture.Today;
                // Row 2 is a VV row of 50 in cash and carries no payment number. Row 3 is a storno
                // row: CANC S, negative sums, OPRS 1 and OKPL 2, and it has no payment either.
                Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_POPRG] (Code, Name, U_CALLAZA_OPRG, U_CALLAZA_PRGN, U_CALLAZA_DATE, U_CALLAZA_TIME, U_CALLAZA_OPKL, " +
                    "U_CALLAZA_LPKL, U_CALLAZA_SDBA, U_CALLAZA_SUMC, U_CALLAZA_SUM, U_CALLAZA_CASH, U_CALLAZA_CANC, U_CALLAZA_ZAUC, U_CALLAZA_PRNT, U_CALLAZA_USER, " +
                    "U_CALLAZA_CURR, U_CALLAZA_COPY, U_CALLAZA_OPRS, U_CALLAZA_OKPL) VALUES " +
                    "('00000002', '00000002', 2, 2, '" + t + "', 1010, 1, 1, 'VV', 50, 50, 50, 'N', 'Y', 'Y', 'manager', 'EUR', 0, 0, 0), " +
                    "('00000003', '00000003', 3, 3, '" + t + "', 1020, 1, 1, 'ORIN', -12.3, -12.3, -12.3, 'S', 'Y', 'Y', 'manager', 'EUR', 0, 1, 2)");
                // The script opens row 2 and presses BVV. "1" answers the question that follows,
                // and the detail is shown again. It then double-clicks row 3 in the list that is
                // still open, which opens FDPRG_4. There it presses BPP, and "" dismisses the
                // refusal.
                string output = Run(p, 2, "show CALLAZA_FDPRG_3", "press CALLAZA_FDPRG_3 CALLAZA_BVV", "1", "show CALLAZA_FDPRG_3",
                    "dblclick CALLAZA_FZPRG_2 CALLAZA_MOPRG Col0 3", "show CALLAZA_FDPRG_4", "press CALLAZA_FDPRG_4 CALLAZA_BPP", "");

                Assert.Contains("ITEM CALLAZA_LINVN STATIC = Vklad/Výber", output);
                Assert.Contains("ITEM CALLAZA_BVV BUTTON = Zaúčtovať VV", output);
                Assert.Contains("MESSAGE: CALLAZA_m_ZauctujVV_02 [1:", output);
                // Exactly one row must be in ORCT after the posting. It carries 50 in cash on
                // account 211000 and "VV:+" in Ref2.
                var pay = Company.Query(p.CompanyFile, "SELECT DocEntry, CashAcct, CashSum, Ref2 FROM ORCT");
                Assert.Single(pay);
                Assert.Equal("211000", pay[0]["CashAcct"]);
                Assert.Equal(50.0, (double)pay[0]["CashSum"], 2);
                Assert.Equal("VV:+", pay[0]["Ref2"]);
                var r = Row(p, 2);
                // The receipt row links to the new payment through RCTN, and DPD becomes Y.
                Assert.Equal(pay[0]["DocEntry"].ToString(), r["U_CALLAZA_RCTN"]);
                Assert.Equal("Y", r["U_CALLAZA_DPD"]);
                Assert.Contains("ITEM CALLAZA_ERCTN EDIT (disabled) = " + pay[0]["DocEntry"], output);

                // storno row whose payment was not cancelled (OKPL 2) but without a payment to cancel
                Assert.Contains("FORM CALLAZA_FDPRG_4 CALLAZA_FDPRG Pokladničný doklad (storno)", output);
                Assert.Contains("ITEM CALLAZA_BPP BUTTON", output);
                // BPP refuses with _01 and leaves the payments untouched: ORCT still holds a
                // single row.
                Assert.Contains("MESSAGE: CALLAZA_m_ZrusPlatbu_01 [1:OK]", output);
                Assert.Single(Company.Query(p.CompanyFile, "SELECT DocEntry FROM ORCT"));
            }
        }

        [Fact]
        public void StornoOfferedOnlyForOpenReceiptAndLinkOpensOriginalOfStornoRow()
        {
            using (var p = Prepare())
            {
                string t = ReceiptFixture.Today;
                // receipt 3 cancelled by storno row 4, as the storno writes them (original: CANC Y, DTC, OPRS = storno row)
                Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_POPRG] (Code, Name, U_CALLAZA_OPRG, U_CALLAZA_PRGN, U_CALLAZA_DATE, U_CALLAZA_TIME, U_CALLAZA_OPKL, " +
                    "U_CALLAZA_LPKL, U_CALLAZA_SDBA, U_CALLAZA_SUMC, U_CALLAZA_SUM, U_CALLAZA_CASH, U_CALLAZA_CANC, U_CALLAZA_ZAUC, U_CALLAZA_PRNT, U_CALLAZA_USER, " +
                    "U_CALLAZA_CURR, U_CALLAZA_COPY, U_CALLAZA_OPRS, U_CALLAZA_OKPL, U_CALLAZA_DTC) VALUES " +
                    "('00000003', '00000003', 3, 3, '" + t + "', 1020, 1, 1, 'OINV', 12.3, 12.3, 12.3, 'Y', 'Y', 'Y', 'manager', 'EUR', 0, 4, 0, '" + t + "'), " +
                    "('00000004', '00000004', 4, 4, '" + t + "', 1030, 1, 1, 'ORIN', -12.3, -12.3, -12.3, 'S', 'Y', 'Y', 'manager', 'EUR', 0, 3, 0, NULL)");
                // In the storno menu, the third list row opens storno row 4 as FDPRG_3, as the
                // EOPRG check shows. NOPRS opens its original as FDPRG_4. A fresh list, FZPRG_5,
                // then opens receipt 1 from its first row as FDPRG_6.
                string output = p.Run("manager", "2", "menu CALLAZA_RP_Storno", "", "press CALLAZA_FVPRG_1 3",
                    "dblclick CALLAZA_FZPRG_2 CALLAZA_MOPRG Col0 3", "press CALLAZA_FDPRG_3 CALLAZA_NOPRS", "show CALLAZA_FDPRG_3", "show CALLAZA_FDPRG_4",
                    "press CALLAZA_FVPRG_1 3", "dblclick CALLAZA_FZPRG_5 CALLAZA_MOPRG Col0 1", "show CALLAZA_FDPRG_6", "quit");

                // This is the storno row's dump, cut off where the original's dump begins.
                string storno = Between(output, "FORM CALLAZA_FDPRG_3 ", "FORM CALLAZA_FDPRG_4 ");
                Assert.Contains("Pokladničný doklad (storno)", storno);
                Assert.Contains("ITEM CALLAZA_EOPRG EDIT (disabled) = 4", storno);
                // Storno is disabled on a storno row.
                Assert.Contains("ITEM 5 BUTTON (disabled) = Storno", storno);
                Assert.Contains("FORM OPENED CALLAZA_FDPRG_4", output);   // the link opens the original receipt
                string original = Between(output, "FORM CALLAZA_FDPRG_4 ", "FORM OPENED CALLAZA_FZPRG_5");
                Assert.Contains("ITEM CALLAZA_EOPRG EDIT (disabled) = 3", original);
                // The original counts as cancelled: it shows its DTC date, and both storno buttons
                // are disabled.
                Assert.Contains("ITEM CALLAZA_EDTC EDIT (disabled) = " + t, original);
                Assert.Contains("ITEM 5 BUTTON (disabled) = Storno", original);
                Assert.Contains("ITEM 5A BUTTON (disabled) = Storno bez FM", original);
                // Receipt 1 is still open, so both storno buttons are enabled.
                string open = output.Substring(output.IndexOf("FORM CALLAZA_FDPRG_6 "));
                Assert.Contains("ITEM CALLAZA_EOPRG EDIT (disabled) = 1", open);
                Assert.Contains("ITEM 5 BUTTON = Storno", open);
                Assert.Contains("ITEM 5A BUTTON = Storno bez FM", open);
            }
        }

        [Fact]
        public void StateWindowCashDetailLinksToOpeningCashRecordsOfThisRegister()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.TakenOver(p);   // kasa1's opening-cash record 1 of register 1
                // VST 70 tells this record apart from record 1, whose VST is 0.
                Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_POHOT] (Code, Name, U_CALLAZA_OHOT, U_CALLAZA_OPKL, U_CALLAZA_VST, U_CALLAZA_LC, U_CALLAZA_USP) " +
                    "VALUES ('00000009', '00000009', 9, 2, 70, 'EUR', 'manager')");   // another register's record
                // kasa1 opens the state window. NHOT opens FDGET_2, and its NP101L link opens
                // FDRIA_3.
                string output = p.Run("kasa1", "menu CALLAZA_RP_Stav", "press CALLAZA_FDSTAV_1 CALLAZA_NHOT",
                    "press CALLAZA_FDGET_2 CALLAZA_NP101L", "show CALLAZA_FDRIA_3", "quit");

                string ria = output.Substring(output.IndexOf("FORM CALLAZA_FDRIA_3 CALLAZA_FDRIA Vstupná hotovosť"));
                Assert.Contains("MODE fm_OK_MODE PANE 5", ria);
                // Only record 1 of register 1 is shown, with zero opening cash, today's date and
                // kasa1 as the user.
                Assert.Contains("ITEM CALLAZA_EOHOT EDIT (disabled) = 1", ria);
                Assert.Contains("ITEM CALLAZA_EOPKL EDIT (disabled) = 1", ria);
                Assert.Contains("ITEM CALLAZA_EDAPR EDIT (disabled) = " + ReceiptFixture.Today, ria);
                Assert.Contains("ITEM CALLAZA_EVST EDIT (disabled) = 0", ria);
                Assert.Contains("ITEM CALLAZA_EUSP EDIT (disabled) = kasa1", ria);
                Assert.DoesNotContain("ITEM CALLAZA_EPRG1", ria);   // receipt-line items are on pane 1
            }
        }

        [Fact]
        public void StornoRefusesCardReceiptWhenRegisterHasNoCardAccount()
        {
            using (var p = new AddOnProcess())
            {
                RegisterFixture.TakenOver(p);
                // Receipt 1 is paid 12.3 in cash. Receipt 2 is paid 24.6 by card.
                ReceiptFixture.Receipt(p, 1, ReceiptFixture.Today, 12.3m, 2.3m, 12.3m, 0m, "N", "");
                ReceiptFixture.Receipt(p, 2, ReceiptFixture.Today, 24.6m, 4.6m, 0m, 24.6m, "N", "");
                // Clearing UKA leaves the register row without a card account.
                Company.Exec(p.CompanyFile, "UPDATE [@CALLAZA_POPKL] SET U_CALLAZA_UKA=NULL");
                // Script order: list row 2 opens the card receipt, then storno (button 5) and
                // button 1 of FDGET_4 run, and "" dismisses the refusal. A new list then opens row
                // 1, the cash receipt, and goes through the same steps. Its confirmation is
                // answered with 2.
                string output = p.Run("kasa1", "", "menu CALLAZA_RP_Storno", "", "press CALLAZA_FVPRG_1 3",
                    "dblclick CALLAZA_FZPRG_2 CALLAZA_MOPRG Col0 2", "press CALLAZA_FDPRG_3 5", "press CALLAZA_FDGET_4 1", "",
                    "press CALLAZA_FVPRG_1 3", "dblclick CALLAZA_FZPRG_5 CALLAZA_MOPRG Col0 1", "press CALLAZA_FDPRG_6 5", "press CALLAZA_FDGET_7 1", "2",
                    "quit");

                Assert.Contains("Skontrolujte si, prosím, nastavenie účtov", output);   // the start only warns
                Assert.Contains("MESSAGE: V databáze nie je záznam o účtoch pôvodnej pokladne č. 1 !", output);
                // Splitting on the phrase gives one more piece than there are occurrences. The
                // result 1 means only the card receipt's storno reported missing accounts.
                Assert.Equal(1, output.Split(new[] { "o účtoch pôvodnej pokladne" }, StringSplitOptions.None).Length - 1);
                // a cash receipt needs only the cash account: its storno goes on to the confirmation
                Assert.Contains("stornovaný pokladničný doklad č. 1 [1:&Áno 2:&Nie]", output);
                // Both receipts stay uncancelled: the card one was refused and the cash one was
                // declined with 2.
                Assert.Equal(2, Company.Query(p.CompanyFile, "SELECT Code FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_CANC='N'").Count);
            }
        }

        static string Between(string s, string from, string to)
        {
            // The slice starts at the first "from" and runs up to the first "to" after it. If
            // either is absent, IndexOf returns -1 and Substring throws, which fails the test.
            int i = s.IndexOf(from), j = s.IndexOf(to, i + 1);
            return s.Substring(i, j - i);
        }
    }
}
