// Stand-in of the ERP client's data API (SAPbobsCOM): adapter running the host's T-SQL dialect on SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Mono.Data.Sqlite;

namespace SAPbobsCOM
{
    /// <summary>One result set: column names, declared types and rows of raw SQLite values.</summary>
    internal class SqlResult
    {
        public List<string> Names = new List<string>();
        public List<string> DeclTypes = new List<string>();
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>Translates T-SQL statements (the constructs the add-on uses) and runs them on one SQLite connection.</summary>
    internal static class SqlAdapter
    {
        internal const string ErrPrefix = "[Microsoft][SQL Server Native Client 11.0][SQL Server]";
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        enum K { Word, Str, Num, Sym, Var }

        class Tok
        {
            public K Kind; public string Text;
            public Tok(K k, string t) { Kind = k; Text = t; }
            public bool Is(string s) { return (Kind == K.Word || Kind == K.Sym) && string.Equals(Text, s, StringComparison.OrdinalIgnoreCase); }
            public string Bare { get { return Kind == K.Word && Text.StartsWith("[") ? Text.Substring(1, Text.Length - 2) : Text; } }
        }

        static readonly string[] Hints = { "NOLOCK", "TABLOCKX", "TABLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "READUNCOMMITTED", "PAGLOCK", "XLOCK" };
        static readonly string[] StringFuncs = { "TCONVERTS", "TLEFT", "TRIGHT", "SUBSTR", "LTRIM", "RTRIM", "UPPER", "LOWER", "REPLACE", "CHAR", "NCHAR", "TRIM" };
        static readonly string[] ChainBreak = { ",", "(", "=", "<", ">", "<=", ">=", "<>", "!=", "AND", "OR", "NOT", "WHEN", "THEN", "ELSE", "END", "CASE", "SELECT", "FROM", "WHERE", "AS", "ON", "SET", "BY", "IN", "LIKE", "IS", "VALUES", "BETWEEN", "HAVING", "JOIN", "UNION" };

        // ---------- lexer ----------
        static List<Tok> Lex(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; continue; }
                if (c == '\'')
                {
                    var sb = new StringBuilder(); i++;
                    while (i < n) { if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
                    r.Add(new Tok(K.Str, sb.ToString())); continue;
                }
                if (c == '[') { int e = s.IndexOf(']', i); if (e < 0) e = n - 1; r.Add(new Tok(K.Word, s.Substring(i, e - i + 1))); i = e + 1; continue; }
                if (c == '"') { int e = s.IndexOf('"', i + 1); if (e < 0) e = n - 1; r.Add(new Tok(K.Word, "[" + s.Substring(i + 1, e - i - 1) + "]")); i = e + 1; continue; }
                if (c == '@') { int j = i + 1; while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '@' || s[j] == '#' || s[j] == '$')) j++; r.Add(new Tok(K.Var, s.Substring(i, j - i))); i = j; continue; }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    int j = i; while (j < n && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                    if (j < n && (s[j] == 'e' || s[j] == 'E') && j + 1 < n && (char.IsDigit(s[j + 1]) || s[j + 1] == '-' || s[j + 1] == '+')) { j += 2; while (j < n && char.IsDigit(s[j])) j++; }
                    r.Add(new Tok(K.Num, s.Substring(i, j - i))); i = j; continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    int j = i; while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '#' || s[j] == '$')) j++;
                    r.Add(new Tok(K.Word, s.Substring(i, j - i))); i = j; continue;
                }
                if (i + 1 < n)
                {
                    string two = s.Substring(i, 2);
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" || two == "!<" || two == "!>") { r.Add(new Tok(K.Sym, two)); i += 2; continue; }
                }
                r.Add(new Tok(K.Sym, c.ToString())); i++;
            }
            return r;
        }

        static string Emit(List<Tok> t)
        {
            var sb = new StringBuilder();
            foreach (var x in t)
            {
                if (sb.Length > 0) sb.Append(' ');
                sb.Append(x.Kind == K.Str ? "'" + x.Text.Replace("'", "''") + "'" : x.Text);
            }
            return sb.ToString();
        }

        static int Match(List<Tok> t, int open)
        {
            int d = 0;
            for (int i = open; i < t.Count; i++) { if (t[i].Is("(")) d++; else if (t[i].Is(")")) { d--; if (d == 0) return i; } }
            return t.Count - 1;
        }

        static List<List<Tok>> Split(List<Tok> all)
        {
            var res = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            foreach (var t in all)
            {
                if (t.Is("(")) depth++; else if (t.Is(")")) depth--;
                if ((t.Is(";") || t.Is("GO")) && depth <= 0) { if (cur.Count > 0) res.Add(cur); cur = new List<Tok>(); depth = 0; continue; }
                // a DECLARE ends at the next statement keyword (T-SQL batches need no ';')
                if (depth == 0 && cur.Count > 0 && cur[0].Is("DECLARE") && t.Kind == K.Word &&
                    (t.Is("SELECT") || t.Is("SET") || t.Is("INSERT") || t.Is("UPDATE") || t.Is("DELETE") || t.Is("EXEC") || t.Is("EXECUTE") || t.Is("DECLARE")))
                { res.Add(cur); cur = new List<Tok>(); }
                cur.Add(t);
            }
            if (cur.Count > 0) res.Add(cur);
            return res;
        }

        // ---------- translation ----------
        static List<Tok> Translate(List<Tok> src)
        {
            var t = new List<Tok>(src);
            // dbo. prefixes, table hints, function renames
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind == K.Word && string.Equals(t[i].Bare, "dbo", StringComparison.OrdinalIgnoreCase) && i + 1 < t.Count && t[i + 1].Is(".")) { t.RemoveRange(i, 2); i--; continue; }
                if (t[i].Is("WITH") && i + 2 < t.Count && t[i + 1].Is("(") && Hints.Any(h => t[i + 2].Is(h))) { int e = Match(t, i + 1); t.RemoveRange(i, e - i + 1); i--; continue; }
                if (t[i].Is("(") && i + 2 < t.Count && Hints.Any(h => t[i + 1].Is(h)) && t[i + 2].Is(")")) { t.RemoveRange(i, 3); i--; continue; }
                bool call = i + 1 < t.Count && t[i + 1].Is("(") && t[i].Kind == K.Word && !t[i].Text.StartsWith("[");
                if (!call) continue;
                string w = t[i].Text.ToUpperInvariant();
                switch (w)
                {
                    case "ISNULL": t[i] = new Tok(K.Word, "IFNULL"); break;
                    case "LEN": t[i] = new Tok(K.Word, "TLEN"); break;
                    case "SUBSTRING": t[i] = new Tok(K.Word, "SUBSTR"); break;
                    case "LEFT": t[i] = new Tok(K.Word, "TLEFT"); break;
                    case "RIGHT": t[i] = new Tok(K.Word, "TRIGHT"); break;
                    case "DATEDIFF":
                        t[i] = new Tok(K.Word, "TDATEDIFF");
                        if (i + 2 < t.Count && t[i + 2].Kind == K.Word) t[i + 2] = new Tok(K.Str, t[i + 2].Text.ToLowerInvariant());
                        break;
                    case "CONVERT":
                        {
                            int j = i + 2; var ty = new StringBuilder();
                            while (j < t.Count && !t[j].Is(",")) { if (t[j].Is(")") && !ty.ToString().Contains("(")) break; ty.Append(t[j].Text); j++; }
                            string type = ty.ToString().ToUpperInvariant();
                            t.RemoveRange(i + 2, j - (i + 2) + 1);
                            t.Insert(i + 2, new Tok(K.Str, type)); t.Insert(i + 3, new Tok(K.Sym, ","));
                            t[i] = new Tok(K.Word, type.Contains("CHAR") ? "TCONVERTS" : "TCONVERT");
                            break;
                        }
                }
            }
            // CAST(x AS type) -> TCONVERT('type', x), innermost first
            for (int i = t.Count - 2; i >= 0; i--)
            {
                if (!(t[i].Is("CAST") && t[i + 1].Is("("))) continue;
                int e = Match(t, i + 1), d = 0, asAt = -1;
                for (int j = i + 1; j < e; j++) { if (t[j].Is("(")) d++; else if (t[j].Is(")")) d--; else if (d == 1 && t[j].Is("AS")) asAt = j; }
                if (asAt < 0) continue;
                string type = string.Concat(t.Skip(asAt + 1).Take(e - asAt - 1).Select(x => x.Text)).ToUpperInvariant();
                t.RemoveRange(asAt, e - asAt);
                t.Insert(i + 2, new Tok(K.Str, type)); t.Insert(i + 3, new Tok(K.Sym, ","));
                t[i] = new Tok(K.Word, type.Contains("CHAR") ? "TCONVERTS" : "TCONVERT");
            }
            // TOP n -> LIMIT n at the end of that SELECT
            for (int i = 0; i + 2 < t.Count; i++)
            {
                if (!(t[i].Is("SELECT") && t[i + 1].Is("TOP"))) continue;
                var lim = new List<Tok>(); int cnt;
                if (t[i + 2].Is("(")) { int e = Match(t, i + 2); lim.AddRange(t.Skip(i + 3).Take(e - i - 3)); cnt = e - i; }
                else { lim.Add(t[i + 2]); cnt = 2; }
                // TOP n PERCENT keeps only n and drops PERCENT, so it returns at most n rows,
                // whereas SQL Server takes n as a percentage of the rows.
                t.RemoveRange(i + 1, cnt);
                if (i + 1 < t.Count && t[i + 1].Is("PERCENT")) t.RemoveAt(i + 1);
                int d = 0, end = t.Count;
                for (int j = i + 1; j < t.Count; j++)
                {
                    if (t[j].Is("(")) d++;
                    else if (t[j].Is(")")) { if (d == 0) { end = j; break; } d--; }
                    else if (d == 0 && (t[j].Is("UNION") || t[j].Is("EXCEPT") || t[j].Is("INTERSECT"))) { end = j; break; }
                }
                t.Insert(end, new Tok(K.Word, "LIMIT"));
                t.InsertRange(end + 1, lim);
            }
            // '+' between strings -> '||'
            var chain = new Stack<bool>(); bool str = false;
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                if (x.Is("(")) { chain.Push(str); str = false; continue; }
                if (x.Is(")")) { str = chain.Count > 0 ? chain.Pop() : false; continue; }
                if (ChainBreak.Any(b => x.Is(b))) { str = false; continue; }
                if (!x.Is("+")) continue;
                if (str || Stringy(t, i - 1, true) || Stringy(t, i + 1, false)) { t[i] = new Tok(K.Sym, "||"); str = true; }
            }
            // UPDATE alias SET ... FROM ... -> UPDATE table SET ... WHERE rowid IN (SELECT alias.rowid FROM ...)
            if (t.Count > 3 && t[0].Is("UPDATE") && t[2].Is("SET"))
            {
                int d = 0, from = -1;
                for (int j = 3; j < t.Count; j++) { if (t[j].Is("(")) d++; else if (t[j].Is(")")) d--; else if (d == 0 && t[j].Is("FROM")) { from = j; break; } }
                if (from > 0)
                {
                    string alias = t[1].Bare; Tok table = null;
                    for (int j = from + 1; j < t.Count; j++)
                    {
                        if (t[j].Kind == K.Word && string.Equals(t[j].Bare, alias, StringComparison.OrdinalIgnoreCase))
                        {
                            if (j - 1 > from && t[j - 1].Is("AS")) { table = t[j - 2]; break; }
                            if (j - 1 > from && t[j - 1].Kind == K.Word && !t[j - 1].Is("JOIN") && !t[j - 1].Is("FROM") && !t[j - 1].Is("ON")) { table = t[j - 1]; break; }
                            if (j + 1 < t.Count && !t[j + 1].Is(".")) { table = t[j]; break; }
                        }
                    }
                    if (table != null)
                    {
                        var set = t.Skip(3).Take(from - 3).ToList();
                        var outSet = new List<Tok>();
                        for (int j = 0; j < set.Count; j++)
                        {
                            if (set[j].Kind == K.Word && string.Equals(set[j].Bare, alias, StringComparison.OrdinalIgnoreCase) && j + 2 < set.Count && set[j + 1].Is("."))
                            {
                                bool target = j + 3 < set.Count && set[j + 3].Is("=") && (j == 0 || set[j - 1].Is(","));
                                if (target) { j++; continue; }
                                outSet.Add(table); continue;
                            }
                            outSet.Add(set[j]);
                        }
                        var n = new List<Tok> { t[0], table, t[2] };
                        n.AddRange(outSet);
                        n.Add(new Tok(K.Word, "WHERE")); n.Add(new Tok(K.Word, "rowid")); n.Add(new Tok(K.Word, "IN")); n.Add(new Tok(K.Sym, "("));
                        n.Add(new Tok(K.Word, "SELECT")); n.Add(new Tok(K.Word, t[1].Text + ".rowid"));
                        n.AddRange(t.Skip(from)); n.Add(new Tok(K.Sym, ")"));
                        t = n;
                    }
                }
            }
            return t;
        }

        static bool Stringy(List<Tok> t, int i, bool left)
        {
            if (i < 0 || i >= t.Count) return false;
            if (t[i].Kind == K.Str) return true;
            if (left && t[i].Is(")"))
            {
                int d = 0, j = i;
                for (; j >= 0; j--) { if (t[j].Is(")")) d++; else if (t[j].Is("(")) { d--; if (d == 0) break; } }
                if (j <= 0) return false;
                string f = t[j - 1].Text.ToUpperInvariant();
                if (StringFuncs.Contains(f)) return true;
                if (f == "IFNULL" && t[i - 1].Kind == K.Str) return true;
                return false;
            }
            if (!left && t[i].Kind == K.Word && i + 1 < t.Count && t[i + 1].Is("("))
            {
                string f = t[i].Text.ToUpperInvariant();
                if (StringFuncs.Contains(f)) return true;
                if (f == "IFNULL") { int e = Match(t, i + 1); return t[e - 1].Kind == K.Str; }
            }
            return false;
        }

        // ---------- execution ----------
        /// <summary>Runs a T-SQL batch; returns the first result set (null when none).</summary>
        internal static SqlResult Run(SqliteConnection con, string sql)
        {
            var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            SqlResult first = null;
            foreach (var st in Split(Lex(sql ?? "")))
            {
                var head = st[0];
                if (head.Is("DECLARE"))
                {
                    int d = 0; bool expectName = true;
                    for (int i = 1; i < st.Count; i++)
                    {
                        if (st[i].Is("(")) d++; else if (st[i].Is(")")) d--;
                        else if (d == 0 && st[i].Is(",")) expectName = true;
                        else if (d == 0 && expectName && st[i].Kind == K.Var)
                        {
                            vars[st[i].Text] = null; expectName = false;
                            int eq = i + 1; while (eq < st.Count && !st[eq].Is("=") && !st[eq].Is(",")) eq++;
                            if (eq < st.Count && st[eq].Is("="))
                            {
                                int e = eq + 1, dd = 0; while (e < st.Count && !(dd == 0 && st[e].Is(","))) { if (st[e].Is("(")) dd++; else if (st[e].Is(")")) dd--; e++; }
                                var ex = new List<Tok> { new Tok(K.Word, "SELECT") }; ex.AddRange(st.Skip(eq + 1).Take(e - eq - 1));
                                var r = Exec(con, Translate(ex), vars);
                                vars[st[i].Text] = r != null && r.Rows.Count > 0 ? r.Rows[0][0] : null;
                                i = e - 1;
                            }
                        }
                    }
                    continue;
                }
                if (head.Is("SET"))
                {
                    if (st.Count > 2 && st[1].Kind == K.Var && st[2].Is("="))
                    {
                        var ex = new List<Tok> { new Tok(K.Word, "SELECT") }; ex.AddRange(st.Skip(3));
                        var r = Exec(con, Translate(ex), vars);
                        vars[st[1].Text] = r != null && r.Rows.Count > 0 ? r.Rows[0][0] : null;
                    }
                    continue; // SET NOCOUNT ON and the like
                }
                if (head.Is("EXEC") || head.Is("EXECUTE"))
                {
                    int i = 1; if (i + 1 < st.Count && st[i].Kind == K.Var && st[i + 1].Is("=")) i += 2;
                    var name = new StringBuilder();
                    while (i < st.Count && (st[i].Kind == K.Word || st[i].Is(".")) && (name.Length == 0 || st[i].Is(".") || st[i - 1].Is("."))) { name.Append(st[i].Bare); i++; }
                    // Every EXEC fails with SQL Server's missing-procedure message, whatever name
                    // it gives, whereas SQL Server runs a procedure that exists.
                    throw Error("Could not find stored procedure '" + name + "'.");
                }
                // A BEGIN TRAN, COMMIT or ROLLBACK inside query text has no effect in this stub,
                // unlike on SQL Server, where it starts or ends a transaction.
                if (head.Is("BEGIN") || head.Is("COMMIT") || head.Is("ROLLBACK")) continue; // transactions go through Company
                if (head.Is("SELECT"))
                {
                    // SELECT @v=expr, ... : assignment select, last row wins
                    int start = 1; if (st.Count > 2 && st[1].Is("TOP")) start = st[2].Is("(") ? Match(st, 2) + 1 : 3;
                    if (start + 1 < st.Count && st[start].Kind == K.Var && st[start + 1].Is("="))
                    {
                        var names = new List<string>(); var q = new List<Tok>(st.Take(start)); int d = 0;
                        for (int i = start; i < st.Count; i++)
                        {
                            if (st[i].Is("(")) d++; else if (st[i].Is(")")) d--;
                            if (d == 0 && st[i].Kind == K.Var && i + 1 < st.Count && st[i + 1].Is("=") && (i == start || st[i - 1].Is(","))) { names.Add(st[i].Text); i++; continue; }
                            q.Add(st[i]);
                        }
                        var r = Exec(con, Translate(q), vars);
                        if (r != null && r.Rows.Count > 0)
                        {
                            var row = r.Rows[r.Rows.Count - 1];
                            for (int k = 0; k < names.Count && k < row.Length; k++) vars[names[k]] = row[k];
                        }
                        continue;
                    }
                }
                var res = Exec(con, Translate(st), vars);
                if (first == null && res != null) first = res;
            }
            return first;
        }

        static SqlResult Exec(SqliteConnection con, List<Tok> t, Dictionary<string, object> vars)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = Emit(t);
                foreach (var v in t.Where(x => x.Kind == K.Var).Select(x => x.Text).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    object val; vars.TryGetValue(v, out val);
                    // A variable that was never declared or set in this batch is bound as NULL,
                    // whereas SQL Server rejects the batch because the scalar variable must be
                    // declared.
                    cmd.Parameters.Add(new SqliteParameter(v, val ?? DBNull.Value));
                }
                try
                {
                    using (var rd = cmd.ExecuteReader())
                    {
                        if (rd.FieldCount == 0) return null;
                        var r = new SqlResult();
                        for (int i = 0; i < rd.FieldCount; i++) { r.Names.Add(rd.GetName(i)); r.DeclTypes.Add(rd.GetDataTypeName(i) ?? ""); }
                        while (rd.Read())
                        {
                            var row = new object[rd.FieldCount];
                            for (int i = 0; i < row.Length; i++) { object o = rd.GetValue(i); row[i] = o is DBNull ? null : o; }
                            r.Rows.Add(row);
                        }
                        return r;
                    }
                }
                catch (SqliteException e) { throw Error(MapMessage(e.Message)); }
            }
        }

        /// <summary>Runs plain SQLite SQL with positional parameters @p0.. (used inside the stand-in).</summary>
        internal static SqlResult Native(SqliteConnection con, string sql, params object[] args)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++) cmd.Parameters.Add(new SqliteParameter("@p" + i, args[i] ?? DBNull.Value));
                using (var rd = cmd.ExecuteReader())
                {
                    if (rd.FieldCount == 0) return null;
                    var r = new SqlResult();
                    for (int i = 0; i < rd.FieldCount; i++) { r.Names.Add(rd.GetName(i)); r.DeclTypes.Add(rd.GetDataTypeName(i) ?? ""); }
                    while (rd.Read()) { var row = new object[rd.FieldCount]; for (int i = 0; i < row.Length; i++) { object o = rd.GetValue(i); row[i] = o is DBNull ? null : o; } r.Rows.Add(row); }
                    return r;
                }
            }
        }

        internal static COMException Error(string msg) { return new COMException(ErrPrefix + msg, unchecked((int)0x80040E14)); }

        /// <summary>
        /// Only the SQLite messages tested below are reworded like SQL Server's, and any other
        /// passes through in SQLite's own wording. A failed UNIQUE constraint of any kind reads as
        /// a primary-key violation, whereas SQL Server words a unique-index or unique-key violation
        /// differently.
        /// </summary>
        internal static string MapMessage(string m)
        {
            string last = m.Split('\n').Last().Trim();
            if (last.StartsWith("no such table: ")) return "Invalid object name '" + last.Substring(15) + "'.";
            if (last.StartsWith("no such column: ")) return "Invalid column name '" + last.Substring(16) + "'.";
            int hn = last.IndexOf(" has no column named ", StringComparison.Ordinal);
            if (hn > 0) return "Invalid column name '" + last.Substring(hn + 21) + "'.";
            if (last.StartsWith("no such function: ")) return "'" + last.Substring(18) + "' is not a recognized built-in function name.";
            if (last.StartsWith("UNIQUE constraint failed")) return "Violation of PRIMARY KEY constraint. Cannot insert duplicate key. (" + last + ")";
            if (last.Contains("syntax error")) return "Incorrect syntax: " + last;
            return last;
        }

        // ---------- values ----------
        internal static DateTime? ParseDate(object v)
        {
            if (v == null) return null;
            if (v is DateTime) return (DateTime)v;
            string s = Convert.ToString(v, Inv).Trim();
            if (s.Length == 0) return null;
            string[] f = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "dd.MM.yyyy", "d.M.yyyy", "yyyy-MM-dd HH:mm" };
            DateTime d;
            if (DateTime.TryParseExact(s, f, Inv, DateTimeStyles.None, out d)) return d;
            return null;
        }

        internal static string DateText(DateTime d) { return d.ToString("yyyy-MM-dd", Inv); }
        internal static string DateTimeText(DateTime d) { return d.ToString("yyyy-MM-dd HH:mm:ss", Inv); }

        internal static double ToDouble(object v)
        {
            if (v == null) return 0;
            if (v is string) { double d; return double.TryParse(((string)v).Trim(), NumberStyles.Float, Inv, out d) ? d : 0; }
            try { return Convert.ToDouble(v, Inv); } catch { return 0; }
        }

        internal static string Digits(string s)
        {
            var sb = new StringBuilder(14);
            foreach (char c in s ?? "") if (char.IsDigit(c)) sb.Append(c);
            while (sb.Length < 14) sb.Append('0');
            return sb.ToString();
        }

        internal static void Register()
        {
            foreach (var ty in typeof(SqlAdapter).Assembly.GetTypes())
                if (typeof(SqliteFunction).IsAssignableFrom(ty) && ty.GetCustomAttributes(typeof(SqliteFunctionAttribute), false).Length > 0)
                    SqliteFunction.RegisterFunction(ty);
        }
    }

    // ---------- SQLite functions standing in for T-SQL ones ----------
    [SqliteFunction(Name = "SQLDATE", FuncType = FunctionType.Collation)]
    internal class SqlDateCollation : SqliteFunction
    {
        public override int Compare(string a, string b) { return string.CompareOrdinal(SqlAdapter.Digits(a), SqlAdapter.Digits(b)); }
    }

    [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal class FnGetDate : SqliteFunction
    {
        /// <summary>
        /// The result is text in the form yyyy-MM-dd HH:mm:ss with whole seconds, whereas SQL
        /// Server's GETDATE gives a datetime value with fractions of a second.
        /// </summary>
        public override object Invoke(object[] a) { return SqlAdapter.DateTimeText(DateTime.Now); }
    }

    [SqliteFunction(Name = "TLEN", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class FnLen : SqliteFunction
    {
        public override object Invoke(object[] a) { return a[0] == null || a[0] is DBNull ? null : (object)(long)Convert.ToString(a[0], SqlAdapter.Inv).TrimEnd(' ').Length; }
    }

    [SqliteFunction(Name = "TLEFT", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class FnLeft : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            if (a[0] == null || a[0] is DBNull) return null;
            string s = FnConvert.Text(a[0]); int n = (int)SqlAdapter.ToDouble(a[1]);
            // A negative length gives an empty string in this stub, whereas SQL Server's LEFT
            // raises an invalid-length error. FnRight below does the same for RIGHT.
            return n >= s.Length ? s : s.Substring(0, Math.Max(0, n));
        }
    }

    [SqliteFunction(Name = "TRIGHT", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class FnRight : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            if (a[0] == null || a[0] is DBNull) return null;
            string s = FnConvert.Text(a[0]); int n = (int)SqlAdapter.ToDouble(a[1]);
            return n >= s.Length ? s : s.Substring(s.Length - Math.Max(0, n));
        }
    }

    [SqliteFunction(Name = "OBJECT_ID", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal class FnObjectId : SqliteFunction
    {
        /// <summary>
        /// Null is returned even for a table that exists, so a test of OBJECT_ID(...) IS NULL is
        /// always true in this stub, whereas SQL Server returns the id of any existing object.
        /// </summary>
        public override object Invoke(object[] a) { return null; } // no stored procedures or views exist
    }

    [SqliteFunction(Name = "OBJECTPROPERTY", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class FnObjectProperty : SqliteFunction
    {
        /// <summary>
        /// Null is returned for every object and property, whereas SQL Server returns the
        /// property's value for an object that exists.
        /// </summary>
        public override object Invoke(object[] a) { return null; }
    }

    [SqliteFunction(Name = "TDATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal class FnDateDiff : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            var d1 = SqlAdapter.ParseDate(a[1]); var d2 = SqlAdapter.ParseDate(a[2]);
            if (d1 == null || d2 == null) return null;
            // The datepart in a[0] is ignored, so DATEDIFF(month, ...) also gives a day count in
            // this stub, unlike on SQL Server. A value that does not parse as a date gives null,
            // whereas SQL Server raises a conversion error.
            return (long)(d2.Value.Date - d1.Value.Date).TotalDays;   // the add-on counts days only
        }
    }

    /// <summary>CONVERT(type, value[, style]) / CAST(value AS type); TCONVERTS is the same for character types.</summary>
    [SqliteFunction(Name = "TCONVERT", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal class FnConvert : SqliteFunction
    {
        internal static string Text(object v)
        {
            if (v == null || v is DBNull) return "";
            if (v is double) return ((double)v).ToString("0.##########", SqlAdapter.Inv);
            return Convert.ToString(v, SqlAdapter.Inv);
        }

        public override object Invoke(object[] a) { return Conv(a); }

        internal static object Conv(object[] a)
        {
            string type = Convert.ToString(a[0]).ToUpperInvariant(); object v = a.Length > 1 ? a[1] : null;
            if (v == null || v is DBNull) return null;
            int style = a.Length > 2 && a[2] != null && !(a[2] is DBNull) ? (int)SqlAdapter.ToDouble(a[2]) : -1;
            string baseType = type.Split('(')[0];
            if (type.Contains("CHAR") || type.Contains("TEXT"))
            {
                string s;
                var d = (v is string && style >= 0) ? SqlAdapter.ParseDate(v) : null;
                // the add-on's only style is 112 (yyyyMMdd)
                if (d != null) s = style == 112 ? d.Value.ToString("yyyyMMdd", SqlAdapter.Inv) : SqlAdapter.DateTimeText(d.Value);
                else s = Text(v);
                int p = type.IndexOf('('); int len;
                if (p > 0 && int.TryParse(type.Substring(p + 1).TrimEnd(')'), out len) && s.Length > len) s = s.Substring(0, len);
                else if (p < 0 && s.Length > 30) s = s.Substring(0, 30);
                return s;
            }
            if (baseType == "DATE" || baseType.Contains("DATETIME"))
            {
                DateTime? d = SqlAdapter.ParseDate(v);
                // The result is text such as 2024-01-31, not a date value. A string that does not
                // parse as a date gives null, whereas SQL Server raises a conversion error.
                if (d == null) return null;
                return baseType == "DATE" ? SqlAdapter.DateText(d.Value) : SqlAdapter.DateTimeText(d.Value);
            }
            if (baseType == "INT" || baseType == "BIGINT" || baseType == "SMALLINT" || baseType == "TINYINT" || baseType == "BIT")
            {
                double d; string s = Text(v).Trim();
                // A non-numeric string gives null, and a string such as '12.5' gives 12, whereas
                // SQL Server raises a conversion error for both when converting to an integer
                // type.
                if (v is string && !double.TryParse(s, NumberStyles.Float, SqlAdapter.Inv, out d)) return null;
                return (long)Math.Truncate(SqlAdapter.ToDouble(v));
            }
            // The value stays a double even for DECIMAL or NUMERIC, so it is not exact as SQL
            // Server's decimal is. Only the scale after the comma is applied, for example
            // DECIMAL(10,2) rounds 2.345 to 2.35, and the precision is not checked.
            double r = SqlAdapter.ToDouble(v);
            int q = type.IndexOf(','); int sc;
            if (q > 0 && int.TryParse(type.Substring(q + 1).TrimEnd(')'), out sc)) r = Math.Round(r, sc, MidpointRounding.AwayFromZero);
            return r;
        }
    }

    [SqliteFunction(Name = "TCONVERTS", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal class FnConvertS : SqliteFunction
    {
        public override object Invoke(object[] a) { return FnConvert.Conv(a); }
    }
}
