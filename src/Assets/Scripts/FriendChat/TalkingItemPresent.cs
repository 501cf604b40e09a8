/*
 * Fills one chat bubble from C_TalkItemData: text, a size computed earlier in Talking, and an
 * avatar loaded asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalkingItemPresent : MonoBehaviour
{
    public Image Avatar;
    public Text ContentText;
    public RectTransform LayoutRect;

    public void SetData(C_TalkItemData data)
    {
        ContentText.text = data.ContentText;
        LayoutRect.sizeDelta = new Vector2(data.Width, data.Height);
        AsyncImageDownload.CreateSingleton().SetAsyncImage(data.Avatar, Avatar, (avatar) =>
        {
            return avatar == data.Avatar;
        }, true);
    }
}
