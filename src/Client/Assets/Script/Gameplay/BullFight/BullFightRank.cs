/*
 * Drives the ranking panel. Picking a tab marks only that tab as selected and asks BullFight for
 * that tab's rank list. Refresh, given the list info, fills the top-player detail and the
 * scroller. OnCreate selects tab 1, so opening the panel sends a request. Closing returns the
 * panel to the factory and notifies BullFight.
 */
using UnityEngine;
using System.Collections.Generic;
using EnhancedUI;
using UnityEngine.UI;
using SimpleJson;

public class BullFightRank : MonoBehaviour
{
    private const float BullFightItemHeight = 70;
    public List<BullFightRankTab> RankTabs;
    public EnhancedScroller ListBox;
    public BullFightRankDetail FirstPlayer;
    private int _currentSelectedTab;
    private int CurrentSelectedTab
    {
        get
        {
            return _currentSelectedTab;
        }
        set
        {
            _currentSelectedTab = value;
            foreach (BullFightRankTab item in RankTabs)
            {
                if (item == null)
                    continue;
                item.IsSelected = false;
            }
            // The value indexes RankTabs directly. Null tabs are skipped while clearing, but the
            // chosen index must be in range and non-null.
            RankTabs[value].IsSelected = true;
            BullFight.Instance.GetBullFightRankList(value);
        }

    }
    void Start()
    {

    }

    void Update()
    {

    }

    public void OnRankTabClicked(int tabType)
    {
        CurrentSelectedTab = tabType;
    }

    public void OnCloseButtonClicked()
    {
        BullFightFactory.Instance.DeSpwan(transform);
        BullFight.Instance.OnBullFightRankPageClosed();
    }

    public void Refresh(S_BullFightRankListInfo info)
    {
        // The scroller is cleared first, so a null info leaves an empty list rather than stale
        // rows.
        ListBox.Reset();
        if (info != null)
        {
            FirstPlayer.Refresh(info.nickname, info.money, info.avatar, info.msg);
            if (info.rankList != null)
            {
                for (int i = 0; i < info.rankList.Count; i++)
                {
                    // Ranks are numbered 1-based in received order, so the third entry gets index
                    // 3.
                    info.rankList[i].index = i + 1;
                }
                ListBox.Refresh(Utility.ToObjects<S_BullFightRankItem>(info.rankList), BullFightItemHeight);
            }
        }
    }


    public void OnCreate()
    {
        CurrentSelectedTab = 1;
    }
}
