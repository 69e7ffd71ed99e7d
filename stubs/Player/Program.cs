// Stand-in for the Unity player: it does what the player does at launch (the boot scene AppStart with the
// game's AppManager), runs frames about sixty a second, and takes commands, one a line, from a script file
// or standard input. It holds no game logic and no scene content of its own.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string script = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) Application.persistentDataPath = args[++i];
                else if (args[i] == "--server" && i + 1 < args.Length) Host.PointAtServer(args[++i]);
                else script = args[i];
            }

            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                TextReader input = script != null ? new StreamReader(script) : Console.In;
                string line;
                while ((line = input.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true };

            var host = new Host(Console.Out);
            host.Boot();
            reader.Start();
            while (!commands.IsCompleted)
            {
                string line;
                if (commands.TryTake(out line, 16))
                {
                    if (!host.Execute(line)) break;
                }
                else
                {
                    EngineLoop.Step();
                }
            }
            // Quitting sends the app to the background first, as the device does, so the game saves what it holds
            Application.RaiseApplicationPaused(true);
            return 0;
        }
    }
}
