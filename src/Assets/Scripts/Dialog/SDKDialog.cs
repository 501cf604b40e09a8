using Billing;
using UnityEngine;
using Newtonsoft.Json;
using SimpleJson;

/// <summary>
/// 支付窗口的基类：选择支付方式，调用支付SDK，支付成功后向服务器确认订单
/// </summary>
public abstract class SDKDialog : DialogBase
{
    /// <summary>
    /// 礼包商品的类型（金币是1，钻石是0）
    /// </summary>
    const int GiftTradeType = 2;

    S_TradeItem _payingItem;
    bool _isQuickPay;

    protected override void OnCreate()
    {
        //窗口是复用的，打开时忘掉上次没有完成的支付
        _payingItem = null;
        _isQuickPay = false;
    }

    protected void PayForProduct(S_TradeItem item)
    {
        _payingItem = item;
        Transform payWay;
        if (DiceFactory.Instance != null)
        {
            payWay = DiceFactory.Instance.Spwan(DiceFactory.PrefabTypeEnum.PayWay);
        }
        else if (BullFightFactory.Instance != null)
        {
            payWay = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.PayWay);
        }
        else if (LotteryDialog.Instance != null)
        {
            payWay = LotteryDialog.Instance.Spwan(LotteryDialog.PrefabTypeEnum.PayWay);
        }
        else
        {
            payWay = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.PayWay);
        }
        payWay.GetComponent<PayWay>().SelectedPayWay = OnPayWaySelected;
    }

    /// <summary>
    /// 快捷支付：买最小的一档金币
    /// </summary>
    protected void PayForGoldQuickly()
    {
        _isQuickPay = true;
        GetGoldGoods();
    }

    /// <summary>
    /// 快捷支付：买最小的一档钻石
    /// </summary>
    protected void PayForDiamonQuickly()
    {
        _isQuickPay = true;
        GetDiamodGoods();
    }

    /// <summary>
    /// 购买贵族礼包
    /// </summary>
    protected void PayForGift()
    {
        _isQuickPay = true;
        var arg = new JsonObject();
        arg["type"] = GiftTradeType;
        ServerProxy.Proxy.request("object.playerHandler.onGetTradeConf", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }

    protected override void onGetTradeConf(JsonObject json)
    {
        if (!_isQuickPay)
        {
            return;
        }
        _isQuickPay = false;
        S_TradeConfig config = JsonConvert.DeserializeObject<S_TradeConfig>(json.ToString());
        if (config.tradeList != null && config.tradeList.Count > 0)
        {
            PayForProduct(config.tradeList[0]);
        }
    }

    void OnPayWaySelected(PayWay.PayWayEnum way)
    {
        S_TradeItem item = _payingItem;
        _payingItem = null;
        if (way == PayWay.PayWayEnum.Invalide || item == null)
        {
            return;
        }
        string orderId = string.Format("{0}{1}", Global.Instance.UID, Utility.NowTimeStamp);
        if (PaySDK.Pay(way.ToString(), orderId, item.pay))
        {
            PlayerAuthOrder(orderId, item.id, item.pay);
        }
        else
        {
            MessageBox.ShowDialog(Word.PayFailed, MessageBox.StyleEnum.OK);
        }
    }

    /// <summary>
    /// 服务器确认了订单
    /// </summary>
    protected override void onPlayerAuthOrder(JsonObject json)
    {
        MessageBox.ShowDialog(Word.PaySuccess, MessageBox.StyleEnum.OK);
    }
}
