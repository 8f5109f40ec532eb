using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: loads the scene, lets the launch run, shows the screen, then reads the player's
    /// commands from standard input, one a line, until it ends.
    /// Options: --save DIR (where the game keeps its saves), --seed N (the random seed), --log
    /// (the engine's log on standard error).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = null;
            int seed = 1;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save" && i + 1 < args.Length)
                {
                    save = args[++i];
                }
                else if (args[i] == "--seed" && i + 1 < args.Length)
                {
                    seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--log")
                {
                    Engine.Log = Console.Error;
                }
                else
                {
                    Console.Error.WriteLine("usage: Host [--save DIR] [--seed N] [--log]");
                    return 2;
                }
            }
            if (save == null)
            {
                string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                save = local.Length > 0 ? Path.Combine(local, "merge-puzzle") : "save";
            }

            Session session = new Session(save, seed);
            Console.Write(session.Run("wait 6"));
            Console.Write(session.Run("print"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Commands read from a file are echoed, so the output reads as a transcript.
                if (Console.IsInputRedirected && line.Trim().Length > 0)
                {
                    Console.WriteLine("> " + line.Trim());
                }
                Console.Write(session.Run(line));
            }
            session.Quit();
            return 0;
        }
    }
}
