using System.Linq;
using StandInServer;
using UnityEngine;
using Xunit;

public class LotteryTests : GameTest
{
    const long Stake = 20000;

    Player Me
    {
        get { return Server.State.Players[Global.Instance.UID]; }
    }

    Lottery Screen
    {
        get { return The<Lottery>(); }
    }

    /// Quick start, then the lottery through the casino hub; the player has the money given.
    void EnterLottery(long money = 1000000)
    {
        EnterAsGuest();
        lock (Server.State.Lock)
        {
            Server.State.LotteryRound = 60000;
            Me.money = money;
            Global.Instance.PlayerInfo.money = money;
        }
        EnterCasino("Lottery");
        Until(() => Screen != null && Screen.CountDownText.text.Length > 0);
    }

    /// Ends the round now with that card and waits until the lottery has shown it (the card,
    /// then the colour's tag, then a moment before it takes bets again).
    void Draw(int card)
    {
        Server.Game.RunCommand("draw " + card);
        Until(() => Screen.Card.CardImage.sprite != null && Screen.Card.CardImage.sprite.name == "CardSprites" + card && Screen.Targets[card].IsLastReward);
        EngineLoop.RunUntil(() => false, 0.5f);
    }

    string Units(int colour)
    {
        DisplayNumber number = Screen.DisplayNumbers[colour];
        return number.TenImage.sprite == null ? "" : number.TenImage.sprite.name.Last() + "" + number.OneImage.sprite.name.Last();
    }

    [Fact]
    public void OpeningShowsTheRoundThePlayersAndTheCountDown()
    {
        EnterLottery(54321);
        Assert.Equal("54321", Screen.MyGoldText.text);
        Assert.Equal("1", Screen.CurrentPeopleAccountText.text);
        Assert.Matches("^(5[5-9]|60)秒后开奖$", Screen.CountDownText.text);
        Do("press Lottery OnBetButtonClicked 2");
        Until(() => Screen.CurrentBetAccountText.text == "2万");
    }

    [Fact]
    public void BetsWithEachMultipleTakeTheStakes()
    {
        EnterLottery();
        Do("press Lottery OnBetButtonClicked 0");
        Do("press Lottery OnChangeMultiButtonClicked");
        Do("press Lottery OnBetButtonClicked 1");
        Do("press Lottery OnBetButtonClicked 1");
        Do("press Lottery OnChangeMultiButtonClicked");
        Do("press Lottery OnBetButtonClicked 5");
        long left = 1000000 - 21 * Stake;
        Until(() => Screen.MyGoldText.text == left.ToString());
        Assert.Equal(new[] { "01", "10", "", "", "", "10" }, Enumerable.Range(0, 6).Select(Units));
        Assert.Equal((21 * Stake).ToString(), Screen.CurrentBetText.text);
        Assert.Equal(left, Me.money);
        Do("press Lottery OnChangeMultiButtonClicked");
        Assert.Equal(1, PlayerPrefs.GetInt("LotteryCurrentMulti"));
    }

    [Theory]
    [InlineData(10000, 0, 0, "GoldQuickPay")]
    [InlineData(1000000, 1, 0, "VIPQuickPay")]
    [InlineData(10000000, 0, 9, Word.FA_YOU_CAN_NOT_MAX)]
    public void ABetRefusedOpensTheQuickPayOrSaysWhy(long money, int casinoVip, int betsBefore, string shown)
    {
        EnterLottery(money);
        Server.State.CasinoVip = casinoVip;
        Do("press Lottery OnChangeMultiButtonClicked");
        Do("press Lottery OnChangeMultiButtonClicked");
        for (int i = 0; i < betsBefore; i++)
        {
            Do("press Lottery OnBetButtonClicked 3");
        }
        Until(() => Units(3) == (betsBefore == 0 ? "" : "90"));
        long before = Me.money;
        Do("press Lottery OnBetButtonClicked 3");
        Until(() => LotteryDialog.Instance.transform.Find(shown) != null || Message() == shown);
        Assert.Equal(before, Me.money);
    }

    [Fact]
    public void ContinueRepeatsLastRoundsBets()
    {
        EnterLottery();
        Do("press Lottery OnBetButtonClicked 1");
        Do("press Lottery OnBetButtonClicked 4");
        Do("press Lottery OnBetButtonClicked 4");
        Until(() => Units(4) == "02");
        Draw(0);
        Until(() => Screen.ContinueButton.interactable);
        Do("press Lottery OnContinueButtonClicked");
        Until(() => Units(1) == "01" && Units(4) == "02");
        Assert.Equal(1000000 - 6 * Stake, Me.money);
        Assert.Equal((3 * Stake).ToString(), Screen.CurrentBetText.text);
        Assert.False(Screen.ContinueButton.interactable);
    }

