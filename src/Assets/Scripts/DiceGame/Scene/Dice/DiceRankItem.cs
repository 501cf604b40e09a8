/*
 * Shows one ranking row. The setters write a nickname and a formatted gold amount straight into
 * labels, and Clear blanks both labels.
 */
using UnityEngine;
using UnityEngine.UI;
public class DiceRankItem : MonoBehaviour {

    public Text NickNameText;
    public Text GoldText;

    public string NickName
    {
        set { NickNameText.text = value; }
    }
    public long Gold
    {
        set
        {
            GoldText.text = Utility.ConvertNumber2String(value);
        }
    }


    public void Clear()
    {
        NickNameText.text = string.Empty;
        GoldText.text = string.Empty;
    }

}
