/*
 * Redeems a gift code. OK rejects an empty input and otherwise sends the code with ExchangeCDKey.
 * onGetSpreeReward applies the money and jewel values from the reply and shows success, and
 * ExchangeCDKeyCallBack maps error codes to messages.
 */
using System;
using SimpleJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Pomelo.DotNetClient;
using UniRx;

/// <summary>
/// 兑换码
/// </summary>
public class ConvertCode : DialogBase
{
    public InputField CDKeyInput;

    /// <summary>
    /// 创建界面时处理的动作
    /// </summary>
    protected override void OnCreate()
    {
        // The input is cleared on both create and dispose, so a reused dialog does not show an old
        // code.
        CDKeyInput.text = string.Empty;
    }

    /// <summary>
    /// 销毁界面时处理的动作
    /// </summary>
    protected override void OnDispose()
    {
        CDKeyInput.text = string.Empty;
    }

    public void OnOKButtonClick()
    {
        // Only null or empty text is rejected; a code made of spaces is still sent.
        if(string.IsNullOrEmpty(CDKeyInput.text))
        {
            MessageBox.ShowDialog(Word.CDKeyCANNOTEMPTY, MessageBox.StyleEnum.OK);
            return;
        }

        ExchangeCDKey(CDKeyInput.text);
    }

    protected override void onGetSpreeReward(JsonObject json)
    {
        // The reply values replace the player's money and jewel rather than adding to them, and
        // OnPlayerInfoChanged then notifies listeners.
        long money = Convert.ToInt64(json["money"].ToString());
        long jewel = Convert.ToInt64(json["jewel"].ToString());
        MessageBox.ShowDialog(Word.ConvertSuccess, MessageBox.StyleEnum.OK);
        Global.Instance.PlayerInfo.money = money;
        Global.Instance.PlayerInfo.jewel = jewel;
        Global.Instance.OnPlayerInfoChanged();
    }

    protected override void ExchangeCDKeyCallBack(JsonObject json)
    {
        S_CallBackPacketHeader result = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (result.error)
        {
            // Codes without a case below keep the generic message with the numeric code. A reply
            // without the error flag shows nothing here.
            string message = string.Format(Word.UNKNOWN_ERROR, result.code);

            switch ((ServerErrorCode)result.code)
            {
                case ServerErrorCode.FA_SPREE_IS_USED_ALREADY:
                    {
                        message = Word.FA_SPREE_TYPE_NOT_IN_DB;
                        break;
                    }

                case ServerErrorCode.FA_SPREE_TYPE_USED_ALREADY:
                    {
                        message = Word.FA_SPREE_TYPE_USED_ALREADY;
                        break;
                    }

                case ServerErrorCode.FA_SPREE_CHANNEL_ERROR:
                    {
                        message = Word.FA_SPREE_CHANNEL_ERROR;
                        break;
                    }

                case ServerErrorCode.FA_SPREE_KEY_TIMEOUT:
                    {
                        message = Word.FA_SPREE_KEY_TIMEOUT;
                        break;
                    }

                case ServerErrorCode.FA_SPREE_TYPE_NOT_IN_DB:
                    {
                        message = Word.FA_SPREE_TYPE_NOT_IN_DB;
                        break;
                    }

                default:
                    break;
            }
            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK);
        }
    }
}
