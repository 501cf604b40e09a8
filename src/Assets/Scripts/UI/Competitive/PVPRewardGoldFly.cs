/*
 * Animates a gold reward popup. Display starts a coroutine that sets the "X" amount text and
 * scales the object up from zero over 0.3 seconds. After 0.6 seconds from the start, it moves the
 * object to target over 0.8 seconds and then despawns it through DialogFactory.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PVPRewardGoldFly : MonoBehaviour 
{
    public Text RewardText;

    public void Display(long money, Vector3 target)
    {
        StartCoroutine(ProcessAnimation(money, target));
    }

    IEnumerator ProcessAnimation(long money, Vector3 target)
    {
        RewardText.text = string.Format("X{0}", Utility.ConvertNumber2String(money));

        LeanTween.scale(gameObject, Vector3.one, 0.3f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutBack);

        yield return new WaitForSeconds(0.6f);

        LeanTween.move(gameObject, target, 0.8f).setEase(LeanTweenType.easeInBack).onComplete = () =>
        {
            DialogFactory.Instance.DeSpwan(transform);
        };
    }
}
