/*
 * Popup that asks for a gift amount and hands it, with the gift config, to the callback given in
 * SetData, then closes.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class SendGift : DialogBase
{
    public InputField GiftAccount;
    private GenericDelegate<S_GiftConfig,int> _callBack;
    public Text PlaceHold;
    private S_GiftConfig _config;

    protected override void OnCreate()
    {
        PlaceHold.text = string.Empty;
    }

    protected override void OnDispose()
    {
        PlaceHold.text = string.Empty;
        GiftAccount.text = string.Empty;
    }

    /// <summary>
    /// Must be called after spawning; the placeholder text is built from the gift's name.
    /// </summary>
    public void SetData(S_GiftConfig config, GenericDelegate<S_GiftConfig,int> callBack)
    {
        _config = config;
        _callBack = callBack;
        PlaceHold.text = string.Format(Word.SendGift, config.name);
    }

    public void OnOK()
    {
        if (_callBack != null)
        {
            int count;
            // An unparsable or empty amount leaves count at 0, and the callback is still called
            // with 0.
            int.TryParse(GiftAccount.text, out count);
            _callBack(_config, count);
        }
        Close();
    }
}
