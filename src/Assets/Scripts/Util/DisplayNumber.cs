/*
 * Shows a number from 0 to 99 as two digit sprites chosen from NumberSprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class DisplayNumber : MonoBehaviour
{
    public List<Sprite> NumberSprites;
    public Image TenImage;
    public Image OneImage;
    private int _numeber;

    public int Number
    {
        get { return _numeber; }
        set
        {
            // Out-of-range values and the value already held are ignored. Because the field starts
            // at 0, setting 0 first leaves the sprites as they are. For 47, ten is 4 and one is 7.
            if (value > 99 || value < 0 || _numeber == value)
            {
                return;
            }
            _numeber = value;
            var ten = value / 10;
            var one = value % 10;
            TenImage.sprite = NumberSprites[ten];
            OneImage.sprite = NumberSprites[one];
        }
    }

}
