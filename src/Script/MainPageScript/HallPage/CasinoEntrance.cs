/*
 * Drives the casino entrance dialog, where each mini game has an entrance, a lock overlay and a
 * lock text at the same list index. Start shows or hides each entrance according to a bit in
 * Global.Instance.MiniMask. OnCreate requests the lock info, which arrives in
 * onPlayerOpenMiniPager as the miniArray list and greys out and locks each game it marks as
 * locked. The click handlers pass on to MainPageControler, and closing also despawns the dialog.
 */
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class CasinoEntrance : DialogBase
{
    //游戏入口
    public List<GameObject> Entrances;
    //锁
    public List<GameObject> Locks;
    //锁上面的提示文字
    public List<Text> LockText;

    private static readonly Color NormalColor = new Color(1, 1, 1);
    /// <summary>
    /// Tint for locked entrances. Unlocked ones use plain white.
    /// </summary>
    private static readonly Color DarkColor = new Color(0.44f, 0.44f, 0.44f);

    protected override void OnCreate()
    {
        this.GetCasionEntranceInfo();
    }

    protected override void OnDispose()
    {
    }
    public void SetData(List<S_CasionEntranceItem> info)
    {
        if (info != null)
        {
            foreach (var item in info)
            {
                // Ids in the response start at 1 while the lists start at 0, so id 1 maps to index
                // 0.
                this.SetEntranceEnable(item.locked, item.id - 1, item.msg);
            }
        }
    }

    protected override void onPlayerOpenMiniPager(JsonObject json)
    {
        Debug.Log(json.ToString());
        var info = JsonConvert.DeserializeObject<List<S_CasionEntranceItem>>(json["miniArray"].ToString());
        this.SetData(info);
    }
    /// <summary>
    /// 设置游戏是否可用，不可用则置灰
    /// </summary>
    /// <param name="isLock">看能否进入这个游戏</param>
    /// <param name="id">游戏编号，从0开始</param>
    /// <param name="msg">提示文字</param>
    public void SetEntranceEnable(bool isLock, int id, string msg)
    {
        //设置灰色
        Entrances[id].GetComponent<Image>().color = isLock ? DarkColor : NormalColor;
        Locks[id].SetActive(isLock);
        LockText[id].text = msg;
    }

    void Start()
    {
        // Example: MiniMask 5 (binary 101) keeps entrances 0 and 2 visible and hides entrance 1.
        for (int i = 0; i < Entrances.Count; ++i)
        {
            //( Global.Instance.MiniMask & (1 << i)) == 0 表示不可用,i从0开始
            Entrances[i].SetActive(!((Global.Instance.MiniMask & (1 << i)) == 0));
        }
    }

    public void OnCloseButtonClicked()
    {
        MainPageControler.Instance.OnCasionEntranceClosed();
        DialogFactory.Instance.DeSpwan(this.transform);
    }

    public void OnLotteryClicked()
    {
        MainPageControler.Instance.OnLotteryClicked();
    }

    public void OnBullFightClicked()
    {
        MainPageControler.Instance.OnBullFightClicked();
    }

    public void OnDiceClicked()
    {
        MainPageControler.Instance.OnClickDice();
    }

    public void OnWaterSlotClicked()
    {
        MainPageControler.Instance.OnClickWaterSlotMachine();
    }
}
