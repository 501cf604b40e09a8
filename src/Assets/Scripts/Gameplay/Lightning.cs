/*
 * Draws a lightning chain: Refresh walks a list of points, and DrawLine builds one stretched,
 * rotated line plus a joint at each end for every neighbouring pair.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lightning : MonoBehaviour
{

    public GameObject LightningLinePrefab;//闪电链线预制体
    public GameObject LightningPotPrefab;//闪电链接点预制体
    public float LineLength = 0.0f;//闪电链接点预制体的长度是70

    /// <summary>
    /// N points give N-1 segments, so fewer than two points draw nothing; objects from earlier
    /// calls stay.
    /// </summary>
    public void Refresh(List<Vector3>points)
    {
        //points 从服务器过来的是客户端显示的坐标
        for (int i = 0; i < points.Count - 1; i++)
        {
            DrawLine(points[i], points[i + 1]);
        }

    }

    public void DrawLine(Vector3 start, Vector3 end)
    {
        Vector3 direction = end - start;

        GameObject line = Instantiate(LightningLinePrefab);//画数量多的
        line.transform.SetParent(transform, false);
        line.transform.localPosition = start;

        var distance = Vector3.Distance(start, end);
        // Stretches the line along its local Y, e.g. LineLength 70 and distance 140 give scale 2.
        var scale = distance / LineLength;

        line.transform.localScale = new Vector3(0.3f,scale, 1);

        line.transform.eulerAngles = Quaternion.FromToRotation(Vector3.up,direction).eulerAngles;
        // Joints are made per segment, so each inner point of the chain gets two overlapping
        // joints.
        GameObject potStart = Instantiate(LightningPotPrefab);
        GameObject potEnd = Instantiate(LightningPotPrefab);

        potStart.transform.SetParent(transform, false);
        potEnd.transform.SetParent(transform, false);
        potStart.transform.localPosition = start;
        potEnd.transform.localPosition = end;

    }
}
