// Stand-in for the CF game API and the FenbeLio platform API: the program that runs the server.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServerStub
{
    /// <summary>
    /// dotnet run --project stubs/GameServer [-- --port 5080] [--resources DIR] [--min-version X.Y.Z]
    ///     [--live-event GUID[:SECONDS[:COSTROW]]]...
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
            System.Collections.Generic.List<string> liveEvents = new System.Collections.Generic.List<string>();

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
                    case "--live-event":
                        if (string.IsNullOrEmpty(value))
                        {
                            Console.Error.WriteLine("--live-event needs a live event GUID");
                            return 2;
                        }
                        liveEvents.Add(value);
                        i++;
                        break;
                    case "--help":
                    case "-h":
                        Console.WriteLine("GameServer [--port N (default 5080, 0: a free one)] [--resources DIR] [--min-version X.Y.Z] [--live-event GUID[:SECONDS (default a day)[:COSTROW]]]...");
                        return 0;
                    default:
                        Console.Error.WriteLine("Unknown argument: " + args[i]);
                        return 2;
                }
            }

            GameServer server = new GameServer(resources, minVersion);
            server.Start(port);
            foreach (string liveEvent in liveEvents)
            {
                // GUID[:SECONDS[:COSTROW]]: a live event that starts now
                string[] parts = liveEvent.Split(':');
                long seconds = parts.Length > 1 ? long.Parse(parts[1], CultureInfo.InvariantCulture) : 86400L;
                int costRow = parts.Length > 2 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : -1;
                Console.WriteLine("[GameServer] live event {0} (limited time event {1}) runs for {2} s", parts[0], server.StartLiveEvent(parts[0], seconds, costRow), seconds);
            }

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
