/*
 * Fills one leaderboard row from a rank item. Ranks 1 to 3 show a medal sprite in place of the
 * number, and every other rank shows the number. Index 0 marks a player outside the ranked range
 * and is displayed as the maximum rank followed by "+".
 */
using UnityEngine;
using EnhancedUI;
using UnityEngine.UI;

public class RankListItem : ListItemBase {

    public Image RankImage;

    public Text Number;
    public Text NickName;
    public Text Level;
    public Text Gold;

    public Sprite FirstSprite;
    public Sprite SecondSprite;
    public Sprite ThirdSprite;
    public override void SetData(object objectData) {
        var item = objectData as S_RankListItem;
        // Exactly one of the medal image and the number text is active, because rows are reused
        // and each case must reset what a previous rank left on.
        switch (item.Index) {
            case 1:
                RankImage.sprite = FirstSprite;
                RankImage.gameObject.SetActive(true);
                Number.gameObject.SetActive(false);
                break;
            case 2:
                RankImage.sprite = SecondSprite;
                RankImage.gameObject.SetActive(true);
                Number.gameObject.SetActive(false);
                break;
            case 3:
                RankImage.sprite = ThirdSprite;
                RankImage.gameObject.SetActive(true);
                Number.gameObject.SetActive(false);
                break;
            default:
                Number.gameObject.SetActive(true);
                RankImage.gameObject.SetActive(false);
                break;
        }
        // Index 0 reaches the default branch, so the number shows. For example, a MaxRankNum of
        // 100 gives "100+".
        if (item.Index == 0) {
            Number.text = string.Format("{0}+",Global.Instance.MaxRankNum);
        } else {
            Number.text = item.Index.ToString();
        }
        
        NickName.text = item.nickName;
        // Level is optional, so row prefabs without a level column still work.
        if (Level != null) {
            Level.text = item.level.ToString();
        }
        
        // The score is cast to long before formatting, which drops any fraction.
        Gold.text = Utility.ConvertNumber2String((long)item.score);
    }
}
