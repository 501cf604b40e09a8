/*
 * Shows one reward row through write-only properties that put each value straight into its label.
 * Name goes in as given and Multi as a plain integer, while Bet and Gold go through
 * Utility.ConvertNumber2String. Clear blanks all four labels.
 */
using UnityEngine;
using UnityEngine.UI;
public class DiceRewardItem : MonoBehaviour
{

    public Text RewardNameText;
    public Text MultiText;
    public Text BetText;
    public Text GoldText;

    public string Name
    {
        set
        {
            RewardNameText.text = value;
        }
    }
    public int Multi
    {
        set
        {
            MultiText.text = value.ToString();
        }
    }
    public long Bet
    {
        set
        {
            BetText.text = Utility.ConvertNumber2String(value);
        }
    }
    public long Gold
    {
        set
        {
            GoldText.text = Utility.ConvertNumber2String(value);
        }
    }



    public void Clear()
    {
        RewardNameText.text = string.Empty;
        MultiText.text = string.Empty;
        BetText.text = string.Empty;
        GoldText.text = string.Empty;
    }
}
