using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJson;
using StandInServer;
using UnityEngine;
using Xunit;

public class HallTests : GameTest
{
    public HallTests()
    {
        Global.Instance.ActivityConfigInfo = null;
        Global.Instance.loginAuth = false;
    }

    Player Me
    {
        get { return Server.State.Players[Global.Instance.UID]; }
    }

    MainPageControler Page
    {
        get { return The<MainPageControler>(); }
    }

    [Fact]
    public void HeaderShowsThePlayerAndIsRefreshedBackFromATable()
    {
        Server.State.LoginAuth = true;
        QuickStart("MobileLogin");
        Until(() => Page != null && Page.NickText.text == Me.nickname && Page.AvatarImage.sprite != null);
        Assert.Equal(Me.avatar, Page.AvatarImage.sprite.name);
        Assert.Equal(new[] { "10000", "100", "LV.1" }, new[] { Page.GoldText.text, Page.DiamonText.text, Page.LevelText.text });
        Assert.True(Page.FirstPayButton.activeSelf && Page.RealNameButton.activeSelf);
        Assert.False(Page.VIPFrame.activeSelf);

        SitAtATable();
        lock (Server.State.Lock)
        {
            Me.money = 23456;
            Me.level = 7;
            Me.vip_level = 3;
            Me.firstPay = false;
            Me.authPhone = true;
        }
        LeaveTable();
        Until(() => Page.GoldText.text == "23456");
        Assert.Equal(new[] { "LV.7", "3" }, new[] { Page.LevelText.text, Page.VIPText.text });
        Assert.True(Page.VIPFrame.activeSelf);
        Assert.False(Page.FirstPayButton.activeSelf || Page.RealNameButton.activeSelf);
        Assert.NotNull(The<NobelGift>());
    }

    [Fact]
    public void EnteringPromptsWhatThePlayerHasNotSeenSignedOrClaimed()
    {
        QuickStart();
        Until(() => The<Activity>() != null);
        Do("key esc");
        Until(() => The<WeeklySignIn>() != null && The<WeeklySignIn>().DayCountText.text == "0");
        Do("press WeeklySignIn OnClickSignInButton");
        Until(() => Page.GoldText.text == Me.money.ToString() && Me.money > 10000);
        Do("press WeeklySignIn Close");
        Until(() => The<NewActivity>() != null);
        Assert.True(Page.ActivityRedDot.activeSelf && Page.PreferentialRechargeButton.activeSelf);

        Server.Game.RunCommand("set " + Global.Instance.UID + " isAutoFire True");
        Server.Game.RunCommand("notice 停服 今晚十点停服维护");
        long money = Me.money;
        Relogin();
        Until(() => The<Activity>() != null);
        Do("key esc");
        Until(() => The<NewActivity>() != null);
        Assert.False(Page.ActivityRedDot.activeSelf);
        Do("key esc");
        Until(() => The<LevelUpReward>() != null);
        Do("press LevelUpReward OnGetButtonClicked");
        Until(() => Page.GoldText.text == (money + 20000).ToString());
        Assert.Equal(money + 20000, Me.money);

        Relogin();
        Until(() => The<NewActivity>() != null);
        Do("key esc");
        Run(1);
        Assert.Null(The<LevelUpReward>());
        Assert.Equal(money + 20000, Me.money);
    }

    [Fact]
    public void CarouselShowsTheCurrentActivitiesAndOpensTheOneShown()
    {
        EnterAsGuest();
        Back();
        var shown = Enumerable.Range(1, 7).Select(id => Server.State.HttpBase + "/images/activity_small_" + id).ToList();
        Until(() => Children(Page.CarouselControl.transform).Select(c => c.GetComponent<UnityEngine.UI.Image>().sprite?.name).SequenceEqual(shown));

        int index = Page.CarouselControl.CurrentIndex;
        Do("press OnActivityButtonClicked");
        Until(() => The<NewActivity>() != null && The<NewActivity>().ContentImage.sprite.name == Server.State.HttpBase + "/images/activity_big_" + (index + 1));
        Assert.Equal(index + 1, The<NewActivity>().SelectedItem.ItemData.ID);
    }

