using System.Linq;
using StandInServer;
using UnityEngine;
using Xunit;

public class BullFightTests : GameTest
{
    /// A deal: the banker has 牛5; door 1 牛8 wins twice, doors 2 and 3 have no bull and lose, door 4 牛牛 wins three times.
    internal static readonly int[] Cards = { 13, 25, 23, 2, 3, 10, 11, 12, 16, 5, 1, 14, 15, 28, 4, 27, 40, 41, 17, 29, 36, 24, 37, 26, 39 };

    public BullFightTests()
    {
        Server.State.BullBetTime = 2000;
        Server.State.BullRestTime = 300;
    }

    int Uid
    {
        get { return Global.Instance.UID; }
    }

    long Money(int uid)
    {
        lock (Server.State.Lock)
        {
            return Server.State.Players[uid].money;
        }
    }

    void SetPlayer(int uid, long money, int vip = 0, int level = 1)
    {
        lock (Server.State.Lock)
        {
            Player p = Server.State.Players[uid];
            p.money = money;
            p.vip_level = vip;
            p.level = level;
        }
    }

    /// Another player in the room, whose doings are the server's "bull" command.
    int Bob(string name = "bob", long money = 50000)
    {
        int uid;
        lock (Server.State.Lock)
        {
            uid = Server.State.CreateAccount(name, "pw", "other").uid;
        }
        SetPlayer(uid, money);
        Bull(uid, "enter");
        return uid;
    }

    void Bull(int uid, string route, string json = "")
    {
        Assert.True(Server.Game.RunCommand("bull " + uid + " " + route + " " + json));
    }

    static bool Shown(string text)
    {
        return Program.ScreenText().Contains("\"" + text + "\"");
    }

    static string TextOf(string path)
    {
        return Program.Find(path).GetComponent<UnityEngine.UI.Text>().text;
    }

    /// Logs in as a player with that money and VIP level (a new guest when no money is given),
    /// then goes from the main page through the casino into the room, once it has answered.
    void EnterRoom(long money = 0, int vip = 0)
    {
        if (money == 0)
        {
            EnterAsGuest();
        }
        else
        {
            lock (Server.State.Lock)
            {
                SetPlayer(Server.State.CreateAccount("me", "pw", "other").uid, money, vip);
            }
            Global.Instance.IsOpen = false;
            Application.LoadLevel("Login");
            Until(() => The<LoginEx>() != null && Global.Instance.IsOpen);
            Do("press ShowLoginDialog");
            Do("type NickName me");
            Do("type Password pw");
            Do("press LogIn OnOKButtonClicked");
            Until(() => The<MainPageControler>() != null && The<MainPageControler>().NickText.text == "me");
        }
        EnterCasino("BullFight");
        Until(() => The<BullFight>() != null && The<SelfSeat>().RoleInfo.uid == Uid);
    }

    void UntilBetting()
    {
        Until(() => !The<BullFight>().Doors[0].IsFrozen);
    }

    void UntilBalance()
    {
        Until(() => The<BullFight>().Doors[0].IsFrozen);
    }

    /// The betting of a round that starts now, dealt from the given cards.
    void UntilNewRound(int[] cards = null)
    {
        UntilBalance();
        UntilBetting();
        lock (Server.State.Lock)
        {
            Server.State.BullCards.AddRange(cards ?? new int[0]);
        }
    }

    [Fact]
    public void CasinoHubGatesTheGamesAndEntersTheOpenOne()
    {
        Server.State.CasinoVip = 1;
        EnterAsGuest();
        Assert.Equal(1, Global.Instance.CasinoVIPLimit);
        Do("press OnClickCasionoEntrance");
        Until(() => The<CasinoEntrance>().LockText[0].text == "VIP1开放");
        Assert.Equal("VIP1开放", The<CasinoEntrance>().LockText[3].text);

        Do("press CasinoEntrance OnLotteryClicked");
        Until(() => The<VIPQuickPay>() != null);
        Assert.Null(The<CasinoEntrance>());
        Do("press VIPQuickPay Close");
        Assert.NotNull(The<CasinoEntrance>());

        Do("press CasinoEntrance OnBullFightClicked");
        Until(() => The<BullFight>() != null);
        Assert.Equal(SceneControler.PageEnum.BullFight, SceneControler.CurrentPage);
    }

