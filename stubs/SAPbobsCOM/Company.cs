// Stand-in of the ERP client's data API (SAPbobsCOM): the company (one SQLite file), connection, transactions, errors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;

namespace SAPbobsCOM
{
    /// <summary>The add-on calls only GetLastError through the interface.</summary>
    public interface ICompany
    {
        void GetLastError(out int errCode, out string errMsg);
    }

    /// <summary>One open company file, shared by every Company object of this process that connects to it.</summary>
    internal class Db
    {
        static readonly Dictionary<string, Db> Open = new Dictionary<string, Db>(StringComparer.Ordinal);
        static Db() { SqlAdapter.Register(); }

        public SqliteConnection Con;
        public string Path;
        public bool InTran;
        int refs;

        public static Db Get(string path)
        {
            lock (Open)
            {
                Db db;
                if (!Open.TryGetValue(path, out db))
                {
                    bool fresh = !File.Exists(path);
                    var con = new SqliteConnection("Data Source=" + path + ";Version=3;");
                    con.Open();
                    db = new Db { Con = con, Path = path };
                    try
                    {
                        SqlAdapter.Native(con, "PRAGMA busy_timeout=10000");
                        if (fresh) SqlAdapter.Native(con, Seed());
                        SqlAdapter.Native(con, "CREATE TEMP TABLE IF NOT EXISTS sysobjects(id INTEGER, name NVARCHAR(128), xtype NVARCHAR(2), type NVARCHAR(2))");
                    }
                    catch { con.Dispose(); if (fresh) File.Delete(path); throw; }
                    Open[path] = db;
                }
                db.refs++;
                return db;
            }
        }

        public void Release()
        {
            lock (Open)
            {
                if (--refs > 0) return;
                if (InTran) { try { SqlAdapter.Native(Con, "ROLLBACK"); } catch { } InTran = false; }
                Con.Dispose();
                Open.Remove(Path);
            }
        }

        static string Seed()
        {
            using (var s = typeof(Db).Assembly.GetManifestResourceStream("SAPbobsCOM.Seed.sql"))
            using (var r = new StreamReader(s)) return r.ReadToEnd();
        }
    }

    /// <summary>The host's company object. Extra of the stand-in: CompanyFile (path of the SQLite file).</summary>
    public class Company : ICompany
    {
        internal Db callaza_i_oDb;
        int callaza_i_iErrCode;
        string callaza_i_sErrMsg = "";
        string callaza_i_sNewKey = "";
        string callaza_i_sCompanyName = "";
        int callaza_i_iUserSign;

