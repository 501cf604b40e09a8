/*
 * Chat list row that shows one message on the right when it is the player's own and on the left
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class TalkItem : EnhancedUI.ListItemBase
{
    public TalkingItemPresent Left;
    public TalkingItemPresent Right;

    private C_TalkItemData Data;

    public override void SetData(object objectData)
    {
        // Both sides are hidden first so a reused row never shows two bubbles.
        Left.gameObject.SetActive(false);
        Right.gameObject.SetActive(false);

        Data = objectData as C_TalkItemData;
        if(Data.IsSelf)
        {
            Right.gameObject.SetActive(true);
            Right.SetData(Data);
        }
        else
        {
            Left.gameObject.SetActive(true);
            Left.SetData(Data);
        }


    }
}
