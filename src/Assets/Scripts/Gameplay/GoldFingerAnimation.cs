/*
 * Displays a non-negative multiplier as sprite digits: Show hides every renderer, splits the value
 * into up to eight decimal digits, and turns on one renderer per digit, with the most significant
 * digit in Renders[0].
 */
using UnityEngine;
using System.Collections.Generic;

public class GoldFingerAnimation : MonoBehaviour
{
    private const int MaxNumberCount = 8;
    private const int InvalideNumber = -1;

    public GameObject Word;
    public List<Sprite> NumberSprites;
    public List<SpriteRenderer> Renders;

    public void Show(int multi)
    {
      
        // Every renderer is cleared first so that digits from an earlier, longer value do not
        // remain.
        foreach (SpriteRenderer item in Renders)
        {
            item.GetComponent<SpriteRenderer>().sprite = null;
            item.gameObject.SetActive(false);
        }

        List<int> numbers = new List<int>();
        // For 305 the quotients for i=0..2 are 305, 30 and 3, which insert 5, 0 and 3 at the front
        // to make [3,0,5]. The five remaining powers append -1, so only Renders[0..2] are shown.
        for (int i = 0; i < MaxNumberCount; i++)
        {
            int n = (multi / (int)Mathf.Pow(10, i));
            if (n == 0)
            {
                numbers.Add(InvalideNumber);
            }else
            {
                numbers.Insert(0, n % 10);
            }
        }

        for (int i = MaxNumberCount -1 ; i >= 0; i--)
        {
            if(numbers[i] != InvalideNumber)
            {
                Renders[i].gameObject.SetActive(true);
                Renders[i].sprite = NumberSprites[numbers[i]];
            }
        }

    }
}
