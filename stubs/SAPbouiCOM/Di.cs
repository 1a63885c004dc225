// Stand-in of the ERP client's UI API (SAPbouiCOM): the link to the data API stand-in (SAPbobsCOM) - connecting the
// company of the UI session, running queries for data sources, adding documents of the host document forms.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SAPbouiCOM
{
    internal class QueryResult
    {
        internal readonly List<string> Columns = new List<string>();
        internal readonly List<object[]> Rows = new List<object[]>();
    }

    /// <summary>Header and lines of a document entered on a host document form.</summary>
    internal class DocData
    {
        internal string CardCode, Comments, Currency;
        internal DateTime DocDate, DueDate;
        internal double DiscPrcnt;
        internal bool Reserve, DownPaymentRequest;
        internal readonly List<DocLine> Lines = new List<DocLine>();
        internal readonly Dictionary<string, string> Udf = new Dictionary<string, string>();   // user fields of the header
    }
    internal class DocLine { internal string ItemCode, VatGroup, Description; internal double Quantity, Price; }

    internal static class Di
    {
        /// <summary>Value text as the host's data sources give it: dates yyyyMMdd, numbers invariant.</summary>
        internal static string Text(object v)
        {
            if (v == null || v is DBNull) return "";
            if (v is DateTime) return ((DateTime)v).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            if (v is double) return ((double)v).ToString("0.######", CultureInfo.InvariantCulture);
            if (v is decimal) return ((decimal)v).ToString("0.######", CultureInfo.InvariantCulture);
            if (v is float) return ((float)v).ToString("0.######", CultureInfo.InvariantCulture);
            string s = Convert.ToString(v, CultureInfo.InvariantCulture);
            if (Regex.IsMatch(s, @"^\d{4}-\d{2}-\d{2}( 00:00:00)?$")) return s.Substring(0, 4) + s.Substring(5, 2) + s.Substring(8, 2);
            return s;
        }

        internal static object Connect(string file, string user, out string error)
        {
            error = null;
            var c = new SAPbobsCOM.Company { CompanyFile = file, UserName = user };
            int rc = c.Connect();
            if (rc != 0) { int code; string msg; c.GetLastError(out code, out msg); error = msg; return null; }
            return c;
        }

        internal static string CompanyName(object company)
        {
            var c = company as SAPbobsCOM.Company;
            return c == null ? "" : c.CompanyName;
        }

        internal static QueryResult Query(object company, string sql)
        {
            var c = company as SAPbobsCOM.Company;
            if (c == null) throw Err.Make("No company connected");
            var rs = (SAPbobsCOM.Recordset)c.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery(sql);
            var res = new QueryResult();
            int n = rs.Fields.Count;
            for (int i = 0; i < n; i++) res.Columns.Add(rs.Fields.Item(i).Name);
            while (!rs.EoF)
            {
                var row = new object[n];
                for (int i = 0; i < n; i++) row[i] = rs.Fields.Item(i).Value;
                res.Rows.Add(row);
                rs.MoveNext();
            }
            return res;
        }

        /// <summary>Adds a marketing document; returns the new DocEntry or throws with the data API's error.</summary>
        internal static int AddDocument(object company, SAPbobsCOM.BoObjectTypes type, DocData d)
        {
            var c = company as SAPbobsCOM.Company;
            if (c == null) throw Err.Make("No company connected");
            var doc = (SAPbobsCOM.Documents)c.GetBusinessObject(type);
            doc.CardCode = d.CardCode;
            doc.DocDate = d.DocDate;
            doc.DocDueDate = d.DueDate;
            doc.TaxDate = d.DocDate;
            if (!string.IsNullOrEmpty(d.Comments)) doc.Comments = d.Comments;
            if (d.DiscPrcnt != 0) doc.DiscountPercent = d.DiscPrcnt;
            if (d.DownPaymentRequest) doc.DownPaymentType = SAPbobsCOM.DownPaymentTypeEnum.dptRequest;
            foreach (var u in d.Udf) doc.UserFields.Fields.Item(u.Key).Value = u.Value;
            for (int i = 0; i < d.Lines.Count; i++)
            {
                if (i > 0) doc.Lines.Add();
                var l = d.Lines[i];
                doc.Lines.ItemCode = l.ItemCode;
                doc.Lines.Quantity = l.Quantity;
                doc.Lines.UnitPrice = l.Price;
                if (!string.IsNullOrEmpty(l.VatGroup)) doc.Lines.VatGroup = l.VatGroup;
            }
            if (doc.Add() != 0)
            {
                int code; string msg; c.GetLastError(out code, out msg);
                throw Err.Make(msg);
            }
            return int.Parse(c.GetNewObjectKey(), CultureInfo.InvariantCulture);
        }
    }
}
