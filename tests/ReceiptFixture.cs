// Test data of the receipt jobs: receipt rows inserted by the test, as the sale would store them after its
// number allocation (the allocation procedure is not shipped).
using System;

namespace CALLAZA.Tests
{
    public static class ReceiptFixture
    {
        public static string Today { get { return DateTime.Today.ToString("yyyyMMdd"); } }

        /// <summary>Receipt header row of register 1 (invoice receipt), posted unless told.</summary>
        public static void Receipt(AddOnProcess p, int oprg, string date, decimal sum, decimal vat, decimal cash, decimal card, string canc, string uid, bool posted = true)
        {
            string c = oprg.ToString("00000000");
            Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_POPRG] (Code, Name, U_CALLAZA_OPRG, U_CALLAZA_PRGN, U_CALLAZA_DATE, U_CALLAZA_TIME, U_CALLAZA_OPKL, " +
                "U_CALLAZA_LPKL, U_CALLAZA_SDBA, U_CALLAZA_INVN, U_CALLAZA_OINV, U_CALLAZA_SUMC, U_CALLAZA_SUM, U_CALLAZA_VAT, U_CALLAZA_VAT1, U_CALLAZA_ZAKL1, " +
                "U_CALLAZA_CASH, U_CALLAZA_CARD, U_CALLAZA_CANC, U_CALLAZA_ZAUC, U_CALLAZA_PRNT, U_CALLAZA_USER, U_CALLAZA_CURR, U_CALLAZA_COPY, U_CALLAZA_UID, " +
                "U_CALLAZA_OPRS) VALUES ('" + c + "', '" + c + "', " + oprg + ", " + oprg + ", '" + date + "', 1005, 1, 1, 'OINV', '10" + oprg + "', 0, " +
                N(sum) + ", " + N(sum) + ", " + N(vat) + ", " + N(vat) + ", " + N(sum - vat) + ", " + N(cash) + ", " + N(card) + ", '" + canc + "', '" + (posted ? "Y" : "N") + "', 'Y', " +
                "'kasa1', 'EUR', 0, '" + uid + "', 0)");
        }

        /// <summary>
        /// A receipt of one line (23 % VAT) printed on p's device in cash or by card (RegisterFixture.PrintReceipt) and its
        /// row as the sale would store it, today, under the device's number; returns that number.
        /// </summary>
        public static int Printed(AddOnProcess p, decimal sum, bool card, bool posted = true)
        {
            string uid;
            int no = RegisterFixture.PrintReceipt(p, sum, card, out uid);
            Receipt(p, no, Today, sum, Math.Round(sum * 23 / 123, 2), card ? 0 : sum, card ? sum : 0, "N", uid, posted);
            return no;
        }

        /// <summary>Item line of a receipt (@CALLAZA_PPRG1), 23 % VAT; its key (PRG1) oprg * 100 + line, unique as the sale's keys are.</summary>
        public static void Line(AddOnProcess p, int oprg, int line, string text, decimal qty, decimal price)
        {
            string c = (oprg * 100 + line).ToString("00000000");
            decimal gross = Math.Round(price * 1.23m, 2);
            Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_PPRG1] (Code, Name, U_CALLAZA_OPRG, U_CALLAZA_PRG1, U_CALLAZA_PRRN, U_CALLAZA_OPKL, U_CALLAZA_LPKL, " +
                "U_CALLAZA_DSCR, U_CALLAZA_QNTY, U_CALLAZA_UPR, U_CALLAZA_UPRV, U_CALLAZA_VATT, U_CALLAZA_SS, U_CALLAZA_SSV, U_CALLAZA_KDPH, U_CALLAZA_UCET) VALUES ('" +
                c + "', '" + c + "', " + oprg + ", " + (oprg * 100 + line) + ", " + line + ", 1, 1, N'" + text + "', " + N(qty) + ", " + N(price) + ", " + N(gross) + ", 23, " +
                N(qty * price) + ", " + N(qty * gross) + ", 'V2', '604000')");
        }

        static string N(decimal d) { return d.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }
}
