/*
 * Floating win or loss number: it rises 80 units over 0.3 seconds, then returns to
 * BullFightFactory after 2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupNumber : MonoBehaviour {

    public Text NumberText;
    public Image Background;

    public void Show(string message)
    {
        NumberText.text = message;
        var p = new Vector3(transform.position.x, transform.position.y + 80, transform.position.z);
        LeanTween.move(gameObject, p, 0.3f).setEase(LeanTweenType.easeOutQuad);

        LeanTween.delayedCall(gameObject, 2, () =>
        {
            BullFightFactory.Instance.DeSpwan(transform);
        });
    }
}
