// Stand-in for the CF game API and the FenbeLio platform API: the program that runs the server.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServerStub
{
    /// <summary>
    /// dotnet run --project stubs/GameServer [-- --port 5080] [--resources DIR] [--min-version X.Y.Z]
    ///     [--live-event GUID[:SECONDS[:COSTROW]]]... [--message TYPE:TITLE[:DEEPLINK]]... [--gift PREMIUM:TITLE]...
    /// Runs the server until the process is stopped (Ctrl+C or a signal). A line `advance SECONDS` on standard input
    /// moves the server's clock on, as the operators' time passing would; the end of standard input leaves it running.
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
            System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> gifts = new System.Collections.Generic.List<string>();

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
                    case "--message":
                    case "--gift":
                        if (string.IsNullOrEmpty(value) || value.Split(':').Length < 2)
                        {
                            Console.Error.WriteLine(args[i] == "--gift" ? "--gift needs PREMIUM:TITLE" : "--message needs TYPE:TITLE[:DEEPLINK]");
                            return 2;
                        }
                        (args[i] == "--gift" ? gifts : messages).Add(value);
                        i++;
                        break;
                    case "--help":
                    case "-h":
                        Console.WriteLine("GameServer [--port N (default 5080, 0: a free one)] [--resources DIR] [--min-version X.Y.Z] [--live-event GUID[:SECONDS (default a day)[:COSTROW]]]... [--message TYPE:TITLE[:DEEPLINK]]... [--gift PREMIUM:TITLE]...");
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

            foreach (string message in messages)
            {
                // TYPE:TITLE[:DEEPLINK]: a message of the game's type (1: pinned) in every inbox
                string[] parts = message.Split(':');
                System.Collections.Generic.Dictionary<string, object> content = new System.Collections.Generic.Dictionary<string, object> { { "title", parts[1] }, { "text", parts[1] } };
                if (parts.Length > 2)
                {
                    content["deeplink"] = parts[2];
                }
                server.AddAppMessage(int.Parse(parts[0], CultureInfo.InvariantCulture), content);
            }
            foreach (string gift in gifts)
            {
                // PREMIUM:TITLE: a gift of premium currency in every inbox, claimed once a user
                string[] parts = gift.Split(':');
                server.AddGlobalGift(new System.Collections.Generic.Dictionary<string, object> { { "title", parts[1] }, { "text", parts[1] }, { "pc", long.Parse(parts[0], CultureInfo.InvariantCulture) } });
            }

            // Standard input, line by line: its end (a server started in the background) leaves the server running
            Thread input = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    long seconds;
                    if (words.Length == 2 && words[0] == "advance" && long.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds) && seconds >= 0)
                    {
                        server.AdvanceTime(TimeSpan.FromSeconds(seconds));
                        Console.WriteLine("[GameServer] clock moved on {0} s", seconds);
                    }
                    else if (words.Length > 0)
                    {
                        Console.Error.WriteLine("Unknown command: " + line + " (advance SECONDS)");
                    }
                }
            });
            input.IsBackground = true;
            input.Start();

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
