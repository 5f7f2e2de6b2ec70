// Stand-in for SQL Server (this project's tests and runs): splits T-SQL into tokens (comments dropped) and
// rewrites one statement into PostgreSQL's dialect, token by token, outside strings.
using NpgsqlTypes;

namespace SqlServerStub
{
    public static class TSql
    {
        public static bool Is(List<string> T, int i, string Word)
        {
            return i >= 0 && i < T.Count && string.Equals(T[i], Word, StringComparison.OrdinalIgnoreCase);
        }

        // Words, numbers, @variables, 'strings' (N'…' as '…'), [names] as plain names, operators.
        public static List<string> Tokenize(string Sql)
        {
            List<string> T = new List<string>();
            int i = 0;
            while (i < Sql.Length)
            {
                char C = Sql[i];
                char Next = i + 1 < Sql.Length ? Sql[i + 1] : '\0';
                int Start = i;
                if (char.IsWhiteSpace(C))
                {
                    i++;
                }
                else if (C == '-' && Next == '-')
                {
                    i = Sql.IndexOf('\n', i) < 0 ? Sql.Length : Sql.IndexOf('\n', i);
                }
                else if (C == '/' && Next == '*')
                {
                    i = Sql.IndexOf("*/", i + 2, StringComparison.Ordinal) < 0 ? Sql.Length : Sql.IndexOf("*/", i + 2, StringComparison.Ordinal) + 2;
                }
                else if (C == '\'' || C == '"' || ((C == 'N' || C == 'n') && Next == '\''))
                {
                    Start = i = C == '\'' || C == '"' ? i : i + 1;
                    char Quote = Sql[i];
                    do
                    {
                        i = Sql.IndexOf(Quote, i + 1) < 0 ? Sql.Length : Sql.IndexOf(Quote, i + 1) + 1;
                    }
                    while (i < Sql.Length && Sql[i] == Quote);
                    T.Add(Sql.Substring(Start, i - Start));
                }
                else if (C == '[')
                {
                    // A bracketed name ends at its first ], so a ]] inside brackets is not read as
                    // one ], as SQL Server reads it.
                    i = Sql.IndexOf(']', i) < 0 ? Sql.Length : Sql.IndexOf(']', i);
                    string Name = Sql.Substring(Start + 1, i++ - Start - 1);
                    T.Add(Name.Length > 0 && Name.All(Ch => char.IsLetterOrDigit(Ch) || Ch == '_') ? Name : "\"" + Name + "\"");
                }
                else if (char.IsLetterOrDigit(C) || C == '_' || C == '@' || C == '#')
                {
                    while (i < Sql.Length && (char.IsLetterOrDigit(Sql[i]) || "_@#$".Contains(Sql[i]) || (char.IsDigit(C) && Sql[i] == '.')))
                    {
                        i++;
                    }
                    T.Add(Sql.Substring(Start, i - Start));
                }
                else
                {
                    string Two = Sql.Substring(i, Math.Min(2, Sql.Length - i));
                    i += Two is "<=" or ">=" or "<>" or "!=" or "::" ? 2 : 1;
                    T.Add(Sql.Substring(Start, i - Start));
                }
            }
            return T;
        }

        public static List<string> Rewrite(List<string> Statement)
        {
            List<string> T = new List<string>(Statement);
            if (TSql.Is(T, 0, "with") && !TSql.Is(T, 1, "recursive"))
            {
                T.Insert(1, "RECURSIVE");
            }
            for (int i = 0; i < T.Count; i++)
            {
                while (TSql.Is(T, i, "dbo") && TSql.Is(T, i + 1, "."))
                {
                    T.RemoveRange(i, 2);
                }
                if (TSql.Is(T, i, "convert") && TSql.Is(T, i + 1, "("))
                {
                    TSql.Convert(T, i);
                }
                // SQL Server ignores the select list of EXISTS; PostgreSQL would check "*" against a GROUP BY.
                if (TSql.Is(T, i, "exists") && TSql.Is(T, i + 1, "(") && TSql.Is(T, i + 2, "select") && TSql.Is(T, i + 3, "*"))
                {
                    T[i + 3] = "1";
                }
            }
            for (int i = 0; i < T.Count; i++)
            {
                string Word = T[i].ToLowerInvariant();
                if (Word == "like")
                {
                    // LIKE always becomes case-insensitive here, while SQL Server's LIKE follows
                    // the collation in use.
                    T[i] = "ILIKE";
                }
                else if ((Word == "char" || Word == "nchar") && TSql.Is(T, i + 1, "(") && !TSql.Is(T, i - 1, "as"))
                {
                    T[i] = "chr";
                }
                else if (TSql.Is(T, i - 1, "as") && TSql.MapType(Word) != Word)
                {
                    T[i] = TSql.MapType(Word);
                }
                else if (Word == "order" && TSql.Is(T, i + 1, "by"))
                {
                    TSql.OrderBy(T, i + 2);
                }
                if (TSql.Is(T, i - 1, "as") && TSql.Is(T, i + 1, "(") && TSql.Is(T, i + 2, "max") && TSql.Is(T, i + 3, ")"))
                {
                    T.RemoveRange(i + 1, 3);
                }
            }
            for (int i = 0; i < T.Count; i++)
            {
                if (TSql.Is(T, i, "top") && (TSql.Is(T, i - 1, "select") || TSql.Is(T, i - 1, "distinct")))
                {
                    TSql.Top(T, i);
                }
            }
            return T;
        }