    [Theory]
    [InlineData("OnLotteryClicked", SceneControler.PageEnum.Lottery)]
    [InlineData("OnClickDice", SceneControler.PageEnum.Dice)]
    [InlineData("OnClickWaterSlotMachine", SceneControler.PageEnum.WaterSlotMachine)]
    public void MainPageButtonsLoadTheOpenGamesScenes(string button, SceneControler.PageEnum page)
    {
        EnterAsGuest();
        SetPlayer(Uid, 10000, 1);
        Do("press " + button);
        Until(() => SceneControler.CurrentPage == page);
    }

    [Fact]
    public void AClosedGameIsRefused()
    {
        EnterAsGuest();
        lock (Server.State.Lock)
        {
            Server.State.Players[Uid].miniMask = 11;
        }
        Do("press OnClickDice");
        Until(() => Message() == Word.FunctionInValide);
        Assert.Equal(SceneControler.PageEnum.MainPage, SceneControler.CurrentPage);
    }

    [Fact]
    public void EnteringShowsTheSeatsTheBankerAndTheTimer()
    {
        int bob = Bob();
        Bull(bob, "onPlayerSeatRole", "{\"chairId\":3}");
        EnterRoom();

        Assert.Equal("bob", TextOf("Seat3/NickNameText"));
        Assert.Equal("5万", TextOf("Seat3/GoldText"));
        Assert.Equal(Word.SystemBanker, The<Master>().NickNameText.text);
        Assert.Equal("1万", TextOf("Self/GoldText"));
        Until(() => The<BullFight>().StateMessage.text.StartsWith("请下注"));
    }

    [Fact]
    public void ABetTakesTheChipAndRaisesTheDoor()
    {
        int bob = Bob();
        Bull(bob, "onPlayerSeatRole", "{\"chairId\":2}");
        EnterRoom(1001000);
        UntilNewRound();

        Do("press Self/Chip1 OnClick");
        Do("press Door2 OnDoorClicked");
        Until(() => TextOf("Door2/SelfBetMoneyText") == "1000");
        Assert.Equal(1000000, Money(Uid));
        Bull(bob, "onPlayerBullMulti", "{\"multi\":10000,\"type\":1}");
        Until(() => TextOf("Door2/TotleBetMoneyText") == "1.1万");

        Do("press Self/Chip5 OnClick");
        Do("press Door2 OnDoorClicked");
        Until(() => The<VIPQuickPay>() != null);
        Do("press VIPQuickPay Close");
        SetPlayer(Uid, 500);
        Do("press Self/Chip1 OnClick");
        Do("press Door2 OnDoorClicked");
        Until(() => The<GoldQuickPay>() != null);
        Assert.Equal(500, Money(Uid));
    }

    [Fact]
    public void TopUpFromTheRoomBuysInTheRoomsShop()
    {
        EnterRoom(1000000);
        UntilBetting();
        Do("press Self/Chip5 OnClick");
        Do("press Door1 OnDoorClicked");
        Until(() => The<VIPQuickPay>() != null);
        Do("press VIPQuickPay OnVIPPayButtonClicked");
        Assert.Null(The<VIPQuickPay>());
        Assert.Equal(BullFightFactory.Instance.transform, The<Shop>().transform.parent);
        BuyUnpaid(BullFightFactory.Instance.transform);
        Assert.Equal(1000000, Money(Uid));
    }

