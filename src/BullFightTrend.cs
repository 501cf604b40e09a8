using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BullfightTrend : MonoBehaviour
{
    private const int TREND_COUNT = 10;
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

        for (; i + data.Count < TREND_COUNT; i++)
        {
            for (int j = 0; j < data[i].Count; j++)
            {
                Transform target = VisualTreeHelper.FindChild(Parent, string.Format("{0}_{1}", i + 1, j));
                target.GetComponent<Image>().sprite = TransParentSprite;
            }
        }

        for (int k = i; k < data.Count; k++)
        {
            for (int j = 0; j < data[k].Count; j++)
            {
                Transform target = VisualTreeHelper.FindChild(Parent, string.Format("{0}_{1}", j + 1, k));
                target.GetComponent<Image>().sprite = data[k][j] ? WinSprite : LoseSprite;
            }
        }
    }

    public void OnCloseButtonClicked()
    {
        BullFightFactory.Instance.DeSpwan(transform);
    }
}
