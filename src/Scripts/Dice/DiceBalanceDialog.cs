/*
 * Fills a round-settlement dialog from a server balance. SetData first starts a countdown image
 * and calls Reset, which blanks every rank and reward row and hides the history. It then writes
 * rows only for the data that is present. Closing resets the dialog again, hides it and invokes
 * CloseHandler if one is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DiceBalanceDialog : MonoBehaviour
{
    public GenericDelegate CloseHandler;

    public List<DiceRankItem> RankItems;
    public List<DiceRewardItem> RewardItems;
    public Text TotleRewardText;
    public HistoryDiceItem HistoryItem;

    public Image TimerImage;
    public List<Sprite > TimerSprites;

    public void SetData(S_DiceGameBalance balanceInfo, S_DiceBalancePlayer balancePlayer)
    {
        StartCoroutine(ShowTimer());

        Reset();
        if (balanceInfo != null && balanceInfo.global != null)
        {
            // Row i mirrors global[i], so RankItems must hold at least as many rows as global has
            // entries; extra rows stay cleared.
            for (int i = 0; i < balanceInfo.global.Count; i++)
            {
                RankItems[i].NickName = balanceInfo.global[i].nickname;
                RankItems[i].Gold = balanceInfo.global[i].total;
            }
            HistoryItem.gameObject.SetActive(true);
            HistoryItem.SetData(balanceInfo.dice);
        }
        if (balancePlayer != null && balancePlayer.rewardArray != null)
        {
            // Reward rows fill the same way; if rewardArray is missing, the total text stays empty
            // from Reset.
            for (int i = 0; i < balancePlayer.rewardArray.Count; i++)
            {
                RewardItems[i].Name = Word.GetDiceTypeName(balancePlayer.rewardArray[i].type);
                RewardItems[i].Multi = balancePlayer.rewardArray[i].multi;
                RewardItems[i].Bet = balancePlayer.rewardArray[i].coin;
                RewardItems[i].Gold = balancePlayer.rewardArray[i].reward;
            }
            TotleRewardText.text = Utility.ConvertNumber2String(balancePlayer.total);
        }
    }

    void Reset()
    {
        HistoryItem.gameObject.SetActive(false);
        TotleRewardText.text = string.Empty;
        foreach (var item in RewardItems)
        {
            item.Clear();
        }
        foreach (var item in RankItems)
        {
            item.Clear();
        }
    }

    public void OnCloseButtonClicked()
    {
        Reset();
        this.gameObject.SetActive(false);
        if (CloseHandler != null)
        {
            CloseHandler();
        }
    }

    /// <summary>
    /// Shows each sprite for one second in list order, so five sprites give a five-second
    /// countdown, and the last one stays up.
    /// </summary>
    IEnumerator ShowTimer()
    {
        foreach (var item in TimerSprites)
        {
            TimerImage.sprite = item;
            yield return new WaitForSeconds(1);
        }
    }
}
