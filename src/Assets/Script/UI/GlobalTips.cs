/*
 * Shows one shared tip banner, loaded from Resources, and destroys it five seconds after the
 * latest message.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalTips : MonoBehaviour
{
	public static GlobalTips Instance;
    private const float TipsDisplayTime = 5f;
    public Text MessageText;
    private string _message;

	/// <summary>
	/// Clearing the static reference lets the next Show build a fresh banner.
	/// </summary>
	void OnDestroy()
	{
		Instance = null;
	}
	
    public string Message
    {
        get { return _message; }
        set
        {
            _message = value;
            MessageText.text = value;
        }
    }

    public static void Show(string message)
    {
		if (Instance == null) {
			GameObject go = Instantiate (Resources.Load ("UI/GlobalTips")) as GameObject;
			Instance = go.GetComponent<GlobalTips> ();
            Instance.Message = message;
            LeanTween.delayedCall(go, TipsDisplayTime, () =>
            {
                Destroy(go);
            });
		}
        else
        {
            GameObject shown = Instance.gameObject;
            // Cancelling the pending destroy and scheduling a new one restarts the five-second
            // timer for each new message.
            LeanTween.cancel(shown);
            LeanTween.delayedCall(shown, TipsDisplayTime, () =>
            {
                Destroy(shown);
            });
        }
        Instance.Message = message;
    }

    public static void Hidden()
    {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
        }
    }
}