        public string Server { get; set; }
        public string CompanyDB { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CompanyFile { get; set; }
        public BoDataServerTypes DbServerType { get; set; } = BoDataServerTypes.dst_MSSQL2008;
        public string CompanyName { get { return callaza_i_sCompanyName; } }
        public bool Connected { get { return callaza_i_oDb != null; } }
        public bool InTransaction { get { return callaza_i_oDb != null && callaza_i_oDb.InTran; } }
        public int UserSignature { get { return callaza_i_iUserSign; } }
        /// <summary>
        /// A fixed number here, unlike the real property, which reports the version of the
        /// installed library.
        /// </summary>
        public int Version { get { return 1000190; } }

        internal SqliteConnection Con
        {
            get { if (callaza_i_oDb == null) throw new COMException("You are not connected to a company", -1101); return callaza_i_oDb.Con; }
        }

        /// <summary>
        /// Unlike the real object, which logs on to a database server named by Server and
        /// DbServerType, this stub opens a local SQLite file. That file is CompanyFile, or else
        /// CompanyDB with ".sqlite" added when it has no extension, and it is created and filled
        /// from the embedded seed script when missing.
        /// </summary>
        public int Connect()
        {
            if (Connected) return 0;
            try
            {
                string file = CompanyFile;
                if (string.IsNullOrEmpty(file))
                {
                    if (string.IsNullOrEmpty(CompanyDB)) return SetError(-111, "Company database not specified");
                    file = System.IO.Path.HasExtension(CompanyDB) ? CompanyDB : CompanyDB + ".sqlite";
                }
                file = System.IO.Path.GetFullPath(file);
                CompanyFile = file;
                var db = Db.Get(file);
                if (string.IsNullOrEmpty(UserName)) UserName = "manager";
                // Only the user code is looked up here. Password is never checked, unlike the real
                // library, which refuses a wrong password, and an empty UserName has already been
                // replaced by "manager".
                var u = SqlAdapter.Native(db.Con, "SELECT USERID FROM OUSR WHERE USER_CODE=@p0", UserName);
                if (u.Rows.Count == 0) { db.Release(); return SetError(-4008, "Invalid user name or password"); }
                callaza_i_iUserSign = Convert.ToInt32(u.Rows[0][0]);
                var a = SqlAdapter.Native(db.Con, "SELECT CompnyName FROM OADM");
                callaza_i_sCompanyName = a.Rows.Count > 0 ? Convert.ToString(a.Rows[0][0]) : "";
                callaza_i_oDb = db;
                if (string.IsNullOrEmpty(CompanyDB)) CompanyDB = System.IO.Path.GetFileNameWithoutExtension(file);
                // Server is overwritten with "localhost" whatever the caller set, while the real
                // object keeps and uses the server it was given.
                Server = "localhost";
                return SetError(0, "");
            }
            catch (Exception e) { return SetError(-1, e.Message); }
        }

        public void Disconnect()
        {
            if (callaza_i_oDb == null) return;
            callaza_i_oDb.Release();
            callaza_i_oDb = null;
        }

        public void StartTransaction()
        {
            if (InTransaction) throw new COMException("Transaction already started", -5002);
            SqlAdapter.Native(Con, "BEGIN");
            callaza_i_oDb.InTran = true;
        }

        public void EndTransaction(BoWfTransOpt wfTransOpt)
        {
            if (!InTransaction) throw new COMException("No active transaction", -5002);
            callaza_i_oDb.InTran = false;
            SqlAdapter.Native(Con, wfTransOpt == BoWfTransOpt.wf_Commit ? "COMMIT" : "ROLLBACK");
        }

        public object GetBusinessObject(BoObjectTypes objectTypes)
        {
            var con = Con;
            switch (objectTypes)
            {
                case BoObjectTypes.BoRecordset: return new RecordsetObj(this);
                case BoObjectTypes.oInvoices:
                case BoObjectTypes.oCreditNotes:
                case BoObjectTypes.oDeliveryNotes:
                case BoObjectTypes.oReturns:
                case BoObjectTypes.oDownPayments: return new DocumentsObj(this, (int)objectTypes);
                case BoObjectTypes.oIncomingPayments:
                case BoObjectTypes.oVendorPayments: return new PaymentsObj(this, (int)objectTypes);
                case BoObjectTypes.oJournalEntries: return new JournalEntriesObj(this);
                case BoObjectTypes.oChartOfAccounts: return new ChartOfAccountsObj();
                case BoObjectTypes.oUserTables: return new UserTablesMDObj(this);
                case BoObjectTypes.oUserFields: return new UserFieldsMDObj(this);
            }
            // Only the listed types are built here. Other types the real library supports, such as
            // business partners or items, throw this COMException instead.
            throw new COMException("Object type " + (int)objectTypes + " is not supported", -1);
        }

        public CompanyService GetCompanyService() { Con.GetType(); return new CompanyServiceObj(this); }

        public void GetLastError(out int errCode, out string errMsg) { errCode = callaza_i_iErrCode; errMsg = callaza_i_sErrMsg; }
        public string GetLastErrorDescription() { return callaza_i_sErrMsg; }
        public void GetNewObjectCode(out string key) { key = callaza_i_sNewKey; }
        public string GetNewObjectKey() { return callaza_i_sNewKey; }

        // ---- used by the business objects ----
        internal int SetError(int code, string msg) { callaza_i_iErrCode = code; callaza_i_sErrMsg = msg ?? ""; return code; }
        internal void SetNewKey(object key) { callaza_i_sNewKey = Convert.ToString(key, SqlAdapter.Inv); }

        internal SqlResult Q(string sql, params object[] args) { return SqlAdapter.Native(Con, sql, args); }

        internal object Scalar(string sql, params object[] args)
        {
            var r = Q(sql, args);
            return r != null && r.Rows.Count > 0 ? r.Rows[0][0] : null;
        }

        internal static double R2(double v) { return Math.Round(v, 2, MidpointRounding.AwayFromZero); }
        internal static KeyValuePair<string, object> KV(string k, object v) { return new KeyValuePair<string, object>(k, v); }

        internal void Insert(string table, List<KeyValuePair<string, object>> cols)
        {
            Q("INSERT INTO [" + table + "] (" + string.Join(",", cols.Select(x => "[" + x.Key + "]")) + ") VALUES (" +
                string.Join(",", cols.Select((x, i) => "@p" + i)) + ")", cols.Select(x => x.Value).ToArray());
        }

        /// <summary>Refuses a posting date outside an open posting period.</summary>
        internal void CheckPeriod(DateTime date)
        {
            if (Q("SELECT 1 FROM OFPR WHERE F_RefDate<=@p0 AND T_RefDate>=@p0 AND PeriodStat='N'", SqlAdapter.DateText(date)).Rows.Count == 0)
                throw new BoError(-5002, "Date deviates from permissible range (" + SqlAdapter.DateText(date) + ")");
        }

        /// <summary>Takes the next number of the series (0 = the object's first open series); returns the number.</summary>
        internal int NextNumber(int obj, ref int series)
        {
            var ser = series == 0
                ? Q("SELECT Series, NextNumber FROM NNM1 WHERE ObjectCode=@p0 AND Locked='N' ORDER BY Series LIMIT 1", obj.ToString())
                : Q("SELECT Series, NextNumber FROM NNM1 WHERE ObjectCode=@p0 AND Series=@p1 AND Locked='N'", obj.ToString(), series);
            if (ser.Rows.Count == 0) throw new BoError(-5002, "Invalid document series " + series + " for object " + obj);
            series = (int)SqlAdapter.ToDouble(ser.Rows[0][0]);
            Q("UPDATE NNM1 SET NextNumber=NextNumber+1 WHERE Series=@p0", series);
            return (int)SqlAdapter.ToDouble(ser.Rows[0][1]);
        }

        internal void CheckAccount(string a)
        {
            if (Q("SELECT 1 FROM OACT WHERE AcctCode=@p0 AND Postable='Y'", a).Rows.Count == 0) throw new BoError(-5002, "Invalid account code '" + a + "'");
        }

        /// <summary>Rate of a tax group (0 for none); an unknown group is refused.</summary>
        internal double VatRate(string group)
        {
            if (group == "") return 0;
            var r = Scalar("SELECT Rate FROM OVTG WHERE Code=@p0", group);
            if (r == null) throw new BoError(-5002, "Invalid tax group '" + group + "'");
            return SqlAdapter.ToDouble(r);
        }

        /// <summary>Runs work atomically (savepoint inside the company's transaction); returns 0 or the error code it set.</summary>
        internal int Atomic(Func<int> work)
        {
            Q("SAVEPOINT bo");
            int rc;
            try { rc = work(); }
            catch (BoError e) { rc = SetError(e.Code, e.Message); }
            catch (COMException e) { rc = SetError(e.ErrorCode, e.Message); }
            catch (Exception e) { rc = SetError(-1, SqlAdapter.MapMessage(e.Message)); }
            if (rc != 0) Q("ROLLBACK TO bo");
            Q("RELEASE bo");
            if (rc == 0) SetError(0, "");
            return rc;
        }
    }

    /// <summary>A host line collection: Add appends a line and makes it current, SetCurrentLine moves to one.</summary>
    internal class Lines<T>
    {
        internal readonly List<T> L = new List<T>();
        readonly Func<T> make;
        protected int cur = -1;
        internal Lines(Func<T> make, bool first) { this.make = make; if (first) Add(); }
        protected T C { get { if (cur < 0 || cur >= L.Count) throw new COMException("Invalid row", -1); return L[cur]; } }
        public int Count { get { return L.Count; } }
        public void Add() { L.Add(make()); cur = L.Count - 1; }
        public void SetCurrentLine(int LineNum) { if (LineNum < 0 || LineNum >= L.Count) throw new COMException("Invalid row", -1); cur = LineNum; }
        /// <summary>Lines read back from the company (one empty line when none).</summary>
        internal void Reset(IEnumerable<T> lines) { L.Clear(); L.AddRange(lines); if (L.Count == 0) Add(); cur = 0; }
    }

    /// <summary>A host error (code, message) raised inside a business object.</summary>
    internal class BoError : Exception
    {
        public int Code;
        public BoError(int code, string msg) : base(msg) { Code = code; }
    }
}
