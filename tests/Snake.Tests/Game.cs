// Test helper: boots the game through the host's own boot code in a data folder of its own and reads the screen.
using System;
using System.IO;
using System.Linq;
using SnakePlayer;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static StringWriter _log;

    /// <summary>Everything the game logged since the last boot.</summary>
    public static string Log { get { return _log.ToString(); } }

    public static string NewDataDir()
    {
        return Path.Combine(Path.GetTempPath(), "snake-tests", Guid.NewGuid().ToString("N"));
    }

    /// <summary>Boots on a data folder (a new one by default) and runs frames up to the home screen.</summary>
    public static string Boot(string dataDir = null, string assetsDir = null, RuntimePlatform platform = RuntimePlatform.LinuxPlayer, int frames = 150)
    {
        _log = new StringWriter();
        Console.SetOut(_log);
        var options = HostOptions.Parse(new string[0]);
        options.dataDir = dataDir ?? NewDataDir();
        if (assetsDir != null) options.assetsDir = assetsDir;
        options.platform = platform;
        options.seed = 7;
        Host.Boot(options);
        Host.Frames(frames);
        return options.dataDir;
    }

    /// <summary>Runs host commands, one a line.</summary>
    public static void Run(params string[] lines)
    {
        foreach (string line in lines) Host.Run(line);
    }

    public static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    public static string Text(string name)
    {
        GameObject go = GameObject.Find(name);
        Text text = go != null ? go.GetComponent<Text>() : null;
        return text != null ? text.text : null;
    }

    /// <summary>The log lines of a level ("Error", "Warning", ...).</summary>
    public static string[] LogLines(string level)
    {
        return Log.Split('\n').Where(l => l.StartsWith("[" + level + "]")).ToArray();
    }
}
