// Stand-in for SQL Server (this project's tests and runs): runs a T-SQL batch as SQL Server would (DECLARE, SET,
// IF/ELSE, BEGIN/END here; every other statement rewritten on PostgreSQL) and sends the results as TDS tokens.
using System.Globalization;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStub
{
    public sealed partial class Session
    {
        private static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "begin", "select", "insert", "update", "delete", "set", "declare", "exec", "execute"
        };
        private Dictionary<string, Variable> Vars;
        private Dictionary<string, string> Names;
        private byte DoneToken;
        private string LastSql;

        /// <summary>
        /// Only DECLARE, SET of a variable, IF/ELSE and BEGIN/END blocks run here; every other
        /// statement is rewritten and run on PostgreSQL, so, unlike SQL Server, its meaning and its
        /// errors are PostgreSQL's.
        /// </summary>
        private void Execute(string Sql, Dictionary<string, Variable> Parameters, bool Rpc)
        {
            this.Vars = Parameters;
            this.LastSql = Sql;
            this.DoneToken = Rpc ? (byte)0xFF : (byte)0xFD;
            List<string> Tokens = TSql.Tokenize(Sql);
            // PostgreSQL folds names to lower case: column names go back as the batch spells them.
            this.Names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string Token in Tokens)
            {
                if (char.IsLetter(Token[0]) || Token[0] == '_')
                {
                    this.Names.TryAdd(Token, Token);
                }
            }
            int Status = 0;
            try
            {
                this.RunBlock(Tokens, 0, Tokens.Count);
            }
            catch (Exception E)
            {
                // Every failure is sent as error 50000 with severity 16 and the PostgreSQL or .NET
                // message, and the rest of the batch is skipped; SQL Server instead sends the real
                // error number and severity, and it goes on after many statement-level errors.
                this.Error(50000, 16, E is PostgresException P ? P.MessageText : E.Message);
                Console.Error.WriteLine($"{E.Message}\n  in: {this.LastSql}");
                Status = 2;
            }
            if (Rpc)
            {
                this.Out.Write((byte)0x79);
                this.Out.Write(0);
                this.Done(0xFE, Status, 0, 0);
            }
            else
            {
                this.Done(0xFD, Status, 0, 0);
            }
        }

        private void RunBlock(List<string> T, int From, int To)
        {
            int i = From;
            while (i < To)
            {
                if (T[i] == ";")
                {
                    i++;
                }
                else if (TSql.Is(T, i, "if"))
                {
                    i = this.RunIf(T, i + 1, To);
                }
                else if (Session.IsBegin(T, i))
                {
                    (int BodyFrom, int BodyTo, int Next) = Session.Body(T, i, To);
                    this.RunBlock(T, BodyFrom, BodyTo);
                    i = Next;
                }
                else
                {
                    int End = Session.StatementEnd(T, i, To);
                    if (End == i)
                    {
                        throw new InvalidOperationException($"Incorrect syntax near '{T[i]}'.");
                    }
                    this.RunStatement(T.GetRange(i, End - i));
                    i = End;
                }
            }
        }

        // IF cond {statement | BEGIN … END} [ELSE {statement | BEGIN … END}]; returns the index after it.
        private int RunIf(List<string> T, int i, int To)
        {
            int Condition = i;
            for (int Depth = 0; Condition < To; Condition++)
            {
                Depth += T[Condition] == "(" ? 1 : T[Condition] == ")" ? -1 : 0;
                if (Depth == 0 && Session.StatementStarts.Contains(T[Condition]))
                {
                    break;
                }
            }
            bool True;
            using (NpgsqlCommand Command = this.Command(T.GetRange(i, Condition - i), "SELECT CASE WHEN (", ") THEN 1 ELSE 0 END"))
            {
                True = Convert.ToInt32(Command.ExecuteScalar()) == 1;
            }
            (int ThenFrom, int ThenTo, int Next) = Session.Body(T, Condition, To);
            int Else = TSql.Is(T, Next, "else") ? Next : TSql.Is(T, Next, ";") && TSql.Is(T, Next + 1, "else") ? Next + 1 : -1;
            if (True)
            {
                this.RunBlock(T, ThenFrom, ThenTo);
            }
            if (Else < 0)
            {
                return Next;
            }
            (int ElseFrom, int ElseTo, int After) = Session.Body(T, Else + 1, To);
            if (!True)
            {
                this.RunBlock(T, ElseFrom, ElseTo);
            }
            return After;
        }

        private static bool IsBegin(List<string> T, int i)
        {
            return TSql.Is(T, i, "begin") && !TSql.Is(T, i + 1, "tran") && !TSql.Is(T, i + 1, "transaction");
        }

        // A BEGIN … END block or a single statement: its tokens and the index after it.
        private static (int From, int To, int Next) Body(List<string> T, int i, int To)
        {
            if (!Session.IsBegin(T, i))
            {
                int End = Session.StatementEnd(T, i, To);
                return (i, End, End);
            }
            for (int j = i, Level = 0, Cases = 0; j < To; j++)
            {
                if (Session.IsBegin(T, j))
                {
                    Level++;
                }
                else if (TSql.Is(T, j, "case"))
                {
                    Cases++;
                }
                else if (TSql.Is(T, j, "end") && Cases > 0)
                {
                    Cases--;
                }
                else if (TSql.Is(T, j, "end") && --Level == 0)
                {
                    return (i + 1, j, j + 1);
                }
            }
            throw new InvalidOperationException("BEGIN without END.");
        }

        // A statement ends at ';' outside parentheses, or at the END or ELSE of the enclosing block.
        private static int StatementEnd(List<string> T, int i, int To)
        {
            for (int Depth = 0, Cases = 0; i < To; i++)
            {
                if (T[i] == "(" || T[i] == ")")
                {
                    Depth += T[i] == "(" ? 1 : -1;
                }
                else if (TSql.Is(T, i, "case"))
                {
                    Cases++;
                }
                else if (TSql.Is(T, i, "end") && Cases > 0)
                {
                    Cases--;
                }
                else if (Depth == 0 && Cases == 0 && (T[i] == ";" || TSql.Is(T, i, "end") || TSql.Is(T, i, "else")))
                {
                    break;
                }
            }
            return i;
        }

        private void RunStatement(List<string> S)
        {
            if (TSql.Is(S, 0, "declare"))
            {
                for (int i = 1; i < S.Count; i++)
                {
                    string Name = S[i++];
                    i += TSql.Is(S, i, "as") ? 1 : 0;
                    int TypeFrom = i++;
                    if (TSql.Is(S, i, "("))
                    {
                        i = S.IndexOf(")", i) + 1;
                    }
                    string PgType = TSql.PgType(S.GetRange(TypeFrom, i - TypeFrom));
                    this.Vars[Name] = new Variable { PgType = PgType, DbType = TSql.DbType(PgType) };
                }
            }
            else if (TSql.Is(S, 0, "set") && S.Count > 3 && S[1].StartsWith('@') && S[2] == "=")
            {
                if (!this.Vars.TryGetValue(S[1], out Variable Target))
                {
                    throw new InvalidOperationException($"Must declare the scalar variable \"{S[1]}\".");
                }
                using NpgsqlCommand Command = this.Command(S.GetRange(3, S.Count - 3), "SELECT CAST((", ") AS " + Target.PgType + ")");
                object Value = Command.ExecuteScalar();
                Target.Value = Value is DBNull ? null : Value;
            }
            else if (!TSql.Is(S, 0, "set"))
            {
                this.Query(S);
            }
        }

        // The statement rewritten for PostgreSQL, variables and parameters bound as $1, $2, …
        private NpgsqlCommand Command(List<string> Statement, string Prefix, string Suffix)
        {
            NpgsqlCommand Command = new NpgsqlCommand { Connection = this.Pg };
            List<string> Tokens = TSql.Rewrite(Statement);
            Dictionary<string, string> Placeholders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < Tokens.Count; i++)
            {
                if (!Tokens[i].StartsWith('@') || Tokens[i].StartsWith("@@"))
                {
                    continue;
                }
                if (!this.Vars.TryGetValue(Tokens[i], out Variable Value))
                {
                    throw new InvalidOperationException($"Must declare the scalar variable \"{Tokens[i]}\".");
                }
                // An untyped parameter needs a type where nothing else gives it one, as in "@p IS NULL".
                bool Typed = Value.DbType == NpgsqlDbType.Unknown && TSql.Is(Tokens, i + 1, "is");
                if (Typed || !Placeholders.TryGetValue(Tokens[i], out string Placeholder))
                {
                    Command.Parameters.Add(new NpgsqlParameter { Value = Value.Value ?? DBNull.Value, NpgsqlDbType = Typed ? NpgsqlDbType.Text : Value.DbType });
                    Placeholder = "$" + Command.Parameters.Count;
                    if (!Typed)
                    {
                        Placeholders[Tokens[i]] = Placeholder;
                    }
                }
                Tokens[i] = Placeholder;
            }
            Command.CommandText = this.LastSql = Prefix + string.Join(" ", Tokens) + Suffix;
            return Command;
        }

        private void Query(List<string> Statement)
        {
            using NpgsqlCommand Command = this.Command(Statement, "", "");
            using NpgsqlDataReader Reader = Command.ExecuteReader();
            int Count = Reader.FieldCount;
            if (Count == 0)
            {
                Reader.Close();
                this.Done(this.DoneToken, Reader.RecordsAffected >= 0 ? 0x11 : 0x01, 0xC3, Math.Max(0, Reader.RecordsAffected));
                return;
            }
            // Kinds: 0 nvarchar(max), 1 bit, 2/4/8 int of that size, 3 float, 5 datetime
            int[] Kinds = new int[Count];
            for (int i = 0; i < Count; i++)
            {
                Type Field = Reader.GetFieldType(i);
                Kinds[i] = Field == typeof(short) ? 2 : Field == typeof(int) ? 4 : Field == typeof(long) ? 8 : Field == typeof(bool) ? 1
                    : Field == typeof(double) || Field == typeof(float) || Field == typeof(decimal) ? 3 : Field == typeof(DateTime) ? 5 : 0;
            }
            this.Out.Write((byte)0x81);
            this.Out.Write((ushort)Count);
            for (int i = 0; i < Count; i++)
            {
                this.Out.Write(0);
                this.Out.Write((ushort)1);
                this.Out.Write(Kinds[i] switch
                {
                    0 => new byte[] { 0xE7, 0xFF, 0xFF, 0x09, 0x04, 0xD0, 0x00, 0x34 },
                    1 => new byte[] { 0x68, 1 },
                    3 => new byte[] { 0x6D, 8 },
                    5 => new byte[] { 0x6F, 8 },
                    _ => new byte[] { 0x26, (byte)Kinds[i] },
                });
                this.BVarChar(this.Names.GetValueOrDefault(Reader.GetName(i), Reader.GetName(i)));
            }
            long Rows = 0;
            object[] Values = new object[Count];
            while (Reader.Read())
            {
                for (int i = 0; i < Count; i++)
                {
                    Values[i] = Reader.IsDBNull(i) ? null : Reader.GetValue(i);
                }
                this.Out.Write((byte)0xD1);
                for (int i = 0; i < Count; i++)
                {
                    this.WriteValue(Kinds[i], Values[i]);
                }
                Rows++;
            }
            this.Done(this.DoneToken, 0x11, 0xC1, Rows);
        }

        private void WriteValue(int Kind, object Value)
        {
            if (Kind == 0 && Value == null)
            {
                this.Out.Write(ulong.MaxValue);
            }
            else if (Kind == 0)
            {
                byte[] Bytes = Encoding.Unicode.GetBytes(Convert.ToString(Value, CultureInfo.InvariantCulture));
                this.Out.Write((ulong)Bytes.Length);
                if (Bytes.Length > 0)
                {
                    this.Out.Write(Bytes.Length);
                    this.Out.Write(Bytes);
                }
                this.Out.Write(0);
            }
            else if (Value == null)
            {
                this.Out.Write((byte)0);
            }
            else if (Kind == 1)
            {
                this.Out.Write((byte)1);
                this.Out.Write((bool)Value);
            }
            else if (Kind == 3)
            {
                this.Out.Write((byte)8);
                this.Out.Write(Convert.ToDouble(Value));
            }
            else if (Kind == 5)
            {
                DateTime Time = (DateTime)Value;
                this.Out.Write((byte)8);
                this.Out.Write((Time.Date - new DateTime(1900, 1, 1)).Days);
                this.Out.Write((int)Math.Min(25919999, Math.Round(Time.TimeOfDay.Ticks * 3 / 100000.0)));
            }
            else
            {
                this.Out.Write((byte)Kind);
                this.Out.Write(BitConverter.GetBytes(Convert.ToInt64(Value)), 0, Kind);
            }
        }
    }
}
