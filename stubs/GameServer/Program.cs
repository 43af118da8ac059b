// Console start of the game server stand-in: `dotnet run --project stubs/GameServer -- PORT`.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
            using (Server server = Server.Start(port, args.Length > 1 ? args[1] : null))
            {
                Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
        }
    }
}
