using UnityEngine;
using UnityEngine.UI;

public class GoldQuickPay : SDKDialog {

    // Use this for initialization
    void Start () {
    
    }
	
    protected override void OnDispose() {
        
    }

    public void OnQuickPayButtonClick() {
        PayForGoldQuickly();
    }
	// Update is called once per frame
	void Update () {
	
	}
}
