// Test helpers: a fresh game per test (engine, statics, PlayerPrefs, a copy of Assets/), and the Player's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestKit
{
    /// <summary>The repository root (the folder holding README.md and Assets/).</summary>
    public static readonly string RepoRoot = FindRepoRoot();

    /// <summary>This test's project root: a copy of the repo's Assets/ (the current directory while the test runs).</summary>
    public static string Root { get; private set; }

    static StringWriter sLog;

    static string FindRepoRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (dir != null && !(File.Exists(Path.Combine(dir, "README.md")) && Directory.Exists(Path.Combine(dir, "Assets"))))
        {
            dir = Path.GetDirectoryName(dir);
        }
        return dir;
    }

    /// <summary>A fresh run of the Player in the given scene, as if started for the first time on a clean clone.</summary>
    public static void Boot(string scene)
    {
        EngineHost.Reset();
        ResetStatics();
        Application.systemLanguage = SystemLanguage.English;

        if (Root != null)
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
        Root = Path.Combine(Path.GetTempPath(), "puzzle-tests", Guid.NewGuid().ToString("N"));
        CopyAssets(Path.Combine(RepoRoot, "Assets"), Path.Combine(Root, "Assets"));
        Directory.CreateDirectory(Path.Combine(Root, "Assets", "MapEditor", "HashLibrary"));
        Environment.CurrentDirectory = Root;
        EngineHost.ProjectRoot = Root;
        EngineHost.PrefsPath = Path.Combine(Root, "PlayerPrefs.txt");

        sLog = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(sLog));
        Player.Host.Boot(scene);
    }

    /// <summary>A new run of the Player on the same project and PlayerPrefs (the old run quits first, saving its prefs).</summary>
    public static void Restart(string scene)
    {
        EngineHost.Quit();
        EngineHost.Reset();
        ResetStatics();
        PlayerPrefsReload();
        Player.Host.Boot(scene);
    }

    /// <summary>Makes PlayerPrefs read its file again, as a new process would.</summary>
    static void PlayerPrefsReload()
    {
        string path = EngineHost.PrefsPath;
        EngineHost.PrefsPath = path + ".other";
        PlayerPrefs.HasKey("");
        EngineHost.PrefsPath = path;
    }

    /// <summary>Only the tracked assets (no previews, no hash library), as on a clean clone.</summary>
    static void CopyAssets(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string rel = Path.GetRelativePath(from, file);
            if (rel.StartsWith(Path.Combine("Resources", "LevelPreviews")) || rel.StartsWith(Path.Combine("MapEditor", "HashLibrary")))
            {
                continue;
            }
            string dest = Path.Combine(to, rel);
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(file, dest);
        }
    }

    /// <summary>The first value of every static field of the game and plugin stand-ins, taken before any test runs.</summary>
    static readonly List<(FieldInfo field, object value)> sFirstValues = new List<(FieldInfo, object)>();

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void TakeFirstValues()
    {
        const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (Assembly assembly in new[] { typeof(GameLogic).Assembly, typeof(iTween).Assembly })
        {
            // BoardHashLibrary's table is read by the map editor's pool threads, which may outlive a test; MapEditor loads it anew.
            foreach (Type type in assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains('<') && t != typeof(BoardHashLibrary)))
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo f in type.GetFields(all).Where(f => !f.IsLiteral && !f.IsInitOnly))
                {
                    sFirstValues.Add((f, f.GetValue(null)));
                }
            }
        }
    }

    /// <summary>
    /// Statics back to their first values (a type's cctor cannot run twice): values, strings, arrays and delegates
    /// as they were, other objects (the collections and data managers made by field initializers) made anew.
    /// </summary>
    static void ResetStatics()
    {
        foreach (var (field, value) in sFirstValues)
        {
            bool keep = value == null || value is ValueType || value is string || value is Array || value is Delegate;
            field.SetValue(null, keep ? value : Activator.CreateInstance(value.GetType(), true));
        }
    }

    /// <summary>Runs Player commands as the Player does, but `wait` steps its frames without real-time pacing; returns what they printed.</summary>
    public static string Run(params string[] commands)
    {
        int start = sLog.GetStringBuilder().Length;
        foreach (string line in commands)
        {
            string[] parts = line.Trim().Split(' ', 2);
            if (parts[0] == "wait")
            {
                Console.WriteLine("> " + line);
                EngineHost.Run(float.Parse(parts[1], CultureInfo.InvariantCulture), false);
            }
            else
            {
                Player.Commands.Execute(line);
            }
        }
        lock (sLog)
        {
            return sLog.ToString().Substring(start);
        }
    }

    /// <summary>Everything printed since Boot.</summary>
    public static string Output
    {
        get { lock (sLog) { return sLog.ToString(); } }
    }

    /// <summary>Steps frames paced in real time (worker threads keep up) until the condition holds; false after maxSeconds.</summary>
    public static bool WaitUntil(Func<bool> condition, float maxSeconds = 30)
    {
        DateTime end = DateTime.Now.AddSeconds(maxSeconds);
        while (!condition())
        {
            if (DateTime.Now > end)
            {
                return false;
            }
            EngineHost.Step();
            Thread.Sleep((int)(EngineHost.FrameTime * 1000));
        }
        return true;
    }

    /// <summary>Steps frames (game time, no pacing) until the condition holds; false after maxSeconds of game time.</summary>
    public static bool StepUntil(Func<bool> condition, float maxSeconds = 10)
    {
        for (float t = 0; !condition(); t += EngineHost.FrameTime)
        {
            if (t > maxSeconds)
            {
                return false;
            }
            EngineHost.Step();
        }
        return true;
    }

    /// <summary>The game's start: logo, daily award claimed, privacy accepted; then in the Menu scene.</summary>
    public static void BootToMenu()
    {
        Boot("Start");
        Run("wait 4", "tap ClaimBtn", "wait 3", "tap PrivacyAcceptBtn");
    }

    /// <summary>The active object whose path is NAME or ends with "/NAME" (as `tap` finds it); null when none.</summary>
    public static GameObject Find(string name)
    {
        return Player.Commands.FindActive(name);
    }

    public static bool IsActive(string name)
    {
        return Find(name) != null;
    }

    /// <summary>The text of the active Text named NAME (path or path end); null when none.</summary>
    public static string Text(string name)
    {
        GameObject go = Find(name);
        Text t = go != null ? go.GetComponent<Text>() : null;
        return t != null ? t.text : null;
    }

    /// <summary>The live board (the game's, else the map editor's).</summary>
    public static Board Board
    {
        get { return Player.Commands.CurrentBoard(); }
    }

    /// <summary>The block id in a cell of the live board (0 = empty).</summary>
    public static int Cell(int row, int col)
    {
        return Board.mBoardData.GetCell((byte)row, (byte)col).mBlockID;
    }

    /// <summary>Plays the live board's stored solution as drags; returns what they printed.</summary>
    public static string PlayStoredMoves()
    {
        string output = "";
        foreach (var move in Board.mBoardData.mBoardMoves.mBlockMoveDataList)
        {
            var cell = Board.mBoardData.mBlockDic[move.mBlockID].Cells[0];
            int dr = move.mMoveDir == GlobalDefine.EMoveDir.Down ? move.mStep : move.mMoveDir == GlobalDefine.EMoveDir.Up ? -move.mStep : 0;
            int dc = move.mMoveDir == GlobalDefine.EMoveDir.Right ? move.mStep : move.mMoveDir == GlobalDefine.EMoveDir.Left ? -move.mStep : 0;
            output += Run("drag " + cell.mRow + " " + cell.mCol + " " + (cell.mRow + dr) + " " + (cell.mCol + dc));
        }
        return output;
    }

    public static string SceneName
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
    }

    /// <summary>A file under this test's project root.</summary>
    public static string PathOf(string relative)
    {
        return Path.Combine(Root, relative);
    }
}
