/*
 * Dialog whose button closes it and opens the shop.
 */
using UnityEngine;

public class VIPQuickPay : SDKDialog {

    // Use this for initialization
    void Start () {
    
    }
	
    protected override void OnDispose() {
        
    }

    public void OnVIPPayButtonClicked() {
        Close();
        // Sets the Context flag before the shop opens.
        Global.Instance.Context = true;
        // The shop opens through the first factory that exists, checked in the order bullfight,
        // lottery, then dice. The general DialogFactory is used only when none of those exist.
        if (BullFightFactory.Instance != null) {
            BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.Shop);
            return;
        } else if (LotteryDialog.Instance!=null) {
            LotteryDialog.Instance.Spwan(LotteryDialog.PrefabTypeEnum.Shop);
            return;
        } else if (DiceFactory.Instance != null) {
            DiceFactory.Instance.Spwan(DiceFactory.PrefabTypeEnum.Shop);
            return;
        }

        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Shop);
    }

    // Update is called once per frame
    void Update () {
	
    }
}
