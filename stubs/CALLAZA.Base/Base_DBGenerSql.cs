// Replacement of the maker's framework (CALLAZA.Base): creates the add-on's user tables and fields (UserTablesMD/UserFieldsMD) from the company schema; batch actions.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.Form;
using CALLAZA.Base.Record;
using CALLAZA.Base.StoredProcs;
using SAPbobsCOM;

namespace CALLAZA.Base.DBGenerSql
{
    using Company = SAPbobsCOM.Company;
    using DataTable = System.Data.DataTable;

    public static class CALLAZA_DBEXEC
    {
        /// <summary>Runs the add-on's batch-actions procedure sp_&lt;PrefixNamespace&gt;&lt;AddOnCode&gt;_BatchActions; sChyba = "" or the host's error.</summary>
        public static void CALLAZA_m_ExecBatch(CALLAZA_AddOn addOn, CALLAZA_Form form, out string sChyba)
        {
            ArrayList al = new ArrayList();
            al.Add(addOn.CALLAZA_p_PrefixNamespace2 != "" ? addOn.CALLAZA_p_PrefixNamespace2 : addOn.CALLAZA_p_PrefixNamespace);
            al.Add(addOn.CALLAZA_p_AddOnCode);
            al.Add(addOn.CALLAZA_p_AddOnPrefix);
            al.Add(addOn.CALLAZA_p_TablePrefix == 2 ? addOn.CALLAZA_p_AddOnCode : addOn.CALLAZA_p_AddOnPrefix);
            CALLAZA_ResultSP r = new CALLAZA_StoredProc(addOn, addOn.CALLAZA_p_SboCompany).CALLAZA_m_RunSP("sp_" + addOn.CALLAZA_p_PrefixNamespace + addOn.CALLAZA_p_AddOnCode + "_BatchActions", al);
            sChyba = r.CALLAZA_p_IsError ? r.CALLAZA_p_ErrorMsg : "";
        }
    }

    /// <summary>
    /// Generator of the company structure. Schema DataSet: tables Company(version), Table(name, description) and
    /// Column(name, description, type A/N/B/D/M, subtype, size, default) related by "Table_Column". A name containing
    /// '_' is a user table (created as @name); other names (OINV, ...) are host tables that only get their U_ fields.
    /// Existing tables and fields are skipped. Each step raises callaza_Inserting and goes to the log file.
    /// </summary>
    public class CALLAZA_DBGenerSQL
    {
        readonly CALLAZA_AddOn callaza_i_AddOn;
        readonly Company callaza_i_Company;
        readonly string callaza_i_sLogFile;

