/*
 * Popup that shows the reward pool as given text; closing returns it to the factory.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardPool : MonoBehaviour
{
    public Text PoolText;

    public void Show(string money)
    {
        PoolText.text = money;
    }

    public void OnCloseButtonClick()
    {
        BullFightFactory.Instance.DeSpwan(transform);
    }
}
