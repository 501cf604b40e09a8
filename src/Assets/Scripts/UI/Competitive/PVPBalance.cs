/*
 * Shows the arena result. SetData fills up to RankItems.Count rows from the server's ordered
 * balance list and finds the local player's place. It shows the win image only when that player's
 * row carries a positive gold reward, which it also stores in Global.Instance.PVPBalanceReward.
 * Closing returns to the main page.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using Pomelo.DotNetClient;
using UniRx;

/// <summary>
/// 竞技场结算
/// </summary>
public class PVPBalance : DialogBase 
{
    public List<PVPBalanceItem> RankItems;

    public Text RankText;

    public Image StateImage;

    public Sprite WinSprite;

    public Sprite LoseSprite;

    /// <summary>
    /// 创建界面时处理的动作
    /// </summary>
    protected override void OnCreate()
    {

    }

    /// <summary>
    /// 销毁界面时处理的动作
    /// </summary>
    protected override void OnDispose()
    {

    }

    public void SetData(List<S_PVPBalanceItem> data)
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.PVPBalance);

        bool isLose = true;
        // Rank stays 0 when the player is not among the shown rows, and 0 is then displayed. A
        // player at row index 2 shows rank 3.
        int rank = 0;
        for (int i = 0; i < RankItems.Count; ++i)
        {
            if (i >= data.Count)
            {
                break;
            }

            if(data[i].uid == Global.Instance.PlayerInfo.uid)
            {
                rank = i + 1;
            }

            if(data[i].reward != null && data[i].reward.gold > 0 && data[i].uid == Global.Instance.PlayerInfo.uid)
            {
                isLose = false;
                Global.Instance.PVPBalanceReward = data[i].reward.gold;
            }

            RankItems[i].SetData(data[i]);
        }

        StateImage.sprite = isLose ? LoseSprite : WinSprite;

        RankText.text = rank.ToString();
    }

    public void OnCloseButtonClicked()
    {
        SceneControler.Go2MainPage();
    }
}
