/*
 * Switches the sprites of paired left and right dot images between enabled and disabled versions,
 * either for all dots at once or for one dot chosen by a one-based type.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LineTypeDot : MonoBehaviour {

    //以下都是从左至右
    public List<Sprite> EnableSprites;
    public List<Sprite> DisableSprites;

    public List<Image> LeftDots;
    public List<Image> RightDots;

    public void DisableAllDot()
    {
        // The loop is bounded by LeftDots.Count, so RightDots and DisableSprites need at least
        // that many entries.
        for (int i = 0; i < LeftDots.Count; i++)
        {
            LeftDots[i].sprite = DisableSprites[i];
            RightDots[i].sprite = DisableSprites[i];
        }
    }

    public void EnableAllDot()
    {
        for (int i = 0; i < LeftDots.Count; i++)
        {
            LeftDots[i].sprite = EnableSprites[i];
            RightDots[i].sprite = EnableSprites[i];
        }
    }

    public void EnableDot(int type)
    {
        //表格Z轴一致
        type--;
        // The type is one-based: type 1 becomes index 0, the leftmost dot.
        LeftDots[type].sprite = EnableSprites[type];
        RightDots[type].sprite = EnableSprites[type];
    }

    public void DisableDot(int type)
    {
        //表格Z轴一致
        type--;
        LeftDots[type].sprite = DisableSprites[type];
        RightDots[type].sprite = DisableSprites[type];
    }

}
