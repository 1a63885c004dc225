// Stand-in of the fiscal printer and its library: the device itself (settings file, registers and journal in a state file, paper file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace CALLAZA.FiskalnyModul.Easypos
{
    /// <summary>One printed document kept in the device's journal.</summary>
    public class CALLAZA_FM_Doklad
    {
        public int No;              // document number (0 = non-fiscal print)
        public string Typ = "";     // PB receipt, SB storno, VV deposit/withdrawal, DZ closing, DX/MI/MD reports, NT text, KP tender correction
        public string UID = "";
        public string Datum = "";   // dd.MM.yyyy HH:mm:ss
        public int Uzavierka;       // closing number (DZ)
        public decimal Suma;
        public decimal[] Zaklad = new decimal[6];
        public decimal[] Dan = new decimal[6];
        public string Text = "";
    }

    /// <summary>Registers of the device (state file).</summary>
    public class CALLAZA_FM_Stav
    {
        public int DocNo, DayDocs, DayReceipts, Closings, LastReceiptNo, DayStornoCount, DayVkladCount, DayVyberCount;
        public string LastUID = "", LastDocDate = "", LastError = "0";
        public bool Test, LastBooked;
        public long ClockOffset;
        public decimal Cash, CashAtClosing, GtSales, GtReturns;
        public decimal DaySum, DayHv, DayFakt, DayVklad, DayVyber, DayStorno, DayReturns, DayDiscount, DaySurcharge;
        public decimal[] DayBase = new decimal[6], DayTax = new decimal[6], DayPlat = new decimal[6];
        public decimal[] LastBase = new decimal[6], LastTax = new decimal[6];
        public decimal LastSum, LastHv, LastChange, LastSkre;
        public List<CALLAZA_FM_Doklad> Journal = new List<CALLAZA_FM_Doklad>();
    }

    /// <summary>The device: every public method is one command; state is loaded and saved around it.</summary>
    internal static class CALLAZA_FM_Zariadenie
    {
        private static readonly CultureInfo callaza_i_ci = CultureInfo.InvariantCulture;
        private const string DT = "dd.MM.yyyy HH:mm:ss";
        private static readonly object callaza_i_oLock = new object();

        #region Files and settings
        public static string CALLAZA_m_Folder()
        {
            string s = Environment.GetEnvironmentVariable("CALLAZA_FM_DIR");
            if (string.IsNullOrEmpty(s)) s = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FM");
            Directory.CreateDirectory(s);
            return s;
        }

        private static string F(string sName) { return Path.Combine(CALLAZA_m_Folder(), sName); }

        /// <summary>Reads device.ini (key=value), writing it with defaults when missing.</summary>
        public static Dictionary<string, string> CALLAZA_m_Settings()
        {
            string sFile = F("device.ini");
            if (!File.Exists(sFile))
            {
                DateTime d = DateTime.Now;
                string[] a = {
                    "# Fiscal device stand-in settings (key=value)",
                    "start=0", "error=0", "version=35010", "revision=1", "model=EP-eKasa-CHDU",
                    "serial=EP0001234567", "fm_serial=FM0001234567", "dkp=88812345678900001", "registered=1",
                    "dic=2020123456", "icdph=SK2020123456", "ico=12345678",
                    "vat1=23", "vat2=19", "vat3=5", "vat4=20", "vat5=10",
                    "init_date=" + d.ToString(DT, callaza_i_ci), "valid_to=" + d.AddYears(2).ToString(DT, callaza_i_ci),
                    "memory_kb=65536", "closings_max=1800", "diacritics=1", "test=0", "clock_offset=0",
                    "header1=Predajna", "header2=Hlavna 1, 811 01 Bratislava", "header3=ICO: 12345678",
                    "header4=DIC: 2020123456", "header5=IC DPH: SK2020123456",
                    "header6=", "header7=", "header8=", "header9=", "header10=", "header11=", "header12=", "header13=", "header14=" };
                File.WriteAllLines(sFile, a, Encoding.UTF8);
            }
            var d2 = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string sLine in File.ReadAllLines(sFile, Encoding.UTF8))
            {
                int i = sLine.IndexOf('=');
                if (sLine.TrimStart().StartsWith("#") || i < 0) continue;
                d2[sLine.Substring(0, i).Trim()] = sLine.Substring(i + 1).Trim();
            }
            return d2;
        }

        private static string S(Dictionary<string, string> d, string sKey, string sDef = "")
        {
            string s;
            return d.TryGetValue(sKey, out s) ? s : sDef;
        }

        private static CALLAZA_FM_Stav Load(Dictionary<string, string> set)
        {
            string sFile = F("state.xml");
            if (File.Exists(sFile))
                using (var fs = File.OpenRead(sFile)) return (CALLAZA_FM_Stav)new XmlSerializer(typeof(CALLAZA_FM_Stav)).Deserialize(fs);
            var st = new CALLAZA_FM_Stav();
            st.Test = S(set, "test") == "1";
            st.ClockOffset = (long)P(S(set, "clock_offset", "0"));
            st.LastDocDate = Now(st);
            return st;
        }

        private static void Save(CALLAZA_FM_Stav st)
        {
            string sFile = F("state.xml");
            using (var fs = File.Create(sFile + ".tmp")) new XmlSerializer(typeof(CALLAZA_FM_Stav)).Serialize(fs, st);
            if (File.Exists(sFile)) File.Delete(sFile);
            File.Move(sFile + ".tmp", sFile);
        }

        /// <summary>Runs one command on loaded state and saves it.</summary>
        private static void Run(Action<CALLAZA_FM_Stav, Dictionary<string, string>> a)
        {
            lock (callaza_i_oLock)
            {
                var set = CALLAZA_m_Settings();
                var st = Load(set);
                a(st, set);
                Save(st);
            }
        }
        #endregion

        #region Helpers
        private static DateTime NowDt(CALLAZA_FM_Stav st) { return DateTime.Now.AddSeconds(st.ClockOffset); }
        private static string Now(CALLAZA_FM_Stav st) { return NowDt(st).ToString(DT, callaza_i_ci); }
        private static string N(decimal d) { return d.ToString("0.00", callaza_i_ci); }

        /// <summary>Parses an amount written with '.' or ','.</summary>
        public static decimal P(object o)
        {
            string s = Convert.ToString(o, callaza_i_ci) ?? "";
            s = s.Trim().Replace(" ", "");
            if (s.IndexOf(',') >= 0 && s.IndexOf('.') < 0) s = s.Replace(',', '.');
            else s = s.Replace(",", "");
            decimal d;
            return decimal.TryParse(s, NumberStyles.Any, callaza_i_ci, out d) ? d : 0m;
        }

        private static decimal[] Rates(Dictionary<string, string> set)
        {
            var r = new decimal[6];
            for (int i = 1; i <= 5; i++) r[i] = P(S(set, "vat" + i, "0"));
            return r;
        }

        private static long MemUsed(CALLAZA_FM_Stav st) { return st.Journal.Sum(x => (long)x.Text.Length + 64); }
        private static long MemTotal(Dictionary<string, string> set) { return (long)P(S(set, "memory_kb", "65536")) * 1024; }

        private static string Forced(Dictionary<string, string> set)
        {
            string s = S(set, "error", "0");
            return s == "" ? "0" : s;
        }

        private static string NewUID() { return "O-" + Guid.NewGuid().ToString("N").ToUpperInvariant(); }

        /// <summary>Strips the library's ESC control sequences from free text and splits it into lines.</summary>
        private static IEnumerable<string> Lines(string s)
        {
            if (string.IsNullOrEmpty(s)) yield break;
            s = Regex.Replace(s, "\x1b;[A-Za-z+-]+;(\\d+;)?", "");
            s = s.Replace("\x1b", "");
            foreach (string l in s.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
                if (l.Trim() != "" && !l.StartsWith("%%%")) yield return l.TrimEnd();
        }

        private static void Head(StringBuilder sb, Dictionary<string, string> set, CALLAZA_FM_Stav st)
        {
            for (int i = 1; i <= 14; i++) { string h = S(set, "header" + i); if (h != "") sb.AppendLine(h); }
            sb.AppendLine("DKP: " + S(set, "dkp"));
            sb.AppendLine("".PadRight(42, '-'));
            if (st.Test) sb.AppendLine("*** TESTOVACÍ REŽIM ***");
        }

        /// <summary>Prints: appends to the paper file and writes the last document to EASYPOS.LDX.</summary>
        private static void Print(string sText, bool bDocument = true)
        {
            File.AppendAllText(F("paper.txt"), sText + "\r\n" + "".PadRight(42, '=') + "\r\n\r\n", Encoding.UTF8);
            if (!bDocument) return;
            Encoding enc = Encoding.UTF8;
            if (CALLAZA_Mng_FM.KodovanieBlocku == "CP852") { try { enc = Encoding.GetEncoding(852); } catch { } }
            string sLdx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EASYPOS.LDX");
            File.WriteAllText(sLdx, sText, enc);
            if (CALLAZA_Mng_FM.ExportujEsc && !string.IsNullOrEmpty(CALLAZA_Mng_FM.CestaKSuboru))
            {
                try
                {
                    string sExp = Directory.Exists(CALLAZA_Mng_FM.CestaKSuboru) ? Path.Combine(CALLAZA_Mng_FM.CestaKSuboru, "EASYPOS.LDX") : CALLAZA_Mng_FM.CestaKSuboru;
                    File.WriteAllText(sExp, sText, enc);
                }
                catch { }
            }
        }

        private static CALLAZA_FM_Doklad Journal(CALLAZA_FM_Stav st, string sTyp, int iNo, string sText)
        {
            var d = new CALLAZA_FM_Doklad { No = iNo, Typ = sTyp, Datum = Now(st), Text = sText };
            st.Journal.Add(d);
            return d;
        }
        #endregion

        #region Values by key
        /// <summary>Name of the GetValue entry whose current key is sKey (the add-on may reassign them).</summary>
        private static string GetValueName(string sKey)
        {
            foreach (PropertyInfo p in typeof(CALLAZA_EasyPoseKasa.GetValue).GetProperties(BindingFlags.Public | BindingFlags.Static))
                if ((string)p.GetValue(null, null) == sKey) return p.Name;
            return null;
        }

        private static string Named(string sName, CALLAZA_FM_Stav st, Dictionary<string, string> set)
        {
            if (sName.StartsWith("riadok_hlavicky")) return S(set, "header" + sName.Substring(15));
            if (sName.StartsWith("Sden_plat")) return N(st.DayPlat[int.Parse(sName.Substring(9, 1)) - 1]);
            switch (sName.Replace("_U", ""))
            {
                case "B_z0": return N(st.LastBase[0]);
                case "B_z1": return N(st.LastBase[1]);
                case "B_d1": return N(st.LastTax[1]);
                case "B_z2": return N(st.LastBase[2]);
                case "B_d2": return N(st.LastTax[2]);
                case "B_hv": return N(st.LastHv);
                case "B_sum": return N(st.LastSum);
                case "DUdocs": return st.Closings.ToString(callaza_i_ci);
                case "Doklad": return st.LastReceiptNo.ToString(callaza_i_ci);
                case "Sden_z0": return N(st.DayBase[0]);
                case "Sden_z1": return N(st.DayBase[1]);
                case "Sden_d1": return N(st.DayTax[1]);
                case "Sden_z2": return N(st.DayBase[2]);
                case "Sden_d2": return N(st.DayTax[2]);
                case "Sden_date": return st.LastDocDate;
                case "Sden_docs": return st.DocNo.ToString(callaza_i_ci);
                case "Sden_docs2": return st.DayDocs.ToString(callaza_i_ci);
                case "Sden_hv": return N(st.DayHv);
                case "Sden_paragon_docs": return st.DayReceipts.ToString(callaza_i_ci);
                case "Sden_sum": return N(st.DaySum);
                case "Skasa": return N(st.CashAtClosing);
                case "Skasa2": return N(st.DayVklad - st.DayVyber);
                case "hotovost": return N(st.Cash);
                case "vydavok": return N(st.LastChange);
            }
            return "";
        }

        /// <summary>Value of one numeric key (or closing field, see Uzavierka), for the eKasa library (bKasa) or the 2010 one.</summary>
        public static string CALLAZA_m_Hodnota(string sKey, bool bKasa, bool bDU, CALLAZA_FM_Stav st, Dictionary<string, string> set)
        {
            if (bKasa)
            {
                string sName = GetValueName(sKey);
                if (sName != null) return Named(sName, st, set);
            }
            string[] a = sKey.Split(';');
            if (a.Length == 3 && a[0] == "500") return Uzavierka(st, (int)P(a[1]), (int)P(a[2]));
            int k;
            if (!int.TryParse(sKey, NumberStyles.Integer, callaza_i_ci, out k)) return "";
            decimal[] r = Rates(set);
            long lFree = Math.Max(0, MemTotal(set) - MemUsed(st)) >> 20;
            switch (k)
            {
                case 0: return st.LastError;
                case 1: return ((S(set, "diacritics", "1") == "1" ? 4 : 0) | (st.Test ? 2 : 0) | (S(set, "registered", "1") == "1" ? 1 : 0) | (bDU ? 8 : 0)).ToString(callaza_i_ci);
                case 2: return S(set, "dkp");
                case 3: return S(set, "dic");
                case 4: return S(set, "icdph");
                case 5: return S(set, "fm_serial");
                case 6: return S(set, "ico");
                case 7: return S(set, "serial");
                case 10: case 11: case 12: case 13: case 14: return N(r[k - 9]);
                case 15: return st.LastBooked ? "1" : "0";
                case 16: return S(set, "init_date");
                case 17: return S(set, "valid_to");
                case 19: return Now(st);
                case 20: return N(st.GtSales);
                case 21: return N(st.GtReturns);
                case 22: return N(st.DayStorno);
                case 24: return st.DayStornoCount.ToString(callaza_i_ci);
                case 26: return N(st.DayReturns);
                case 28: return st.DayVkladCount.ToString(callaza_i_ci);
                case 30: return st.DayVyberCount.ToString(callaza_i_ci);
                case 32: return N(st.DayDiscount);
                case 34: return N(st.DaySurcharge);
                case 115: return N(st.LastChange);
                case 119: return N(st.Cash);
                case 151: return N(st.LastSkre);
                case 155: return bKasa ? lFree + "m/" + (MemUsed(st) >> 20) + "m" : lFree + "m," + (MemTotal(set) >> 20) + "m";
                case 156: return Math.Max(0, (int)P(S(set, "closings_max", "1800")) - st.Closings).ToString(callaza_i_ci);
                case 157:
                    DateTime dv;
                    return DateTime.TryParseExact(S(set, "valid_to"), DT, callaza_i_ci, DateTimeStyles.None, out dv) ? ((int)(dv - NowDt(st)).TotalDays).ToString(callaza_i_ci) : "0";
                case 160: return st.LastUID;
                case 1000: return S(set, "version");
                case 1001: return S(set, "revision");
                case 1002: return typeof(CALLAZA_FM_Zariadenie).Assembly.GetName().Version.ToString();
                case 1003: return S(set, "model");
            }
            if (k >= 120 && k <= 133) return S(set, "header" + (k - 119));
            if (bKasa)
            {
                switch (k)
                {
                    case 36: return N(st.DayFakt);
                    case 38: return N(st.DayVklad);
                    case 40: return N(st.DayVyber);
                    case 58: return N(st.CashAtClosing);
                    case 59: return N(st.DayVklad - st.DayVyber);
                    case 89: return N(st.LastSum);
                    case 90: return N(st.LastHv);
                }
                if (k >= 62 && k <= 79) return N(Triple(st.DayBase, st.DayTax, (k - 62) / 3, (k - 62) % 3));
                if (k >= 91 && k <= 108) return N(Triple(st.LastBase, st.LastTax, (k - 91) / 3, (k - 91) % 3));
                return "";
            }
            switch (k)
            {
                case 36: return N(st.DayVklad);
                case 38: return N(st.DayVyber);
                case 40: return N(st.DayBase[0]);
                case 49: return N(st.DayHv);
                case 50: return st.DocNo.ToString(callaza_i_ci);
                case 51: return st.DayDocs.ToString(callaza_i_ci);
                case 58: return N(st.CashAtClosing);
                case 59: return N(st.DayVklad - st.DayVyber);
                case 60: return N(st.DaySum);
                case 61: return st.LastDocDate;
                case 63: return st.Closings.ToString(callaza_i_ci);
                case 66: return st.LastReceiptNo.ToString(callaza_i_ci);
                case 67: return st.DayReceipts.ToString(callaza_i_ci);
                case 89: return N(st.LastSum);
                case 90: return N(st.LastBase[0]);
                case 99: return N(st.LastHv);
                case 152: return N(st.DayFakt);
            }
            if (k >= 41 && k <= 48) return N(((k - 41) % 2 == 0 ? st.DayBase : st.DayTax)[(k - 41) / 2 + 1]);
            if (k >= 52 && k <= 57) return N(st.DayPlat[k - 52]);
            if (k >= 91 && k <= 98) return N(((k - 91) % 2 == 0 ? st.LastBase : st.LastTax)[(k - 91) / 2 + 1]);
            return "";
        }

        /// <summary>Field of a full closing kept in the fiscal memory (2010 key "500;closing;field"): 0/1 grand totals of
        /// sales/returns at the closing, 40 base at 0 %, 41/42, 44/45, 47/48, 50/51 base/VAT of rates 1-4, 62 its document
        /// number, 63 its receipts; other fields 0. A closing never made answers -1.</summary>
        private static string Uzavierka(CALLAZA_FM_Stav st, int iNo, int k)
        {
            int i = st.Journal.FindIndex(x => x.Typ == "DZ" && x.Uzavierka == iNo);
            if (i < 0) return "-1";
            CALLAZA_FM_Doklad d = st.Journal[i];
            var l = st.Journal.Take(i).Where(x => x.Typ == "PB" || x.Typ == "SB").ToList();
            switch (k)
            {
                case 0: return N(l.Where(x => x.Suma > 0).Sum(x => x.Suma));
                case 1: return N(-l.Where(x => x.Suma < 0).Sum(x => x.Suma));
                case 40: return N(d.Zaklad[0]);
                case 62: return d.No.ToString(callaza_i_ci);
                case 63: return st.Journal.Take(i).Reverse().TakeWhile(x => x.Typ != "DZ").Count(x => x.Typ == "PB" || x.Typ == "SB").ToString(callaza_i_ci);
            }
            if (k >= 41 && k <= 51 && (k - 41) % 3 < 2) return N(((k - 41) % 3 == 0 ? d.Zaklad : d.Dan)[(k - 41) / 3 + 1]);
            return N(0);
        }

        private static decimal Triple(decimal[] b, decimal[] t, int iBucket, int iPart)
        {
            return iPart == 0 ? b[iBucket] : iPart == 1 ? t[iBucket] : b[iBucket] + t[iBucket];
        }

        /// <summary>Fills every key already present in the table (the add-on checks the count stays the same);
        /// handing out key "0" acknowledges (clears) the last error.</summary>
        private static void Fill(Hashtable ht, bool bKasa, bool bDU, CALLAZA_FM_Stav st, Dictionary<string, string> set)
        {
            if (ht == null) return;
            foreach (object o in new ArrayList(ht.Keys)) ht[o] = CALLAZA_m_Hodnota(Convert.ToString(o, callaza_i_ci), bKasa, bDU, st, set);
            if (ht.ContainsKey("0")) st.LastError = "0";
        }
        #endregion

        #region Commands
        public static int CALLAZA_m_Start()
        {
            int i = 0;
            Run((st, set) => { i = (int)P(S(set, "start", "0")); });
            return i;
        }

        /// <summary>Reads registers by key; a device error makes the read throw.</summary>
        public static void CALLAZA_m_Citaj(Hashtable ht, bool bKasa)
        {
            Run((st, set) =>
            {
                if (Forced(set) != "0") throw new InvalidOperationException(CALLAZA_m_Chyba(Forced(set)));
                Fill(ht, bKasa, false, st, set);
            });
        }

        /// <summary>Receipt (PB) or storno (SB): lines, VAT per rate, tenders, cash, journal.</summary>
        public static void CALLAZA_m_Paragon(bool bStorno, DataTable dt, string sMOD, string[] sPlatby, string sText, Hashtable ht, Hashtable htSerCis,
                                             bool bJCD, bool bSKRE, string sAfter, bool bKasa)
        {
            Run((st, set) =>
            {
                string sErr = Forced(set);
                decimal[] r = Rates(set);
                var gross = new decimal[6];
                var lines = new StringBuilder();
                decimal dDiscount = 0, dSurcharge = 0, dTotal = 0;
                if (sErr == "0" && (dt == null || dt.Rows.Count == 0)) sErr = "8";
                if (sErr == "0" && MemUsed(st) >= MemTotal(set)) sErr = "10";
                if (sErr == "0")
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        string sKod = Col(row, "kodfm").Trim().ToUpperInvariant();
                        decimal dQty = Math.Abs(P(Col(row, "pk"))), dPrice = P(Col(row, "jc")), dRate = P(Col(row, "sdph"));
                        bool bNeg = sKod == "LV" || sKod == "LZ" || sKod == "LOZ" || sKod == "-F" || (sKod == "" && P(Col(row, "pk")) < 0);
                        decimal dAmt = Math.Round(dQty * dPrice, 2) * (bNeg ? -1 : 1);
                        int b = 0;
                        if (!bSKRE && dRate != 0) { b = Array.IndexOf(r, dRate, 1); if (b < 1) { sErr = "3"; break; } }
                        gross[b] += dAmt; // base when prices are without VAT
                        if (sKod == "LZ" || sKod == "LOZ") dDiscount += -dAmt;
                        if (sKod == "LP" || sKod == "LO") dSurcharge += dAmt;
                        lines.AppendLine(Col(row, "text").Trim());
                        lines.AppendLine(("  " + dQty.ToString("0.###", callaza_i_ci) + " x " + N(dPrice)).PadRight(28) + N(dAmt).PadLeft(10) + " " + (bSKRE ? "" : dRate.ToString("0.##", callaza_i_ci) + "%") + " " + sKod);
                        string sLn = Col(row, "ln").PadLeft(3, '0');
                        if ((CALLAZA_Mng_FM.TlacSercis || CALLAZA_Mng_FM.TlacSarze) && htSerCis != null && htSerCis.ContainsKey(sLn))
                            foreach (string l in Lines(Convert.ToString(htSerCis[sLn], callaza_i_ci))) lines.AppendLine("   " + l.Replace('|', ' '));
                    }
                }
                var baseV = new decimal[6]; var taxV = new decimal[6];
                if (sErr == "0")
                {
                    for (int b = 0; b < 6; b++)
                    {
                        if (bSKRE || b == 0) { baseV[b] = gross[b]; continue; }
                        if (bJCD) { taxV[b] = Math.Round(gross[b] * r[b] / (100 + r[b]), 2); baseV[b] = gross[b] - taxV[b]; }
                        else { baseV[b] = gross[b]; taxV[b] = Math.Round(gross[b] * r[b] / 100, 2); }
                        dTotal += baseV[b] + taxV[b];
                    }
                    dTotal += baseV[0];
                }
                // tenders: 0 cash, 1 card, 2 other, 3..5 further tenders; sign follows the receipt total
                var pay = new decimal[6];
                decimal dChange = 0;
                if (sErr == "0")
                {
                    int sgn = dTotal < 0 ? -1 : 1;
                    for (int i = 0; i < 6; i++) pay[i] = sPlatby != null && i < sPlatby.Length ? Math.Abs(P(sPlatby[i])) * sgn : 0;
                    decimal dPaid = pay.Sum();
                    if (dPaid == 0) pay[0] = dTotal;
                    else
                    {
                        dChange = Math.Abs(dPaid) - Math.Abs(dTotal);
                        if (dChange < 0) sErr = "4";
                        else pay[0] -= dChange * sgn;
                    }
                }
                if (sErr == "0")
                {
                    st.DocNo++; st.DayDocs++; st.DayReceipts++;
                    st.LastReceiptNo = st.DocNo; st.LastUID = NewUID(); st.LastDocDate = Now(st);
                    st.LastBase = baseV; st.LastTax = taxV; st.LastHv = 0; st.LastChange = dChange;
                    st.LastSum = bSKRE ? 0 : dTotal; st.LastSkre = bSKRE ? dTotal : 0;
                    for (int b = 0; b < 6 && !bSKRE; b++) { st.DayBase[b] += baseV[b]; st.DayTax[b] += taxV[b]; }
                    if (bSKRE) st.DayFakt += dTotal; else st.DaySum += dTotal;
                    for (int i = 0; i < 6; i++) st.DayPlat[i] += pay[i];
                    st.Cash += pay[0];
                    if (dTotal >= 0) st.GtSales += dTotal; else { st.GtReturns += -dTotal; if (!bStorno) st.DayReturns += -dTotal; }
                    if (bStorno) { st.DayStorno += Math.Abs(dTotal); st.DayStornoCount++; }
                    st.DayDiscount += dDiscount; st.DaySurcharge += dSurcharge;

                    var sb = new StringBuilder();
                    Head(sb, set, st);
                    sb.AppendLine(bStorno ? "STORNO DOKLADU" : bSKRE ? "ÚHRADA FAKTÚRY" : "POKLADNIČNÝ DOKLAD");
                    if ((sMOD ?? "").IndexOf("PARAGON=TRUE", StringComparison.OrdinalIgnoreCase) >= 0) sb.AppendLine("PARAGÓN " + Regex.Match(sMOD, "ISSUEDATE=([^;]*)").Groups[1].Value);
                    if (CALLAZA_Mng_FM.SuplikPredDokladom) sb.AppendLine("[zásuvka otvorená]");
                    sb.Append(lines);
                    sb.AppendLine("".PadRight(42, '-'));
                    string sMena = string.IsNullOrEmpty(CALLAZA_Mng_FM.MenaBlocku) ? "EUR" : CALLAZA_Mng_FM.MenaBlocku;
                    sb.AppendLine("SPOLU".PadRight(28) + N(dTotal).PadLeft(10) + " " + sMena);
                    string[] sPl = { "Hotovosť", "Karta", "Iné", "Platidlo 4", "Platidlo 5", "Platidlo 6" };
                    for (int i = 0; i < 6; i++) if (pay[i] != 0 || (i == 0 && dChange != 0)) sb.AppendLine(("  " + sPl[i]).PadRight(28) + N(i == 0 ? pay[i] + dChange * (dTotal < 0 ? -1 : 1) : pay[i]).PadLeft(10));
                    if (dChange != 0) sb.AppendLine("  Vydané".PadRight(28) + N(dChange).PadLeft(10));
                    for (int b = 0; b < 6 && !bSKRE; b++)
                        if (baseV[b] != 0 || taxV[b] != 0) sb.AppendLine(("  DPH " + r[b].ToString("0.##", callaza_i_ci) + "%: základ " + N(baseV[b])).PadRight(30) + "daň " + N(taxV[b]));
                    sb.AppendLine("IČO: " + S(set, "ico") + "  DIČ: " + S(set, "dic") + "  IČ DPH: " + S(set, "icdph"));
                    sb.AppendLine("Doklad č. " + st.DocNo + "   " + st.LastDocDate);
                    sb.AppendLine("UID: " + st.LastUID);
                    foreach (string l in Lines(sText)) sb.AppendLine(l);
                    foreach (string l in Lines(sAfter)) sb.AppendLine(l);
                    var d = Journal(st, bStorno ? "SB" : "PB", st.DocNo, sb.ToString());
                    d.UID = st.LastUID; d.Suma = dTotal; d.Zaklad = baseV; d.Dan = taxV;
                    Print(d.Text);
                }
                st.LastError = sErr; st.LastBooked = sErr == "0";
                Fill(ht, bKasa, false, st, set);
            });
        }

        private static string Col(DataRow row, string sCol)
        {
            return row.Table.Columns.Contains(sCol) && row[sCol] != DBNull.Value ? Convert.ToString(row[sCol], callaza_i_ci) : "";
        }

        /// <summary>Copy of a receipt: "C;number;date" or "CQ;UID".</summary>
        public static void CALLAZA_m_Kopia(string sKod, Hashtable ht, bool bKasa)
        {
            Run((st, set) =>
            {
                string[] a = (sKod ?? "").Split(';');
                CALLAZA_FM_Doklad d = null;
                if (a[0] == "CQ" && a.Length > 1) d = st.Journal.LastOrDefault(x => x.UID == a[1].Trim());
                else if (a.Length > 1)
                {
                    int iNo = (int)P(a[1]);
                    var l = st.Journal.Where(x => x.No == iNo && x.No > 0).ToList();
                    d = l.LastOrDefault(x => a.Length > 2 && SameDay(x.Datum, a[2])) ?? l.LastOrDefault();
                }
                st.LastError = Forced(set) != "0" ? Forced(set) : d == null ? "5" : "0";
                if (st.LastError == "0") Print("KÓPIA DOKLADU\r\n" + d.Text);
                Fill(ht, bKasa, false, st, set);
            });
        }

        private static bool SameDay(string sJournal, string sDate)
        {
            DateTime d;
            return TryDate(sDate, out d) && sJournal.StartsWith(d.ToString("dd.MM.yyyy", callaza_i_ci));
        }

        private static bool TryDate(string s, out DateTime d)
        {
            string[] f = { "yyyyMMdd", "dd.MM.yyyy", "yyyy-MM-dd", "d.M.yyyy", DT, "yyyy-MM-dd HH:mm:ss", "dd.MM.yy", "yyMMdd" };
            s = (s ?? "").Trim();
            if (DateTime.TryParseExact(s, f, callaza_i_ci, DateTimeStyles.None, out d)) return true;
            return DateTime.TryParse(s, callaza_i_ci, DateTimeStyles.None, out d);
        }

        public static void CALLAZA_m_PoslednyParagon()
        {
            Run((st, set) =>
            {
                var d = st.Journal.LastOrDefault(x => x.Typ == "PB" || x.Typ == "SB");
                st.LastError = Forced(set) != "0" ? Forced(set) : d == null ? "5" : "0";
                if (st.LastError == "0") Print("KÓPIA DOKLADU\r\n" + d.Text);
            });
        }

        /// <summary>Copy of a closing by its closing number (or by its UID).</summary>
        public static void CALLAZA_m_KopiaDU(string sKey)
        {
            Run((st, set) =>
            {
                int iNo = (int)P(sKey);
                var d = st.Journal.LastOrDefault(x => x.Typ == "DZ" && (x.Uzavierka == iNo || x.UID == (sKey ?? "").Trim()));
                st.LastError = Forced(set) != "0" ? Forced(set) : d == null ? "5" : "0";
                if (st.LastError == "0") Print("KÓPIA UZÁVIERKY\r\n" + d.Text);
            });
        }

        /// <summary>Closings: DX interim, DZ full (zeroes the day), MI/MD interval by numbers/dates.</summary>
        public static void CALLAZA_m_Uzavierka(string sDoklUzav, Hashtable htPost, Hashtable htResult, string sText, bool bKasa)
        {
            Run((st, set) =>
            {
                string[] a = (sDoklUzav ?? "").Split(';');
                string sTyp = a[0].Length >= 2 ? a[0].Substring(0, 2).ToUpperInvariant() : a[0];
                bool bPodr = a[0].Length > 2;
                string sErr = Forced(set);
                Fill(htPost, bKasa, false, st, set);
                var sb = new StringBuilder();
                Head(sb, set, st);
                decimal[] r = Rates(set);
                bool bDU = false;
                if (sErr == "0" && (sTyp == "MI" || sTyp == "MD"))
                {
                    List<CALLAZA_FM_Doklad> l = null;
                    if (sTyp == "MI" && a.Length >= 3)
                    {
                        int i1 = (int)P(a[1]), i2 = (int)P(a[2]);
                        l = st.Journal.Where(x => (x.Typ == "PB" || x.Typ == "SB") && x.No >= i1 && x.No <= i2).ToList();
                        sb.AppendLine("INTERVALOVÁ UZÁVIERKA - doklady " + i1 + " až " + i2);
                    }
                    else if (sTyp == "MD" && a.Length >= 7)
                    {
                        DateTime d1, d2;
                        if (TryDate(a[1] + "." + a[2] + "." + a[3], out d1) && TryDate(a[4] + "." + a[5] + "." + a[6], out d2))
                        {
                            l = st.Journal.Where(x => (x.Typ == "PB" || x.Typ == "SB") && DayOf(x.Datum) >= d1.Date && DayOf(x.Datum) <= d2.Date).ToList();
                            sb.AppendLine("INTERVALOVÁ UZÁVIERKA - " + d1.ToString("dd.MM.yyyy", callaza_i_ci) + " až " + d2.ToString("dd.MM.yyyy", callaza_i_ci));
                        }
                    }
                    if (l == null) sErr = "11";
                    else
                    {
                        decimal dSales = l.Where(x => x.Suma > 0).Sum(x => x.Suma), dRet = -l.Where(x => x.Suma < 0).Sum(x => x.Suma);
                        if (htPost != null && htPost.ContainsKey("20")) htPost["20"] = N(dSales);
                        if (htPost != null && htPost.ContainsKey("21")) htPost["21"] = N(dRet);
                        if (bPodr) foreach (var x in l) sb.AppendLine(("  č. " + x.No + "  " + x.Datum).PadRight(32) + N(x.Suma).PadLeft(10));
                        for (int b = 0; b < 6; b++)
                        {
                            decimal z = l.Sum(x => x.Zaklad[b]), t = l.Sum(x => x.Dan[b]);
                            if (z != 0 || t != 0) sb.AppendLine(("  DPH " + r[b].ToString("0.##", callaza_i_ci) + "%: základ " + N(z)).PadRight(30) + "daň " + N(t));
                        }
                        sb.AppendLine("Počet dokladov: " + l.Count);
                        sb.AppendLine("Predaj: " + N(dSales) + "   Vrátenie: " + N(dRet));
                        sb.AppendLine("SPOLU: " + N(dSales - dRet));
                    }
                }
                else if (sErr == "0" && (sTyp == "DX" || sTyp == "DZ"))
                {
                    sb.AppendLine(sTyp == "DZ" ? "DENNÁ UZÁVIERKA (Z)" : "PRIEBEŽNÁ UZÁVIERKA (X)");
                    for (int b = 0; b < 6; b++)
                        if (st.DayBase[b] != 0 || st.DayTax[b] != 0) sb.AppendLine(("  DPH " + r[b].ToString("0.##", callaza_i_ci) + "%: základ " + N(st.DayBase[b])).PadRight(30) + "daň " + N(st.DayTax[b]));
                    sb.AppendLine("Obrat dňa:".PadRight(28) + N(st.DaySum).PadLeft(10));
                    sb.AppendLine("Úhrady faktúr:".PadRight(28) + N(st.DayFakt).PadLeft(10));
                    sb.AppendLine("Storná:".PadRight(28) + N(st.DayStorno).PadLeft(10) + "  (" + st.DayStornoCount + ")");
                    string[] sPl = { "Hotovosť", "Karta", "Iné", "Platidlo 4", "Platidlo 5", "Platidlo 6" };
                    for (int i = 0; i < 6; i++) sb.AppendLine(("  " + sPl[i]).PadRight(28) + N(st.DayPlat[i]).PadLeft(10));
                    sb.AppendLine("Vklady:".PadRight(28) + N(st.DayVklad).PadLeft(10));
                    sb.AppendLine("Výbery:".PadRight(28) + N(st.DayVyber).PadLeft(10));
                    sb.AppendLine("Hotovosť v pokladni:".PadRight(28) + N(st.Cash).PadLeft(10));
                    sb.AppendLine("Počet dokladov: " + st.DayDocs + "  (paragóny/doklady predaja " + st.DayReceipts + ")");
                    sb.AppendLine("GT predaj: " + N(st.GtSales) + "   GT vrátenie: " + N(st.GtReturns));
                    if (sTyp == "DZ")
                    {
                        st.Closings++; st.DocNo++;
                        st.LastUID = NewUID();
                        st.LastDocDate = NowDt(st).ToString("dd.MM.yyyy", callaza_i_ci) + " 23:59:59";
                        sb.AppendLine("Uzávierka č. " + st.Closings + "   Doklad č. " + st.DocNo + "   " + Now(st));
                        sb.AppendLine("UID: " + st.LastUID);
                        bDU = true;
                    }
                }
                else if (sErr == "0") sErr = "11";
                if (sErr == "0")
                {
                    foreach (string l in Lines(sText)) sb.AppendLine(l);
                    var d = Journal(st, sTyp, sTyp == "DZ" ? st.DocNo : 0, sb.ToString());
                    if (sTyp == "DZ")
                    {
                        d.Uzavierka = st.Closings; d.UID = st.LastUID; d.Suma = st.DaySum;
                        d.Zaklad = (decimal[])st.DayBase.Clone(); d.Dan = (decimal[])st.DayTax.Clone();
                        st.CashAtClosing = st.Cash; st.Cash = 0;
                        st.DaySum = st.DayHv = st.DayFakt = st.DayVklad = st.DayVyber = st.DayStorno = st.DayReturns = st.DayDiscount = st.DaySurcharge = 0;
                        st.DayBase = new decimal[6]; st.DayTax = new decimal[6]; st.DayPlat = new decimal[6];
                        st.DayDocs = st.DayReceipts = st.DayStornoCount = st.DayVkladCount = st.DayVyberCount = 0;
                    }
                    Print(d.Text);
                }
                st.LastError = sErr; st.LastBooked = sErr == "0";
                Fill(htResult, bKasa, bDU, st, set);
            });
        }

        private static DateTime DayOf(string s)
        {
            DateTime d;
            return DateTime.TryParseExact(s, DT, callaza_i_ci, DateTimeStyles.None, out d) ? d.Date : DateTime.MinValue;
        }

        /// <summary>Deposit (positive amount) or withdrawal (negative amount) of cash.</summary>
        public static void CALLAZA_m_VkladVyber(decimal dSuma, string sText, string sMemo, Hashtable htPost, Hashtable htResult, bool bKasa)
        {
            Run((st, set) =>
            {
                string sErr = Forced(set);
                if (sErr == "0" && dSuma < 0 && st.Cash + dSuma < 0) sErr = "6";
                if (sErr == "0" && dSuma == 0) sErr = "8";
                if (sErr == "0")
                {
                    st.DocNo++; st.DayDocs++; st.LastReceiptNo = st.DocNo; st.LastUID = NewUID(); st.LastDocDate = Now(st);
                    st.Cash += dSuma;
                    if (dSuma > 0) { st.DayVklad += dSuma; st.DayVkladCount++; } else { st.DayVyber += -dSuma; st.DayVyberCount++; }
                    var sb = new StringBuilder();
                    Head(sb, set, st);
                    sb.AppendLine(dSuma > 0 ? "VKLAD HOTOVOSTI" : "VÝBER HOTOVOSTI");
                    sb.AppendLine("Suma:".PadRight(28) + N(Math.Abs(dSuma)).PadLeft(10));
                    foreach (string l in Lines(sMemo)) sb.AppendLine(l);
                    foreach (string l in Lines(sText)) sb.AppendLine(l);
                    sb.AppendLine("Hotovosť v pokladni:".PadRight(28) + N(st.Cash).PadLeft(10));
                    sb.AppendLine("Doklad č. " + st.DocNo + "   " + st.LastDocDate);
                    sb.AppendLine("UID: " + st.LastUID);
                    var d = Journal(st, "VV", st.DocNo, sb.ToString());
                    d.UID = st.LastUID; d.Suma = dSuma;
                    Print(d.Text);
                }
                st.LastError = sErr; st.LastBooked = sErr == "0";
                Fill(htPost, bKasa, false, st, set);
                Fill(htResult, bKasa, false, st, set);
            });
        }

        /// <summary>Tender correction: the list holds per-tender differences (tender 1 = cash).</summary>
        public static void CALLAZA_m_Korekcia(ArrayList al, Hashtable htIn, Hashtable htOut, bool bKasa)
        {
            Run((st, set) =>
            {
                string sErr = Forced(set);
                if (sErr == "0")
                {
                    var sb = new StringBuilder();
                    Head(sb, set, st);
                    sb.AppendLine("KOREKCIA PLATIDIEL");
                    for (int i = 0; i < 6 && al != null && i < al.Count; i++)
                    {
                        decimal d = P(al[i]);
                        if (d == 0) continue;
                        st.DayPlat[i] += d;
                        if (i == 0) st.Cash += d;
                        sb.AppendLine(("  Platidlo " + (i + 1)).PadRight(28) + N(d).PadLeft(10) + "  -> " + N(st.DayPlat[i]));
                    }
                    sb.AppendLine(Now(st));
                    Journal(st, "KP", 0, sb.ToString());
                    Print(sb.ToString());
                }
                st.LastError = sErr;
                Fill(htIn, bKasa, false, st, set);
                Fill(htOut, bKasa, false, st, set);
            });
        }

        public static void CALLAZA_m_Text(ArrayList al)
        {
            Run((st, set) =>
            {
                st.LastError = Forced(set);
                if (st.LastError != "0") return;
                var sb = new StringBuilder();
                sb.AppendLine("NEFISKÁLNY DOKLAD");
                foreach (object o in al ?? new ArrayList()) foreach (string l in Lines(Convert.ToString(o, callaza_i_ci))) sb.AppendLine(l);
                sb.AppendLine(Now(st));
                Journal(st, "NT", 0, sb.ToString());
                Print(sb.ToString());
            });
        }

        public static void CALLAZA_m_Suplik()
        {
            Run((st, set) => { st.LastError = Forced(set); if (st.LastError == "0") Print("[zásuvka otvorená " + Now(st) + "]", false); });
        }

        public static void CALLAZA_m_Display(string s1, string s2)
        {
            lock (callaza_i_oLock) File.WriteAllText(F("display.txt"), (s1 ?? "") + "\r\n" + (s2 ?? "") + "\r\n", Encoding.UTF8);
        }

        /// <summary>Sets the device clock to the computer's time (offset 0).</summary>
        public static bool CALLAZA_m_NastavCas()
        {
            bool b = false;
            Run((st, set) => { st.LastError = Forced(set); b = st.LastError == "0"; if (b) st.ClockOffset = 0; });
            return b;
        }

        public static void CALLAZA_m_TestRezim(bool bTest, Hashtable ht)
        {
            Run((st, set) =>
            {
                st.LastError = Forced(set);
                if (st.LastError == "0") st.Test = bTest;
                Fill(ht, false, false, st, set);
            });
        }

        /// <summary>Control-tape copy (*.TX) of the documents printed on one date.</summary>
        public static void CALLAZA_m_KopiaKP(string sDate)
        {
            Run((st, set) =>
            {
                DateTime d;
                st.LastError = Forced(set) != "0" ? Forced(set) : TryDate(sDate, out d) ? "0" : "11";
                if (st.LastError != "0") return;
                TryDate(sDate, out d);
                string sDay = d.ToString("dd.MM.yyyy", callaza_i_ci);
                var sb = new StringBuilder();
                sb.AppendLine("KÓPIA KONTROLNÉHO ZÁZNAMU " + sDay + "  DKP: " + S(set, "dkp"));
                foreach (var x in st.Journal.Where(x => x.Datum.StartsWith(sDay)))
                    sb.Append(x.Text).AppendLine("".PadRight(42, '='));
                File.WriteAllText(F("KP_" + d.ToString("yyyyMMdd", callaza_i_ci) + ".TX"), sb.ToString(), Encoding.UTF8);
            });
        }
        #endregion

        public static string CALLAZA_m_Chyba(string sCode)
        {
            switch ((sCode ?? "").Trim())
            {
                case "0": return "OK";
                case "3": return "Chyba 3: neznáma sadzba DPH v položke dokladu";
                case "4": return "Chyba 4: zaplatená suma je nižšia ako suma dokladu";
                case "5": return "Chyba 5: doklad sa v pamäti nenašiel";
                case "6": return "Chyba 6: v pokladni nie je dosť hotovosti";
                case "8": return "Chyba 8: prázdny doklad";
                case "10": return "Chyba 10: pamäť zariadenia je plná";
                case "11": return "Chyba 11: nesprávne parametre príkazu";
            }
            return "Chyba " + sCode + ": chyba zariadenia";
        }

        /// <summary>Decodes the status word (key "1"): I registered, TS test mode, DP diacritics, DU closing done.</summary>
        public static Hashtable CALLAZA_m_Register(string sStatus)
        {
            int i;
            int.TryParse((sStatus ?? "").Trim(), NumberStyles.Integer, callaza_i_ci, out i);
            var ht = new Hashtable();
            ht["I"] = ((i & 1) != 0).ToString();
            ht["TS"] = ((i & 2) != 0).ToString();
            ht["DP"] = ((i & 4) != 0).ToString();
            ht["DU"] = ((i & 8) != 0).ToString();
            return ht;
        }
    }
}
