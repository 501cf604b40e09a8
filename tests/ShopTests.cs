using System;
using System.Linq;
using Billing;
using StandInServer;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest, IDisposable
{
    void IDisposable.Dispose()
    {
        PaySDK.SetPaid(false);
        Dispose();
    }

    Player Me
    {
        get { return Server.State.Players[Global.Instance.UID]; }
    }

    /// Picks a way in the PayWay dialog and waits for the payment's message.
    void PayBy(int way, string message)
    {
        Until(() => The<PayWay>() != null);
        Do("press PayWay OnClick " + way);
        Until(() => Message() == message);
        Do("press MessageBox(Clone) OnOKButtonClicked");
    }

    [Fact]
    public void UnpaidOrClosedPaymentChangesNothing()
    {
        EnterAsGuest();
        Do("press ShowGoldShop");
        Until(() => The<Shop>() != null && The<Shop>().TradeItems.Count == 4);
        Assert.Equal("再充值6元即可升级到下一级VIP", The<Shop>().PayText.text);

        Do("press Good(Clone)#2 OnClicked");
        PayBy((int)PayWay.PayWayEnum.AliPay, Word.PayFailed);
        Do("press Good(Clone)#1 OnClicked");
        Do("press PayWay OnClickCloseButton");
        EngineLoop.Step();
        Assert.Null(Message());
        Assert.Equal(10000, Me.money);
        Assert.True(Me.firstPay);
    }

    [Fact]
    public void PaidShopOrderCreditsGoldAndVipOnceAndEndsTheFirstPayOffer()
    {
        EnterAsGuest();
        PaySDK.SetPaid(true);
        Do("press ShowFirstPay");
        Do("press FirstPay OnBuyButtonClick");
        Until(() => The<Shop>() != null && The<Shop>().TradeItems.Count == 4);
        Do("press Good(Clone)#1 OnClicked");
        PayBy((int)PayWay.PayWayEnum.WChatPay, Word.PaySuccess);

        Until(() => The<MainPageControler>().GoldText.text == "130000");
        Assert.False(The<MainPageControler>().FirstPayButton.activeSelf);
        Assert.Equal(1, Me.vip_level);
        Do("press Shop ShowVIP");
        Until(() => The<VIP>() != null && The<VIP>().ProgressText.text == "6/30");
        Do("press VIP Go2Shop");
        Until(() => The<Shop>() != null && The<Shop>().CurrentVIPLevel.text == "VIP1");
    }

    [Fact]
    public void OrderReportedPaidIsDeliveredOnceOnEnteringTheWorld()
    {
        lock (Server.State.Lock)
        {
            Server.State.PaidOrders.Add(new PaidOrder { id = "A1", uid = 10000, trade_id = 11 });
            Server.State.PaidOrders.Add(new PaidOrder { id = "A1", uid = 10000, trade_id = 11 });
        }
        EnterAsGuest();
        Until(() => The<MainPageControler>().DiamonText.text == "220");

        Server.Game.DropAll();
        Until(() => Message() == Word.RequestTimeOut);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => ServerProxy.IsServerAvailiable && The<MainPageControler>() != null && The<MainPageControler>().DiamonText.text.Length > 0);
        EngineLoop.RunUntil(() => false, 0.5f);
        Assert.Equal("220", The<MainPageControler>().DiamonText.text);
    }

    [Fact]
    public void NoblePackMakesThePlayerNobleAndIsNotSoldTwice()
    {
        EnterAsGuest();
        Do("press ShowNobelGift");
        Do("press NobleGift OnBuyButtonClick");
        PayBy((int)PayWay.PayWayEnum.YLPay, Word.PayFailed);
        Assert.False(Me.isAutoFire);

        PaySDK.SetPaid(true);
        Do("press NobleGift OnBuyButtonClick");
        PayBy((int)PayWay.PayWayEnum.YLPay, Word.PaySuccess);
        Until(() => Global.Instance.PlayerInfo.isAutoFire);

        Server.Game.DropAll();
        Until(() => Message() == Word.RequestTimeOut);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => Global.Instance.IsNoble);
        Do("press ShowNobelGift");
        Do("press NobleGift OnBuyButtonClick");
        Assert.Equal(Word.YOU_ALREADY_NOBLE, Message());
    }

    [Fact]
    public void DiscountRechargeShowsTheServersOfferAndPaysIt()
    {
        EnterAsGuest();
        PaySDK.SetPaid(true);
        Do("press OnPreferentialRechargeButtonClicked");
        Until(() => The<PreferentialRecharge>().PriceText.text == "6");
        Assert.Equal("200000", The<PreferentialRecharge>().GoldText.text);
        Do("press PreferentialRecharge OnBuyButtonClicked");
        PayBy((int)PayWay.PayWayEnum.AliPay, Word.PaySuccess);
        Until(() => The<MainPageControler>().DiamonText.text == "200");
        Assert.Equal(210000, Me.money);
    }

    [Theory]
    [InlineData("GoldQuickPay", 130000, 100)]
    [InlineData("DiamonQuickPay", 10000, 220)]
    public void QuickPayBuysTheSmallestTrade(string dialog, long money, long jewel)
    {
        EnterAsGuest();
        PaySDK.SetPaid(true);
        Do("press DialogFactory Spwan " + dialog);
        Do("press " + dialog + " OnQuickPayButtonClick");
        PayBy((int)PayWay.PayWayEnum.AliPay, Word.PaySuccess);
        Assert.Equal(money, Me.money);
        Assert.Equal(jewel, Me.jewel);
    }

    [Fact]
    public void VipQuickPayGoesToTheShop()
    {
        EnterAsGuest();
        Do("press DialogFactory Spwan VIPQuickPay");
        Do("press VIPQuickPay OnVIPPayButtonClicked");
        Until(() => The<Shop>() != null && The<VIPQuickPay>() == null);
    }

    [Fact]
    public void PrivateRoomSellsEntriesAndEnteringItsTableUsesOne()
    {
        EnterAsGuest();
        Do("press OnPrivateRoomClicked");
        Until(() => The<PrivateRoom>().ProgressText.text == "1/1");
        Do("press PrivateRoom Go");
        Assert.Equal(Word.CannonMulitNotEnough, Message());
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Do("press PrivateRoom OnBuyButtonClicked");
        Until(() => The<PrivateRoom>().ProgressText.text == "2/2");
        Assert.Equal("80", The<MainPageControler>().DiamonText.text);
        Do("press PrivateRoom OnBuyButtonClicked");
        Until(() => Message() == Word.PrivateOutOfBuyTimes);
        Do("press MessageBox(Clone) OnOKButtonClicked");

        Server.Game.RunCommand("energy " + Global.Instance.UID + " 10");
        Until(() => Global.Instance.PlayerInfo.energy == 10);
        Do("press PrivateRoom Go");
        Until(Seated);
        Assert.Equal(ConfigManager.GameConfig.PrivateRoomType, Me.table.roomType);
        LeaveTable();
        Do("press OnPrivateRoomClicked");
        Until(() => The<PrivateRoom>().ProgressText.text == "1/2");
    }

    [Fact]
    public void PrivateRoomWithTooFewDiamondsOpensTheDiamondShop()
    {
        EnterAsGuest();
        lock (Server.State.Lock)
        {
            Me.jewel = 10;
        }
        Do("press OnPrivateRoomClicked");
        Until(() => The<PrivateRoom>().ProgressText.text == "1/1");
        Do("press PrivateRoom OnBuyButtonClicked");
        Until(() => Message() == Word.BAG_NOT_ENOUGH_DIAMON);
        Do("press MessageBox(Clone) OnOKButtonClicked");
        Until(() => The<Shop>() != null && The<Shop>().TitleImage.sprite == The<Shop>().DiamonSprite);
        Assert.Equal(0, Me.privateBought);
    }
}
