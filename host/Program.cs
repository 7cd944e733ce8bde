using System;
using Host.Scenes;

namespace Host
{
    /// <summary>
    /// Starts the game. Settings: --data DIR (or GAME_DATA_PATH) the save folder; --server ADDRESS (or GAME_SERVER_ADDRESS)
    /// the game server, 127.0.0.1 by default; --profile NAME (or TAPTAP_PROFILE_NAME) the TapTap profile that signs in;
    /// --quiet keeps the game's log lines off the console; --tool npc-recorder / blog-editor starts the NPC collider recorder or the blog editor instead of the game.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            TitleScene.ServerAddress = Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS") ?? TitleScene.ServerAddress;
            string tool = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (i == args.Length - 1 && Array.IndexOf(new[] { "--data", "--server", "--profile", "--tool" }, args[i]) >= 0)
                {
                    Console.Error.WriteLine(args[i] + " needs a value");
                    Environment.ExitCode = 2;
                    return;
                }
                switch (args[i])
                {
                    case "--data": Environment.SetEnvironmentVariable("GAME_DATA_PATH", args[++i]); break;
                    case "--server": TitleScene.ServerAddress = args[++i]; break;
                    case "--profile": Environment.SetEnvironmentVariable("TAPTAP_PROFILE_NAME", args[++i]); break;
                    case "--quiet": UnityEngine.Debug.enabled = false; break;
                    case "--tool": tool = args[++i]; break;
                }
            }
            var host = new GameHost();
            host.Start(tool);
            Console.WriteLine("game started; commands: show, tap [NAME | X Y], hold NAME SECONDS, drag NAME TO-NAME, click NAME, key KEY, frames N, wait SECONDS, pause, resume, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string output = host.Run(line);
                if (output.Length > 0) Console.WriteLine(output);
                if (output == "quit") break;
            }
        }
    }
}
