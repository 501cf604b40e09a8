using System;
using System.Linq;
using SimpleJson;
using StandInServer;
using UnityEngine;
using Xunit;

public class PvpTests : GameTest
{
    public PvpTests()
    {
        Server.State.Fishing.WaveSize = 0;
        Server.State.Fishing.Luck = 1000;
    }

    Player Me
    {
        get { return Server.State.Players[Global.Instance.UID]; }
    }

    PVPGameControler Match
    {
        get { return The<PVPGameControler>(); }
    }

    /// The competition's first room.
    Newtonsoft.Json.Linq.JToken Room
    {
        get { return Server.State.Pvp.Rooms[0]; }
    }

    /// From the main page, the competition's rooms.
    void OpenRooms()
    {
        Do("press OnClickCompetitive");
        Until(() => The<Competitive>() != null);
    }

    /// Bob waits in the first room's queue; the player signs up there and the match starts.
    Other StartMatch()
    {
        var bob = new Other(Server, "bob");
        Assert.Equal(0, bob.Ask("connector.entryPvPTableHandler.enter", new JsonObject { ["level"] = 1 }));
        EnterAsGuest();
        Do("key esc");
        OpenRooms();
        Do("press Competitive OnEnterButtonClick");
        Until(() => Match != null && Match.Me != null);
        return bob;
    }

    /// Bob fires at a fish of that kind that the server sends, and hits it.
    void BobCatches(Other bob, int kind)
    {
        Server.Game.RunCommand("fish " + kind);
        Table table = Server.State.Players[bob.Uid].table;
        int fish = table.fishes.Last().id;
        Assert.Equal(0, bob.Ask("table.tableHandler.onTableChairFire", new JsonObject { ["Angle"] = 0, ["Time"] = 0, ["targetId"] = 0, ["bulletId"] = "1" }));
        Assert.Equal(0, bob.Ask("table.tableHandler.onBulletHitOnFish", new JsonObject { ["BulletId"] = table.nextBullet, ["TargetIds"] = "[" + fish + "]", ["BombIds"] = "[]" }));
    }

    [Fact]
    public void TheRoomsShowTheirFeeRewardsHoursAndCountAndAPickSignsUp()
    {
        EnterAsGuest();
        Do("key esc");
        OpenRooms();
        Competitive rooms = The<Competitive>();
        Assert.Equal("新手赛", rooms.EntranceNameText.text);
        Assert.Equal(new[] { "2", "1000", "1500", "400", "100", " 0:00-23:59" },
            new[] { rooms.PeopleAccountText, rooms.EntranceFeeText, rooms.FirstRewardText, rooms.SecondRewardText, rooms.ThirdRewardText, rooms.TimeText }.Select(t => t.text));
        Assert.True(rooms.Entrances[1].IsLocked && rooms.Entrances[2].IsLocked);
        Do("press Competitive OnEnterButtonClick");
        Until(() => The<SignUp>() != null && The<SignUp>().PeopleNumberText.text == "1");
        Assert.Equal("满2人即开赛", The<SignUp>().Detail.text);
        Assert.Equal(9000, Me.money);
    }

    [Theory]
    [InlineData("closed", Word.PVPCurrentTimeIsNotSuite)]
    [InlineData("poor", Word.TooPoorOnGold)]
    [InlineData("masked", Word.NOT_OPEN)]
    [InlineData("locked", Word.FA_CAN_NOT_ENTER_ROOM)]
    public void AClosedHourTooLittleMoneyTheMaskOrALockedRoomKeepThePlayerOut(string why, string message)
    {
        Server.State.AppMask = why == "masked" ? 1 : 0;
        if (why == "closed")
        {
            int hour = (DateTime.Now.Hour + 1) % 24;
            Room["openTime"] = Pvp.Hours(hour, 0, hour, 30);
        }
        Room["gold"] = why == "poor" ? 20000 : 1000;
        EnterAsGuest();
        Do("key esc");
        Do("press OnClickCompetitive");
        if (why != "masked")
        {
            Until(() => The<Competitive>() != null);
            Do("press Competitive OnRoomTypeSelectedChanged " + (why == "locked" ? 1 : 0));
            Do("press Competitive OnEnterButtonClick");
        }
        Until(() => Message() == message);
        Assert.Equal(10000, Me.money);
        Assert.All(Server.State.Pvp.Queues.Values, queue => Assert.Empty(queue));
    }

    [Fact]
    public void ARoomOpenInALaterOfItsHoursTakesThePlayerIn()
    {
        int hour = (DateTime.Now.Hour + 1) % 24;
        Room["openTime"] = new Newtonsoft.Json.Linq.JArray(Pvp.Hours(hour, 0, hour, 30)[0], Pvp.Hours(0, 0, 23, 59)[0]);
        EnterAsGuest();
        Do("key esc");
        OpenRooms();
        Do("press Competitive OnEnterButtonClick");
        Until(() => The<SignUp>() != null && The<SignUp>().PeopleNumberText.text == "1");
        Assert.Equal(9000, Me.money);
    }

