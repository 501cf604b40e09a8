using System.Linq;
using StandInServer;
using UnityEngine;
using Xunit;

public class SlotTests : GameTest
{
    /// Three rows of five: three 林冲 (5) on the middle line, nothing else.
    static readonly int[] Win = { 1, 2, 3, 4, 6, 5, 5, 5, 7, 8, 2, 3, 4, 6, 1 };
    static readonly int[] Lose = { 1, 2, 3, 4, 6, 5, 5, 7, 7, 8, 2, 3, 4, 6, 1 };

    Player Me
    {
        get { return Server.State.Players[Global.Instance.UID]; }
    }

    WaterSlotControler Slot
    {
        get { return The<WaterSlotControler>(); }
    }

    /// Quick start as a VIP 1 player, then the slot through the casino hub, the next spins drawing those cards.
    void EnterSlot(long money, params int[][] spins)
    {
        EnterAsGuest();
        lock (Server.State.Lock)
        {
            Me.vip_level = 1;
            Me.money = money;
            Global.Instance.PlayerInfo.money = money;
            Server.State.SlotCards.AddRange(spins.SelectMany(s => s));
        }
        EnterCasino("WaterSlot");
        Until(() => Slot != null && Slot.GoldText.text == money.ToString());
    }

    /// Spins the winning cards and waits until the win can be collected.
    void SpinAWin()
    {
        EnterSlot(10000, Win);
        Do("press WaterSlotControler OnStartButtonClicked");
        Until(() => Slot.ProgressText.text == string.Format(Word.WATER_WIN, 1000) && Slot.ProgressText.gameObject.activeSelf);
    }

    [Fact]
    public void ASpinTakesTheWagerShowsTheLineAndPaysTheWin()
    {
        SpinAWin();
        Assert.Equal(10000 - 900 + 1000, Me.money);
        Assert.Equal("9100", Slot.GoldText.text);
        Assert.Equal(new[] { "Line1" }, Object.FindObjectOfType<WaterSlotFactory>().LinePool.Spwaned.Select(t => t.name));
        Assert.Equal(Win.Select(c => "CardSprites" + (c - 1)), Slot.ServerSlotItems.Select(i => i.CardImage.sprite.name));
        Assert.Equal(new[] { 5, 6, 7 }, Enumerable.Range(0, 15).Where(i => Slot.ServerSlotItems[i].ChosenFrame.activeSelf));
        Do("press WaterSlotControler OnStartButtonClicked");
        Until(() => Slot.GoldText.text == "10100" && Slot.StartButton.GetComponent<UnityEngine.UI.Image>().sprite == Slot.StartNormalSprite);
    }

    [Theory]
    [InlineData(2000, 10000, 1, "GoldQuickPay")]
    [InlineData(100, 500, 1, "GoldQuickPay")]
    [InlineData(100, 10000, 0, "VIPQuickPay")]
    public void ASpinRefusedOpensTheQuickPay(int multi, long serverMoney, int vip, string dialog)
    {
        EnterSlot(10000);
        lock (Server.State.Lock)
        {
            Me.money = serverMoney;
            Me.vip_level = vip;
        }
        Do("press WaterSlotControler ChangeBettingMulti");
        Do("press WaterSlotControler ChangeMulti " + multi);
        Do("press WaterSlotControler OnStartButtonClicked");
        Until(() => LotteryDialog.Instance.transform.Find(dialog) != null && Slot.StartButton.GetComponent<UnityEngine.UI.Image>().sprite != Slot.StopSprite);
        Assert.Equal(serverMoney, Me.money);
        Assert.Equal("10000", Slot.GoldText.text);
    }

    [Fact]
    public void ASpinRefusedAsClosedCanBeSpunAgainOnceOpen()
    {
        EnterSlot(10000, Win);
        lock (Server.State.Lock)
        {
            Me.miniMask = 7;
        }
        Do("press WaterSlotControler OnStartButtonClicked");
        Until(() => Message() != null);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Assert.Equal(10000, Me.money);
        lock (Server.State.Lock)
        {
            Me.miniMask = 15;
        }
        Do("press WaterSlotControler OnStartButtonClicked");
        Until(() => Slot.ProgressText.text == string.Format(Word.WATER_WIN, 1000) && Slot.ProgressText.gameObject.activeSelf);
    }

    [Fact]
    public void AutoSpinCollectsEachWinUntilOutOfMoney()
    {
        EnterSlot(900, Win, Lose);
        Do("press WaterSlotControler OnHangUpButtonClicked");
        Until(() => LotteryDialog.Instance.transform.Find("GoldQuickPay") != null);
        Assert.Equal(100, Me.money);
        Assert.Equal("100", Slot.GoldText.text);
        Assert.Empty(Server.State.SlotCards);
        Do("press WaterSlotControler OnHangUpButtonClicked");
        Assert.False(Slot.HangUpFX.activeSelf);
    }

    [Theory]
    [InlineData(2, 1, 3, 4, 15100)]
    [InlineData(1, 2, 6, 6, 9600)]
    public void TheWinIsGambledOnTheDice(int multi, int guess, int die1, int die2, long money)
    {
        SpinAWin();
        Server.State.SlotDice.AddRange(new[] { die1, die2 });
        Do("press WaterSlotControler OnDiceBetButtonClicked " + multi);
        WaterSlotDice dice = The<WaterSlotDice>();
        Until(() => dice.WinScoreText.text == "1000" && dice.BetButtons.activeSelf);
        Do("press WaterDice OnBetButtonClicked " + guess);
        Until(() => dice.MoneyText.text == money.ToString());
        Assert.Equal(new[] { "DiceSprites" + (die1 - 1), "DiceSprites" + (die2 - 1) }, dice.Dices.Select(d => d.sprite.name));
        Assert.Equal(money, Me.money);
        Do("press WaterDice OnCloseButtonClicked");
        Until(() => Slot.GoldText.text == money.ToString() && Slot.StartButton.GetComponent<UnityEngine.UI.Image>().sprite == Slot.StartNormalSprite);
    }

    [Fact]
    public void OnlyThePlayersOwnLotteryWinAddsToTheSlotsGold()
    {
        EnterSlot(10000);
        int other;
        lock (Server.State.Lock)
        {
            other = Server.State.CreateAccount("alice", "secret", "other").uid;
        }
        Server.Game.SessionOf(Me.uid).PushWorld("onPlayerColorReward", new Newtonsoft.Json.Linq.JObject { ["uid"] = other, ["total"] = 100000, ["money"] = 110000 });
        Server.Game.SessionOf(Me.uid).PushWorld("onPlayerColorReward", new Newtonsoft.Json.Linq.JObject { ["uid"] = Me.uid, ["total"] = 500, ["money"] = 10500 });
        Until(() => Slot.GoldText.text == "10500");
    }

    [Fact]
    public void PaytableMuteAndBackToTheMainPage()
    {
        EnterSlot(10000);
        Do("press WaterSlotControler ShowInstructions");
        Assert.True(Slot.WaterSlotDetail.activeSelf);
        Do("press WaterSlotControler HiddenInstructions");
        Assert.False(Slot.WaterSlotDetail.activeSelf);
        Do("press WaterSlotControler OnMuteButtonClicked");
        Assert.Equal("SoundDisableSprite", Slot.SoundImage.sprite.name);
        Do("key esc");
        Until(() => The<MainPageControler>() != null);
        Assert.Null(The<WaterSlotControler>());
    }
}
