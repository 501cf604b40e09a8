/*
 * Fills one live ranking row. The dot and border use the self sprites when the row's uid matches
 * the local player. Score and rank come from the item, and the end label appears once the row's
 * bullet count is 0.
 */
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using Pomelo.DotNetClient;
using UniRx;

public class PVPRankItem : MonoBehaviour
{
    public Image DotImage;

    public Image BorderImage;

    public Text EndText;

    public Text ScoreText;

    public Text RankText;

    public Sprite OtherBorderSprite;

    public Sprite SelfBorderSprite;

    public Sprite OtherDotSprite;

    public Sprite SelfDotSprite;

    public void SetData(S_PVPRankItem data)
    {
        bool isSelf = data.uid == Global.Instance.PlayerInfo.uid;

        DotImage.sprite = isSelf ? SelfDotSprite : OtherDotSprite;
        BorderImage.sprite = isSelf ? SelfBorderSprite : OtherBorderSprite;

        ScoreText.text = data.score.ToString();
        EndText.gameObject.SetActive(data.bullet == 0);
        RankText.text = data.rank.ToString();
    }
}
