/*
 * Dialog that sells a gift pack through the payment flow inherited from SDKDialog. Close plays a
 * sound and despawns the dialog. Buying is refused with a message when the player already has
 * noble status.
 */
using UnityEngine;

public class NobelGift : SDKDialog {

    protected override void OnCreate() {
        base.OnCreate();
    }

    protected override void OnDispose() {
    }

    public void OnCloseButtonClick() {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Close);
        DialogFactory.Instance.DeSpwan(transform);
    }
    public void OnBuyButtonClick() {
        // Stop here so a player who is already noble cannot pay again; no click sound plays in
        // that case.
        if (Global.Instance.IsNoble) {
            MessageBox.ShowDialog(Word.YOU_ALREADY_NOBLE, MessageBox.StyleEnum.OK);
            return;
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        PayForGift();
    }

    
}
