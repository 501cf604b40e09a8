using System.Linq;
using StandInServer;
using UnityEngine;
using Xunit;

public class BagTests : GameTest
{
    Player Me
    {
        get { return Server.State.Players[Global.Instance.UID]; }
    }

    int Held(Player player, int id)
    {
        lock (Server.State.Lock)
        {
            return player.bag.TryGetValue(id, out int count) ? count : 0;
        }
    }

    /// Enters as a guest who holds those items (item id, count, ...), with the dialogs closed.
    void EnterHolding(params int[] items)
    {
        EnterAsGuest();
        for (int i = 0; i < items.Length; i += 2)
        {
            Server.Game.RunCommand(string.Format("give {0} {1} {2}", Global.Instance.UID, items[i], items[i + 1]));
        }
        Do("key esc");
        Until(() => DialogFactory.Instance.DialogStack.Count == 0);
    }

    void OkMessage(string message)
    {
        Until(() => Message() == message);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        EngineLoop.Step();
    }

    /// Opens the bag and picks its Nth item.
    void Pick(int nth)
    {
        Do("press ShowBag");
        Until(() => The<BagItem>() != null && The<Bag>().NameText.text.Length > 0);
        Do("press BagItem(Clone)#" + nth + " OnClicked");
    }

    [Fact]
    public void BuyingTakesDiamondsAndSellingPaysGold()
    {
        EnterHolding();
        Pick(6);
        Do("press Bag OnBuyButtonClicked");
        Do("press BagSellBuy SellOrBuy");
        OkMessage(Word.PropBuyResult);
        Do("press BagSellBuy SellOrBuy");
        OkMessage(Word.PropBuyResult);
        Do("press BagSellBuy SellOrBuy");
        OkMessage(Word.BAG_NOT_ENOUGH_DIAMON);
        Assert.Equal("0", The<MainPageControler>().DiamonText.text);
        Assert.Equal(2, Held(Me, 6));

        Do("press BagSellBuy OnCloseButtonClicked");
        Do("press BagItem(Clone)#6 OnClicked");
        Do("press Bag OnSellButtonClicked");
        Do("press BagSellBuy SellOrBuy");
        OkMessage(string.Format(Word.PropSellResult, 2500));
        Assert.Equal("12500", The<MainPageControler>().GoldText.text);
        Assert.Equal(1, Held(Me, 6));
    }

    [Fact]
    public void SellingMoreThanTheServerHoldsIsRefused()
    {
        EnterHolding(11, 3);
        Pick(7);
        Do("press Bag OnSellButtonClicked");
        Do("press BagSellBuy OnMaxButtonClicked");
        lock (Server.State.Lock)
        {
            Me.bag[11] = 2;
        }
        Do("press BagSellBuy SellOrBuy");
        OkMessage(Word.BAG_NOT_ENOUGH_ITEM);
        Assert.Equal(10000, Me.money);
    }

    [Fact]
    public void GivingMovesTheItemToThePlayerOfThatUid()
    {
        Player other;
        lock (Server.State.Lock)
        {
            other = Server.State.Players[Server.State.CreateAccount("bob", "pw", "other").uid];
        }
        EnterHolding(1, 3);
        Pick(1);
        Do("press Bag OnGiveButtonClicked");
        Do("type Input " + Global.Instance.UID);
        Do("press GiveProp OnOKButtonClicked");
        OkMessage(Word.CanNotSendSlef);
        Do("type Input 99999");
        Do("press GiveProp OnOKButtonClicked");
        OkMessage(Word.BAG_UID_NOT_EXIST);

        Do("type Input " + other.uid);
        Do("press GiveProp OnOKButtonClicked");
        OkMessage(Word.GivePropSuccess);
        Assert.Equal(0, Held(Me, 1));
        Assert.Equal(3, Held(other, 1));
    }

    [Fact]
    public void PawnShopBuysReceivedGifts()
    {
        EnterHolding(215, 3, 217, 1);
        Do("press ShowPawn");
        Until(() => The<PawnItem>() != null);
        Assert.Equal("1", Program.Find("PawnItem(Clone)#2").GetComponent<PawnItem>().CountText.text);
        Do("type AccountInput#1 2");
        Do("press PawnItem(Clone)#1 OnPawnClick");
        OkMessage(string.Format(Word.SellGiftSuccess, 2000));
        Assert.Equal("12000", The<MainPageControler>().GoldText.text);

        Do("type AccountInput#1 5");
        Do("press PawnItem(Clone)#1 OnPawnClick");
        OkMessage(Word.TARGET_COUNT_TOO_LESS);
        Assert.Equal(1, Held(Me, 215));
    }