        public CALLAZA_DBGenerSQL(CALLAZA_AddOn clsAddOn, Company sboCompany, ref string sLogFile, ArrayList alVersions)
        {
            callaza_i_AddOn = clsAddOn;
            callaza_i_Company = sboCompany;
            CALLAZA_p_ProcessMessageWidth = 60;
            if (string.IsNullOrEmpty(sLogFile))
            {
                string dir = clsAddOn.CALLAZA_p_ReportsDirectoryPath;
                if (string.IsNullOrEmpty(dir)) dir = Path.GetTempPath();
                Directory.CreateDirectory(dir);
                sLogFile = Path.Combine(dir, "DBGENER_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".LOG");
                StringBuilder head = new StringBuilder("DB generation " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " company " + sboCompany.CompanyDB + "\r\n");
                string[] names = { "installed add-on", "installed DB", "installed SP", "installed OB", "installed CL", "new add-on", "new DB", "new SP", "new OB", "new CL" };
                for (int i = 0; alVersions != null && i < alVersions.Count; i++) head.Append(i < names.Length ? names[i] : "v" + i).Append(": ").Append(alVersions[i]).Append("\r\n");
                File.WriteAllText(sLogFile, head.ToString(), Encoding.UTF8);
            }
            callaza_i_sLogFile = sLogFile;
        }

        public int CALLAZA_p_ProcessMessageWidth { get; set; }
        /// <summary>Set true (e.g. by a cancel button) to stop after the current step.</summary>
        public bool CALLAZA_p_Storno { get; set; }
        public event callaza_InsertingEventHandler callaza_Inserting;

        void Log(string s) { try { File.AppendAllText(callaza_i_sLogFile, s + "\r\n", Encoding.UTF8); } catch (IOException) { } }

        void Step(string table, string obj, string result, int max, ref int current, int row, int rows)
        {
            current++;
            int w = Math.Max(20, CALLAZA_p_ProcessMessageWidth - result.Length - 1);
            string msg = ((obj == "" ? table : table + "." + obj) + " ").PadRight(w, '.') + " " + result;
            Log(msg);
            callaza_InsertingEventHandler h = callaza_Inserting;
            if (h != null) h(this, new CALLAZA_InsertingEventArgs(table, obj, msg, current, max, row, rows));
        }

        bool Exists(string sql) { return CALLAZA_DI.Query(callaza_i_Company, sql).Rows.Count > 0; }

        static string Cell(DataRow r, string col) { return r.Table.Columns.Contains(col) && !(r[col] is DBNull) ? r[col].ToString().Trim() : ""; }

        public bool CALLAZA_m_DBGenerCompany(DataSet dsCompanyDataSet, int iMaxCounter, ref int iIncrementCount)
        {
            bool ok = true;
            if (dsCompanyDataSet == null || !dsCompanyDataSet.Tables.Contains("Table")) { Log("Company schema: no tables"); return false; }
            foreach (DataRow t in dsCompanyDataSet.Tables["Table"].Rows)
            {
                if (CALLAZA_p_Storno) { Log("Cancelled"); return false; }
                string name = Cell(t, "name").TrimStart('@');
                bool user = name.Contains("_");
                string fieldTable = user ? "@" + name : name;
                DataRow[] cols = dsCompanyDataSet.Relations.Contains("Table_Column") ? t.GetChildRows("Table_Column") : new DataRow[0];
                string result;
                if (!user) result = "host table";
                else if (Exists("SELECT TableName FROM OUTB WHERE TableName=" + CALLAZA_DI.Quote(name))) result = "exists";
                else
                {
                    UserTablesMD md = (UserTablesMD)callaza_i_Company.GetBusinessObject(BoObjectTypes.oUserTables);
                    md.TableName = name;
                    string d = Cell(t, "description");
                    md.TableDescription = (d == "" ? name : d).Length > 30 ? (d == "" ? name : d).Substring(0, 30) : (d == "" ? name : d);
                    md.TableType = BoUTBTableType.bott_NoObject;
                    result = md.Add() == 0 ? "OK" : "ERROR " + CALLAZA_DI.LastError(callaza_i_Company);
                }
                if (result.StartsWith("ERROR")) ok = false;
                Step(fieldTable, "", result, iMaxCounter, ref iIncrementCount, 0, cols.Length);
                if (result.StartsWith("ERROR")) continue;
                for (int i = 0; i < cols.Length; i++)
                {
                    if (CALLAZA_p_Storno) { Log("Cancelled"); return false; }
                    string r = AddField(fieldTable, cols[i]);
                    if (r.StartsWith("ERROR")) ok = false;
                    Step(fieldTable, "U_" + Cell(cols[i], "name"), r, iMaxCounter, ref iIncrementCount, i + 1, cols.Length);
                }
            }
            Log(ok ? "Company structure: OK" : "Company structure: ERROR");
            return ok;
        }

        string AddField(string table, DataRow c)
        {
            string name = Cell(c, "name");
            if (name.StartsWith("U_")) name = name.Substring(2);
            if (Exists("SELECT AliasID FROM CUFD WHERE TableID=" + CALLAZA_DI.Quote(table) + " AND AliasID=" + CALLAZA_DI.Quote(name))) return "exists";
            UserFieldsMD md = (UserFieldsMD)callaza_i_Company.GetBusinessObject(BoObjectTypes.oUserFields);
            md.TableName = table;
            md.Name = name;
            string d = Cell(c, "description");
            md.Description = d == "" ? name : d;
            string type = Cell(c, "type").ToUpper(), sub = Cell(c, "subtype").ToUpper();
            switch (type)
            {
                case "N": md.Type = BoFieldTypes.db_Numeric; break;
                case "B": md.Type = BoFieldTypes.db_Float; break;
                case "D": md.Type = BoFieldTypes.db_Date; break;
                case "M": md.Type = BoFieldTypes.db_Memo; break;
                default: md.Type = BoFieldTypes.db_Alpha; break;
            }
            switch (sub)
            {
                case "S": md.SubType = BoFldSubTypes.st_Sum; break;
                case "P": md.SubType = BoFldSubTypes.st_Price; break;
                case "Q": md.SubType = BoFldSubTypes.st_Quantity; break;
                case "R": md.SubType = BoFldSubTypes.st_Rate; break;
                case "%": md.SubType = BoFldSubTypes.st_Percentage; break;
                case "M": md.SubType = BoFldSubTypes.st_Measurement; break;
                case "T": md.SubType = BoFldSubTypes.st_Time; break;
                case "?": md.SubType = BoFldSubTypes.st_Address; break;
                case "#": md.SubType = BoFldSubTypes.st_Phone; break;
                default: md.SubType = BoFldSubTypes.st_None; break;
            }
            int size;
            if ((type == "A" || type == "N" || type == "") && int.TryParse(Cell(c, "size"), out size) && size > 0) md.EditSize = size;
            string def = Cell(c, "default");
            if (def != "") md.DefaultValue = def;
            return md.Add() == 0 ? "OK" : "ERROR " + CALLAZA_DI.LastError(callaza_i_Company);
        }

        /// <summary>
        /// The procedure definitions come from the maker's encrypted resource, which is not shipped: with no data
        /// (null or no "procedure"/"function"/"index" rows) there is nothing to create - true, sMessage says so.
        /// A data set with definitions cannot be applied by this replacement: false.
        /// </summary>
        public bool CALLAZA_m_DBGenerStoredProcedures(DataSet dsStoredProceduresDataSet, int iMaxCounter, ref int iIncrementCount, out string sMessage)
        {
            bool any = false;
            foreach (string t in new[] { "procedure", "function", "index" })
                if (dsStoredProceduresDataSet != null && dsStoredProceduresDataSet.Tables.Contains(t) && dsStoredProceduresDataSet.Tables[t].Rows.Count > 0) any = true;
            sMessage = any ? "Stored procedure definitions of the maker cannot be applied" : "No stored procedure definitions (resource not shipped)";
            Log(sMessage);
            return !any;
        }

        /// <summary>Same for the user-defined objects resource (table "Object").</summary>
        public bool CALLAZA_m_DBGenerObjects(DataSet dsObjectsDataSet, int iMaxCounter, ref int iIncrementCount)
        {
            bool any = dsObjectsDataSet != null && dsObjectsDataSet.Tables.Contains("Object") && dsObjectsDataSet.Tables["Object"].Rows.Count > 0;
            Log(any ? "User-defined object definitions of the maker cannot be applied" : "No user-defined object definitions (resource not shipped)");
            return !any;
        }
    }
}
