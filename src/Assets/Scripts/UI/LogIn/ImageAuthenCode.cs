/*
 * Shows a four-digit picture code for a phone number and reports the outcome through Handler.
 * SetData draws four random digits into NumberImages and keeps them as a string. On OK the typed
 * text is compared with that string, and on a match Handler receives
 * Utility.EncryptImageAuthenCode's result, the code and its timestamp. Closing or disposing the
 * dialog while Handler is still set calls it with three nulls, which the caller reads as a cancel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ImageAuthenCode : DialogBase
{
    public List<Sprite> NumberSprites;
    public InputField InputText;

    public List<Image> NumberImages;
    private string currentAuthenCode;
    public GenericDelegate<string, string, string> Handler;

    private string _PhoneNumber;
    public void SetData(string phoneNo)
    {
        _PhoneNumber = phoneNo;

        List<int> numbers = Generat4Number(out currentAuthenCode);
        for (int i = 0; i < numbers.Count; i++)
        {
            // NumberImages needs at least four images, one for each digit.
            NumberImages[i].sprite = NumberSprites[numbers[i]];
        }
    }

    protected override void OnCreate()
    {
    }

    protected override void OnDispose()
    {
        _PhoneNumber = null;
        if (Handler != null)
        {
            Handler(null, null, null);
        }
        Handler = null;
        currentAuthenCode = null;
        InputText.text = string.Empty;
    }

    public void OnOKButtonClciked()
    {
        if (InputText.text != currentAuthenCode)
        {
            MessageBox.ShowDialog(Word.ConfirmCodeError, MessageBox.StyleEnum.OK);
            return;
        }

        if (Handler != null)
        {
            string timeStamp;
            string result = Utility.EncryptImageAuthenCode(_PhoneNumber, currentAuthenCode, out timeStamp);
            Handler(result, currentAuthenCode, timeStamp);
            // Cleared so that OnDispose finds no Handler and does not follow the result with a
            // null call.
            Handler = null;
        }

        DialogFactory.Instance.DeSpwan(this.transform);
    }

    public void OnCloseButtonClicked()
    {
        DialogFactory.Instance.DeSpwan(this.transform);

        if (Handler != null)
        {
            Handler(null, null, null);
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so each digit is 0 to 9 and NumberSprites
    /// needs ten entries; digits are appended as text, so 0, 7, 0, 3 gives "0703" with the leading
    /// zero kept.
    /// </summary>
    public List<int> Generat4Number(out string authenCode)
    {

        List<int> numbers = new List<int>();
        authenCode = string.Empty;
        for (int i = 0; i < 4; i++)
        {
            int number = UnityEngine.Random.Range(0, 10);

            numbers.Add(number);
            authenCode += number;
        }
        return numbers;
    }
}
