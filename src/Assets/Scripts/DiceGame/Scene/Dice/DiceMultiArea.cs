/*
 * Drives the betting chip panel, with six fixed chip amounts, the highlighted chip, and labels for
 * the current bet, own money and the bet limit. Init sets the balance and preselects a chip, and
 * OnSelectedChanged changes the selection later. The other helpers map an amount to a chip prefab
 * type, or split a sum into chips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DiceMultiArea : MonoBehaviour
{
    public Text CurrentBetText;
    public Text SelfMoneyText;
    public Text MaxBetLimit;
    public List<Image> SelectedImages;

    /// <summary>
    /// Chip amounts in ascending order. A position in this list is also the highlight index and the
    /// chip prefab type.
    /// </summary>
    private List<long> MultiIndexMoneyMap = new List<long> { 1000, 5000, 10000, 100000, 500000, 1000000 };
    private int _selectedChip;
    private int SelectedChip
    {
        get { return _selectedChip; }
        // Hides every highlight, then shows the one at value, so value must be a valid index into
        // both lists.
        set
        {
            _selectedChip = value;
            foreach (var chip in SelectedImages)
            {
                chip.gameObject.SetActive(false);
            }
            SelectedImages[value].gameObject.SetActive(true);
        }
    }

    public long SelectedChipMoney
    {
        get { return MultiIndexMoneyMap[SelectedChip]; }
    }

    private long _currentBet;
    public long CurrentBet
    {
        get { return _currentBet; }
        set
        {
            _currentBet = value;
            CurrentBetText.text = Utility.ConvertNumber2String(value);
        }
    }

    private long _selfMoney;
    public long SelfMoney
    {
        get { return _selfMoney; }
        set
        {
            _selfMoney = value;
            // Also copies the balance into the shared player info when both exist.
            if(Global.Instance != null && Global.Instance.PlayerInfo != null) Global.Instance.PlayerInfo.money = value;
            SelfMoneyText.text = Utility.ConvertNumber2String(value);
        }
    }

    public void OnSelectedChanged(int index)
    {
        SelectedChip = index;
    }

    public void Init(long money, long limit)
    {
        SelfMoney = money;
        MaxBetLimit.text = string.Format(Word.DiceMaxBetLimit, Utility.ConvertNumber2String(limit));
        SelectedChip = 0;
        // Selects the largest chip strictly below money: 6000 selects 5000, and at 1000 or less
        // chip 0 stays selected.
        for (int i = 5; i >= 0; --i)
        {
            if (money > MultiIndexMoneyMap[i])
            {
                SelectedChip = i;
                break;
            }
        }
    }

    public DiceFactory.PrefabTypeEnum GetChipTypeByMoney(long money)
    {
        // Throws UnityException unless money is an exact chip amount. Otherwise the list position
        // is cast, so enum value N stands for the Nth amount.
        if (!MultiIndexMoneyMap.Contains(money))
        {
            throw new UnityException();
        }
        return (DiceFactory.PrefabTypeEnum)MultiIndexMoneyMap.IndexOf(money);
    }

    public List<long> GetChipsByMoney(long money )
    {
        List<long> result = new List<long>();
        long residue = money;
        var index = MultiIndexMoneyMap.Count -1 ;
        // Greedy split from the largest chip down: 16000 gives 10000, 5000 and 1000, returned in
        // ascending order. Any remainder below 1000 is dropped.
        while (residue != 0 && index >= 0)
        {
            if (MultiIndexMoneyMap[index] <= residue)
            {
                result.Add(MultiIndexMoneyMap[index]);
                residue -= MultiIndexMoneyMap[index];
            }else
            {
                index -= 1;
            }
        }
        result.Reverse();
        return result;
    }
}
