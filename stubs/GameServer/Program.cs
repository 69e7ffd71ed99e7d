// Stand-in for the CF game API and the FenbeLio platform API: the program that runs the server.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServerStub
{
    /// <summary>
    /// dotnet run --project stubs/GameServer [-- --port 5080] [--resources DIR] [--min-version X.Y.Z]
    /// Runs the server until the process is stopped (Ctrl+C or a signal); standard input is not read.
    /// </summary>
    public static class Program
    {
        private const int DefaultPort = 5080;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string resources = null;
            string minVersion = null;

            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port":
                        if (value == null || !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) || port < 0)
                        {
                            Console.Error.WriteLine("--port needs a port number");
                            return 2;
                        }
                        i++;
                        break;
                    case "--resources":
                        resources = value;
                        i++;
                        break;
                    case "--min-version":
                        minVersion = value;
                        i++;
                        break;
                    case "--help":
                    case "-h":
                        Console.WriteLine("GameServer [--port N (default 5080, 0: a free one)] [--resources DIR] [--min-version X.Y.Z]");
                        return 0;
                    default:
                        Console.Error.WriteLine("Unknown argument: " + args[i]);
                        return 2;
                }
            }

            GameServer server = new GameServer(resources, minVersion);
            server.Start(port);

            // Ctrl+C and a termination signal end the wait, and the server stops before the process ends
            ManualResetEvent stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            using (PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
            {
                context.Cancel = true;
                stopped.Set();
            }))
            {
                stopped.WaitOne();
            }
            server.Stop();
            return 0;
        }
    }
}
