/*
 * Chat panel for the table. Sending passes the input text to BullFight.Instance.Talk and then
 * closes the panel. Closing returns the panel to BullFightFactory and clears the input.
 * ShowHistory rebuilds the whole history text from the list it is given.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BullFightChat : MonoBehaviour
{
    public Text ChatHistory;

    public InputField MessageInput;

    public void OnSendButtonClicked()
    {
        //发送聊天内容
        BullFight.Instance.Talk(MessageInput.text);
        OnCloseButtonClicked();
    }

    public void OnCloseButtonClicked()
    {
        BullFightFactory.Instance.DeSpwan(this.transform);
        MessageInput.text = string.Empty;
    }

    public void ShowHistory(List<S_BullFightChat> history)
    {
        string historyText = string.Empty;
        //为了适应U3D的UI层级放置方式
        List<S_BullFightChat> reverseHistory = new List<S_BullFightChat>(history);
        reverseHistory.Reverse();
        foreach (var item in reverseHistory)
        {
            historyText += string.Format("<color=red>[V{0}]</color> <color=blue>{1}:</color>{2}\n", item.player.vip, item.player.nickName, item.massage);
        }
        // The text is replaced, not appended, so an empty history leaves the panel blank.
        ChatHistory.text = historyText;
    }
}
