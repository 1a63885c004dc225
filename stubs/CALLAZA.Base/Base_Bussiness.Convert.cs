// Replacement of the maker's framework (CALLAZA.Base): base business class - number and date conversions between the host's display form, SQL and .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CALLAZA.Base.Bussiness
{
    // Forms: SQL numbers "1234.5" (invariant), host display numbers use the admin-info decimal separator;
    // SQL dates 'yyyyMMdd' (separated 'yyyy-MM-dd'), host display dates follow DateTemplate/DateSeparator.
    public partial class CALLAZA_Bussiness
    {
        string callaza_i_sDecSep, callaza_i_sDateFormat;
        object callaza_i_FormatCompany;

        void LoadFormats()
        {
            if (callaza_i_sDecSep != null && ReferenceEquals(callaza_i_FormatCompany, CALLAZA_p_SboCompany)) return;
            callaza_i_FormatCompany = CALLAZA_p_SboCompany;
            callaza_i_sDecSep = AdminValue("DecimalSeparator", ".");
            string sep = AdminValue("DateSeparator", ".");
            string[] templates = { "dd{0}MM{0}yy", "dd{0}MM{0}yyyy", "MM{0}dd{0}yy", "MM{0}dd{0}yyyy", "yyyy{0}MM{0}dd", "dd MMMM yyyy", "yy{0}MM{0}dd" };
            int t;
            if (!int.TryParse(AdminValue("DateTemplate", "1"), out t) || t < 0 || t >= templates.Length) t = 1;
            callaza_i_sDateFormat = string.Format(templates[t], sep);
        }

        /// <summary>The host's decimal separator (admin info).</summary>
        public string CALLAZA_p_HostDecimalSeparator { get { LoadFormats(); return callaza_i_sDecSep; } }
        /// <summary>The host's display date format (admin info), e.g. "dd.MM.yyyy".</summary>
        public string CALLAZA_p_HostDateFormat { get { LoadFormats(); return callaza_i_sDateFormat; } }

        #region numbers

        /// <summary>Number text in any usual form (display or SQL, currency code, spaces) -> invariant "1234.5"; "" when no number.</summary>
        static string NormalizeNumber(string s)
        {
            StringBuilder b = new StringBuilder();
            foreach (char c in s ?? "") if (char.IsDigit(c) || c == '.' || c == ',' || c == '-' || c == '+') b.Append(c);
            string t = b.ToString();
            int dot = t.LastIndexOf('.'), comma = t.LastIndexOf(',');
            if (dot >= 0 && comma >= 0)
            {
                char dec = dot > comma ? '.' : ',', grp = dot > comma ? ',' : '.';
                t = t.Replace(grp.ToString(), "").Replace(dec, '.');
            }
            else if (comma >= 0) t = t.IndexOf(',') == comma ? t.Replace(',', '.') : t.Replace(",", "");
            else if (dot >= 0 && t.IndexOf('.') != dot) t = t.Replace(".", "");
            return t;
        }

        /// <summary>Number in display or SQL form ("1 234,50", "1.234,50", "1234.5", "12,50 EUR"); no number gives 0.</summary>
        public decimal CALLAZA_m_ParseDecimal(string sValue) { return ParseDecimal(sValue); }
        internal static decimal ParseDecimal(string sValue)
        {
            decimal d;
            if (decimal.TryParse(NormalizeNumber(sValue), NumberStyles.Float, Inv, out d)) return d;
            double x;
            return double.TryParse(NormalizeNumber(sValue), NumberStyles.Float, Inv, out x) ? (decimal)x : 0m;
        }

        public double CALLAZA_m_ParseDouble(string sValue)
        {
            double x;
            return double.TryParse(NormalizeNumber(sValue), NumberStyles.Float, Inv, out x) ? x : 0d;
        }

        /// <summary>Integer part; "", no number or a number beyond int gives 0.</summary>
        public int CALLAZA_m_ParseInt(string sValue) { return ParseInt(sValue); }
        internal static int ParseInt(string sValue)
        {
            decimal d = ParseDecimal(sValue);
            return d > int.MaxValue || d < int.MinValue ? 0 : (int)decimal.Truncate(d);
        }

        /// <summary>Host display number (currency code, group separators allowed) -> SQL "1234.5".</summary>
        public string CALLAZA_m_ConvertNumberSapToSql(string sValue)
        {
            string t = NormalizeNumber(sValue);
            return t == "" ? "0" : t;
        }

        /// <summary>SQL number -> host display form (admin-info decimal separator, no grouping).</summary>
        public string CALLAZA_m_ConvertNumberSqlToSap(string sValue)
        {
            string t = NormalizeNumber(sValue);
            return t.Replace(".", CALLAZA_p_HostDecimalSeparator);
        }

        /// <summary>Fixed decimals, invariant ("12.50").</summary>
        public string CALLAZA_m_TransformNumberToString(decimal dValue, int iDecimals) { return dValue.ToString("F" + Math.Max(0, iDecimals), Inv); }

        /// <summary>Rounding half away from zero.</summary>
        public decimal CALLAZA_m_ZaokruhliMatematicky(decimal dValue, int iDecimals) { return Math.Round(dValue, iDecimals, MidpointRounding.AwayFromZero); }

        /// <summary>Drops the currency code (letters, symbols) of a displayed amount, keeping digits, separators and sign.</summary>
        public string CALLAZA_m_OdstranKodMeny(string sValue)
        {
            StringBuilder b = new StringBuilder();
            foreach (char c in sValue ?? "") if (char.IsDigit(c) || c == '.' || c == ',' || c == '-' || c == ' ' || c == '\u00a0') b.Append(c);
            return b.ToString().Trim();
        }

        /// <summary>Drops the given currency codes (longest first) from a displayed amount.</summary>
        public string CALLAZA_m_OdstranKodMeny(string sValue, ArrayList siCurrency)
        {
            string s = sValue ?? "";
            List<string> codes = new List<string>();
            foreach (object c in siCurrency ?? new ArrayList()) if (c != null && c.ToString() != "") codes.Add(c.ToString());
            codes.Sort((a, b) => b.Length.CompareTo(a.Length));
            foreach (string c in codes) s = s.Replace(c, "");
            return s.Trim();
        }

        #endregion

        #region dates

        /// <summary>Date/time from SQL ('yyyyMMdd', 'yyyy-MM-dd[ HH:mm[:ss]]'), the host's display form or a .NET text; MinValue when empty/unreadable.</summary>
        public DateTime CALLAZA_m_ParseDateTime(string sValue)
        {
            string s = (sValue ?? "").Trim();
            if (s == "") return DateTime.MinValue;
            DateTime d;
            string[] f = { "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss",
                           "yyyyMMdd HH:mm:ss", CALLAZA_p_HostDateFormat, "dd.MM.yyyy", "d.M.yyyy", "dd.MM.yyyy HH:mm:ss", "dd.MM.yyyy HH:mm", "dd.MM.yy" };
            if (DateTime.TryParseExact(s, f, Inv, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return d;
            if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out d)) return d;
            return DateTime.MinValue;
        }

        static string Sql(DateTime d) { return d == DateTime.MinValue ? "" : d.ToString("yyyyMMdd", Inv); }
        string Sap(DateTime d) { return d == DateTime.MinValue ? "" : d.ToString(CALLAZA_p_HostDateFormat, Inv); }

        public DateTime CALLAZA_m_ConvertDateSapToDateTime(string sDate) { return CALLAZA_m_ParseDateTime(sDate); }
        public DateTime CALLAZA_m_ConvertDateSqlToDateTime(string sDate) { return CALLAZA_m_ParseDateTime(sDate); }

        /// <summary>Display date -> 'yyyyMMdd' (bSeparated: 'yyyy-MM-dd'); "" stays "".</summary>
        public string CALLAZA_m_ConvertDateSapToSql(string sDate, bool bSeparated, SAPbobsCOM.Company sboCompany)
        {
            DateTime d = CALLAZA_m_ParseDateTime(sDate);
            return bSeparated ? (d == DateTime.MinValue ? "" : d.ToString("yyyy-MM-dd", Inv)) : Sql(d);
        }

        public string CALLAZA_m_ConvertDateSqlToSap(string sDate) { return Sap(CALLAZA_m_ParseDateTime(sDate)); }
        public string CALLAZA_m_ConvertDateSqlToSqlSeparated(string sDate) { DateTime d = CALLAZA_m_ParseDateTime(sDate); return d == DateTime.MinValue ? "" : d.ToString("yyyy-MM-dd", Inv); }
        public string CALLAZA_m_ConvertDateTimeToSql(DateTime dtDateTime) { return Sql(dtDateTime); }

        /// <summary>Today for SQL: 'yyyyMMdd'; given a string, it separates the parts ("-" -> 'yyyy-MM-dd').</summary>
        public string CALLAZA_m_GetCurrentDateForSQL(object bInterface)
        {
            string sep = bInterface as string;
            return sep != null ? DateTime.Today.ToString("yyyy'" + sep + "'MM'" + sep + "'dd", Inv) : Sql(DateTime.Today);
        }

        /// <summary>Today in the host's display form.</summary>
        public object CALLAZA_m_GetCurrentDateForSAP() { return Sap(DateTime.Today); }

        /// <summary>Now as "HH:mm" (display).</summary>
        public object CALLAZA_m_GetCurrentTimeForSAP() { return DateTime.Now.ToString("HH:mm", Inv); }

        /// <summary>Now: bInterface "HH:mm", else the host's time number HHmm (e.g. 905).</summary>
        public string CALLAZA_m_GetTime(bool bInterface)
        {
            DateTime n = DateTime.Now;
            return bInterface ? n.ToString("HH:mm", Inv) : (n.Hour * 100 + n.Minute).ToString(Inv);
        }

        /// <summary>First day of this month: 'yyyyMMdd' (bInterface: display form).</summary>
        public string CALLAZA_m_GetFirstDayOfCurrentMonthForSQL(bool bInterface)
        {
            DateTime d = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            return bInterface ? Sap(d) : Sql(d);
        }

        #endregion
    }
}
