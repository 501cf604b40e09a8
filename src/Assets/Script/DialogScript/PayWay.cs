/*
 * Dialog that lets the player choose a payment method and reports the choice through
 * SelectedPayWay. The dialog closes after any choice, and dismissing it reports Invalide.
 */
using UnityEngine;

public class PayWay : DialogBase {

    public enum PayWayEnum {
        Invalide = 0,
        AliPay = 1,
        WChatPay = 2,
        YLPay = 3,
    }

    public GenericDelegate<PayWayEnum> SelectedPayWay;

    protected override void OnCreate() {
        
    }

    protected override void OnDispose() {
        
    }

    /// <summary>
    /// The button supplies the int, which is cast straight to the enum, so the button values must
    /// match the enum numbers, for example 1 for AliPay.
    /// </summary>
    public void OnClick(int way) {
        if (SelectedPayWay!=null) {
            SelectedPayWay((PayWayEnum)way);
        }
        Close();
    }

    public void OnClickCloseButton() {
        if (SelectedPayWay != null) {
            SelectedPayWay(PayWayEnum.Invalide);
        }
        Close();
    }
    
}
