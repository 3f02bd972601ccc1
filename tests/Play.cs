using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Launches the example's scene and plays it as the program does.</summary>
static class Play
{
    public static GameManager Game => GameManager.instance;
    public static Player_Controller Ball => Player_Controller.instance;
    public static List<PiecePrefab> Pieces => TrackPool.instance.TrackPieces;

    /// <summary>Loads the scene and runs its first frame; afresh, without the saved PlayerPrefs.</summary>
    public static void Launch(bool afresh = true)
    {
        if (afresh) File.Delete(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs"));
        Scene.Load();
        Host.Frame();
    }

    /// <summary>Runs frames until the condition holds, at most the given number.</summary>
    public static bool Until(Func<bool> condition, int frames = 1200)
    {
        for (int k = 0; k < frames && !condition(); k++) Host.Frame();
        return condition();
    }

    /// <summary>What the ad stand-ins print while the action runs.</summary>
    public static string Ads(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}
