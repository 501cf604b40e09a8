/*
 * Holds the chat pane for one friend: Refresh downloads the history, AddMessage appends sent or
 * received messages, and UpdateMessage lays them out in the scroller. Layout measures text with an
 * IMGUI GUIStyle, so each redraw is stored in GUIAction and run once at the next OnGUI. Fields are
 * in pixels; History stays null while a download is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class Talking : MonoBehaviour
{
    /// <summary>
    /// Text width per line, line height, minimum bubble height, fixed width for wrapped bubbles,
    /// and the gaps added to height and width.
    /// </summary>
    private float ChatItemWidth = 452f;
    private float SingleLineHeight = 40f;
    private float MinItemHeight = 100f;
    private float MinWidth = 500f;
    private float VerticalSpace = 20f;
    private float HorizontalSpace = 40f;


    public EnhancedUI.EnhancedScroller Scroller;
    public Font TextFont;
    public int FontSize;
    public string FriendAvatar;

    private List<S_ChatHistory> History;
    private GenericDelegate GUIAction;
    

    void Start()
    {
        
    }

    /// <summary>
    /// Runs the pending redraw once and clears it; a newer one set before OnGUI replaces the older.
    /// </summary>
    void OnGUI()
    {
        if (GUIAction != null)
        {
            GUIAction();
            GUIAction = null;
        }
    }

    private float CalcWidth(string text)
    {
        return style.CalcSize(new GUIContent(text)).x;
    }

    private GUIStyle _style;
    /// <summary>
    /// Built on first use with TextFont and FontSize, so both must be set before any message is
    /// measured.
    /// </summary>
    private GUIStyle style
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

    /// <summary>
    /// Coroutine that downloads the history for one social id using the URL template from the game
    /// config.
    /// </summary>
    public IEnumerator Refresh(string socialID)
    {
        // Nulled first so AddMessage calls made during the download are dropped.
        History = null;
        string url = string.Format(ConfigManager.GameConfig.ChatHistoryURL, socialID);
        WWW www = new WWW(url);
        yield return www;
        Debug.Log(www.text);
        if (string.IsNullOrEmpty(www.error))
        {
            History = JsonConvert.DeserializeObject<List<S_ChatHistory>>(www.text);
            GUIAction = () =>
            {
                // The fetched order is reversed once, so messages added later by AddMessage land
                // at the end.
                History.Reverse();
                UpdateMessage(History);
            };
        }
        else if(History == null)
        {
            // A failed download leaves an empty history, so later messages can still be added.
            History = new List<S_ChatHistory>();
        }
    }

    public void AddMessage(S_ChatHistory message)
    {
        if (History != null)
        {
            History.Add(message);
            GUIAction = () =>
            {
                UpdateMessage(History);
            };
        }
    }

    /// <summary>
    /// Builds one row per message with its size, reloads the scroller and scrolls to the end; an
    /// empty or null history shows the no-history marker.
    /// </summary>
    private void UpdateMessage(List<S_ChatHistory> history)
    {
        if (history != null && history.Count != 0)
        {
            FriendChat.Instance.HaveNoHistory.SetActive(false);
            List<object> list = new List<object>();
            List<float> heights = new List<float>();
            foreach (var item in history)
            {
                C_TalkItemData data = new C_TalkItemData(item);
                data.Avatar = data.IsSelf ? Global.Instance.PlayerInfo.avatar : FriendAvatar;
                list.Add(data);
                float width = CalcWidth(item.msg);
                // Lines are the measured width over 452 rounded up, plus one; width 600 gives 3
                // lines, 120 high, row 140, and width 100 gives 2 lines, 80 raised to the 100
                // minimum, row 120.
                float line = Mathf.CeilToInt(width / ChatItemWidth);
                line++;
                float height = line * SingleLineHeight;
                height = Mathf.Max(MinItemHeight, height);
                heights.Add(height + VerticalSpace);
                // Text wider than one line gets a fixed 500-wide bubble; shorter text gets its
                // width plus 40, so width 100 gives 140.
                data.Width = (width > ChatItemWidth) ? MinWidth : (width + HorizontalSpace);
                data.Height = height;
            }
            Scroller.Reload(list, heights, history.Count);
            // The jump runs 0.1 seconds later, after the reload.
            LeanTween.delayedCall(this.gameObject, 0.1f, () =>
            {
                Scroller.JumpToIndex(heights.Count);
            });
            
        }
        else
        {
            FriendChat.Instance.HaveNoHistory.SetActive(true);
        }
        
    }

    /// <summary>
    /// Empties only the scroller; History is left for the next Refresh to replace.
    /// </summary>
    public void Clear()
    {
        Scroller.Reset();
    }
}
