/*
 * Collects a phone number. OK passes the input text and the stored item ID to the Converter that
 * created it, then destroys itself; Close destroys it without exchanging.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhoneNum : MonoBehaviour 
{
    [HideInInspector]
    public Converter Controler;

    [HideInInspector]
    public int ID;

    public InputField PhoneText;

    public void Close()
    {
        Destroy(gameObject);
    }

    public void OnOKButtonClick()
    {
        Controler.Exchange(ID, PhoneText.text);
        Destroy(gameObject);
    }
}
