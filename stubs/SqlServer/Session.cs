// Stand-in for SQL Server (this project's tests and runs): one client's TDS session (pre-login without TLS,
// login, SQL batches, sp_executesql, attention), answered from the client's own PostgreSQL connection.
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStub
{
    public sealed class Variable
    {
        public object Value;
        public string PgType;
        public NpgsqlDbType DbType;
    }

    public sealed partial class Session
    {
        // SQL_Latin1_General_CP1_CI_AS
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly TcpClient Client;
        private readonly NetworkStream Stream;
        private readonly MemoryStream Buffer = new MemoryStream();
        private readonly BinaryWriter Out;
        private NpgsqlConnection Pg;
        private int PacketSize = 4096;

        public Session(TcpClient Client)
        {
            this.Client = Client;
            this.Client.NoDelay = true;
            this.Stream = Client.GetStream();
            this.Out = new BinaryWriter(this.Buffer);
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte[] Data = this.Receive(out byte Type);
                    switch (Type)
                    {
                        case 0x12:
                            // PRELOGIN: version 15.0.2000, encryption NOT_SUP, instance ok, no MARS
                            this.Out.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 });
                            break;
                        case 0x10:
                            if (!this.Login(Data))
                            {
                                this.Flush();
                                return;
                            }
                            break;
                        case 0x01:
                            int Headers = BitConverter.ToInt32(Data, 0);
                            this.Execute(Encoding.Unicode.GetString(Data, Headers, Data.Length - Headers), new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase), false);
                            break;
                        case 0x03:
                            this.Rpc(Data);
                            break;
                        case 0x06:
                            this.Done(0xFD, 0x20, 0, 0);
                            break;
                        // Any other request type, such as the transaction manager request that
                        // SqlClient sends for BeginTransaction, gets an error here, unlike SQL
                        // Server, which serves it.
                        default:
                            this.Error(50000, 16, $"TDS request type {Type} is not supported by the stand-in.");
                            this.Done(0xFD, 2, 0, 0);
                            break;
                    }
                    this.Flush();
                }
            }
            catch (IOException)
            {
            }
            catch (Exception E)
            {
                Console.Error.WriteLine(E);
            }
            finally
            {
                this.Pg?.Dispose();
                this.Client.Dispose();
            }
        }

        // One message: packets up to the one with the EOM status bit (RESETCONNECTION bits are ignored).
        private byte[] Receive(out byte Type)
        {
            MemoryStream Message = new MemoryStream();
            byte[] Header = new byte[8];
            do
            {
                this.Stream.ReadExactly(Header);
                byte[] Body = new byte[((Header[2] << 8) | Header[3]) - 8];
                this.Stream.ReadExactly(Body);
                Message.Write(Body);
            }
            while ((Header[1] & 1) == 0);
            Type = Header[0];
            return Message.ToArray();
        }

        private void Flush()
        {
            this.Out.Flush();
            byte[] Data = this.Buffer.ToArray();
            this.Buffer.SetLength(0);
            int Position = 0;
            byte Id = 1;
            do
            {
                int Count = Math.Min(this.PacketSize - 8, Data.Length - Position);
                byte Status = (byte)(Position + Count == Data.Length ? 1 : 0);
                this.Stream.Write(new byte[] { 4, Status, (byte)((Count + 8) >> 8), (byte)(Count + 8), 0, 0, Id++, 0 });
                this.Stream.Write(Data, Position, Count);
                Position += Count;
            }
            while (Position < Data.Length);
        }

        /// <summary>
        /// The login is checked only by opening a PostgreSQL connection with the given user,
        /// password and database, unlike SQL Server, which checks its own logins.
        /// </summary>
        private bool Login(byte[] D)
        {
            this.PacketSize = Math.Clamp(BitConverter.ToInt32(D, 8), 512, 32767);
            string User = Session.LoginField(D, 40);
            string Database = Session.LoginField(D, 68);
            byte[] Password = new byte[BitConverter.ToUInt16(D, 46) * 2];
            for (int i = 0; i < Password.Length; i++)
            {
                int B = D[BitConverter.ToUInt16(D, 44) + i] ^ 0xA5;
                Password[i] = (byte)((B << 4) | (B >> 4));
            }
            try
            {
                NpgsqlConnectionStringBuilder Builder = new NpgsqlConnectionStringBuilder
                {
                    Host = Program.PgHost, Port = Program.PgPort, Database = Database, Username = User,
                    Password = Encoding.Unicode.GetString(Password), Pooling = false
                };
                this.Pg = new NpgsqlConnection(Builder.ConnectionString);
                this.Pg.Open();
            }
            catch (Exception E)
            {
                Console.Error.WriteLine($"Login of '{User}' to '{Database}': {E.Message}");
                if (E is PostgresException P && P.SqlState == "3D000")
                {
                    this.Error(4060, 11, $"Cannot open database \"{Database}\" requested by the login. The login failed.");
                }
                else
                {
                    this.Error(18456, 14, $"Login failed for user '{User}'.");
                }
                this.Done(0xFD, 2, 0, 0);
                return false;
            }
            this.EnvChange(1, Database, "master");
            // The collation sent is always SQL_Latin1_General_CP1_CI_AS, whatever the PostgreSQL
            // database uses, unlike SQL Server, which reports the database's own collation.
            this.Out.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
            this.Out.Write(Session.Collation);
            this.Out.Write((byte)0);
            this.EnvChange(4, this.PacketSize.ToString(CultureInfo.InvariantCulture), "4096");
            // The login acknowledgement always gives TDS 7.4 and Microsoft SQL Server version
            // 15.0.2000, unlike SQL Server, which reports its own version.
            string Name = "Microsoft SQL Server";
            this.Out.Write((byte)0xAD);
            this.Out.Write((ushort)(10 + 2 * Name.Length));
            this.Out.Write(new byte[] { 1, 0x74, 0, 0, 4 });
            this.BVarChar(Name);
            this.Out.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            this.Done(0xFD, 0, 0, 0);
            return true;
        }

        private static string LoginField(byte[] D, int At)
        {
            return Encoding.Unicode.GetString(D, BitConverter.ToUInt16(D, At), BitConverter.ToUInt16(D, At + 2) * 2);
        }

        /// <summary>
        /// Only sp_executesql runs, so, unlike SQL Server, any other stored procedure gives an
        /// error. Its parameter declaration string is ignored, each value keeps the type it arrives
        /// with, and output parameters are never sent back.
        /// </summary>
        private void Rpc(byte[] D)
        {
            Dictionary<string, Variable> Parameters = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
            string Sql = "";
            try
            {
                int P = BitConverter.ToInt32(D, 0);
                int Length = BitConverter.ToUInt16(D, P);
                int Id = BitConverter.ToUInt16(D, P + 2);
                string Proc = Length == 0xFFFF ? (Id == 10 ? "sp_executesql" : "#" + Id) : Encoding.Unicode.GetString(D, P + 2, Length * 2);
                P += Length == 0xFFFF ? 6 : 4 + Length * 2;
                if (!Proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException($"Could not find stored procedure '{Proc}'.");
                }
                for (int Index = 0; P < D.Length && D[P] != 0x80 && D[P] != 0xFF; Index++)
                {
                    string Name = Encoding.Unicode.GetString(D, P + 1, D[P] * 2);
                    P += 2 + Name.Length * 2;
                    Variable Value = Session.ReadValue(D, ref P);
                    if (Index == 0)
                    {
                        Sql = (string)Value.Value ?? "";
                    }
                    else if (Index > 1)
                    {
                        Parameters[Name.StartsWith('@') ? Name : "@" + Name] = Value;
                    }
                }
            }
            catch (Exception E)
            {
                this.Error(50000, 16, E.Message);
                this.Done(0xFE, 2, 0, 0);
                return;
            }
            this.Execute(Sql, Parameters, true);
        }

        // One RPC parameter (TYPE_INFO and value) as SqlClient sends it; strings go to PostgreSQL untyped, so
        // that it converts them from the context as SQL Server would.
        private static Variable ReadValue(byte[] D, ref int P)
        {
            byte Type = D[P++];
            if (Type == 0x26 || Type == 0x68 || Type == 0x6D || Type == 0x6F)
            {
                int Max = D[P];
                int Length = D[P + 1];
                P += 2;
                Variable Fixed = new Variable();
                Fixed.PgType = Type switch { 0x26 => Max == 8 ? "bigint" : Max == 4 ? "integer" : "smallint", 0x68 => "boolean", 0x6D => "float8", _ => "timestamp" };
                Fixed.DbType = TSql.DbType(Fixed.PgType);
                if (Length > 0)
                {
                    DateTime Base = new DateTime(1900, 1, 1);
                    Fixed.Value = (Type, Length) switch
                    {
                        (0x26, 1) => (short)D[P],
                        (0x26, 2) => BitConverter.ToInt16(D, P),
                        (0x26, 4) => BitConverter.ToInt32(D, P),
                        (0x26, _) => BitConverter.ToInt64(D, P),
                        (0x68, _) => D[P] != 0,
                        (0x6D, 4) => (double)BitConverter.ToSingle(D, P),
                        (0x6D, _) => BitConverter.ToDouble(D, P),
                        (_, 4) => Base.AddDays(BitConverter.ToUInt16(D, P)).AddMinutes(BitConverter.ToUInt16(D, P + 2)),
                        _ => Base.AddDays(BitConverter.ToInt32(D, P)).AddTicks((long)Math.Round(BitConverter.ToUInt32(D, P + 4) * 100000.0 / 3)),
                    };
                }
                P += Length;
                return Fixed;
            }
            // Parameter types other than integers, bit, float, datetime and the string types read
            // here, such as decimal or uniqueidentifier, are rejected, unlike SQL Server, which
            // accepts them.
            if (Type != 0xE7 && Type != 0xA7 && Type != 0x63 && Type != 0x23)
            {
                throw new NotSupportedException($"Parameter type 0x{Type:X2} is not supported by the stand-in.");
            }
            bool Text = Type == 0x63 || Type == 0x23;
            bool Plp = !Text && BitConverter.ToUInt16(D, P) == 0xFFFF;
            P += Text ? 9 : 7;
            MemoryStream Bytes = null;
            if (Plp && BitConverter.ToUInt64(D, P) != ulong.MaxValue)
            {
                Bytes = new MemoryStream();
                for (P += 8; BitConverter.ToInt32(D, P) > 0; P += 4 + BitConverter.ToInt32(D, P))
                {
                    Bytes.Write(D, P + 4, BitConverter.ToInt32(D, P));
                }
                P += 4;
            }
            else if (Plp)
            {
                P += 8;
            }
            else
            {
                int Length = Text ? BitConverter.ToInt32(D, P) : BitConverter.ToUInt16(D, P) == 0xFFFF ? -1 : BitConverter.ToUInt16(D, P);
                P += Text ? 4 : 2;
                if (Length >= 0)
                {
                    Bytes = new MemoryStream(D, P, Length);
                    P += Length;
                }
            }
            Encoding Encoding = Type == 0xE7 || Type == 0x63 ? Encoding.Unicode : Encoding.Latin1;
            return new Variable { Value = Bytes == null ? null : Encoding.GetString(Bytes.ToArray()), PgType = "text", DbType = NpgsqlDbType.Unknown };
        }

        private void BVarChar(string Text)
        {
            this.Out.Write((byte)Text.Length);
            this.Out.Write(Encoding.Unicode.GetBytes(Text));
        }

        private void EnvChange(byte Kind, string New, string Old)
        {
            this.Out.Write((byte)0xE3);
            this.Out.Write((ushort)(3 + 2 * (New.Length + Old.Length)));
            this.Out.Write(Kind);
            this.BVarChar(New);
            this.BVarChar(Old);
        }

        private void Error(int Number, byte Class, string Message)
        {
            Message = Message.Length > 4000 ? Message.Substring(0, 4000) : Message;
            this.Out.Write((byte)0xAA);
            this.Out.Write((ushort)(14 + 2 * Message.Length));
            this.Out.Write(Number);
            this.Out.Write((byte)1);
            this.Out.Write(Class);
            this.Out.Write((ushort)Message.Length);
            this.Out.Write(Encoding.Unicode.GetBytes(Message));
            this.Out.Write((ushort)0);
            this.Out.Write(1);
        }

        private void Done(byte Token, int Status, int Command, long Count)
        {
            this.Out.Write(Token);
            this.Out.Write((ushort)Status);
            this.Out.Write((ushort)Command);
            this.Out.Write(Count);
        }
    }
}
