/*
 * Shows one past roll of three dice as face images, their sum and a name from Utility.GetDiceName.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class HistoryDiceItem : MonoBehaviour
{
   
    public List<Image> DiceImages;
    public Text NumText;
    public Text DetermineText;
    public List<Sprite> DiceSprites;

    public void SetData(List<int> dices)
    {
        // Any other count, or null, leaves the display unchanged.
        if (dices == null || dices.Count != 3)
        {
            return;
        }
        var num = 0;
        for(int i = 0; i < dices.Count; ++i)
        {
            var dice = dices[i];
            // Each die value indexes DiceSprites directly. Rolling 2, 3 and 5 shows a sum of 10.
            DiceImages[i].sprite = DiceSprites[dice];
            num += dice;
        }
        NumText.text = Utility.ConvertNumber2String(num);
        DetermineText.text = Utility.GetDiceName(dices);
    }
}
