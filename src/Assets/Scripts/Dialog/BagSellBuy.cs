/*
 * A quantity picker for selling or buying one bag item. SetData must be called first: it sets the
 * mode and item, registers network events and wires hold-to-repeat handlers on the plus and minus
 * buttons. The CurrentCount setter refreshes both count texts and the total price. SellOrBuy sends
 * the request through the inherited BuyItems or SellItems. The success handlers write the new
 * money and bag into Global and fire its change events, which also makes an open Bag rebuild. The
 * callback handlers show server errors through Bag.ShowErrorMessage.
 */
using System;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BagSellBuy : WorldBehaviour, IDialog
{
    public Text Name;
    public Text Count;
    public Text SinglePrice;
    public Text TotlePrice;
    public Text SellOrBuyCount;
    public Image SellBuyImage;
    public Sprite SellSprite;
    public Sprite BuySprite;
    public Button IncreaseButton;
    public Button DecreaseButton;
    bool IsBuy;
    int SellMaxCount;
    int _currentCount;
    /// <summary>
    /// Each assignment refreshes the display. The total is the count times jewel when buying, or
    /// times gold when selling; for example, 3 × 20 gold formats 60 into BAG_SELL_TOTLE_PRICE.
    /// </summary>
    int CurrentCount
    {
        get { return _currentCount; }
        set
        {
            _currentCount = value;
            SellOrBuyCount.text = _currentCount.ToString();
            Count.text = _currentCount.ToString();
            if (IsBuy)
            {
                TotlePrice.text = string.Format(Word.BAG_BUY_TOTLE_PRICE, _currentCount * _data.jewel);
            }
            else
            {
                TotlePrice.text = string.Format(Word.BAG_SELL_TOTLE_PRICE, _currentCount * _data.gold);
            }
        }
    }
    int ID;
    S_BagItem _data;
    public void SetData(S_BagItem data, bool isBuy)
    {
        IsBuy = isBuy;
        _data = data;
        SellBuyImage.sprite = isBuy ? BuySprite : SellSprite;
        RegisterEvent();
        EventTriggerListener.Get(IncreaseButton.gameObject).onDown = OnIncreaseButtonDown;
        EventTriggerListener.Get(IncreaseButton.gameObject).onUp = OnIncreaseButtonUp;
        EventTriggerListener.Get(DecreaseButton.gameObject).onDown = OnDecreaseButtonDown;
        EventTriggerListener.Get(DecreaseButton.gameObject).onUp = OnDecreaseButtonUp;
        if (!IsBuy)
        {
            // Only selling has an upper limit, which is the owned count. Buying is unbounded
            // above.
            SellMaxCount = data.count;
        }
        // Must come after _data and IsBuy are assigned, because the setter reads both of them.
        CurrentCount = 1;
        if (!IsBuy)
        {
            SinglePrice.text = data.gold.ToString();
        }
        else
        {
            SinglePrice.text = data.jewel.ToString();
        }
        ID = data.id;
        Name.text = data.name;
    }

    bool IsButtonDown;
    public void OnIncreaseButtonUp(GameObject obj)
    {
        IsButtonDown = false;
    }

    public void OnIncreaseButtonDown(GameObject obj)
    {
        IsButtonDown = true;
        // Stops any running repeat loop so only one coroutine changes the count at a time.
        StopAllCoroutines();
        StartCoroutine(DetectAction(true));
    }

    public void OnDecreaseButtonUp(GameObject obj)
    {
        IsButtonDown = false;
    }

    public void OnDecreaseButtonDown(GameObject obj)
    {
        IsButtonDown = true;
        StopAllCoroutines();
        StartCoroutine(DetectAction(false));
    }

    /// <summary>
    /// Applies one step at once, waits 0.5 s, then repeats every 0.1 s while the button is held.
    /// Decrease never goes below 1, and selling never goes above SellMaxCount. For example, selling
    /// with 3 owned and holding plus from 1 gives 2 at once, 3 after 0.5 s, then stays at 3.
    /// </summary>
    IEnumerator DetectAction(bool isIncrease)
    {
        if (isIncrease)
        {
            if (IsBuy)
            {
                CurrentCount += 1;
            }
            else
            {
                CurrentCount = Mathf.Min(SellMaxCount, CurrentCount + 1);
            }
        }
        else
        {
            CurrentCount = Mathf.Max(1, CurrentCount - 1);
        }
        yield return new WaitForSeconds(0.5f);
        while (IsButtonDown)
        {
            if (isIncrease)
            {
                if (IsBuy)
                {
                    CurrentCount += 1;
                }
                else
                {
                    CurrentCount = Mathf.Min(SellMaxCount, CurrentCount + 1);
                }
            }
            else
            {
                CurrentCount = Mathf.Max(1, CurrentCount - 1);
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void OnCloseButtonClicked()
    {
        Dispose();
        DialogFactory.Instance.DeSpwan(transform);
    }

    public void OnMaxButtonClicked()
    {
        CurrentCount = _data.count;
    }
    public void SellOrBuy()
    {
        if (IsBuy)
        {
            BuyItems(ID, CurrentCount);
        }
        else
        {
            SellItems(ID, CurrentCount);
        }
    }

    protected override void onSellItems(JsonObject json)
    {
        // A response for the other mode is ignored.
        if (IsBuy) return;
        S_SellItem result = JsonConvert.DeserializeObject<S_SellItem>(json.ToString());
        Global.Instance.PlayerInfo.money = result.money;
        Global.Instance.OnPlayerInfoChanged();
        Global.Instance.BagInfo = result.bag;
        Global.Instance.OnBagInfoChanged();
        MessageBox.ShowDialog(string.Format( Word.PropSellResult,result.modify), MessageBox.StyleEnum.OK, null);
        // Keeps the local copy in step with the sale. For example, with 5 owned and 2 sold, the
        // count becomes 3, the limit becomes 3 and the picker stays at min(3, 2) = 2.
        _data.count -= CurrentCount;
        SellMaxCount = _data.count;
        CurrentCount = Mathf.Min(_data.count, CurrentCount);
    }

    protected override void onBuyItems(JsonObject json)
    {
        if (!IsBuy) return;
        S_BuyItem result = JsonConvert.DeserializeObject<S_BuyItem>(json.ToString());
        Global.Instance.PlayerInfo.jewel = result.jewel;
        Global.Instance.OnPlayerInfoChanged();
        Global.Instance.BagInfo = result.bag;
        Global.Instance.OnBagInfoChanged();
        MessageBox.ShowDialog(Word.PropBuyResult, MessageBox.StyleEnum.OK, null);
        // Adds the bought amount to the local copy of the item.
        _data.count += CurrentCount;
    }

    protected override void OnSellItemCallBack(JsonObject json)
    {
        if (Convert.ToBoolean(json["error"]))
        {
            ServerErrorCode code = (ServerErrorCode)Convert.ToInt32(json["code"]);
            Bag.ShowErrorMessage(code);
        }
    }
    protected override void OnBuyItemCallBack(JsonObject json)
    {
        if (Convert.ToBoolean(json["error"]))
        {
            ServerErrorCode code = (ServerErrorCode)Convert.ToInt32(json["code"]);
            Bag.ShowErrorMessage(code);
        }
    }

    /// <summary>
    /// The IDialog close path, which goes through the same dispose and despawn steps as the close
    /// button.
    /// </summary>
    public void Close()
    {
        OnCloseButtonClicked();
    }
}
