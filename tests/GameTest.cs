using System;
using System.IO;
using Rooster;
using UnityEngine;
using Xunit;

// The engine stand-in is one world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program afresh for each test as a user's first start does, with saved prefs of its
/// own, a fixed random seed and what the game prints caught.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        PlayerPrefs.Path = Path.GetTempFileName();
        Console.SetOut(output);
        UnityEngine.Random.InitState(7);
        Commands.Start();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(PlayerPrefs.Path);
        Singleton<RoosterCrossAdManager>.Instance.Game = null;
    }

    /// <summary>
    /// What was printed since the last call.
    /// </summary>
    protected string Printed()
    {
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Commands.Run(command);
        }
    }

    /// <summary>
    /// From the menu to the stage loaded with its first arrivals and the player's tank in place.
    /// </summary>
    protected static void PlayStage(int level)
    {
        Run("click Play", "wait 0.5", "click Level " + level, "wait 6.5");
    }
}
