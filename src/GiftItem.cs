/*
 * One gift tile in a list: SetData shows the gift's picture, its price and a tag sprite chosen by
 * its type, and a click forwards the stored config to the owning UserInfo so the gift can be sent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GiftItem : MonoBehaviour
{
    public Image TagImage;

    public Image GiftImage;

    public Text PriceText;

    public Sprite TransParentSprite;

    public Sprite CannSellSprite;

    public Sprite ReceiveSprtie;

    public List<Sprite> GiftSprites;

    public UserInfo _controler;

    private S_GiftConfig _config;

    public void SetData(S_GiftConfig data,UserInfo controler)
    {
        _config = data;
        _controler = controler;
        // Gift ids start at 1, so id 1 maps to the first sprite; an id of 0 or beyond the list's
        // length would be out of range.
        GiftImage.sprite = GiftSprites[data.id-1];
        PriceText.text = data.price.ToString();
        switch (data.type)
        {
            case 0:
                TagImage.sprite = TransParentSprite;
                break;
            case 1:
                TagImage.sprite = CannSellSprite;
                break;
            case 2:
                TagImage.sprite = ReceiveSprtie;
                break;
            default:
                TagImage.sprite = TransParentSprite;
                break;
        }
    }

    public void OnClick()
    {
        if(_controler != null)
        {
            _controler.SendGift2Friend(_config);
        }
    }
}
