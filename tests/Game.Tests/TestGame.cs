using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh start of the game through the host, with its own save folder, driven by typed commands.</summary>
    public sealed class TestGame
    {
        /// <summary>A player whose opening tutorial is done (the save edited as given), signed in and tapped into the main game.</summary>
        public static TestGame InMainGame(int coins = 500, Action<SaveLoadRelated.GameSaveData> edit = null, string dataPath = null)
        {
            // A given folder is used as it stands, with no save written, so a second game can
            // start on the save an earlier one left.
            if (dataPath == null)
            {
                dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
                Saves.WriteOpeningDone(dataPath, coins, edit);
            }
            var game = new TestGame(dataPath);
            game.Run("click BtnTapLogin", "tap", "wait 1");
            Assert.Contains("scene: MainGame (1)", game.Show());
            // the scene has just come in after its load: a second more, as a player looks before touching anything
            game.Run("wait 1");
            return game;
        }

        public readonly GameHost Host = new GameHost();
        public readonly string DataPath;

        public TestGame(string dataPath = null)
        {
            UnityEngine.Debug.enabled = Environment.GetEnvironmentVariable("GAME_TEST_LOG") == "1";
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            // The variable is process-wide. With test parallelization off, only one game at a time
            // depends on it.
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            Host.Start();
        }

        static readonly string[] Subscenes = global::Host.Scenes.MainGameScene.SubsceneNames;

        /// <summary>
        /// Travels by the map to a sub-scene by a real switch, so that what a switch into it starts runs: where the game
        /// happened to start there, by way of home (or the yard, for home).
        /// </summary>
        public void GoTo(string subscene)
        {
            int target = Array.IndexOf(Subscenes, subscene);
            // When the game already stands in the target sub-scene, it first leaves for
            // Subscenes[0], or Subscenes[1] when the target is index 0, so that the next map click
            // is a real switch. An unknown name gives -1 and fails the final check.
            if (MainManager.Instance.CurActiveSubsceneId == target) Run("click BtnMap", "click MapNode" + (target == 0 ? Subscenes[1] : Subscenes[0]));
            Run("click BtnMap", "click MapNode" + subscene);
            Assert.Equal(target, MainManager.Instance.CurActiveSubsceneId);
        }

        /// <summary>Taps a world object as a player does: where it is off the screen, the camera is swiped toward it first.</summary>
        public void TapOn(string name)
        {
            // Six tries at most, so an object that never comes into view fails the test instead of
            // looping forever.
            for (int i = 0; i < 6; i++)
            {
                string said = Run("tap " + name);
                // Each drag sweeps 400 pixels sideways at height 1800; dragging rightward brings
                // what lies to the left into view.
                if (said.EndsWith("to the left")) Run("drag 300 1800 700 1800");
                else if (said.EndsWith("to the right")) Run("drag 700 1800 300 1800");
                else { Assert.Equal("", said); return; }
            }
            Assert.Fail(name + " stays off the screen");
        }

        /// <summary>A story event's state, as the game keeps it.</summary>
        public static int Event(int id) => SaveLoadRelated.GameSaveManager.Instance.InquireEventStatus(id);

        public string Run(params string[] commands) => string.Join("\n", commands.Select(Host.Run));
        public string Show() => Host.Show();
    }

    /// <summary>The server stand-in, run as its own program on this machine, with what it prints.</summary>
    public sealed class TestServer : IDisposable
    {
        readonly Process process;
        readonly List<string> lines = new List<string>();

        public TestServer(params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
            foreach (string a in args) info.ArgumentList.Add(a);
            process = Process.Start(info);
            // Output lines arrive on another thread, hence the lock; null Data marks the end of
            // the stream.
            process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            // The handler is attached before reading begins, so no early line is lost.
            process.BeginOutputReadLine();
            Assert.True(WaitFor("server listening"), "the server stand-in did not start");
        }

        public bool WaitFor(string text, int milliseconds = 10000)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                // All lines seen so far are searched, so text printed before the call still
                // counts.
                lock (lines) if (lines.Any(l => l.Contains(text))) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited; that case
            // is ignored.
            try { process.Kill(); process.WaitForExit(); } catch (InvalidOperationException) { }
        }
    }
}

namespace Game.Tests
{
    public static class Saves
    {
        /// <summary>A save file with the opening tutorial done (events 31 and 30 at 10), in the game's own format.</summary>
        public static void WriteOpeningDone(string dataPath, int coins = 500, Action<SaveLoadRelated.GameSaveData> edit = null)
        {
            var data = new SaveLoadRelated.GameSaveData();
            data.InitSaveData(400);
            data.eventStatusList[30] = 10;
            data.eventStatusList[31] = 10; // the yard intro before it
            data.playerCoin = coins;
            // first played earlier today (game day 0): no new game day (nor its daily blog) at the next start
            data.eventStatusList[10] = 0;
            data.lastActionTimes[TimeActionIdx.LastXdayUpdateTime] = DateTime.Now;
            // the NPC cards a game-written save holds: Tuanzi's one per sub-scene, then one per other NPC, none placed yet
            data.npcStateCardList = Enumerable.Range(0, 14).Select(i => i < 4 ? new DlgRelated.NpcStateCardV2(1, i) : new DlgRelated.NpcStateCardV2(i - 2, -1)).ToArray();
            edit?.Invoke(data);
            Directory.CreateDirectory(dataPath);
            File.WriteAllBytes(Path.Combine(dataPath, "savedGames.pd"),
                EncryptionRelated.EncryptionHelper.EncryptByteToByte(EncryptionRelated.EncryptionHelper.SerializeToByte(data), false));
        }
    }
}
