using System.Linq;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FishingTests : GameTest
{
    public FishingTests()
    {
        Server.State.Fishing.WaveInterval = 60000;
    }

    /// The player of the client, on the server.
    Player Me
    {
        get { return Server.State.Players[Global.Instance.UID]; }
    }

    GameControler Table
    {
        get { return The<GameControler>(); }
    }

    /// From the main page's fishing rooms, quick start: the table is shown with the player seated.
    void EnterTable()
    {
        EnterAsGuest();
        Do("key esc");
        Do("press OnClickFishing");
        Until(() => Global.Instance.TableConfig != null);
        Do("press QuicklyStart");
        Until(() => Table != null && Table.Me != null);
    }

    /// Logs in to the main page as an account with that cannon level and money.
    void EnterWith(int energy, long money)
    {
        lock (Server.State.Lock)
        {
            Player player = Server.State.Players[Server.State.CreateAccount("erin", "pw", "erin").uid];
            player.energy = energy;
            player.money = money;
        }
        Application.LoadLevel("Login");
        Until(() => The<LoginEx>() != null);
        Do("press ShowLoginDialog");
        Do("type NickName erin");
        Do("type Password pw");
        Do("press LogIn OnOKButtonClicked");
        Until(() => Global.Instance.PlayerInfo != null && Global.Instance.PlayerInfo.nickname == "erin" && Global.Instance.TableConfig != null);
    }

    /// An account of the server's sitting down at a table of the room, as another player would.
    int OtherPlayer(string name, int roomType)
    {
        lock (Server.State.Lock)
        {
            int uid = Server.State.CreateAccount(name, "pw", name).uid;
            TableRoutes.Enter(Server.Game, Server.State, uid, roomType, null);
            return uid;
        }
    }

    Fish SendFish(int type)
    {
        Server.Game.RunCommand("fish " + type);
        Fish fish = null;
        Until(() => (fish = FishFactory.Instance.FishPool.Values.FirstOrDefault(f => f.ActionConfig.ClientFishType == type && Mathf.Abs(f.transform.position.x) < 560)) != null);
        return fish;
    }

    static Text Gold(int board)
    {
        return GameObject.Find("InfoBoard" + board).GetComponent<InfoBoard>().GoldText;
    }

    [Fact]
    public void PickARoomOnTheCoverFlowEntersItsTable()
    {
        EnterAsGuest();
        Do("key esc");
        Do("press OnClickFishing");
        Until(() => The<CoverFlow>() != null);
        Do("down 640 360 CoverFlow");
        Do("up");
        Until(() => Table != null && Table.Me != null);
        Assert.Equal(1, Me.table.roomType);
        Assert.Equal("10000", Gold(0).text);
    }

    [Theory]
    [InlineData(0, 10000, 2, "炮台倍数达到4倍才能进入该场次")]
    [InlineData(6, 10000, 1, Word.CAN_NOT_ENTER_FRESHROOM)]
    [InlineData(10, 10000, 3, Word.CanNotEnterHeighRoom)]
    [InlineData(10, 100000, 3, null)]
    public void ARoomAsksForItsCannonLevelAndTheHighRoomForMoney(int energy, long money, int room, string refused)
    {
        EnterWith(energy, money);
        Do("press EnterRoom " + room);
        if (refused != null)
        {
            Assert.Equal(refused, Message());
            Assert.Null(Me.table);
            return;
        }
        Until(() => Table != null && Table.Me != null);
        Assert.Equal(room, Me.table.roomType);
    }

    [Fact]
    public void AtTheTableFishComeOthersSitAndLeaveAndTheSceneChanges()
    {
        Server.State.Fishing.WaveInterval = 300;
        Server.State.Fishing.SceneWaves = 3;
        OtherPlayer("alice", 1);
        EnterTable();
        Assert.Equal(1, Table.Me.ChairID);
        Assert.Equal("10000", Gold(1).text);

        int bob = OtherPlayer("bob", 1);
        Until(() => GameObject.Find("InfoBoard2") != null);
        lock (Server.State.Lock)
        {
            TableRoutes.Leave(Server.Game, Server.State, bob);
        }
        Until(() => GameObject.Find("InfoBoard2") == null && GameObject.Find("WaitingForJoin2") != null);

        Until(() => FishFactory.Instance.FishPool.Count > 0);
        Until(() => Table.IsChangingScene);
        Server.State.Fishing.SceneWaves = 1000;
        Until(() => Table.SceneManager.Back.sprite != null && Table.SceneManager.Back.sprite.name == "SceneSprites" + Me.table.scene);
    }

    [Fact]
    public void AFullRoomTurnsThePlayerBack()
    {
        Server.State.Fishing.TablesPerRoom = 1;
        foreach (string name in new[] { "a", "b", "c", "d" })
        {
            OtherPlayer(name, 1);
        }
        EnterAsGuest();
        Do("key esc");
        Until(() => Global.Instance.TableConfig != null);
        Do("press QuicklyStart");
        Until(() => Message() == Word.ROOM_IS_FULL);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => The<MainPageControler>() != null);
        Assert.Null(Me.table);
    }

    [Fact]
    public void FiringTakesTheMultipleAndACatchPaysTheFishWithItsDropAndWheel()
    {
        Server.State.Fishing.Luck = 1000;
        EnterTable();
        Fish fish = SendFish(6);
        Vector3 last = fish.transform.position;
        Until(() =>
        {
            Vector3 ahead = fish.transform.position + (fish.transform.position - last) / Time.deltaTime * 0.6f;
            last = fish.transform.position;
            Do(fish.IsDying ? "up" : string.Format("down {0} {1} EventListener", ahead.x + 640, ahead.y + 360));
            return The<FlyCoin>() != null;
        });
        Until(() => The<RotaryTable>() != null);
        Assert.Equal(1, Me.bag.Values.Sum());
        Assert.Equal(1, Table.PropButtons.Sum(p => p.Count));
        Until(() => Gold(0).text == (10000 - (long)Me.table.nextBullet + 100).ToString());
        Assert.Equal(Me.money.ToString(), Gold(0).text);
    }

    [Fact]
    public void ABossComingIsWarned()
    {
        EnterTable();
        SendFish(7);
        Until(() => The<DialogFactory>().DialogStack.Any(d => d != null && d.name == "BossCommingWarning"));
    }
}
