/*
 * Checks the name and ID number entered for real-name verification, showing a message box at the
 * first field that fails. On success it marks the player as verified, despawns the dialog and runs
 * the optional HiddenButtonAction.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;

public class RealName : MonoBehaviour {

    public InputField NameInput;
    public InputField NumberInput;

    public GenericDelegate HiddenButtonAction;

    public void OnOKButtonClicked() {

        // The name must be one or more characters, all from the single range in the pattern.
        bool nameResult = Regex.IsMatch(NameInput.text, "^[一-龥]+$", RegexOptions.IgnoreCase);
        if (!nameResult) {
            MessageBox.ShowDialog(Word.RealNameNameErrro, MessageBox.StyleEnum.OK);
            return;
        }

        // Accepts 15 digits, 18 digits, or 17 digits followed by X or x. For example,
        // "12345678901234567X" passes, while a 16-digit entry fails.
        bool numberResult = Regex.IsMatch(NumberInput.text,
            "^(^\\d{15}$|^\\d{18}$|^\\d{17}(\\d|X|x))$", RegexOptions.IgnoreCase);
        if (!numberResult) {
            MessageBox.ShowDialog(Word.RealNameNumberError, MessageBox.StyleEnum.OK);
            return;
        }

        // Verification is recorded only inside the callback, so it happens only after the player
        // dismisses the confirmation.
        MessageBox.ShowDialog(Word.RealNameOK, MessageBox.StyleEnum.OK, isOK => {
            Global.Instance.IsAuthenRealNumber = true;
            DialogFactory.Instance.DeSpwan(transform);
            if (HiddenButtonAction!=null) {
                HiddenButtonAction();
            }
        });
    }

    public void OnCloseButtonClicked() {
        DialogFactory.Instance.DeSpwan(transform);
    }
}
