using System;
using System.Collections.Generic;
using System.IO;

namespace CALLAZA.Tests
{
    /// <summary>
    /// Company files for the tests: a new one, or one on which the add-on's own upgrade form (DBGENER) has created its
    /// tables (made once per run, copied for each test). Rows are read and written through the data API the add-on
    /// uses, to prepare data "by hand" and to check what the add-on stored.
    /// </summary>
    public static class Company
    {
        static string generated;

        /// <summary>Copies a company with the add-on's database (created from the program's upgrade entry) into p.</summary>
        public static void WithDatabase(AddOnProcess p)
        {
            if (generated == null)
            {
                using (var g = new AddOnProcess())
                {
                    string output = g.Run("manager", "menu CALLAZA_RP_DBGENER", "press CALLAZA_DBGENER_1 1", "wait 10", "quit");
                    if (Query(g.CompanyFile, "SELECT Code FROM [@CALLAZA_VER]").Count == 0) throw new InvalidOperationException("database not generated:\n" + output);
                    generated = Path.Combine(Path.GetTempPath(), "regpokladna-db-" + Guid.NewGuid().ToString("N") + ".db");
                    File.Copy(g.CompanyFile, generated);
                }
            }
            File.Copy(generated, p.CompanyFile, true);
        }

        /// <summary>Runs a statement (host SQL dialect) on the company file.</summary>
        public static void Exec(string companyFile, string sql)
        {
            Use(companyFile, c => ((SAPbobsCOM.Recordset)c.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset)).DoQuery(sql));
        }

        /// <summary>Rows of a select, each column by name as the data API returns it.</summary>
        public static List<Dictionary<string, object>> Query(string companyFile, string sql)
        {
            var rows = new List<Dictionary<string, object>>();
            Use(companyFile, c =>
            {
                var rs = (SAPbobsCOM.Recordset)c.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rs.DoQuery(sql);
                while (!rs.EoF)
                {
                    var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < rs.Fields.Count; i++) row[rs.Fields.Item(i).Name] = rs.Fields.Item(i).Value;
                    rows.Add(row);
                    rs.MoveNext();
                }
            });
            return rows;
        }

        static void Use(string companyFile, Action<SAPbobsCOM.Company> a)
        {
            var c = new SAPbobsCOM.Company { CompanyFile = companyFile, UserName = "manager" };
            if (c.Connect() != 0) throw new InvalidOperationException(c.GetLastErrorDescription());
            try { a(c); } finally { c.Disconnect(); }
        }
    }
}
