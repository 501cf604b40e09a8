/*
 * Shows the live arena ranking. SetData trims the list with ProcessRankData, fills as many rows as
 * both lists allow, and moves the Light marker onto the local player's row. _preIndex remembers
 * that row, so the Flash effect restarts only when the player's position changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPRank : MonoBehaviour 
{
    public List<PVPRankItem> RankItems;

    public GameObject Light;

    public GameObject Flash;

    /// <summary>
    /// Starts at -1 so the flash always plays the first time the player is found.
    /// </summary>
    private int _preIndex = -1;

    /// <summary>
    /// 显示排名数据
    /// </summary>
    /// <param name="data"></param>
    public void SetData(List<S_PVPRankItem> data)
    {
        data = ProcessRankData(data);

        for (int i = 0; i < RankItems.Count; ++i)
        {
            if (i < data.Count)
            {
                RankItems[i].SetData(data[i]);

                if(data[i].uid == Global.Instance.UID)
                {
                    Light.transform.position = RankItems[i].transform.position;
                    if (_preIndex != i)
                    {
                        // Turning Flash off and then on restarts its effect.
                        Flash.SetActive(false);
                        Flash.SetActive(true);
                    }
                    _preIndex = i;
                }
            }
        }
    }

    /// <summary>
    /// 排名数据处理
    /// 如果自己在前5名以内 则取全部数据
    /// 如果自己在第六或第七名 则显示前四名 自己和后一名
    /// 如果自己在第八名 则显示前四名 前一名和自己
    /// 如果自己在第八名以后 则只显示前四名
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private List<S_PVPRankItem> ProcessRankData(List<S_PVPRankItem> data)
    {
        List<S_PVPRankItem> result = new List<S_PVPRankItem>();

        int selfRank = 0;
        // Also writes 1-based ranks into the items themselves, which PVPRankItem later displays.
        for (int i = 0; i < data.Count; ++i)
        {
            data[i].rank = i + 1;

            if(data[i].uid == Global.Instance.UID)
            {
                selfRank = i + 1;
            }
        }

        // A selfRank of 0 means the player was not found, and that case also returns the whole
        // list.
        if(selfRank < 6)
        {
            return data;
        }

        result.AddRange(data.GetRange(0, 4));

        switch(selfRank)
        {
            case 6:
            case 7:
                // Takes the player and the next entry, or only the player when they are last. For
                // example, selfRank 6 with 6 entries gives min(2, 1) = 1 item, at index 5.
                result.AddRange(data.GetRange(selfRank - 1, Mathf.Min(2, data.Count - selfRank + 1)));
                break;

           case 8:
                // Rank 8 takes indices 6 and 7, which are the entries ranked 7 and 8.
                result.AddRange(data.GetRange(selfRank - 2, 2));
                break;

           default:
                break;
        }

        return result;
    }
}