    [Fact]
    public void ARoundDealsOpensTheCardsAndPays()
    {
        EnterRoom();
        UntilBetting();
        lock (Server.State.Lock)
        {
            Server.State.BullCards.AddRange(Cards);
            Server.State.BullRestTime = 15000;
        }
        Do("press Self/Chip1 OnClick");
        Do("press Door1 OnDoorClicked");
        Do("press Door2 OnDoorClicked");

        Until(() => TextOf("Door2/BalanceMoneyText") == "-1000");
        Assert.Equal("+2000", TextOf("Door1/BalanceMoneyText"));
        Assert.Equal("card_10", Program.Find("Door1/Cards/CardImages0").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("Niu_8", Program.Find("Door1/Cards/CardNumImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal(11000, Money(Uid));
        Until(() => TextOf("Self/GoldText") == "1.1万");
    }

    [Theory]
    [InlineData(4000, 2, "金币达到5000才能坐下")]
    [InlineData(10000, 6, "VIP1才能坐下")]
    [InlineData(10000, 8, "本局下注达到1000才能坐下")]
    public void SeatsAskForMoneyVipOrABet(long money, int chair, string refusal)
    {
        EnterRoom(money);
        Do("press Seat" + chair + " OnClick");
        Until(() => Shown(refusal));
        Assert.False(The<BullFight>().SeatPlayers[chair].HasBeenTaken);
    }

    [Fact]
    public void EverySeatWinningOnADoorGetsItsCoins()
    {
        int bob = Bob();
        int carol = Bob("carol");
        Bull(bob, "onPlayerSeatRole", "{\"chairId\":2}");
        Bull(carol, "onPlayerSeatRole", "{\"chairId\":3}");
        EnterRoom();
        // the seats where the room's art places them
        Vector3[] seats = { new Vector3(-300, 200, 0), new Vector3(300, 200, 0) };
        Program.Find("Seat2").transform.position = seats[0];
        Program.Find("Seat3").transform.position = seats[1];
        UntilNewRound(Cards);
        lock (Server.State.Lock)
        {
            Server.State.BullRestTime = 15000;
        }
        Bull(bob, "onPlayerBullMulti", "{\"multi\":10000,\"type\":0}");
        Bull(carol, "onPlayerBullMulti", "{\"multi\":10000,\"type\":0}");
        Until(() => The<PopupNumber>() != null);
        Transform coins = BullFightFactory.Instance.CoinPool.transform;
        foreach (Vector3 seat in seats)
        {
            Assert.Contains(Enumerable.Range(0, coins.childCount), i => Vector3.Distance(coins.GetChild(i).position, seat) < 1);
        }
    }

    [Fact]
    public void TakeASeatAskAnotherToBeAFriendAndStandUp()
    {
        int bob = Bob();
        Bull(bob, "onPlayerSeatRole", "{\"chairId\":4}");
        EnterRoom();
        Do("press Seat3 OnClick");
        Until(() => TextOf("Seat3/NickNameText") == Global.Instance.PlayerInfo.nickname);

        Do("press Seat4 OnClick");
        Until(() => The<BullFightPlayerDetail>() != null);
        Assert.Equal("UID:" + bob, The<BullFightPlayerDetail>().UIDText.text);
        Do("press BullFightPlayerDetail OnAddFriendButtonClicked");
        Until(() => Message() == Word.AddFriendSuccess);
        Assert.Equal(0, Server.State.Socials.Single(s => s.from == Uid && s.to == bob).type);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Assert.Null(The<BullFightPlayerDetail>());

        Do("press Seat3 OnClick");
        Until(() => !The<BullFight>().SeatPlayers[3].HasBeenTaken);
    }

    [Fact]
    public void TheNextBankerComesFromTheQueue()
    {
        EnterRoom();
        Do("press BullFight OnBankerButtonClicked");
        Until(() => The<BankerQueue>() != null);
        Do("press BankerQueue OnSliderValueChanged 0.2");
        Do("press BankerQueue On2BeBankerButtonClicked");
        Until(() => Message() == Word.Not_enough_money_2Banker);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("press BankerQueue OnSliderValueChanged 1");
        Do("press BankerQueue On2BeBankerButtonClicked");
        Until(() => The<BankerQueue>() == null);
        Until(() => The<BullFight>().IsSelfMaster);
        Assert.Equal(Global.Instance.PlayerInfo.nickname, The<Master>().NickNameText.text);

        UntilBetting();
        Do("press BullFight OnBankerButtonClicked");
        Until(() => The<BankerQueue>() != null);
        Do("press BankerQueue LeaveBanker");
        Until(() => Message() == Word.BULL_BANKER_NOW_CAN_NOT_LEAVE);
    }

    [Fact]
    public void FollowTheBankerOnce()
    {
        int bob = Bob();
        Bull(bob, "onPlayerQueueBanker", "{\"money\":40000}");
        EnterRoom();
        UntilNewRound();
        Assert.Equal("bob", The<Master>().NickNameText.text);

        Do("press BullFight OnFellowBankerButtonClicked");
        Until(() => Money(Uid) == 5000);
        Until(() => The<Master>().BankerFellowers[0].sprite.name.EndsWith("/avatar/default/1"));
        Do("press BullFight OnFellowBankerButtonClicked");
        Until(() => Message() == Word.FA_FOLLOW_BANKER_ALREADY);
    }

    [Fact]
    public void TheRoundsWinnerBecomesAHero()
    {
        int bob = Bob();
        EnterRoom();
        UntilNewRound(Cards);
        Bull(bob, "onPlayerBullMulti", "{\"multi\":10000,\"type\":0}");
        Until(() => TextOf("Seat1/NickNameText") == "bob");
        Assert.Equal("bob", TextOf("Seat5/NickNameText"));

        Do("press Seat1 OnClick");
        Until(() => The<BullFightSpecialPlayerDetail>() != null);
        Assert.Equal("1局", The<BullFightSpecialPlayerDetail>().RecentWin.text);
        Assert.Equal("2万", The<BullFightSpecialPlayerDetail>().TodayWinMoney.text);
        Do("press SpecialPlayerDetail OnCloseButtonClicked");
        Assert.Null(The<BullFightSpecialPlayerDetail>());
    }

    [Fact]
    public void PlayersWithoutASeatAreListed()
    {
        Bull(Bob(), "onPlayerSeatRole", "{\"chairId\":2}");
        Bob("carol");
        EnterRoom();
        Do("press BullFight OnClickStandUser");
        Until(() => The<NoSeatPlayers>() != null);
        Assert.Equal("无座玩家（2人）", The<NoSeatPlayers>().AcountText.text);
        Transform list = The<NoSeatPlayers>().ListBox.listItemContainer;
        var names = Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<BankListItem>().NickNameText.text);
        Assert.Equal(new[] { "carol", Global.Instance.PlayerInfo.nickname }, names.OrderBy(n => n.Length));
    }

    [Fact]
    public void TheTrendShowsTheDoorsLastResults()
    {
        EnterRoom();
        UntilNewRound(Cards);
        UntilBalance();
        Do("press BullFight OnTrendButtonClicked");
        Until(() => The<BullFightTrend>() != null);
        string[] last = Enumerable.Range(1, 4).Select(door => Program.Find("Grid/" + door + "_9").GetComponent<UnityEngine.UI.Image>().sprite.name).ToArray();
        Assert.Equal(new[] { "WinSprite", "LoseSprite", "LoseSprite", "WinSprite" }, last);
        Assert.Equal("TransParentSprite", Program.Find("Grid/1_8").GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    [Fact]
    public void TheRankingHasTwoTabs()
    {
        Bob();
        EnterRoom();
        Do("press BullFight OnRankButtonClicked");
        Until(() => Shown("您未上榜"));

        UntilNewRound(Cards);
        Do("press Self/Chip1 OnClick");
        Do("press Door1 OnDoorClicked");
        UntilBalance();
        Do("press BullFightRank OnRankTabClicked 1");
        Until(() => Shown("您排名第1"));
        Do("press BullFightRank OnRankTabClicked 0");
        Until(() => Shown("您排名第2") && Shown("bob"));
    }

    [Fact]
    public void ChatAsksForALevelAndPatience()
    {
        EnterRoom();
        Do("press BullFight OnTalkButtonClicked");
        Do("type MessageInput 你好");
        Do("press BullFightChat OnSendButtonClicked");
        Until(() => Shown(Word.LEVEL_TOO_LOW_TO_TALK));

        SetPlayer(Uid, 10000, 0, 2);
        Do("press BullFight OnTalkButtonClicked");
        Do("type MessageInput 你好");
        Do("press BullFightChat OnSendButtonClicked");
        Until(() => The<BullFightChatPopup>() != null && The<BullFightChatPopup>().MessageText.text == "你好");
        Do("press BullFight OnTalkButtonClicked");
        Do("type MessageInput 再见");
        Do("press BullFightChat OnSendButtonClicked");
        Until(() => Shown(Word.PleaseTalkLater));
        Do("press BullFight OnTalkButtonClicked");
        Assert.Contains("你好", The<BullFightChat>().ChatHistory.text);
        Assert.DoesNotContain("再见", The<BullFightChat>().ChatHistory.text);
    }

    [Fact]
    public void RedPacketsAreSentAndGrabbedOnce()
    {
        int bob = Bob();
        EnterRoom();
        Do("press BullFight OnRedPacketButtonClicked");
        Do("press RedPacketDialog OnAmountButtonClicked 1");
        Do("press RedPacketDialog OnOKButtonClicked");
        Until(() => Message() == Word.NOT_ENOUGH_MONEY);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Bull(bob, "onTableCreateRedPacket", "{\"amount\":50000}");
        Until(() => The<BullFightRedPacketButton>() != null);
        Do("press BullFightRedPacketButton OnButtonClicked");
        Until(() => Money(Uid) > 10000);
        Until(() => Shown(Utility.ConvertNumber2String(Money(Uid) - 10000)));
        Do("press BullFight OnRunningRedPacketButtonClicked 1");
        Until(() => Shown(Word.RedPacketHasBeenCrabComplete));
        Assert.Equal(0, Money(bob));
    }

    [Fact]
    public void TheRulesAndTheRewardPool()
    {
        int bob = Bob();
        EnterRoom();
        Do("press BullFight OnClickRuleButton");
        Until(() => The<BullFightRule>().RuleText.text.Contains("牛牛3倍"));
        Do("press BullFightRule OnCloseButtonClicked");

        UntilNewRound(Cards);
        Bull(bob, "onPlayerBullMulti", "{\"multi\":10000,\"type\":1}");
        UntilBalance();
        Do("key esc");
        Until(() => The<MainPageControler>() != null);
        EnterCasino("BullFight");
        Until(() => The<BullFight>() != null && The<BullFight>().PoolText.text == "1000");
        Do("press BullFight OnClickRewardPool");
        Assert.Equal("1000", The<RewardPool>().PoolText.text);
    }

    [Fact]
    public void LeavingWithABetWarnsFirst()
    {
        EnterRoom();
        UntilBetting();
        Do("press Self/Chip1 OnClick");
        Do("press Door1 OnDoorClicked");
        Until(() => TextOf("Door1/SelfBetMoneyText") == "1000");
        Do("key esc");
        Until(() => Message() == Word.BullFightLeaveWarning);
        Do("press MessageBox(Clone) OnCalcelButtonClicked");
        Assert.NotNull(The<BullFight>());

        Do("key esc");
        Until(() => Message() == Word.BullFightLeaveWarning);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => The<MainPageControler>() != null);
    }
}
