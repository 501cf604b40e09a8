/*
 * Chat bubble: it sets the message and scales itself from 0 to 1 over 0.3 seconds with an
 * overshooting ease, then returns itself to BullFightFactory after 2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BullFightChatPopup : MonoBehaviour
{
    public Text MessageText;
    public void Show(string message)
    {
        MessageText.text = message;
        LeanTween.value(MessageText.gameObject, (v) =>
        {
            transform.localScale = new Vector3(v, v, v);
        }, 0.0f, 1.0f, 0.3f).setEase(LeanTweenType.easeOutBack);
        

        LeanTween.delayedCall(gameObject, 2, () =>
        {
            BullFightFactory.Instance.DeSpwan(this.transform);
        });
    }
}
