/*
 * Shows a chat message with a 0.2-second pop-in scale tween, then despawns itself through
 * FXFactory five seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatContent : MonoBehaviour
{
    public Text Message;
    public void Show(string message)
    {
        this.Message.text = message;
        LeanTween.scale(this.gameObject, new Vector3(1, 1, 0), 0.2f).setFrom(new Vector3(0.9f, 0.9f, 0.9f)).setEase(LeanTweenType.easeOutBack);
        LeanTween.delayedCall(5f, delegate
        {
            FXFactory.Instance.DeSpwan(transform);
        });
    }
}
