// Stand-in for Microsoft SQL Server over PostgreSQL (Npgsql), used because SQL Server cannot run here.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// Rewrites the T-SQL forms the data-access files send into PostgreSQL, outside string literals only.
    /// String literals are swapped for placeholders first (\u0001index\u0002), so no rule ever sees their text.
    /// </summary>
    public static class StandInSql
    {
        const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        const string W = @"[\w$#@]";
        /// <summary>
        /// WITH (NOLOCK) is dropped, so reads see only committed rows, unlike SQL Server, where the
        /// hint allows dirty reads.
        /// </summary>
        static readonly Regex NoLock = new Regex(@"\bWITH\s*\(\s*NOLOCK\s*\)", I);
        static readonly Regex DbDbo = new Regex(@"\b(" + W + @"+)\s*\.\s*dbo\s*\.\s*", I);
        static readonly Regex Dbo = new Regex(@"(?<![\w$#@.])dbo\s*\.\s*", I);
        static readonly Regex IsNull = new Regex(@"\bISNULL\s*\(", I);
        static readonly Regex NumberKeyword = new Regex(@"(?<![\w$#@.\u0001])(\d+(?:\.\d*)?)(?=(?:AND|OR|ORDER|GROUP|WHERE|UNION|FROM|HAVING|INNER|LEFT|RIGHT|FULL|CROSS|JOIN|ON|THEN|ELSE|END|WHEN|ASC|DESC)\b)", I);
        static readonly Regex Convert = new Regex(@"\bCONVERT\s*\(", I);
        static readonly Regex CharType = new Regex(@"^\s*(var)?char\s*\(\s*(\d+)\s*\)\s*$", I);
        static readonly Regex Count = new Regex(@"\bCOUNT\s*\(", I);
        static readonly Regex Over = new Regex(@"\G\s*OVER\b", I);
        static readonly Regex Update = new Regex(@"\bUPDATE\s+(?:" + W + @"+\.)*(" + W + @"+)(?:\s+(?:AS\s+)?(?!SET\b)(" + W + @"+))?\s+SET\b", I);
        static readonly Regex SetListEnd = new Regex(@"\G(?:WHERE|FROM|RETURNING)\b", I);
        static readonly Regex QualifiedTarget = new Regex(@"^(\s*)(" + W + @"+)\s*\.\s*(?=" + W + @"+\s*=)", I);
        static readonly Regex Top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))", I);
        static readonly Regex Placeholder = new Regex("\u0001(\\d+)\u0002");

        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            List<string> lits = new List<string>();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < sql.Length; i++)
            {
                if (sql[i] != '\'') { sb.Append(sql[i]); continue; }
                int j = i + 1;
                while (j < sql.Length && (sql[j] != '\'' || (j + 1 < sql.Length && sql[j + 1] == '\'')))
                    j += sql[j] == '\'' ? 2 : 1;
                if (j >= sql.Length) { sb.Append(sql, i, sql.Length - i); break; } // unterminated: leave as is
                sb.Append(Lit(lits, sql.Substring(i, j - i + 1)));
                i = j;
            }
            string s = sb.ToString();
            s = NoLock.Replace(s, " ");
            s = DbDbo.Replace(s, "$1.");
            s = Dbo.Replace(s, "");
            // COALESCE takes its result type from all of its arguments, whereas SQL Server's
            // ISNULL uses the first argument's type and cuts a longer replacement to fit it.
            s = IsNull.Replace(s, "COALESCE(");
            s = NumberKeyword.Replace(s, "$1 ");
            s = Converts(s, lits);
            s = Counts(s);
            s = UpdateSets(s);
            s = Tops(s);
            return Placeholder.Replace(s, m => lits[int.Parse(m.Groups[1].Value)]);
        }

        static string Lit(List<string> lits, string literal)
        {
            lits.Add(literal);
            return "\u0001" + (lits.Count - 1) + "\u0002";
        }

        /// <summary>Index of the parenthesis closing the one at open (or the text's end).</summary>
        static int Close(string s, int open)
        {
            int depth = 0;
            for (int i = open; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) return i;
            }
            return s.Length - 1;
        }

        /// <summary>Splits on commas outside parentheses.</summary>
        static List<string> SplitTop(string s)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                else if (s[i] == ',' && depth == 0) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(s.Substring(start));
            return parts;
        }

        static List<Match> Descending(Regex re, string s)
        {
            List<Match> list = new List<Match>();
            foreach (Match m in re.Matches(s)) list.Insert(0, m);
            return list;
        }

        // CONVERT(char(n), x, 120) -> RPAD(TO_CHAR(x, 'YYYY-MM-DD HH24:MI:SS'), n) (char pads, as SQL Server's does);
        // CONVERT(varchar(n), x, 120) -> LEFT(...); CONVERT(type, x) -> CAST(x AS type).
        static string Converts(string s, List<string> lits)
        {
            foreach (Match m in Descending(Convert, s))
            {
                int open = m.Index + m.Length - 1, close = Close(s, open);
                List<string> args = SplitTop(s.Substring(open + 1, close - open - 1));
                string repl = null;
                Match ct = CharType.Match(args[0]);
                if (args.Count == 3 && args[2].Trim() == "120" && ct.Success)
                    repl = (ct.Groups[1].Success ? "LEFT(" : "RPAD(") + "TO_CHAR(" + args[1].Trim() + ", "
                        + Lit(lits, "'YYYY-MM-DD HH24:MI:SS'") + "), " + ct.Groups[2].Value + ")";
                else if (args.Count == 2)
                    repl = "CAST(" + args[1].Trim() + " AS " + args[0].Trim() + ")";
                // A CONVERT with a style other than 120, or with style 120 to a type other than
                // char or varchar, is left as written, unlike SQL Server, which accepts those
                // forms.
                if (repl != null)
                    s = s.Substring(0, m.Index) + repl + s.Substring(close + 1);
            }
            return s;
        }

        // COUNT(...) -> CAST(COUNT(...) AS int): SQL Server's COUNT is int, PostgreSQL's bigint.
        static string Counts(string s)
        {
            foreach (Match m in Descending(Count, s))
            {
                int close = Close(s, m.Index + m.Length - 1);
                if (Over.IsMatch(s, close + 1)) continue; // a window function: leave it bigint
                s = s.Substring(0, m.Index) + "CAST(" + s.Substring(m.Index, close + 1 - m.Index) + " AS int)" + s.Substring(close + 1);
            }
            return s;
        }

        // UPDATE t [alias] SET t.col = ..., alias.col2 = ... -> SET col = ..., col2 = ...
        static string UpdateSets(string s)
        {
            foreach (Match m in Descending(Update, s))
            {
                int start = m.Index + m.Length, depth = 0, end = s.Length;
                for (int i = start; i < s.Length && end == s.Length; i++)
                {
                    if (s[i] == '(') depth++;
                    else if (s[i] == ')' && --depth < 0) end = i;
                    else if (s[i] == ';' && depth == 0) end = i;
                    else if (depth == 0 && !char.IsLetterOrDigit(s[i - 1]) && "_$#@".IndexOf(s[i - 1]) < 0 && SetListEnd.IsMatch(s, i)) end = i;
                }
                List<string> parts = SplitTop(s.Substring(start, end - start));
                for (int k = 0; k < parts.Count; k++)
                {
                    Match q = QualifiedTarget.Match(parts[k]);
                    string name = q.Groups[2].Value;
                    if (q.Success && (string.Equals(name, m.Groups[1].Value, System.StringComparison.OrdinalIgnoreCase)
                                      || string.Equals(name, m.Groups[2].Value, System.StringComparison.OrdinalIgnoreCase)))
                        parts[k] = q.Groups[1].Value + parts[k].Substring(q.Length);
                }
                s = s.Substring(0, start) + string.Join(",", parts) + s.Substring(end);
            }
            return s;
        }

        // SELECT [DISTINCT] TOP n ... -> SELECT [DISTINCT] ... LIMIT n, at the end of that statement
        // (text end, ';', or the parenthesis closing the subquery it opens in).
        static string Tops(string s)
        {
            Match m;
            while ((m = LastMatch(Top, s)) != null)
            {
                string n = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                s = s.Substring(0, m.Index) + "SELECT" + m.Groups[1].Value + s.Substring(m.Index + m.Length);
                int depth = 0, end = s.Length;
                for (int i = m.Index; i < s.Length && end == s.Length; i++)
                {
                    if (s[i] == '(') depth++;
                    else if ((s[i] == ')' && --depth < 0) || (s[i] == ';' && depth == 0)) end = i;
                }
                s = s.Substring(0, end).TrimEnd() + " LIMIT " + n + s.Substring(end);
            }
            return s;
        }

        static Match LastMatch(Regex re, string s)
        {
            Match last = null;
            foreach (Match m in re.Matches(s)) last = m;
            return last;
        }
    }
}