    [Fact]
    public void TheQueueCountsWhoComesAndGoesAndCancellingGivesTheFeeBack()
    {
        Room["count"] = 3;
        EnterAsGuest();
        Do("key esc");
        OpenRooms();
        Do("press Competitive OnEnterButtonClick");
        Until(() => The<SignUp>() != null && The<SignUp>().PeopleNumberText.text == "1");
        var bob = new Other(Server, "bob");
        bob.Ask("connector.entryPvPTableHandler.enter", new JsonObject { ["level"] = 1 });
        Until(() => The<SignUp>().PeopleNumberText.text == "2");
        Assert.Equal(9000, Server.State.Players[bob.Uid].money);
        bob.Ask("table.tableHandler.onLeaveTable", new JsonObject());
        Until(() => The<SignUp>().PeopleNumberText.text == "1");
        Assert.Equal(10000, Server.State.Players[bob.Uid].money);

        Do("press SignUp OnCloseButtonClick");
        Until(() => The<MainPageControler>() != null && Server.State.Pvp.Queues[1].Count == 0);
        Assert.Equal(10000, Me.money);
    }

    [Fact]
    public void AMatchCountsBulletsScoresCatchesRanksLiveAndRaisesTheCannon()
    {
        Room["bulletCount"] = 1;
        Server.State.Pvp.UpgradeScore = 1;
        StartMatch();
        Until(() => Match.LeftTime.text.Length > 0);
        Assert.Matches("^0[01]:[0-5][0-9]$", Match.LeftTime.text);
        Assert.Equal("1", Match.RightBulletCount.BulletCount);

        Server.Game.RunCommand("fish 4");
        Fish fish = null;
        Until(() => (fish = FishFactory.Instance.FishPool.Values.FirstOrDefault(f => Mathf.Abs(f.transform.position.x) < 500 && Mathf.Abs(f.transform.position.y) < 250)) != null);
        Do("press Frozen OnClicked");
        Until(() => (fish.FishStatus & Fish.FishStatusEnum.Forzen) != 0);
        Do("press Bomb OnClicked");
        Do("down " + (fish.transform.position.x + 640) + " " + (fish.transform.position.y + 360) + " EventListener");
        Until(() => fish.IsDying);
        Do("up");
        Until(() => Match.Me.Score == 20 && Match.RankControl.RankItems[0].ScoreText.text == "20");
        Assert.Equal("20", GameObject.Find("InfoBoard1").GetComponent<InfoBoard>().GoldText.text);
        Until(() => DialogFactory.Instance.DialogStack.Any(d => d != null && d.name == "CannonUpgrate") && Match.Me.LevelText.text == "20");

        Do("down 640 600 EventListener");
        Until(() => Match.RightBulletCount.BulletCount == "0" && The<DialogFactory>().DialogStack.Any(d => d != null && d.name == "WaitPVPCompleted"));
        Assert.Equal(9000, Me.money);

        // The finger stays down past the last bullet for longer than the network watchdog's ten
        // checks: the refused shots wait for nothing, so the player stays at the table to the end.
        float held = Time.time + 13;
        Until(() => Time.time > held);
        Assert.True(ServerProxy.IsServerAvailiable && Match != null && GameControler.Instance.IsHeighNetWorkQuality);
        Do("up");
        ((PvpSeat)TableRoutes.SeatOf(Server.State, Me.uid)).match.end = PlayerRoutes.Now();
        Until(() => The<PVPBalance>() != null);
    }

    [Fact]
    public void TheEndRanksByScorePaysTheRoomsRewardsAndShowsThemOnTheMainPage()
    {
        Room["timer"] = 3000;
        Other bob = StartMatch();
        BobCatches(bob, 3);
        Until(() => The<PVPBalance>() != null);
        PVPBalance balance = The<PVPBalance>();
        Assert.Equal("2", balance.RankText.text);
        Assert.Equal(new[] { "bob 10 1500", "游客" + Me.uid + " 0 400" }, balance.RankItems.Take(2).Select(i => i.NickNameText.text + " " + i.ScoreText.text + " " + i.RewardText.text));
        Assert.Equal(10500, Server.State.Players[bob.Uid].money);
        Assert.Equal(9400, Me.money);

        Do("press PVPBalance OnCloseButtonClicked");
        Until(() => The<PVPRewardGoldFly>() != null && The<MainPageControler>().GoldText.text == "9400");
        Assert.Equal("X400", The<PVPRewardGoldFly>().RewardText.text);
    }

    [Fact]
    public void APlayerWhoLeavesAMatchMayNotFishAndTheRoomsTakeHimBack()
    {
        StartMatch();
        Table table = Me.table;
        Do("key esc");
        Until(() => Message() == Word.QueryQuite);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => The<MainPageControler>() != null && Global.Instance.TableConfig != null);
        Do("press QuicklyStart");
        Until(() => Message() == Word.YOU_ARE_ON_PVP_LOCK_STATUS);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => The<MainPageControler>() != null && ServerProxy.IsServerAvailiable);

        Do("press OnClickCompetitive");
        Until(() => Match != null && Match.Me != null);
        Assert.Same(table, Me.table);
        Assert.Equal("100", Match.RightBulletCount.BulletCount);
    }
}
