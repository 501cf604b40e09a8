/*
 * Shop tile showing a trade item's amount, price, icon, first-pay flag and tag. A click hands the
 * stored item to the handler supplied in SetData.
 */
using UnityEngine;
using UnityEngine.UI;

public class Good : MonoBehaviour {

    public Text GoldPriceText;
    public Text RMBPriceText;
    public Text Tag;
    public Image Icon;

    public GameObject FirstPayFlag;

    public Sprite GoldSprite;
    public Sprite DiamondSprite;

    private S_TradeItem _itemData;
    private GenericDelegate<S_TradeItem> _handler;

    public void SetData(S_TradeItem itemData, Sprite sprite, string extra, GenericDelegate<S_TradeItem> handler) {
        _itemData = itemData;
        _handler = handler;

        // Amounts above 10000 are shown in units of 10000. For example, 25000 becomes 2.5 through
        // Word.WanCount, while exactly 10000 is shown as plain digits.
        if (_itemData.count > 10000) {
            float wanCount = _itemData.count/10000f;
            GoldPriceText.text = string.Format(Word.WanCount, wanCount);
        } else {
            GoldPriceText.text = _itemData.count.ToString();
        }

        // The flag is optional on the prefab and shows when first is nonzero.
        if (FirstPayFlag!=null) {
            FirstPayFlag.SetActive(_itemData.first!=0);
        }
        RMBPriceText.text = string.Format(Word.RMBPrice, _itemData.pay);

        Icon.sprite = sprite;

        // The extra text shows only when first plus free is nonzero. Otherwise the tag is cleared,
        // since tiles may be reused.
        int extraValue = itemData.first + itemData.free;
        if (extraValue == 0) {
            Tag.text = string.Empty;
        } else {
            Tag.text = extra;
        }
    }

    public void OnClicked() {
        if (_handler!=null) {
            _handler(_itemData);
        }
    }

}
