/*
 * Fills one result row with nickname, score and gold reward. When reward is null, the reward text
 * keeps whatever it held before.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVPBalanceItem : MonoBehaviour 
{
    public Text NickNameText;

    public Text ScoreText;

    public Text RewardText;

	public void SetData(S_PVPBalanceItem balanceItem)
    {
        NickNameText.text = balanceItem.nickname;

        ScoreText.text = balanceItem.score.ToString();

        if(balanceItem.reward != null)
        {
            RewardText.text = balanceItem.reward.gold.ToString();
        }
    }
}
