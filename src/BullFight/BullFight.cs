/*
 * Keeps two running tallies of hero stake changes, one for score entries and one for hit entries.
 * Each message's flag picks which list, or both, gets updated; every entry in a touched list is
 * then stamped with that list's fixed chair number and the message's money.
 */
using SimpleJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class BullFightHeroCache
{
    public List<S_MultiCache> HitCache = new List<S_MultiCache>();
    public List<S_MultiCache> ScoreCache = new List<S_MultiCache>();
    public long HitWinnerFinalMoney = 0;
    public long WinScoreFinalMoney = 0;
    const int HitWinnerChairID = 1;
    const int ScoreWinnerChairID = 5;

    /// <summary>
    /// A flag of 1 updates ScoreCache only, 2 updates HitCache only, and any other value updates
    /// both.
    /// </summary>
    public void OnHeroMulti(S_BullFightHeroMultiCache info)
    {
        if (info.flag == 1)
        {
            AddMultiCache(ScoreCache, info, ScoreWinnerChairID);
        }
        else if (info.flag == 2)
        {
            AddMultiCache(HitCache, info, HitWinnerChairID);
        }
        else
        {
            AddMultiCache(ScoreCache, info, ScoreWinnerChairID);
            AddMultiCache(HitCache, info, HitWinnerChairID);
        }
    }

    /// <summary>
    /// Entries are keyed by type. For example, if ScoreCache holds type 3 with modify 100, and info
    /// has type 3, modify 50 and money 900, the entry becomes modify 150, and then every entry in
    /// the list gets money 900 and chairId 5.
    /// </summary>
    public void AddMultiCache(List<S_MultiCache> multiCache, S_BullFightHeroMultiCache info, int chairID)
    {
        S_MultiCache cache = null;
        foreach (S_MultiCache multi in multiCache)
        {
            if (multi.type == info.type)
            {
                cache = multi;
                break;
            }
        }
        if (cache != null)
        {
            cache.modify += info.modify;
        }
        else
        {
            S_MultiCache newCache = new S_MultiCache();
            newCache.chairId = chairID;
            newCache.modify = info.modify;
            newCache.money = info.money;
            newCache.type = info.type;
            multiCache.Add(newCache);
        }

        foreach (S_MultiCache multi in multiCache)
        {
            multi.chairId = chairID;
            multi.money = info.money;
        }
    }
}
