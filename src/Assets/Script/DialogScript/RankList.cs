/*
 * Leaderboard dialog. On creation it clears the display, requests the ranking and shows a loading
 * indicator. The response supplies the player's own rank, from which a self row is built using
 * local player info. It also supplies a list whose first entry fills the header, including an
 * avatar download, and whose entries all go into the scroller.
 */
using UnityEngine;
using EnhancedUI;
using UnityEngine.UI;
using SimpleJson;
using Newtonsoft.Json;

using System.Collections.Generic;

public class RankList : DialogBase {


    public Image Avatar;
    public Text NameText;
    public Text LevelText;
    public Text GoldText;

    public GameObject RankListItemPrefab;
    public RankListItem SelfRank;
    public EnhancedScroller ListBox;

    private const int FIRST_INDEX = 0;
    protected override void OnCreate() {
        Clear();
        GetRankList();
        Loading.Show(false);
    }
    
    protected override void OnDispose() {
       
    }

    protected override void onGetRankList(JsonObject json) {
        Loading.Hidden();
        Debug.Log(json.ToString());
        int index = System.Convert.ToInt32(json["rank"].ToString());
        //总个数
        Global.Instance.MaxRankNum = System.Convert.ToInt32(json["process"].ToString());
        var me = new S_RankListItem();
        me.Index = index;
        me.nickName = Global.Instance.PlayerInfo.nickname;
        me.level = Global.Instance.PlayerInfo.level;
        // The self row's score is the player's money cast to ulong.
        me.score = (ulong)Global.Instance.PlayerInfo.money;

        SelfRank.SetData(me);

        if (json != null && json.ContainsKey("rankList")) {
            var list = JsonConvert.DeserializeObject<List<S_RankListItem>>(json["rankList"].ToString());

            // Positions follow list order and are 1-based: element 0 gets 1, element 1 gets 2.
            for (int i = 0; i < list.Count; i++) {
                list[i].Index = i + 1;
            }

            // The header is filled only for a non-empty list. Otherwise it keeps the blank values
            // set by Clear.
            if (list.Count > FIRST_INDEX) {
                var firstItem = list[FIRST_INDEX];

                NameText.text = firstItem.nickName;
                LevelText.text = firstItem.level.ToString();
                GoldText.text = firstItem.score.ToString();
                AsyncImageDownload.CreateSingleton().SetAsyncImage(firstItem.avatar, Avatar, null,true);
            }


            ListBox.Reload(list.ToObjects(), 90, 0);
        }
    }

    void Dispose() {
        base.Dispose();
        ListBox.Reset();
        GetComponent<DialogOpenAnimation>().End();
    }

    public void Clear() {
        ListBox.Reset();
        Avatar.sprite = null;
        NameText.text = string.Empty;
        LevelText.text = string.Empty;
        GoldText.text = string.Empty;
    }

    /// <summary>
    /// The reward dialog is spawned before this one closes, with RankList recorded as its Parent.
    /// </summary>
    public void ShowRankReward() {
        var tf = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.RankReward);
        Close();
        tf.GetComponent<DialogBase>().Parent = DialogFactory.PrefabTypeEnum.RankList;
    }
   
}