        // convert(type, expr, 23) -> to_char(expr, 'YYYY-MM-DD'); convert(type, expr) -> cast(expr as type)
        private static void Convert(List<string> T, int i)
        {
            List<int> Commas = new List<int>();
            int Close = i + 1;
            for (int Depth = 0; Close < T.Count; Close++)
            {
                Depth += T[Close] == "(" ? 1 : T[Close] == ")" ? -1 : 0;
                if (Depth == 0)
                {
                    break;
                }
                if (Depth == 1 && T[Close] == ",")
                {
                    Commas.Add(Close);
                }
            }
            if (Commas.Count == 0 || Close == T.Count)
            {
                return;
            }
            int ExpressionEnd = Commas.Count > 1 ? Commas[1] : Close;
            List<string> Expression = T.GetRange(Commas[0] + 1, ExpressionEnd - Commas[0] - 1);
            // A style other than 23 is dropped and yields a plain cast, whereas SQL Server's
            // CONVERT formats the value by that style.
            List<string> New = Commas.Count > 1 && T[Commas[1] + 1] == "23"
                ? ["to_char", "(", .. Expression, ",", "'YYYY-MM-DD'", ")"]
                : ["cast", "(", .. Expression, "as", TSql.PgType(T.GetRange(i + 2, Commas[0] - i - 2)), ")"];
            T.RemoveRange(i, Close - i + 1);
            T.InsertRange(i, New);
        }

        // SQL Server sorts NULLs lowest.
        private static void OrderBy(List<string> T, int From)
        {
            List<int> Ends = new List<int>();
            int j = From;
            for (int Depth = 0; j < T.Count && T[j] != ";" && !(Depth == 0 && T[j] == ")"); j++)
            {
                Depth += T[j] == "(" ? 1 : T[j] == ")" ? -1 : 0;
                if (Depth == 0 && T[j] == ",")
                {
                    Ends.Add(j);
                }
            }
            Ends.Add(j);
            for (int k = Ends.Count - 1; k >= 0; k--)
            {
                if (!TSql.Is(T, Ends[k] - 1, "first") && !TSql.Is(T, Ends[k] - 1, "last"))
                {
                    T.Insert(Ends[k], TSql.Is(T, Ends[k] - 1, "desc") ? "NULLS LAST" : "NULLS FIRST");
                }
            }
        }

        // TOP n / TOP (n) -> LIMIT n at the end of the same SELECT.
        private static void Top(List<string> T, int i)
        {
            bool Parenthesised = TSql.Is(T, i + 1, "(");
            string Count = T[i + (Parenthesised ? 2 : 1)];
            T.RemoveRange(i, Parenthesised ? 4 : 2);
            int j = i;
            for (int Depth = 0; j < T.Count && T[j] != ";" && !(Depth == 0 && T[j] == ")"); j++)
            {
                Depth += T[j] == "(" ? 1 : T[j] == ")" ? -1 : 0;
            }
            T.InsertRange(j, ["LIMIT", Count]);
        }

        public static string MapType(string Word)
        {
            // real maps to float8 and keeps double precision, where SQL Server's real is single
            // precision. money and smallmoney become numeric without the four fixed decimal places
            // SQL Server keeps.
            return Word.ToLowerInvariant() switch
            {
                "nvarchar" or "sysname" => "varchar",
                "nchar" => "char",
                "ntext" => "text",
                "datetime" or "datetime2" or "smalldatetime" => "timestamp",
                "bit" => "boolean",
                "tinyint" => "smallint",
                "float" or "real" => "float8",
                "money" or "smallmoney" => "numeric",
                string Other => Other,
            };
        }

        // A T-SQL type (name and optional length) as a PostgreSQL type; (max) is dropped.
        public static string PgType(List<string> Type)
        {
            return TSql.MapType(Type[0]) + (Type.Count > 1 && !TSql.Is(Type, 2, "max") ? string.Concat(Type.Skip(1)) : "");
        }

        public static NpgsqlDbType DbType(string PgType)
        {
            return PgType.Split('(')[0] switch
            {
                "int" or "integer" => NpgsqlDbType.Integer,
                "smallint" => NpgsqlDbType.Smallint,
                "bigint" => NpgsqlDbType.Bigint,
                "boolean" => NpgsqlDbType.Boolean,
                "float8" => NpgsqlDbType.Double,
                "numeric" or "decimal" => NpgsqlDbType.Numeric,
                "timestamp" => NpgsqlDbType.Timestamp,
                "date" => NpgsqlDbType.Date,
                _ => NpgsqlDbType.Text,
            };
        }
    }
}
