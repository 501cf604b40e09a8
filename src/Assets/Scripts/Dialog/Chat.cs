/*
 * Chat dialog. ChatItem fills one row with a name and message from a ChatData. Chat clears the
 * input, reloads the scroller with the whole message list at a fixed row height, and jumps to its
 * end. Sending or closing despawns the dialog through FXFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnhancedUI;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public class ChatItem : ListItemBase
{
    public Text NickNameText;
    public Text ContentText;

    public override void SetData(object objectData)
    {
        ChatData chatData = objectData as ChatData;
        // Objects that are not ChatData leave the row's texts unchanged.
        if(chatData == null) return;

        this.NickNameText.text = string.Format("{0}:", chatData.NickName);
        this.ContentText.text = chatData.Message;
    }
}

public class Chat : MonoBehaviour
{
    private const float ItemHeight = 100f;
    public EnhancedScroller Scroller;
    public InputField InputText;
    public void OnSendButtonClicked()
    {
        GameControler.Instance.SendChatMessage(InputText.text);
        FXFactory.Instance.DeSpwan(transform);
    }

    public void Refresh(List<ChatData> data)
    {
        InputText.text = string.Empty;
        var newData = Utility.ToObjects(data);
        Scroller.Reload(newData, ItemHeight, 0f);
        // The index equals the message count, for example 5 for five messages, so the view goes to
        // the newest end.
        Scroller.JumpToIndex(data.Count);
    }

    public void OnCloseButtonClicked()
    {
        FXFactory.Instance.DeSpwan(transform);
    }
}
