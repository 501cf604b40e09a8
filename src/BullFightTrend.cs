/*
 * Draws a grid of win or lose marks for four doors over the last ten rounds. Each cell is the
 * child of Parent named "door_round", for example "2_7".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BullFightTrend : MonoBehaviour
{
    private const int TREND_COUNT = 10;
    private const int DOOR_COUNT = 4;
    public Sprite WinSprite;
    public Sprite LoseSprite;
    public Sprite TransParentSprite;
    public Transform Parent;

    public void SetData(List<List<bool>> data)
    {
        if (data == null)
        {
            return;
        }

        int i = 0;

        // Right-aligns the data, leaving the oldest slots blank. With data.Count 3, i runs up to
        // 7, so slots 0 to 6 become transparent and slots 7 to 9 show data[0] to data[2]. With
        // more than ten rounds, only the first ten are drawn.
        for (; i + data.Count < TREND_COUNT; i++)
        {
            for (int j = 0; j < DOOR_COUNT; j++)
            {
                Transform target = VisualTreeHelper.FindChild(Parent, string.Format("{0}_{1}", j + 1, i));
                target.GetComponent<Image>().sprite = TransParentSprite;
            }
        }

        for (int k = i; k < TREND_COUNT; k++)
        {
            for (int j = 0; j < data[k - i].Count; j++)
            {
                Transform target = VisualTreeHelper.FindChild(Parent, string.Format("{0}_{1}", j + 1, k));
                target.GetComponent<Image>().sprite = data[k - i][j] ? WinSprite : LoseSprite;
            }
        }
    }

    public void OnCloseButtonClicked()
    {
        BullFightFactory.Instance.DeSpwan(transform);
    }
}
