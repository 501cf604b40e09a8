/*
 * Lists the player's gifts and sells them back for money. OnCreate publishes the static Instance
 * and requests the gift list, and the base class delivers the reply to onGetPlayerGift, which
 * fills the scroller. PawnGift sends a sell request. The reply goes to SellgiftCallBack, which
 * reports errors, and to onSellGifts, which updates the money and requests the list again so the
 * scroller shows the reduced stock.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJson;
using EnhancedUI;

public class Pawn : DialogBase {

    /// <summary>
    /// Row height passed to the scroller on each refresh; it must match the row prefab's height.
    /// </summary>
    private const float ItemHeight = 119f;
    public GameObject NoGiftImage;
    public EnhancedScroller PawnList;
    /// <summary>
    /// Set in OnCreate so that list items can reach the open dialog, for example to call PawnGift.
    /// </summary>
    public static Pawn Instance;
    protected override void OnCreate() {
        Instance = this;
        GetPlayerGift();
        // Keeps the empty-list image hidden until a list reply decides whether it should show.
        NoGiftImage.SetActive(false);
    }


    protected override void OnDispose() {
        
    }

    protected override void onGetPlayerGift(JsonObject json) {
        // The reply carries the list under the "gifts" key.
        var items = JsonConvert.DeserializeObject<List<S_PawnItem>>(json["gifts"].ToString());
        // The empty-list image shows only when the server sent zero gifts.
        NoGiftImage.SetActive(items.Count==0);
        PawnList.Refresh(items.ToObjects(), ItemHeight);
    }

    public void PawnGift(S_PawnItem item,int count) {
        // A null item sends no request.
        if (item!=null) {
            Sellgift(item.id,count);
        }
    }

    protected override void SellgiftCallBack(JsonObject json) {
        var header = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        // Only failed replies are handled here. Codes without their own message fall back to the
        // unknown-error text, which includes the numeric code.
        if (header.error) {
            string message = null;
            switch ((ServerErrorCode)header.code) {
                case ServerErrorCode.YOU_CAN_NOT_DO_THIS_OP:
                    message = Word.YOU_CAN_NOT_DO_THIS_YET;
                    break;
                case ServerErrorCode.TARGET_COUNT_TOO_LESS:
                    message = Word.TARGET_COUNT_TOO_LESS;
                    break;
                default:
                    message = string.Format(Word.UNKNOWN_ERROR, header.code);
                    break;
            }
            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK);
        }
    }

    protected override void onSellGifts(JsonObject json) {
        // Both values arrive as JSON tokens and are parsed through their string form. "modify" is
        // only shown to the player, while "money" replaces the stored balance.
        long modify = System.Convert.ToInt64(json["modify"].ToString());
        long money = System.Convert.ToInt64(json["money"].ToString());

        Global.Instance.PlayerInfo.money = money;

        // Notifies listeners after the balance changes so that other money displays update.
        Global.Instance.OnPlayerInfoChanged();
        MessageBox.ShowDialog(string.Format(Word.SellGiftSuccess, modify), MessageBox.StyleEnum.OK);
        GetPlayerGift();
    }
}
