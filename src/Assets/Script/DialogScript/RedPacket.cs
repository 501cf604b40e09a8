/*
 * Red-packet popup that destroys itself after 10 seconds unless a result arrives first. Clicking
 * hides the button and raises OnClick. CrabSuccess or CrabFailed then shows the outcome and
 * destroys the popup 3 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class RedPacket : MonoBehaviour {

    public GameObject Success;
    public GameObject Failed;
    public GameObject RedPacketButton;
    public Text GoldText;

    public GenericDelegate OnClick;

    public GameObject Background;

    // Use this for initialization
    void Start () {
        // Tying the timer to this object lets the result methods cancel it with LeanTween.cancel.
        LeanTween.delayedCall(gameObject, 10, () => { Destroy(gameObject); });
    }
	
    public void OnClickRedPacket() {
        RedPacketButton.SetActive(false);
        Background.SetActive(false);
        if (OnClick != null) {
            OnClick.Invoke();
        }
    }

    public void CrabSuccess(long money) {
        // Cancelling stops the 10-second destroy so the result stays visible for its own 3
        // seconds.
        LeanTween.cancel(gameObject);
        Success.SetActive(true);
        GoldText.text = string.Format(Word.RedPacketMoney, Utility.ConvertNumber2String(money));
        Destroy(gameObject, 3);
    }

    public void CrabFailed() {
        LeanTween.cancel(gameObject);
        Failed.SetActive(true);
        Destroy(gameObject, 3);
    }

    // Update is called once per frame
    void Update () {
	
	}
}
