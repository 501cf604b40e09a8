/*
 * List cell for one rank entry. SetData shows the nickname and formatted score. Ranks 1 to 3 get a
 * sprite and later ranks show their number as text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI;

public class BullFightRankItem : EnhancedUI.ListItemBase
{
    public Image RankImage;
    public List<Sprite> RankSprite;
    public Text NickNameText;
    public Text GoldText;
    public Text RankText;

    public override void SetData(object objectData)
    {
        // Data of any other type leaves the cell as it was.
        S_BullFightRankItem info = objectData as S_BullFightRankItem;

        if (info != null)
        {
            NickNameText.text = info.nickname;
            GoldText.text = Utility.ConvertNumber2String(info.score);
            if (info.index <= 3)
            {
                RankImage.gameObject.SetActive(true);
                RankText.gameObject.SetActive(false);
                // Ranks are 1-based here: rank 2 picks RankSprite[1], so the list needs at least
                // three sprites.
                RankImage.sprite = RankSprite[info.index - 1];
            }
            else
            {
                RankImage.gameObject.SetActive(false);
                RankText.gameObject.SetActive(true);
                RankText.text = info.index.ToString();
            }
        }
    }
}
