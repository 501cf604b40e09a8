using System;
using System.IO;
using StandInServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the server stand-in on free ports and drives the game from its first
/// scene with the player's own commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StandIn Server = new StandIn();

    static GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".json"));
    }

    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        Server.Start(0, 0);
        ConfigManager.GameConfig.ServerURL = "http://127.0.0.1:" + Server.HttpPort;
    }

    public void Dispose()
    {
        ServerProxy.Dispose();
        EngineLoop.Step();
        EngineLoop.Reset();
        Global.Instance.Dispose();
        SceneControler.PrePage = SceneControler.PageEnum.Null;
        SceneControler.CurrentPage = SceneControler.PageEnum.Null;
        Server.Dispose();
    }

    protected static void Do(string command)
    {
        Program.Run(command);
    }

    protected static void Until(Func<bool> condition)
    {
        Assert.True(EngineLoop.RunUntil(condition, 15), "timed out; the screen:\n" + Program.ScreenText());
    }

    /// The text of the newest message box, or null when none is up.
    protected static string Message()
    {
        var box = UnityEngine.Object.FindObjectOfType<MessageBox>();
        return box == null ? null : box.MessageText.text;
    }

    protected static T The<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// Starts the game on the login page and, once its version check is answered, enters the
    /// main page as a new guest; the main page opens the activities dialog on entering.
    protected void EnterAsGuest()
    {
        Global.Instance.IsOpen = false;
        Application.LoadLevel("Login");
        Until(() => The<LoginEx>() != null && Global.Instance.IsOpen);
        Do("press OnQuicklyStartButtonClicked");
        Until(() => The<MainPageControler>() != null && The<MainPageControler>().NickText.text.Length > 0 && The<NewActivity>() != null);
    }
}
