/*
 * Keeps at most one message dialog alive through the static Instance: Show loads it from Resources
 * on first use and otherwise only replaces its text, and Close or destruction clears Instance so
 * the next Show builds a new one.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageDialog : MonoBehaviour
{

    public Text MessageText;
    public static MessageDialog Instance = null;

    public string Message
    {
        get { return MessageText.text; }
        set { MessageText.text = value; }
    }

    public static void Show(string message)
    {
        if (Instance == null)
        {
            GameObject obj = Resources.Load("Parts/MessageDialog") as GameObject;
            GameObject instance = Instantiate(obj);
            Instance = instance.GetComponent<MessageDialog>();
        }



        Instance.Message = message;
    }

    public static void Close()
    {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
            Instance = null;
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