    [Fact]
    public void TicketsExchangeForGoldAndPhoneCredit()
    {
        EnterHolding(16, 120);
        Do("press ShowConverter");
        Until(() => The<ConverterItem>() != null);
        Do("press ConverterItem(Clone)#2 OnClick");
        OkMessage(Word.ConvertSuccess);
        Assert.Equal("20000", The<MainPageControler>().GoldText.text);

        Do("press ConverterItem(Clone)#1 OnClick");
        Do("type PhoneText 12345");
        Do("press PhoneNum(Clone) OnOKButtonClick");
        OkMessage(Word.FA_ERROR_PARAMSL);
        Do("press ConverterItem(Clone)#1 OnClick");
        Do("type PhoneText 13800138000");
        Do("press PhoneNum(Clone) OnOKButtonClick");
        OkMessage(Word.ConvertSuccess);
        Assert.Equal("1元", The<Converter>().TicketCountText.text);

        Do("press ConverterItem(Clone)#1 OnClick");
        OkMessage(string.Format(Word.TicketNotEnough, "10元"));
        Do("press Converter OnCloseButtonClosed");
        Do("press ShowConverter");
        Until(() => The<Converter>().TicketCountText.text == "1元");
        Do("press ConverterItem(Clone)#1 OnClick");
        Assert.Equal(string.Format(Word.TicketNotEnough, "10元"), Message());
    }

    [Fact]
    public void ForgingWithTheLuckyStoneRaisesTheCannonUpToTheTop()
    {
        EnterHolding(11, 1, 12, 1, 13, 1, 14, 1, 15, 1);
        Do("press OnForgingClicked");
        Until(() => The<Forging>().MultiInfoText.text.Length > 0);
        Do("press Forging OnForgingButtonClicked");
        Assert.Equal(Word.ForgingCannonMulitNotEnough, Message());
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Server.Game.RunCommand("energy " + Global.Instance.UID + " 10");
        Do("press Forging Close");
        Do("press OnForgingClicked");
        Until(() => The<Forging>().MultiInfoText.text == string.Format(Word.UnlockCannonMulti, 200));
        Do("press Forging OnCheckBoxCheck");
        Do("press Forging OnForgingButtonClicked");
        Until(() => Global.Instance.PlayerInfo.energy == 11);
        Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { 11, 12, 13, 14, 15 }.Select(id => Held(Me, id)));
        Assert.Equal("80", The<MainPageControler>().DiamonText.text);

        // the stone is spent: once the dialog shows it, the box is off and the next forge asks for none
        foreach (int id in new[] { 11, 12, 13, 14 })
        {
            Server.Game.RunCommand(string.Format("give {0} {1} 2", Global.Instance.UID, id));
        }
        Until(() => The<Forging>().MaterialCountTexts[0].text == "2/2");
        Assert.Equal("0/1", The<Forging>().LuckyStoneText.text);
        Assert.False(The<Forging>().CheckImage.activeSelf);
        Do("press Forging OnForgingButtonClicked");
        Until(() => Held(Me, 11) == 0);

        Server.Game.RunCommand("energy " + Global.Instance.UID + " 19");
        Do("press Forging Close");
        Do("press OnForgingClicked");
        Until(() => The<Forging>().MultiInfoText.text == Word.MaxCannon);
    }

    [Fact]
    public void SpreeCodePaysOnce()
    {
        EnterHolding();
        string code = Server.State.SpreeCodes.Keys.First();
        Do("press DialogFactory Spwan ConvertCode");
        Do("type CDKeyInput nosuchcode");
        Do("press ConvertCode OnOKButtonClick");
        OkMessage(Word.FA_SPREE_TYPE_NOT_IN_DB);
        Do("type CDKeyInput " + code);
        Do("press ConvertCode OnOKButtonClick");
        OkMessage(Word.ConvertSuccess);
        Assert.Equal("30000", The<MainPageControler>().GoldText.text);
        Do("press ConvertCode OnOKButtonClick");
        OkMessage(Word.FA_SPREE_TYPE_NOT_IN_DB);
        Assert.Equal(120, Me.jewel);
    }
}
