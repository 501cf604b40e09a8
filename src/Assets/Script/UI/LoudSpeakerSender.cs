/*
 * Dialog for sending a loudspeaker broadcast. It shows past broadcasts, rejects empty input
 * locally, sends the text and handles the server reply. On error, the reply code picks a message,
 * falling back to the unknown-error text with the code filled in. On success, the dialog closes
 * and the local diamond count drops by 10 before player info listeners are notified.
 */
using UnityEngine;

public class LoudSpeakerSender : DialogBase
{
    public UnityEngine.UI.InputField ContentInput;

    public UnityEngine.UI.Text History;

    protected override void OnCreate()
    {
        ContentInput.text = string.Empty;
        // The history is read once, when the dialog opens.
        History.text = GetLoudSpeakerHistory();
    }

    protected override void OnDispose()
    {
        ContentInput.text = string.Empty;
    }
    public void OnSendButtonClick()
    {
        if (string.IsNullOrEmpty(ContentInput.text))
        {
            MessageBox.ShowDialog(Word.LoudSpeakerCanNotEmpty,MessageBox.StyleEnum.OK);
            return;
        }
        SendLoudSpeaker(ContentInput.text);
    }

    protected override void SendLoudSpeakerCallBack(SimpleJson.JsonObject json)
    {
        S_CallBackPacketHeader callBackPacketHeader = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callBackPacketHeader.error)
        {
            // Codes not listed below keep this fallback text.
            string errorMessage = string.Format(Word.UNKNOWN_ERROR, callBackPacketHeader.code);
            switch ((ServerErrorCode)callBackPacketHeader.code)
           {
                case ServerErrorCode.FA_ERROR_PARAMS:
                    errorMessage = Word.FA_ERROR_PARAMSL;
                    break;
                case ServerErrorCode.YOU_CAN_NOT_DO_THIS_OP:
                    errorMessage = Word.LOUD_SPEAKER_TOO_TIMES;
                    break;
                case ServerErrorCode.NOT_ENOUGH_MONEY:
                    errorMessage = Word.TooPoorOnDiamond;
                    break;
                case ServerErrorCode.YOU_CAN_NOT_DO_THIS_YET:
                    errorMessage = Word.LOUT_SPEAKER_VIP_NOT_ENOUGH;
                    break;
                case ServerErrorCode.PLAYER_NICKNAME_TOO_LONG:
                    errorMessage = Word.LOUDSPEAKER_LENGTH_LIMIT;
                    break;
           }
            MessageBox.ShowDialog(errorMessage, MessageBox.StyleEnum.OK);
        }
        else
        {
            DialogFactory.Instance.DeSpwan(transform);
            Global.Instance.PlayerInfo.jewel -= 10;
            Global.Instance.OnPlayerInfoChanged();
        }
    }

    private string GetLoudSpeakerHistory()
    {
        const string lineBreak = "\n";
        // Starts as null, so an empty history yields null; otherwise every entry is preceded by a
        // newline, so the text begins with a blank line.
        string message = null;
        foreach (var text in LoudSpeaker.MessageHistory)
        {
            message += lineBreak;
            message += text;
        }
        return message;
    }

}
