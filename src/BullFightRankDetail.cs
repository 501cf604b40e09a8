/*
 * Shows one player's name, formatted money, avatar and message.
 */
using UnityEngine;
using UnityEngine.UI;

public class BullFightRankDetail : MonoBehaviour
{
    public Image Avatar;
    public Text NickNameText;
    public Text MoneyText;
    public Text DetailText;

    private string _avatar;

    public void Refresh(string nickName, long money, string avatarUrl, string msg)
    {
        _avatar = avatarUrl;

        NickNameText.text = nickName;
        MoneyText.text = Utility.ConvertNumber2String(money);
        // The predicate checks a URL against the one stored by the latest Refresh, so a download
        // requested earlier can be told apart from the current avatar.
        AsyncImageDownload.CreateSingleton().SetAsyncImage(avatarUrl, Avatar, url => url == _avatar, true);
        DetailText.text = msg;
    }
}
