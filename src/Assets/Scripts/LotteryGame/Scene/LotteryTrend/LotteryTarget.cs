/*
 * Shows or hides a last-reward tag and animates Target. ZoomIn shrinks it to zero scale at the
 * zero position, and ZoomOut returns it to this object's position at full scale. Each move uses a
 * 0.3-second quadratic ease.
 */
using UnityEngine;

public class LotteryTarget : MonoBehaviour
{
    public GameObject LastRewardTag;
    public Transform Target;
    private bool _isLastReward;

    public bool IsLastReward
    {
        get { return _isLastReward; }
        set
        {
            _isLastReward = value;
            LastRewardTag.SetActive(value);
        }
    }

    public void ZoomIn()
    {
        LeanTween.move(Target.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInQuad);
        LeanTween.scale(Target.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInQuad);
    }

    public void ZoomOut()
    {
        LeanTween.move(Target.gameObject, transform.position, 0.3f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.scale(Target.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutQuad);
    }
}
