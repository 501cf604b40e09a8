/*
 * Sends some of one bag item to another player by uid. Start wires hold-to-repeat handlers on the
 * plus and minus buttons. SetData stores the item, shows it in the snapshot cell, starts the count
 * at the full owned amount, clears the uid field and registers network events. OnOKButtonClicked
 * checks the uid and sends the request. onGiveItems writes the returned bag into Global, fires its
 * change event and refreshes this dialog's item, while onGiveProp shows server errors.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GiveProp : WorldBehaviour, IDialog
{
    public Button InCreaseButton;
    public Button DeCreaseButton;
    public BagItem SnapShort;
    public InputField Input;
    public Text NameText;
    public Text CountText;
    S_BagItem _data;
    int _count;
    /// <summary>
    /// The count is clamped to the range 1 to the owned count; for example, with 4 owned, 6 becomes
    /// 4 and 0 becomes 1. _data must be set before any assignment.
    /// </summary>
    public int Count
    {
        get { return _count; }
        set
        {
            _count = Mathf.Clamp(value, 1, _data.count);
            CountText.text = _count.ToString();
        }
    }
    // Use this for initialization
    void Start()
    {
        EventTriggerListener.Get(InCreaseButton.gameObject).onDown = OnIncreaseButtonDown;
        EventTriggerListener.Get(InCreaseButton.gameObject).onUp = OnIncreaseButtonUp;
        EventTriggerListener.Get(DeCreaseButton.gameObject).onDown = OnDecreaseButtonDown;
        EventTriggerListener.Get(DeCreaseButton.gameObject).onUp = OnDecreaseButtonUp;
    }
    public void SetData(S_BagItem data)
    {
        _data = data;
        SnapShort.SetData(data);
        NameText.text = data.name;
        Count = data.count;
        Input.text = string.Empty;
        RegisterEvent();
    }

    bool IsButtonDown;
    public void OnIncreaseButtonDown(GameObject obj)
    {
        IsButtonDown = true;
        StopAllCoroutines();
        StartCoroutine(DetectAction(true));
    }

    /// <summary>
    /// Steps once at once, then after 0.5 s repeats every 0.1 s while the button is held. The Count
    /// setter keeps each step in range, so this loop needs no bounds of its own.
    /// </summary>
    IEnumerator DetectAction(bool isIncrease)
    {
        if (isIncrease)
        {
            Count += 1;
        }
        else
        {
            Count -= 1;
        }
        yield return new WaitForSeconds(0.5f);
        while (IsButtonDown)
        {
            if (isIncrease)
            {
                Count += 1;
            }
            else
            {
                Count -= 1;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void OnIncreaseButtonUp(GameObject obj)
    {
        IsButtonDown = false;
    }

    public void OnDecreaseButtonDown(GameObject obj)
    {
        IsButtonDown = true;
        StopAllCoroutines();
        StartCoroutine(DetectAction(false));
    }

    public void OnDecreaseButtonUp(GameObject obj)
    {
        IsButtonDown = false;
    }

    public void OnOKButtonClicked()
    {
        string uid = Input.text.ToString();
        // The uid must be present, must parse as an int (for example "12a" fails) and must differ
        // from the player's own uid before the request is sent.
        if (string.IsNullOrEmpty(uid))
        {
            MessageBox.ShowDialog(Word.UIDCAN_NOT_EMPTY, MessageBox.StyleEnum.OK, null);
            return;
        }
        int intUid;
        if (!int.TryParse(uid, out intUid))
        {
            MessageBox.ShowDialog(Word.InvalideUID, MessageBox.StyleEnum.OK, null);
            return;
        }
        if (intUid == Global.Instance.PlayerInfo.uid)
        {
            MessageBox.ShowDialog(Word.CanNotSendSlef, MessageBox.StyleEnum.OK, null);
            return;
        }
        GiveProp(_data.id, Count, intUid);
    }

    protected override void onGiveItems(JsonObject json)
    {
        base.onGiveItems(json);
        // The bag array under "bag" replaces Global's bag. If the given item no longer appears in
        // it, _data and the snapshot keep their old values.
        List<S_BagItem> result = JsonConvert.DeserializeObject<List<S_BagItem>>(json["bag"].ToString());
        Global.Instance.BagInfo = result;
        Global.Instance.OnBagInfoChanged();
        MessageBox.ShowDialog(Word.GivePropSuccess, MessageBox.StyleEnum.OK, null);
        foreach (S_BagItem item in result)
        {
            if (item.id == _data.id)
            {
                _data = item;
                SnapShort.SetData(item);
                break;
            }
        }
    }

    /// <summary>
    /// Only the error case is handled here. The error code is passed to Bag's shared message
    /// lookup.
    /// </summary>
    protected override void onGiveProp(JsonObject json)
    {
        if (Convert.ToBoolean(json["error"]))
        {
            ServerErrorCode code = (ServerErrorCode)Convert.ToInt32(json["code"]);
            Bag.ShowErrorMessage(code);
        }
    }

    public void OnCloseButtonClicked()
    {
        Dispose();
        DialogFactory.Instance.DeSpwan(transform);
    }

    public void Close()
    {
        OnCloseButtonClicked();
    }
}
