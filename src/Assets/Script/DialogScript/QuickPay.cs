using UnityEngine;
using UnityEngine.UI;

public class DiamonQuickPay : SDKDialog {

    // Use this for initialization
    void Start () {
    
    }
	

    protected override void OnDispose() {
        
    }
    public void OnQuickPayButtonClick() {
        PayForDiamonQuickly();
    }
	// Update is called once per frame
	void Update () {
	
	}
}