    [Fact]
    public void TheDrawPaysTheColourByItsMultipleWithTheWinAnimation()
    {
        EnterLottery();
        Do("press Lottery OnBetButtonClicked 3");
        Do("press Lottery OnBetButtonClicked 0");
        Until(() => Screen.MyGoldText.text == (1000000 - 2 * Stake).ToString());
        Draw(3);
        Assert.Equal(1000000 - 2 * Stake + 5 * Stake, Me.money);
        Until(() => The<LotteryWinAnimation>() != null);
        Assert.Equal((5 * Stake).ToString(), The<LotteryWinAnimation>().ScoreText.text);
        Until(() => Screen.MyGoldText.text == Me.money.ToString() && Screen.PreRewardText.text == "10万");
        Assert.Equal("00", Units(3));
    }

    [Fact]
    public void TheTrendShowsTheLastCardsAndTheGoldDragon()
    {
        EnterLottery();
        foreach (int card in new[] { 1, 4, 2 })
        {
            Server.Game.RunCommand("draw " + card);
        }
        Do("press Lottery OnTrendButtonClicked");
        LotteryTrend trend = The<LotteryTrend>();
        // the chart's corners, as its art places them: a column a unit wide, a row a unit high
        trend.EndPoint.position = new Vector3(19, 6, 0);
        Until(() => trend.transform.childCount > 8);
        float[] rows = Enumerable.Range(0, trend.transform.childCount).Select(i => trend.transform.GetChild(i)).Where(t => t.name == "DotPrefab(Clone)").Select(t => t.position.y).ToArray();
        Assert.Equal(new[] { 1f, 4f, 2f }, rows);
        Assert.NotEqual("", trend.LastGoldDragenTime.text);
    }

    [Fact]
    public void TheWinnersListRanksWhatEachHasWon()
    {
        EnterLottery();
        Do("press Lottery OnBetButtonClicked 5");
        Until(() => Units(5) == "01");
        Server.Game.RunCommand("draw 5");
        Do("press Lottery OnRankListButtonClicked");
        Until(() => The<LotteryRankItem>() != null);
        LotteryRankItem first = The<LotteryRankItem>();
        Assert.Equal(Me.nickname, first.NickName.text);
        Assert.Equal("40万", first.Gold.text);
        Assert.Equal("FirstSprite", first.RankImage.sprite.name);
    }

    [Fact]
    public void RechargeBuysInTheGoldShopOverTheLottery()
    {
        EnterLottery();
        Do("press Lottery OnReChargeButtonClick");
        Shop shop = The<Shop>();
        Assert.Same(LotteryDialog.Instance.transform, shop.transform.parent);
        Assert.Equal("GoldTitleSprite", shop.TitleImage.sprite.name);
        BuyUnpaid(LotteryDialog.Instance.transform);
        Assert.Equal(1000000, Me.money);
    }

    [Fact]
    public void BackLeavesTheLotteryForTheMainPage()
    {
        EnterLottery();
        Do("key esc");
        Until(() => The<MainPageControler>() != null);
        Assert.Null(The<Lottery>());
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void TheTablesLotteryButtonOpensTheOverlayThatBetsThroughTheTableAndClosesBackToIt(int casinoVip)
    {
        Server.State.CasinoVip = casinoVip;
        EnterAsGuest();
        lock (Server.State.Lock)
        {
            Me.money = 100000;
        }
        SitAtATable();
        Do("press GameControler OnLotteryButtonClick");
        if (casinoVip > Me.vip_level)
        {
            Assert.Equal("VIPQuickPay", DialogFactory.Instance.DialogStack.Peek().name);
            return;
        }
        Until(() => Screen != null && Screen.CountDownText.text.Length > 0);
        Do("press Lottery(Clone) OnBetButtonClicked 2");
        Until(() => Screen.MyGoldText.text == "80000" && The<GameControler>().Me.Gold == 80000);
        Assert.Equal(80000, Me.money);
        Do("press Lottery(Clone) OnReturnButtonClicked");
        Until(() => The<Lottery>() == null);
        Assert.True(Seated());
    }
}
