// Stand-in for SQL Server (this project's tests and runs): listens on the loopback addresses and serves each
// client in its own thread. Usage: SqlServer [port=14330] [pghost=$PGHOST|127.0.0.1] [pgport=$PGPORT|5432]
using System.Net;
using System.Net.Sockets;

namespace SqlServerStub
{
    public static class Program
    {
        public static string PgHost;
        public static int PgPort;

        public static int Main(string[] args)
        {
            int Port = args.Length > 0 ? int.Parse(args[0]) : 14330;
            Program.PgHost = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("PGHOST") ?? "127.0.0.1";
            Program.PgPort = int.Parse(args.Length > 2 ? args[2] : Environment.GetEnvironmentVariable("PGPORT") ?? "5432");
            List<Thread> Threads = new List<Thread>();
            // Only the loopback addresses are bound, so only clients on this machine can connect,
            // unlike a SQL Server that listens on the network.
            foreach (IPAddress Address in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
            {
                try
                {
                    TcpListener Listener = new TcpListener(Address, Port);
                    Listener.Start();
                    Thread Accepting = new Thread(() => Program.Accept(Listener));
                    Accepting.Start();
                    Threads.Add(Accepting);
                }
                catch (SocketException E)
                {
                    Console.Error.WriteLine($"Cannot listen on {Address} port {Port}: {E.Message}");
                    if (Address.Equals(IPAddress.Loopback))
                    {
                        return 1;
                    }
                }
            }
            Console.WriteLine($"SQL Server stand-in on port {Port}, PostgreSQL at {Program.PgHost}:{Program.PgPort}");
            foreach (Thread Accepting in Threads)
            {
                Accepting.Join();
            }
            return 0;
        }

        private static void Accept(TcpListener Listener)
        {
            while (true)
            {
                TcpClient Client = Listener.AcceptTcpClient();
                new Thread(() => new Session(Client).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