    [Fact]
    public void RankingIsByGoldWithThePlayersOwnPlace()
    {
        Rich("alice", 50000);
        EnterAsGuest();
        Back();
        Do("press ShowRankList");
        Until(() => The<RankList>() != null && The<RankList>().NameText.text == "alice");
        Assert.Equal("50000", The<RankList>().GoldText.text);
        Assert.Equal("2", The<RankList>().SelfRank.Number.text);
        Assert.Equal(new[] { "alice", Me.nickname }, Ranked());

        for (int i = 0; i < 20; i++)
        {
            Rich("rich" + i, 20000 + i);
        }
        Do("press RankList Close");
        Do("press ShowRankList");
        Until(() => The<RankList>() != null && The<RankList>().SelfRank.Number.text == "20+");
        Assert.Equal(20, Ranked().Count);

        Do("press RankList ShowRankReward");
        Assert.NotNull(The<CommonDialog>());
        Do("press RankReward Close");
        Until(() => The<RankList>() != null);
    }

    [Fact]
    public void LoudspeakerCostsDiamondsAndReachesEveryPlayer()
    {
        var bob = new Other(Server, "bob");
        EnterAsGuest();
        Back();
        Do("press OnLoudSpeakerButtonClick");
        Do("press LoudSpeakerSender OnSendButtonClick");
        Assert.Equal(Word.LoudSpeakerCanNotEmpty, Message());
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("type ContentInput 今晚捕鱼大赛");
        Do("press LoudSpeakerSender OnSendButtonClick");
        string message = Me.nickname + "：今晚捕鱼大赛";
        Until(() => The<LoudSpeaker>() != null && The<LoudSpeaker>().MessageText.text == message);
        Until(() => bob.Got("onWorldHornChat"));
        Assert.Equal("90", Page.DiamonText.text);
        Assert.Equal(90, Me.jewel);

        lock (Server.State.Lock)
        {
            Me.jewel = 5;
        }
        Do("press OnLoudSpeakerButtonClick");
        Do("type ContentInput 再来一条");
        Do("press LoudSpeakerSender OnSendButtonClick");
        Until(() => Message() == Word.TooPoorOnDiamond);
        Assert.Equal(5, Me.jewel);
    }

    [Theory]
    [InlineData(false, "抢到1000金币", 11000)]
    [InlineData(true, null, 10000)]
    public void RedPacketGoesToTheFirstGrabs(bool otherGrabsFirst, string grabbed, long money)
    {
        var bob = new Other(Server, "bob");
        EnterAsGuest();
        Server.Game.RunCommand("redpacket 1000 1");
        Until(() => The<RedPacket>() != null);
        if (otherGrabsFirst)
        {
            Assert.Equal(0, bob.Ask("redPackets.redPacketsHandler.onOpenRedPacket", new JsonObject { ["id"] = 1 }));
        }
        Do("press RedPacket OnClickRedPacket");
        Until(() => (grabbed == null ? The<RedPacket>().Failed : The<RedPacket>().Success).activeSelf);
        Assert.Equal(grabbed ?? "", The<RedPacket>().GoldText.text);
        Assert.Equal(money.ToString(), Page.GoldText.text);
        Assert.Equal(money, Me.money);
    }

    [Fact]
    public void HallNotificationsReachThePlayer()
    {
        lock (Server.State.Lock)
        {
            Server.State.BullBetTime = 2000;
            Server.State.BullRestTime = 300;
            Server.State.LotteryRound = 60000;
            Server.State.BullCards.AddRange(BullFightTests.Cards);
        }
        EnterAsGuest();
        lock (Server.State.Lock)
        {
            Me.money = 1000000;
        }
        Server.Game.RunCommand("warn 十分钟后停服");
        Until(() => The<GlobalTips>() != null && The<GlobalTips>().MessageText.text == "十分钟后停服");

        Do("press OnBullFightClicked");
        Until(() => The<BullFight>() != null && The<SelfSeat>().RoleInfo.uid == Me.uid && !The<BullFight>().Doors[0].IsFrozen);
        Do("press Self/Chip1 OnClick");
        Do("press Door1 OnDoorClicked");
        Until(() => Program.Find("Door1/SelfBetMoneyText").GetComponent<UnityEngine.UI.Text>().text != "0");
        long staked = Me.money;
        Do("key esc");
        Until(() => Message() == Word.BullFightLeaveWarning);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => Page != null && Me.money != staked && Page.GoldText.text == Me.money.ToString());

