// Test fixture of the receipt jobs: a registered register for this PC and receipts prepared "by hand".
using System;
using System.IO;
using System.Xml;

namespace CALLAZA.Tests
{
    public static class ReceiptFixture
    {
        public static string Today { get { return DateTime.Today.ToString("yyyyMMdd"); } }

        /// <summary>
        /// Company with the add-on's database, code-list version, a settings row and register 1 for this PC (NTS, eKasa,
        /// the device stand-in's serial, accounts and VAT codes); one start as kasa1 lets the add-on read the device and
        /// complete the register record.
        /// </summary>
        public static void RegisteredRegister(AddOnProcess p)
        {
            Company.WithDatabase(p);
            string f = p.CompanyFile;
            Company.Exec(f, "UPDATE [@CALLAZA_VER] SET U_CALLAZA_VRCL='1'");
            Company.Exec(f, "INSERT INTO [@CALLAZA_PNAS] (Code, Name, U_CALLAZA_DPUZ, U_CALLAZA_PVFM, U_CALLAZA_PDB, U_CALLAZA_ZALO) VALUES ('1', '1', 'N', '35001', N'" +
                Path.GetFileNameWithoutExtension(f) + "', '1')");
            Company.Exec(f, "INSERT INTO [@CALLAZA_POPKL] (Code, Name, U_CALLAZA_OPKL, U_CALLAZA_MPKL, U_CALLAZA_DSC, U_CALLAZA_SN, U_CALLAZA_USRC, U_CALLAZA_ITP, " +
                "U_CALLAZA_FMC, U_CALLAZA_CURR, U_CALLAZA_POB, U_CALLAZA_VFM, U_CALLAZA_UCT, U_CALLAZA_UKA, U_CALLAZA_UHV, U_CALLAZA_UZA, U_CALLAZA_UDP, U_CALLAZA_UVV, " +
                "U_CALLAZA_KAR, U_CALLAZA_V0, U_CALLAZA_V0U, U_CALLAZA_V0K, U_CALLAZA_V1U, U_CALLAZA_V1K, U_CALLAZA_V2U, U_CALLAZA_V2K, U_CALLAZA_V3U, U_CALLAZA_V3K, " +
                "U_CALLAZA_V4U, U_CALLAZA_V4K, U_CALLAZA_V5U, U_CALLAZA_V5K) VALUES ('00000001', '00000001', 1, 1, N'Pokladnica 1', N'EP0001234567', N'" +
                Environment.MachineName.ToUpper().Replace("'", "''") + "', 'NTS', '1', 'EUR', 1, '35010', '211000', '261000', '211000', '648000', '324000', '395000', " +
                "'Y', 0, '604000', 'V0', '604000', 'V2', '604000', 'V2', '604000', 'V1', '604000', 'V2', '604000', 'V1')");
            p.Run("kasa1", "", "", "quit");
        }

        /// <summary>Receipt header row of register 1 (invoice receipt).</summary>
        public static void Receipt(AddOnProcess p, int oprg, string date, decimal sum, decimal vat, decimal cash, decimal card, string canc, string uid)
        {
            string c = oprg.ToString("00000000");
            Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_POPRG] (Code, Name, U_CALLAZA_OPRG, U_CALLAZA_PRGN, U_CALLAZA_DATE, U_CALLAZA_TIME, U_CALLAZA_OPKL, " +
                "U_CALLAZA_LPKL, U_CALLAZA_SDBA, U_CALLAZA_INVN, U_CALLAZA_OINV, U_CALLAZA_SUMC, U_CALLAZA_SUM, U_CALLAZA_VAT, U_CALLAZA_VAT1, U_CALLAZA_ZAKL1, " +
                "U_CALLAZA_CASH, U_CALLAZA_CARD, U_CALLAZA_CANC, U_CALLAZA_ZAUC, U_CALLAZA_PRNT, U_CALLAZA_USER, U_CALLAZA_CURR, U_CALLAZA_COPY, U_CALLAZA_UID, " +
                "U_CALLAZA_OPRS) VALUES ('" + c + "', '" + c + "', " + oprg + ", " + oprg + ", '" + date + "', 1005, 1, 1, 'OINV', '10" + oprg + "', 0, " +
                N(sum) + ", " + N(sum) + ", " + N(vat) + ", " + N(vat) + ", " + N(sum - vat) + ", " + N(cash) + ", " + N(card) + ", '" + canc + "', 'Y', 'Y', " +
                "'kasa1', 'EUR', 0, '" + uid + "', 0)");
        }

        /// <summary>Item line of a receipt (@CALLAZA_PPRG1), 23 % VAT.</summary>
        public static void Line(AddOnProcess p, int oprg, int line, string text, decimal qty, decimal price)
        {
            string c = (oprg * 100 + line).ToString("00000000");
            decimal gross = Math.Round(price * 1.23m, 2);
            Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_PPRG1] (Code, Name, U_CALLAZA_OPRG, U_CALLAZA_PRG1, U_CALLAZA_PRRN, U_CALLAZA_OPKL, U_CALLAZA_LPKL, " +
                "U_CALLAZA_DSCR, U_CALLAZA_QNTY, U_CALLAZA_UPR, U_CALLAZA_UPRV, U_CALLAZA_VATT, U_CALLAZA_SS, U_CALLAZA_SSV, U_CALLAZA_KDPH, U_CALLAZA_UCET) VALUES ('" +
                c + "', '" + c + "', " + oprg + ", " + line + ", " + line + ", 1, 1, N'" + text + "', " + N(qty) + ", " + N(price) + ", " + N(gross) + ", 23, " +
                N(qty * price) + ", " + N(qty * gross) + ", 'V2', '604000')");
        }

        /// <summary>The device stand-in's journal gets the printed receipt (number, UID, today) so that a copy can be printed.</summary>
        public static void Printed(AddOnProcess p, int no, string uid, string text)
        {
            string file = Path.Combine(p.FiscalFolder, "state.xml");
            var x = new XmlDocument();
            x.Load(file);
            XmlElement journal = (XmlElement)x.DocumentElement.SelectSingleNode("Journal");
            XmlElement d = x.CreateElement("CALLAZA_FM_Doklad");
            Add(d, "No", no.ToString());
            Add(d, "Typ", "PB");
            Add(d, "UID", uid);
            Add(d, "Datum", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
            Add(d, "Uzavierka", "0");
            Add(d, "Suma", "0");
            Add(d, "Text", text);
            journal.AppendChild(d);
            x.DocumentElement.SelectSingleNode("DocNo").InnerText = no.ToString();
            x.Save(file);
        }

        static void Add(XmlElement parent, string name, string value)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            e.InnerText = value;
            parent.AppendChild(e);
        }

        static string N(decimal d) { return d.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }
}
