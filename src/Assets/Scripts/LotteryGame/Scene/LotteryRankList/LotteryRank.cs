/*
 * Shows the lottery ranking. On creation the dialog calls GetLotteryRank. onGetEveryColorRank then
 * turns the JSON "rank" array into S_LotteryRankItem objects and reloads the scroller with them.
 * LotteryRankItem renders one such object as a medal or number, a nickname and a gold total.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using EnhancedUI;
using SimpleJson;
using Newtonsoft.Json;

public class LotteryRankItem : ListItemBase
{
    public Image RankImage;
    public Text Number;
    public Text NickName;
    public Text Gold;
    public Sprite FirstSprite;
    public Sprite SecondSprite;
    public Sprite ThirdSprite;

    public override void SetData(object objectData)
    {
        // objectData must be an S_LotteryRankItem, because the rank is read from it without a null
        // check.
        var data = objectData as S_LotteryRankItem;

        // Ranks 1 to 3 show their medal sprite and hide the number. Every other rank, including
        // zero or a negative value, shows the number text instead.
        switch (data.rank)
        {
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
                Number.text = data.rank.ToString();
                break;
        }

        NickName.text = data.nickname;
        Gold.text = Utility.ConvertNumber2String(data.total);
    }
}

public class LotteryRankList : DialogBase
{
    public EnhancedScroller ListBox;

    #region override

    protected override void OnCreate()
    {
        GetLotteryRank();
    }

    protected override void OnDispose()
    {
        
    }

    protected override void onGetEveryColorRank(JsonObject json)
    {
        // The rank field is written back out as text and deserialized into a typed list, then
        // converted to plain objects for the scroller.
        var list = JsonConvert.DeserializeObject<List<S_LotteryRankItem>>(json["rank"].ToString());
        ListBox.Reload(Utility.ToObjects(list), 90f, 0f);
    }

    #endregion
}