        Do("press OnLotteryClicked");
        Until(() => The<Lottery>() != null && The<Lottery>().CountDownText.text.Length > 0);
        Do("press Lottery OnBetButtonClicked 3");
        Until(() => Me.money < staked);
        long before = Me.money;
        Do("key esc");
        Until(() => Page != null);
        Server.Game.RunCommand("draw 3");
        Until(() => The<LotteryWinAnimation>() != null && The<LotteryWinAnimation>().ScoreText.text == Utility.ConvertNumber2String(Me.money - before));
    }

    [Fact]
    public void AnotherPlayersLotteryWinLeavesTheGold()
    {
        EnterAsGuest();
        Back();
        int other;
        lock (Server.State.Lock)
        {
            other = Server.State.CreateAccount("alice", "secret", "other").uid;
        }
        Server.Game.SessionOf(Me.uid).PushWorld("onPlayerColorReward", new JObject { ["uid"] = other, ["total"] = 100000, ["money"] = 110000 });
        Server.Game.RunCommand("warn 彩金已派发");
        Until(() => The<GlobalTips>() != null && The<GlobalTips>().MessageText.text == "彩金已派发");
        Assert.Equal("10000", Page.GoldText.text);
    }

    [Fact]
    public void WeeklySignInPaysOnceADayAndForDaysSignedInTheWeek()
    {
        Server.Game.RunCommand("date 2025-01-10");
        EnterAsGuest();
        Back();
        Sign("0");
        Until(() => Page.GoldText.text == "15000" && The<WeeklySignIn>().DayCountText.text == "1");
        Do("press WeeklySignIn OnClickSignInButton");
        Until(() => Message() == Word.IS_SIGNED_ALREADY);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Do("press WeeklySignIn OnConueSignInButtonClicked 3");
        Until(() => Message() == Word.YOU_CAN_NOT_DO_THIS_YET);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Server.Game.RunCommand("date 2025-01-11");
        Do("press WeeklySignIn Close");
        Sign("1");
        Until(() => Page.GoldText.text == "21000");
        Server.Game.RunCommand("date 2025-01-12");
        Do("press WeeklySignIn Close");
        Sign("2");
        Until(() => Page.GoldText.text == "28000" && Page.DiamonText.text == "110");
        Do("press WeeklySignIn OnConueSignInButtonClicked 3");
        Until(() => Page.GoldText.text == "33000" && The<WeeklySignIn>().ContinueRewardItems[0].AlreadyFlag.gameObject.activeSelf);
        Do("press WeeklySignIn OnConueSignInButtonClicked 3");
        Until(() => Message() == Word.IS_GET_SIGN_REWARD_ALREADY);
        Assert.Equal(33000, Me.money);
    }

    [Fact]
    public void ClaimingTheDaysRewardLeavesTodaysSignInOpen()
    {
        EnterAsGuest();
        Back();
        for (int day = 6; day <= 8; day++)
        {
            Server.Game.RunCommand("date 2025-01-0" + day);
            Sign((day - 6).ToString());
            Until(() => The<WeeklySignIn>().DayCountText.text == (day - 5).ToString());
            Do("press WeeklySignIn Close");
        }

        Server.Game.RunCommand("date 2025-01-09");
        Do("press OnSignInButtonClick");
        Until(() => The<WeeklySignIn>() != null && The<WeeklySignIn>().DayCountText.text == "3");
        Do("press WeeklySignIn OnConueSignInButtonClicked 3");
        Until(() => Page.GoldText.text == "21000");
        Assert.True(The<WeeklySignIn>().GetRewardButton.interactable);
        Do("press WeeklySignIn OnClickSignInButton");
        Until(() => Page.GoldText.text == "25000");
        Assert.False(The<WeeklySignIn>().GetRewardButton.interactable);
    }

    [Fact]
    public void LuckyWheelTurnsToTheServersPrizeOnceADay()
    {
        EnterAsGuest();
        Do("press DialogFactory Spwan SignIn");
        Transform wheel = DialogFactory.Instance.DialogStack.Peek();
        Do("press SignIn OnGoButtonClicked");
        Until(() => wheel.Find("Pointer").localEulerAngles.z > 0);
        Assert.True(Me.money > 10000);
        Do("press SignIn OnCloseButtonClicked");
        Assert.True(wheel.gameObject.activeSelf);

        long money = Me.money;
        Do("press DialogFactory Spwan SignIn");
        Transform again = DialogFactory.Instance.DialogStack.Peek();
        Do("press SignIn OnGoButtonClicked");
        Run(1);
        Assert.Equal(0, again.Find("Pointer").localEulerAngles.z);
        Assert.Equal(money, Me.money);
        Do("press SignIn OnCloseButtonClicked");
        Assert.False(again.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(1, SceneControler.PageEnum.GamePage)]
    [InlineData(3, SceneControler.PageEnum.BullFight)]
    [InlineData(4, SceneControler.PageEnum.Lottery)]
    [InlineData(5, SceneControler.PageEnum.WaterSlotMachine)]
    public void ActivityGoesWhereItsJumpLeads(int item, SceneControler.PageEnum page)
    {
        EnterAsGuest();
        lock (Server.State.Lock)
        {
            Me.vip_level = 1;
        }
        Listed();
        Do("press NewActivityItem(Clone)#" + item + " OnClick");
        Do("press NewActivity Go");
        Until(() => SceneControler.CurrentPage == page && (page != SceneControler.PageEnum.GamePage || Seated()));
    }

    [Theory]
    [InlineData(2, "Shop")]
    [InlineData(6, "PreferentialRecharge")]
    public void ActivityOpensTheDialogItJumpsTo(int item, string dialog)
    {
        EnterAsGuest();
        Listed();
        Do("press NewActivityItem(Clone)#" + item + " OnClick");
        Do("press NewActivity Go");
        Assert.Equal(dialog, DialogFactory.Instance.DialogStack.Peek().name);
        Assert.Null(The<NewActivity>());
    }

    [Fact]
    public void ActivityWithAPageOpensItsLink()
    {
        EnterAsGuest();
        Listed();
        Do("press NewActivityItem(Clone)#7 OnClick");
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            Do("press NewActivity Go");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Application.OpenURL " + Server.State.HttpBase + "/activity/7", log.ToString());
    }

    [Fact]
    public void ActivityMissingFromTheConfigurationHasNoLinkAndStillJumps()
    {
        Global.Instance.ActivityConfigInfo = new List<S_ActivityConfigItem>();
        EnterAsGuest();
        Until(() => Children(The<NewActivity>().Scroller.listItemContainer).Count() == 7);
        Do("press NewActivityItem(Clone)#7 OnClick");
        Assert.False(The<NewActivity>().GoButton.activeSelf);
        Do("press NewActivityItem(Clone)#1 OnClick");
        Do("press NewActivity Go");
        Until(() => SceneControler.CurrentPage == SceneControler.PageEnum.GamePage && Seated());
    }

    [Fact]
    public void NoticesShowTextOrTheirImage()
    {
        QuickStart();
        Until(() => The<Activity>() != null && The<Activity>().ContentText.text.Length > 0);
        Assert.Equal("欢迎来到捕鱼世界！每天签到都有金币领取。", The<Activity>().ContentText.text);
        Do("press NewActivityItem(Clone)#2 OnClick");
        Until(() => The<Activity>().ContentImage.sprite.name == Server.State.HttpBase + "/images/notice_2");
        Assert.Equal("", The<Activity>().ContentText.text);
    }

    /// Closes the top dialog with Back.
    static void Back()
    {
        Do("key esc");
        Until(() => DialogFactory.Instance.DialogStack.Count == 0);
    }

    /// Waits for the activities dialog's list and the carousel's configuration.
    void Listed()
    {
        Until(() => Children(The<NewActivity>().Scroller.listItemContainer).Count() == 7 && Children(Page.CarouselControl.transform).Count() == 7);
    }

    /// Opens the weekly sign-in and signs once it shows that many days signed.
    void Sign(string days)
    {
        Do("press OnSignInButtonClick");
        Until(() => The<WeeklySignIn>() != null && The<WeeklySignIn>().DayCountText.text == days);
        Do("press WeeklySignIn OnClickSignInButton");
    }

    /// Quits to the login page and enters again as the same guest.
    void Relogin()
    {
        Do("press Quite");
        Until(() => Message() == Word.QuiteConfirm);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => The<LoginEx>() != null);
        Do("press OnQuicklyStartButtonClicked");
    }

    static void Run(float seconds)
    {
        EngineLoop.RunUntil(() => false, seconds);
    }

    void Rich(string name, long money)
    {
        lock (Server.State.Lock)
        {
            Server.State.Players[Server.State.CreateAccount(name, "secret", "other").uid].money = money;
        }
    }

    static List<string> Ranked()
    {
        return Children(The<RankList>().ListBox.listItemContainer).Select(c => c.GetComponent<RankListItem>().NickName.text).ToList();
    }

    static IEnumerable<Transform> Children(Transform parent)
    {
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(c => c.gameObject.activeSelf);
    }
}
