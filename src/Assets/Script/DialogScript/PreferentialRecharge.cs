/*
 * Discount-recharge dialog. OnCreate asks the server for the offer, and onGetDiscountPay shows the
 * gold, jewel and price amounts and stores the offer. The buy button turns the stored offer into a
 * trade item for PayForProduct.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using SimpleJson;

public class PreferentialRecharge : SDKDialog {

    public Text GoldText;
    public Text DiamonText;
    public Text PriceText;

    /// <summary>
    /// Stays null until the offer reply arrives.
    /// </summary>
    private S_DiscountPayInfo _info;

    protected override void OnCreate() {
        base.OnCreate();
        GetDiscountPay();
    }


    protected override void OnDispose() {
        
    }

    public void OnBuyButtonClicked() {
        // Clicks made before the offer has loaded do nothing.
        if (_info!=null) {
            var item = new S_TradeItem();
            item.id = _info.tradeId;
            item.type = _info.payType;
            // The trade count is the gold amount; the jewel amount is only displayed and is not
            // copied into the trade item.
            item.count = _info.goldAmount;
            item.pay = _info.payAmount;
            PayForProduct(item);
        }
    }

    protected override void onGetDiscountPay(JsonObject json) {
        Debug.Log(json.ToString());
        var info = JsonConvert.DeserializeObject<S_DiscountPayInfo>(json.ToString());
        GoldText.text = info.goldAmount.ToString();
        DiamonText.text = info.jewelAmount.ToString();
        PriceText.text = info.payAmount.ToString();

        _info = info;
    }
}
