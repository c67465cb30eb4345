using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game once per test run, as stubs/UnityPlayer.cs does: a fresh save folder, GameMain, then
/// the frame loop until the home screen is up. The data Init methods run only once, so every test
/// class shares this one game and each test starts and ends on the home screen.
/// </summary>
public class GameFixture
{
    public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "runner-tests-" + Guid.NewGuid().ToString("N"));

    public GameFixture()
    {
        System.Environment.SetEnvironmentVariable("RUNNER_DATA", DataDir);
        UnityEngine.Random.InitState(1);
        new GameObject("GameMain").AddComponent<GameMain>();
        EngineLoop.Frame();
        EngineLoop.Run(8);
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

[Collection("Game")]
public abstract class GameTest
{
    /// <summary>Runs console lines as a player types them and returns what the console printed.</summary>
    protected static string Do(params string[] lines) =>
        string.Join("\n", lines.Select(EngineLoop.Command).Where(s => s.Length > 0));

    protected static string Screen() => EngineLoop.Command("screen");

    /// <summary>Clicks a button by its screen path; fails the test when the console refuses.</summary>
    protected static void Click(string path, float thenWait = 0.5f)
    {
        string answer = EngineLoop.Command("click " + path);
        Assert.True(answer == "", answer);
        EngineLoop.Run(thenWait);
    }

    protected static void Wait(float seconds) => EngineLoop.Run(seconds);

    protected static bool Shows(string pathOrText) => Screen().Contains(pathOrText);

    /// <summary>True when the home screen's pass button is on screen.</summary>
    protected static bool AtHome() => Shows("UI/ViewHome/bottom/btn_enter_pass [button]");
}
