using System.Linq;
using StandInServer;
using UnityEngine;
using Xunit;

public class DiceTests : GameTest
{
    Player Me
    {
        get { return Server.State.Players[Global.Instance.UID]; }
    }

    DiceRoom Room
    {
        get { return Server.State.Dice; }
    }

    /// Quick start, then the dice room through the casino hub.
    void EnterDice(int betTime = 5000, int balanceTime = 15000)
    {
        Server.State.DiceBetTime = betTime;
        Server.State.DiceBalanceTime = balanceTime;
        EnterAsGuest();
        EnterCasino("Dice");
        Until(() => The<Dice>() != null && The<DiceMultiArea>().SelfMoneyText.text.Length > 0);
    }

    /// Another player in the room, playing through the server's own room.
    int OtherPlayerBets(params long[] bets)
    {
        lock (Server.State.Lock)
        {
            int uid = Server.State.CreateAccount("bob", "pw", "other").uid;
            Room.Enter(uid);
            for (int type = 0; type < bets.Length; type++)
            {
                if (bets[type] > 0)
                {
                    Assert.Equal(0, Room.Bet(uid, type, bets[type]));
                }
            }
            return uid;
        }
    }

    static Transform[] Children(Transform parent)
    {
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(t => t.gameObject.activeSelf).ToArray();
    }

    static int Chips()
    {
        return Children(The<DiceFactory>().transform).Count(t => t.name == "chip");
    }

    /// The dialog of that name that the room's factory shows, or null.
    static Transform Dialog(string name)
    {
        return Children(The<DiceFactory>().UIPool.transform).FirstOrDefault(t => t.name == name);
    }

    int[] Newest()
    {
        lock (Server.State.Lock)
        {
            return Room.History[0];
        }
    }

    [Fact]
    public void EnterShowsTheAreasBetsTheLimitAndTheRoomStatus()
    {
        Server.State.DiceBetTime = 20000;
        OtherPlayerBets(0, 5000, 0, 1000);
        EnterDice(20000);

        Until(() => The<RoomStatus>().RoomStatusPlayerCount.text == "2");
        Assert.Equal(2, Chips());
        Assert.Equal("最大下注：500万", The<DiceMultiArea>().MaxBetLimit.text);
        Assert.Equal("1万", The<DiceMultiArea>().SelfMoneyText.text);
        Assert.Equal(new[] { "2", "6000" }, new[] { The<RoomStatus>().RoomStatusMultiCount.text, The<RoomStatus>().RoomStatusTotlyBet.text });
        Assert.True(The<Dice>().TimerSlider.value > 0);
    }

    [Fact]
    public void EnteringDuringTheBalanceWaitsForTheNextRound()
    {
        Server.State.DiceBetTime = 1;
        OtherPlayerBets();
        Until(() => !Room.Betting);
        EnterDice(1, 20000);

        Until(() => The<Dice>().StateMessage.text.StartsWith("请等待下一局开始"));
    }

    [Fact]
    public void BetPutsAChipOnTheAreaAndTakesTheStake()
    {
        EnterDice();
        Do("press MultiArea OnSelectedChanged 0");
        Do("press Dice OnDoorClicked 2");
        Do("press Dice OnDoorClicked 2");

        Until(() => The<DiceMultiArea>().CurrentBetText.text == "2000" && Chips() == 2);
        Assert.Equal("8000", The<DiceMultiArea>().SelfMoneyText.text);
        Assert.Equal(8000, Me.money);
        Assert.Equal(2000, Room.AreaTotal(2));
    }

    [Theory]
    [InlineData(1, 3, Word.TooPoorOnGold, "GoldQuickPay", 0)]
    [InlineData(3, 1, null, "VIPQuickPay", 10000)]
    public void TooLittleMoneyOrVipOffersAQuickPay(int chip, int bets, string message, string dialog, long money)
    {
        EnterDice();
        Do("press MultiArea OnSelectedChanged " + chip);
        for (int i = 0; i < bets; i++)
        {
            Do("press Dice OnDoorClicked 0");
        }

        Until(() => Dialog(dialog) != null);
        Assert.Equal(message, The<MessageText>() == null ? null : The<MessageText>().ContentText.text);
        Assert.Equal(money, Me.money);
    }

    [Fact]
    public void NoBetOnceTheDiceRoll()
    {
        EnterDice(1);
        Until(() => The<Dice>().DiceAnimationControler.gameObject.activeSelf);
        Do("press Dice OnDoorClicked 0");

        Until(() => The<MessageText>() != null);
        Assert.Equal(Word.CanNotBetInCurrentStage, The<MessageText>().ContentText.text);
        Assert.Equal(10000, Me.money);
    }

