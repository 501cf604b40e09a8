/*
 * Plays a shake sound and swaps in three dice faces at once, then after a 3.1-second delay shows
 * their sum (2, 3 and 5 give 10) and a name for the roll.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DiceAnimation : MonoBehaviour
{
    public List<Sprite> DiceSprites;
    public List<Image> ResultDiceFaces;
    public Text ResultNumberText;
    public Text  ResultBigOrSmallText;
    
    public void Refresh(List<int> dices)
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.ShakeDice);
        ResultNumberText.text = string.Empty;
        ResultBigOrSmallText.text = string.Empty;
        int number = 0;
        for (int i = 0; i < 3; i++)
        {
            // Die values index DiceSprites directly, so it needs an entry at every value used.
            ResultDiceFaces[i].sprite = DiceSprites[dices[i]];
            number += dices[i];
        }
        LeanTween.delayedCall(this.gameObject, 3.10f, () => {
            ResultNumberText.text = number.ToString();
            ResultBigOrSmallText.text = Utility.GetDiceName(dices);
        });
    }
}
