// Stand-in of the ERP client's data API (SAPbobsCOM): user tables (UserTablesMD -> "@NAME" + OUTB) and user fields (UserFieldsMD -> U_ column + CUFD/UFD1).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    public interface UserTablesMD
    {
        string TableName { get; set; }
        string TableDescription { get; set; }
        BoUTBTableType TableType { get; set; }
        int Add();
    }

    public interface UserFieldsMD
    {
        string TableName { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        BoFieldTypes Type { get; set; }
        BoFldSubTypes SubType { get; set; }
        int EditSize { get; set; }
        int Size { get; set; }
        string DefaultValue { get; set; }
        ValidValuesMD ValidValues { get; }
        int Add();
        int Update();
        bool GetByKey(string TableName, int FieldID);
    }

    public interface ValidValuesMD
    {
        int Count { get; }
        string Value { get; set; }
        string Description { get; set; }
        void Add();
        void SetCurrentLine(int LineNum);
    }

    internal class UserTablesMDObj : UserTablesMD
    {
        readonly Company c;
        public UserTablesMDObj(Company company) { c = company; TableName = ""; TableDescription = ""; TableType = BoUTBTableType.bott_NoObject; }
        public string TableName { get; set; }
        public string TableDescription { get; set; }
        public BoUTBTableType TableType { get; set; }

        public int Add()
        {
            string n = (TableName ?? "").TrimStart('@');
            if (n == "" || n.Length > 19) return c.SetError(-5002, "Invalid table name '" + TableName + "'");
            if (c.Q("SELECT 1 FROM OUTB WHERE TableName=@p0", n).Rows.Count > 0 || c.Q("SELECT 1 FROM sqlite_master WHERE type='table' AND name=@p0", "@" + n).Rows.Count > 0)
                return c.SetError(-2035, "This entry already exists in the following tables: User-Defined Tables (OUTB) '" + n + "'");
            return c.Atomic(() =>
            {
                // Every table type gets only the Code and Name columns here, and TableType is just
                // stored in OUTB; the DI API also adds system columns such as DocEntry for
                // document and master-data table types.
                c.Q("CREATE TABLE [@" + n + "] (Code NVARCHAR(50) NOT NULL PRIMARY KEY, Name NVARCHAR(100))");
                c.Q("INSERT INTO OUTB (TableName, Descr, ObjectType) VALUES (@p0, @p1, @p2)", n, TableDescription ?? "", ((int)TableType).ToString());
                c.SetNewKey(n);
                return 0;
            });
        }
    }

    internal class ValidValuesMDObj : Lines<string[]>, ValidValuesMD
    {
        public ValidValuesMDObj() : base(() => new[] { "", "" }, true) { }
        public string Value { get { return C[0]; } set { C[0] = value ?? ""; } }
        public string Description { get { return C[1]; } set { C[1] = value ?? ""; } }
    }

    internal class UserFieldsMDObj : UserFieldsMD
    {
        readonly Company c;
        ValidValuesMDObj vv = new ValidValuesMDObj();

        public UserFieldsMDObj(Company company)
        {
            c = company; TableName = ""; Name = ""; Description = ""; DefaultValue = "";
            Type = BoFieldTypes.db_Alpha; SubType = BoFldSubTypes.st_None; FieldID = -1;
        }

        public string TableName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public BoFieldTypes Type { get; set; }
        public BoFldSubTypes SubType { get; set; }
        public int EditSize { get; set; }
        public int Size { get { return EditSize; } set { EditSize = value; } }
        public string DefaultValue { get; set; }
        public ValidValuesMD ValidValues { get { return vv; } }
        int FieldID;

        static readonly string[] TypeIds = { "A", "M", "N", "D", "B" };

        public int Add()
        {
            string t = TableName ?? "", n = Name ?? "";
            if (n.StartsWith("U_")) n = n.Substring(2);
            if (n == "" || n.Length > 18 || n.Any(ch => !(char.IsLetterOrDigit(ch) || ch == '_'))) return c.SetError(-5002, "Invalid field name '" + Name + "'");
            string physical = t.StartsWith("@") ? t : t.ToUpperInvariant();
            if (t.StartsWith("@") && c.Q("SELECT 1 FROM OUTB WHERE TableName=@p0", t.Substring(1)).Rows.Count == 0)
                return c.SetError(-1120, "Ref count for this object is higher then 0 / table '" + t + "' not found");
            if (c.Q("SELECT 1 FROM sqlite_master WHERE type='table' AND name=@p0 COLLATE NOCASE", physical).Rows.Count == 0)
                return c.SetError(-1120, "Table '" + t + "' not found");
            if (c.Q("SELECT 1 FROM CUFD WHERE TableID=@p0 AND AliasID=@p1", physical, n).Rows.Count > 0
                || c.Q("PRAGMA table_info([" + physical + "])").Rows.Any(r => string.Equals(Convert.ToString(r[1]), "U_" + n, StringComparison.OrdinalIgnoreCase)))
                return c.SetError(-2035, "This entry already exists in the following tables: User Fields - Description (CUFD) '" + physical + ".U_" + n + "'");
            string sql;
            switch (Type)
            {
                case BoFieldTypes.db_Memo: sql = "NTEXT"; break;
                case BoFieldTypes.db_Numeric: sql = "INTEGER"; break;
                case BoFieldTypes.db_Float: sql = "FLOAT"; break;
                case BoFieldTypes.db_Date: sql = SubType == BoFldSubTypes.st_Time ? "INTEGER" : "DATETEXT COLLATE SQLDATE"; break;
                default: sql = "NVARCHAR(" + (EditSize > 0 ? EditSize : 10) + ")"; break;
            }
            string dflt = DefaultValue ?? "";
            if (dflt != "") sql += " DEFAULT '" + dflt.Replace("'", "''") + "'";
            return c.Atomic(() =>
            {
                c.Q("ALTER TABLE [" + physical + "] ADD COLUMN [U_" + n + "] " + sql);
                if (sql.StartsWith("DATETEXT"))
                {
                    // literals 'yyyyMMdd[ HH:mm:ss]' are stored as 'yyyy-MM-dd[ HH:mm:ss]'
                    string col = "NEW.[U_" + n + "]", fix = "UPDATE [" + physical + "] SET [U_" + n + "]=substr(" + col + ",1,4)||'-'||substr(" + col + ",5,2)||'-'||substr(" + col + ",7,2)||substr(" + col + ",9) WHERE rowid=NEW.rowid; END";
                    string when = " WHEN " + col + " GLOB '[0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9]*' BEGIN ";
                    c.Q("CREATE TRIGGER [" + physical + "_U_" + n + "_i] AFTER INSERT ON [" + physical + "]" + when + fix);
                    c.Q("CREATE TRIGGER [" + physical + "_U_" + n + "_u] AFTER UPDATE OF [U_" + n + "] ON [" + physical + "]" + when + fix);
                }
                int id = (int)SqlAdapter.ToDouble(c.Scalar("SELECT IFNULL(MAX(FieldID),-1)+1 FROM CUFD WHERE TableID=@p0", physical));
                string sub = SubType == BoFldSubTypes.st_None ? "" : ((char)(int)SubType).ToString();
                c.Q("INSERT INTO CUFD ([TableID], [FieldID], [AliasID], [Descr], [TypeID], [EditType], [SizeID], [EditSize], [Dflt], [NotNull], [RTable]) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)",
                    physical, id, n, Description ?? "", TypeIds[(int)Type], sub, EditSize, EditSize, dflt == "" ? null : dflt, "N", "");
                int k = 0;
                foreach (var v in vv.L.Where(x => x[0] != ""))
                    c.Q("INSERT INTO UFD1 (TableID, FieldID, IndexID, FldValue, Descr) VALUES (@p0,@p1,@p2,@p3,@p4)", physical, id, k++, v[0], v[1]);
                FieldID = id;
                c.SetNewKey(physical + "\t" + id);
                return 0;
            });
        }

        /// <summary>Stores the description and valid values of the field read by GetByKey.</summary>
        public int Update()
        {
            if (FieldID < 0) return c.SetError(-2028, "No matching records found");
            return c.Atomic(() =>
            {
                c.Q("UPDATE CUFD SET Descr=@p0 WHERE TableID=@p1 AND FieldID=@p2", Description ?? "", TableName, FieldID);
                c.Q("DELETE FROM UFD1 WHERE TableID=@p0 AND FieldID=@p1", TableName, FieldID);
                int k = 0;
                foreach (var v in vv.L.Where(x => x[0] != ""))
                    c.Q("INSERT INTO UFD1 (TableID, FieldID, IndexID, FldValue, Descr) VALUES (@p0,@p1,@p2,@p3,@p4)", TableName, FieldID, k++, v[0], v[1]);
                return 0;
            });
        }

        public bool GetByKey(string TableName, int FieldID)
        {
            var r = c.Q("SELECT [TableID], [FieldID], [AliasID], [Descr], [TypeID], [EditType], [EditSize], [Dflt] FROM CUFD WHERE TableID=@p0 AND FieldID=@p1", TableName, FieldID);
            if (r.Rows.Count == 0) { c.SetError(-2028, "No matching records found"); return false; }
            var x = r.Rows[0];
            this.TableName = Convert.ToString(x[0]); this.FieldID = FieldID; Name = Convert.ToString(x[2]); Description = Convert.ToString(x[3]);
            Type = (BoFieldTypes)Math.Max(0, Array.IndexOf(TypeIds, Convert.ToString(x[4])));
            string sub = Convert.ToString(x[5] ?? ""); SubType = sub == "" ? BoFldSubTypes.st_None : (BoFldSubTypes)sub[0];
            EditSize = (int)SqlAdapter.ToDouble(x[6]); DefaultValue = Convert.ToString(x[7] ?? "");
            vv = new ValidValuesMDObj();
            vv.Reset(c.Q("SELECT FldValue, Descr FROM UFD1 WHERE TableID=@p0 AND FieldID=@p1 ORDER BY IndexID", TableName, FieldID).Rows.Select(v => new[] { Convert.ToString(v[0]), Convert.ToString(v[1]) }));
            return true;
        }
    }
}
