using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoudSpeaker : MonoBehaviour
{

	static LoudSpeaker instance;
	public Image Content;
    public Font TextFont;
    public int FontSize;
    public float SpaceOffset;
    public Text MessageText;
    private bool IsPlay;
    public bool NeedAutoDispose = true;
    public List<string> Message = new List<string>();
    public static List<string> MessageHistory = new List<string>();
    private GUIStyle _style;

    public static LoudSpeaker Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject prefab = Resources.Load("Parts/LoudSpeaker") as GameObject;
                GameObject speaker = Instantiate(prefab);
                speaker.name = "LoudSpeaker";
                instance = speaker.GetComponent<LoudSpeaker>();
            }
            return instance;
        }
    }

    public void SetPosition(Vector3 pos)
    {
        Content.rectTransform.anchoredPosition = pos;
    }

    private void AddHistory(string message)
    {
        // The newest message is kept at index 0. Once the configured count is reached, the oldest
        // is dropped. The list is static, so it outlives the speaker object.
        if (MessageHistory.Count >= ConfigManager.GameConfig.LoudSpeakerItemCount)
        {
            MessageHistory.RemoveAt(MessageHistory.Count - 1);
        }
        MessageHistory.Insert(0,message);
    }
    /// <summary>
    /// 发送消息
    /// </summary>
    public void PushMessage(string message)
    {
        if (!string.IsNullOrEmpty(message))
        {
            Message.Add(message);
            AddHistory(message);
        }
    }

    void OnGUI()
    {
        // OnGUI serves as a per-frame pump. IsPlay ensures only one message scrolls at a time, and
        // the rest wait in order.
        if (Message.Count > 0 && !IsPlay)
        {
            IsPlay = true;
            string message = Message[0];
            Message.RemoveAt(0);
            MessageText.text = message;
            DisplayAnmation(message);
        }
    }

    private float CalcWidth(string text)
    {
        return style.CalcSize(new GUIContent(text)).x;
    }

    GUIStyle style
    {
        get
        {
            if (_style == null)
            {
                _style = new GUIStyle();
                _style.font = TextFont;
                _style.fontStyle = FontStyle.Normal;
                _style.fontSize = FontSize;
                _style.wordWrap = true;
            }
            return _style;
        }
    }

    private void DisplayAnmation(string message)
    {
        // 910 is added to the text width so the message scrolls fully out. Width 290 gives 1200
        // units, taking 4 s at a speed of 300.
        float distance = CalcWidth(message)+ 910f;
        float duration = distance/ConfigManager.GameConfig.LoudSpeakerMoveSpeed;
       LeanTween.value(gameObject, offset =>
        {
            MessageText.rectTransform.anchoredPosition = new Vector2(offset,0);
        }, 0, -distance, duration).onComplete += () => { 
            IsPlay = false;
            // The speaker removes itself only when nothing is queued. Resetting instance makes the
            // next Instance access reload the prefab.
            if (Message.Count==0)
            {
                Dispose();
            }
            };
    }

    private void Dispose()
    {
        if (NeedAutoDispose)
        {
            Destroy(gameObject);
            instance = null;
        }
    }
}
