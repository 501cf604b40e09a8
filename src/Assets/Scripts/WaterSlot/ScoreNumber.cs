/*
 * Shows a score of up to eight digits with one Image per digit, taking sprites from NumberSprites
 * by digit value.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScoreNumber : MonoBehaviour
{
    public Image JinbiText;
    public List<Image> Numbers;

    public List<Sprite> NumberSprites;

    private int _number;

    public void ShowNumber(int number)
    {
        gameObject.SetActive(true);

        // Digits are stored least significant first, so Numbers[0] shows the ones digit. For 305,
        // entries 0-2 are 5, 0 and 3 and the rest are -1.
        List<int> digits = new List<int>();

        //从右往左取出1-8位数字
        for (int i = 0; i < 8; i++)
        {
            int tempNumber = number / (int)Mathf.Pow(10, i);

            // Only leading zeros become -1 and are hidden; an inner zero such as the tens of 305
            // stays visible because the quotient is still non-zero. Index 0 is never hidden, so a
            // score of 0 shows a single 0.
            if (tempNumber == 0 && i > 0)
            {
                digits.Add(-1);
            }
            else
            {
                digits.Add(tempNumber % 10);
            }
        }

        for (int i = 0; i < 8; i++)
        {
            if (digits[i] < 0)
            {
                Numbers[i].gameObject.SetActive(false);
            }
            else
            {
                Numbers[i].gameObject.SetActive(true);
                Numbers[i].sprite = NumberSprites[digits[i]];
            }

        }
    }
}
