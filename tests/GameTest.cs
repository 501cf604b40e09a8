using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Pomelo.DotNetClient;
using SimpleJson;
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
        Global.Instance.loginAuth = false;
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

    /// Starts the game on that login page and, once its version check is answered, enters the
    /// main page as a new guest; the main page opens the activities dialog on entering.
    protected void EnterAsGuest(string scene = "Login")
    {
        QuickStart(scene);
        Until(() => The<MainPageControler>() != null && The<MainPageControler>().NickText.text.Length > 0 && Prompted());
    }

    /// Starts the game on that login page and, once its version check is answered, presses
    /// quick start.
    protected static void QuickStart(string scene = "Login")
    {
        Global.Instance.IsOpen = false;
        Application.LoadLevel(scene);
        Until(() => Global.Instance.IsOpen);
        Do("press OnQuicklyStartButtonClicked");
    }

    /// Whether the activities dialog, which the main page opens on entering, is up; the login
    /// prompts before it (the notices, the weekly sign-in) are closed with Back.
    protected static bool Prompted()
    {
        if (The<Activity>() != null || The<WeeklySignIn>() != null)
        {
            Do("key esc");
        }
        return The<NewActivity>() != null;
    }

    /// Opens the casino hub on the main page and presses a game's entry there (Lottery, BullFight, Dice or WaterSlot).
    protected static void EnterCasino(string game)
    {
        Do("press OnClickCasionoEntrance");
        Do("press CasinoEntrance On" + game + "Clicked");
    }

    /// Whether the fishing table is shown with the player seated at it.
    protected static bool Seated()
    {
        return The<GameControler>() != null && The<GameControler>().Me != null;
    }

    /// From the main page, quick start to a fishing table, where the player is seated.
    protected static void SitAtATable()
    {
        Until(() => Global.Instance.TableConfig != null);
        Do("press QuicklyStart");
        Until(Seated);
    }

    /// Leaves the fishing table for the main page: Back, and OK to the question.
    protected static void LeaveTable()
    {
        Do("key esc");
        Until(() => Message() == Word.QueryQuite);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => The<MainPageControler>() != null);
    }

    /// Picks the first good of the shop that is open and pays for it: PayWay opens in the factory
    /// given, and the billing stand-in answers unpaid.
    protected static void BuyUnpaid(Transform factory)
    {
        Until(() => The<Shop>() != null && The<Shop>().TradeItems.Count > 0);
        Do("press Good(Clone) OnClicked");
        Assert.Same(factory, The<PayWay>().transform.parent);
        Do("press PayWay OnClick 1");
        Until(() => Message() == Word.PayFailed);
    }

    /// Reads the picture code off the ImageAuthenCode dialog, as the player's eyes would, and answers it.
    protected void AnswerPictureCode(string dialog)
    {
        Do("press " + dialog + " OnClickgetPLCButton");
        Until(() => The<ImageAuthenCode>() != null);
        Do("type InputText " + string.Concat(The<ImageAuthenCode>().NumberImages.Select(i => i.sprite.name.Last())));
        Do("press ImageAuthenCode OnOKButtonClciked");
    }

    /// The code that the account service's SMS gateway sends to the phone on the picture code.
    protected string SmsCode(string dialog, string phone)
    {
        System.DateTime asked = System.DateTime.UtcNow;
        AnswerPictureCode(dialog);
        var sent = new System.Collections.Generic.KeyValuePair<string, System.DateTime>();
        Until(() =>
        {
            lock (Server.State.Lock)
            {
                return Server.State.SmsCodes.TryGetValue(phone, out sent) && sent.Value >= asked;
            }
        });
        return sent.Key;
    }

    /// Goes back from the main page to the login page: Back closes the dialog, then quits.
    protected static void LeaveToLogin()
    {
        Do("key esc");
        Until(() => DialogFactory.Instance.DialogStack.Count == 0);
        Do("key esc");
        Until(() => Message() == Word.QuiteConfirm);
        Do("press MessageBox(Clone) OnOKButtonClicked");
    }

    /// Another player; an online one is in the world on a connection of its own, and the
    /// commands of the world pushes it gets are kept.
    protected class Other
    {
        public readonly int Uid;
        readonly List<string> _pushes = new List<string>();
        readonly PomeloClient _client = new PomeloClient();

        public Other(StandIn server, string name, bool online = true)
        {
            lock (server.State.Lock)
            {
                Account account = server.State.CreateAccount(name, "secret", name);
                account.token = name;
                Uid = account.uid;
            }
            if (online)
            {
                var connected = new ManualResetEventSlim();
                _client.on("onWorldChat", json =>
                {
                    lock (_pushes)
                    {
                        _pushes.Add(json["command"].ToString());
                    }
                });
                _client.Connect("127.0.0.1", server.GamePort, ok => connected.Set());
                Assert.True(connected.Wait(5000));
                Ask("connector.entryHandler.enter", new JsonObject { ["uid"] = Uid, ["token"] = name });
            }
        }

        /// A request of this player; the answer's code.
        public int Ask(string route, JsonObject body)
        {
            var answered = new ManualResetEventSlim();
            JsonObject answer = null;
            _client.request(route, body, json =>
            {
                answer = json;
                answered.Set();
            });
            Assert.True(answered.Wait(5000));
            return answer.ContainsKey("code") ? Convert.ToInt32(answer["code"]) : 0;
        }

        public bool Got(string command)
        {
            lock (_pushes)
            {
                return _pushes.Contains(command);
            }
        }
    }
}