    [Fact]
    public void TheRollSettlesTheBetsAndTheBalanceShowsThem()
    {
        EnterDice(1500);
        Do("press MultiArea OnSelectedChanged 0");
        Do("press Dice OnDoorClicked 0");
        Do("press Dice OnDoorClicked 1");

        Until(() => The<DiceBalanceDialog>() != null);
        int[] dice = Newest();
        bool triple = dice.Distinct().Count() == 1;
        Assert.Equal(triple ? 8000 : 10000, Me.money);
        Assert.Equal(dice.Select(d => "DiceSprites" + d), The<DiceAnimation>().ResultDiceFaces.Select(f => f.sprite.name));
        int[] won = triple ? new[] { 4 } : new[] { dice.Sum() <= 10 ? 0 : 1, dice.Sum() % 2 == 1 ? 2 : 3 };
        Assert.Equal(won, Enumerable.Range(0, 5).Where(door => The<Dice>().FlashDoors[door].activeSelf));
        DiceBalanceDialog balance = The<DiceBalanceDialog>();
        Assert.Equal(new[] { "小", "大" }, balance.RewardItems.Take(2).Select(r => r.RewardNameText.text));
        Assert.Equal(triple ? "0" : "2000", balance.TotleRewardText.text);
        Assert.Equal(triple ? "" : Me.nickname, balance.RankItems[0].NickNameText.text);

        Do("press BalanceDialog OnCloseButtonClicked");
        Assert.Equal(triple ? "8000" : "1万", The<DiceMultiArea>().SelfMoneyText.text);
        Assert.Equal(Me.money, Global.Instance.PlayerInfo.money);
    }

    [Fact]
    public void RoomStatusFollowsTheOtherPlayersBets()
    {
        EnterDice();
        Until(() => The<RoomStatus>().RoomStatusPlayerCount.text == "1");
        OtherPlayerBets(5000, 0, 0, 0, 1000);

        Until(() => The<RoomStatus>().RoomStatusPlayerCount.text == "2" && Chips() == 2);
        Assert.Equal(new[] { "2", "6000" }, new[] { The<RoomStatus>().RoomStatusMultiCount.text, The<RoomStatus>().RoomStatusTotlyBet.text });
    }

    [Fact]
    public void HistoryShowsTheLastRoundsAndExpands()
    {
        EnterDice(200, 200);
        Until(() => Room.History.Count >= 2);
        Server.State.DiceBetTime = Server.State.DiceBalanceTime = 60000;

        HistoryDiceItem[] items = The<Dice>().HistoryItems.ToArray();
        Until(() => items[0].gameObject.activeSelf && items[0].DiceImages.Select(i => i.sprite.name).SequenceEqual(Newest().Select(d => "DiceSprites" + d)));
        Assert.Equal(Room.History.Count, items.Count(h => h.gameObject.activeSelf));
        Assert.Equal(Newest().Sum().ToString(), items[0].NumText.text);
        Do("press Dice OnClickHistoryDice");
        Assert.Equal(705f, The<Dice>().HistoryDice.sizeDelta.y);
        Do("press Dice OnClickHistoryDice");
        Assert.Equal(285f, The<Dice>().HistoryDice.sizeDelta.y);
    }

    [Fact]
    public void RankingListsTheRoomsWinners()
    {
        EnterDice();
        lock (Server.State.Lock)
        {
            Room.Winnings[OtherPlayerBets()] = 30000;
            Room.Winnings[Me.uid] = 4000;
        }
        Do("press Dice OnDiceRankButtonClicked");

        Until(() => The<LotteryRankList>() != null && Children(The<LotteryRankList>().ListBox.listItemContainer).Length == 2);
        LotteryRankItem[] items = Children(The<LotteryRankList>().ListBox.listItemContainer).Select(t => t.GetComponent<LotteryRankItem>()).ToArray();
        Assert.Equal(new[] { "bob", Me.nickname }, items.Select(i => i.NickName.text));
        Assert.Equal(new[] { "3万", "4000" }, items.Select(i => i.Gold.text));
    }

    [Fact]
    public void VipQuickPayBuysInTheRoomsGoldShop()
    {
        EnterDice();
        Do("press MultiArea OnSelectedChanged 3");
        Do("press Dice OnDoorClicked 0");
        Until(() => The<VIPQuickPay>() != null);
        Do("press VIPQuickPay OnVIPPayButtonClicked");

        Until(() => Dialog("Shop") != null);
        Assert.Null(Dialog("VIPQuickPay"));
        Assert.Equal(true, Global.Instance.Context);
        BuyUnpaid(The<DiceFactory>().UIPool.transform);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Do("press Shop Close");
        Until(() => The<Shop>() == null);
        Assert.NotNull(The<Dice>());
        Assert.Equal(10000, Me.money);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LeavingWarnsWhileABetIsDown(bool bet)
    {
        EnterDice(30000);
        if (bet)
        {
            Do("press MultiArea OnSelectedChanged 0");
            Do("press Dice OnDoorClicked 4");
            Until(() => The<DiceMultiArea>().CurrentBet == 1000);
            Do("press Dice OnBackButtonClicked");
            Until(() => Message() == Word.BullFightLeaveWarning);
            Do("press MessageBox(Clone) OnCalcelButtonClicked");
            Until(() => Message() == null);
            Assert.NotNull(The<Dice>());
            Do("press Dice OnBackButtonClicked");
            Until(() => Message() == Word.BullFightLeaveWarning);
            Do("press MessageBox(Clone) OnOKButtonClicked");
        }
        else
        {
            Do("press Dice OnBackButtonClicked");
        }

        Until(() => The<MainPageControler>() != null);
        Assert.Null(Message());
        Until(() =>
        {
            lock (Server.State.Lock)
            {
                return !Room.Players.Contains(Me.uid);
            }
        });
        Assert.Equal(bet ? 1000 : 0, Room.AreaTotal(4));
    }
}
