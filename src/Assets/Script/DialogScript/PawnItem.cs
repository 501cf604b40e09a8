/*
 * Shows one pawnable gift: its icon, owned count and price, plus a quantity field. The plus and
 * minus buttons keep the quantity between 1 and the owned count, and OnPawnClick sends it to
 * Pawn.Instance.PawnGift.
 */
using UnityEngine;
using EnhancedUI;
using UnityEngine.UI;

public class PawnItem : ListItemBase {

    public Image GiftImage;
    public Text CountText;
    public Text PriceText;
    public InputField AccountInput;

    private S_PawnItem _itemData;

    public override void SetData(object objectData) {
        base.SetData(objectData);
        _itemData = objectData as S_PawnItem;
        // The icon is loaded from Resources by gift id, for example id 5 loads "Gift/5".
        GiftImage.sprite = Resources.Load<Sprite>(string.Format("Gift/{0}", _itemData.id));
        CountText.text = _itemData.count.ToString();
        PriceText.text = _itemData.price.ToString();
        AccountInput.text = "1";
    }

    public void OnPawnClick() {
        int count;
        // Nothing is sent when the field does not parse as an integer.
        if (int.TryParse(AccountInput.text, out count)) {
            Pawn.Instance.PawnGift(_itemData, count);
        }
    }

    public void OnIncreaseButtonClicked() {
        int count;
        // Unparsable text yields 0, which becomes 1 after the increment. Example: with 3 owned, 3
        // goes to 4 and is clamped back to 3.
        int.TryParse(AccountInput.text, out count);
        count++;
        count = Mathf.Clamp(count, 1, _itemData.count);
        AccountInput.text = count.ToString();
    }

    public void OnDecreaseButtonClicked() {
        int count;
        // Example: 1 goes to 0 and is clamped back to 1.
        int.TryParse(AccountInput.text, out count);
        count--;
        count = Mathf.Clamp(count, 1, _itemData.count);
        AccountInput.text = count.ToString();
    }
}
