/*
 * Dialog that keeps the pay info passed to SetData and, on a buy click, copies it into a trade
 * item for PayForProduct.
 */
using SimpleJson;
using UnityEngine.UI;
using Newtonsoft.Json;


public class BankruptcyQuickPay : SDKDialog
{
    S_BorkenSafePayInfo _info;
    public void SetData(S_BorkenSafePayInfo info)
    {
        _info = info;
    }
    protected override void OnDispose()
    {
        
    }
    public void OnBuyButtonClicked()
    {
        // Clicks before SetData do nothing.
        if (_info != null)
        {
            S_TradeItem item = new S_TradeItem();
            item.id = _info.tradeId;
            item.type = _info.payType;
            item.count = _info.goodAmount;
            item.pay = _info.payAmount;
            PayForProduct(item);
        }
        
    }
}
