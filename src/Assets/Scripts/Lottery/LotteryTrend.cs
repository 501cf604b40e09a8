/*
 * Draws a trend chart of recent outcomes as dots joined by lines on a grid whose corners are the
 * StartPoint and EndPoint transforms. OnCreate destroys the previous drawing and calls
 * GetLotteryTrend after 0.1 s. onGetEveryColorOutCome parses the outcome list and fills the two
 * "last gold" labels. It then pads the list to twenty columns and passes it to Draw, which places
 * one DotPrefab per value and one stretched LinePrefab per neighbouring pair. OnDispose cancels
 * the pending delayed call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJson;
using Newtonsoft.Json;
using System.Linq;

public class LotteryTrend : DialogBase
{

    public Transform StartPoint;
    public Transform EndPoint;

    public GameObject DotPrefab;
    public GameObject LinePrefab;
    public GameObject TrendPrefab;
    public Text LastGoldDragenTime;
    public Text LastGoldTurtleTime;
	// Use this for initialization
	void Start () {
    }

    /// <summary>
    /// Starting values only: both sizes are recomputed from the anchor positions each time outcome
    /// data arrives.
    /// </summary>
    private float GridWidth=42.1f;
    private float GridHeight=46f;

    private List<GameObject> Dots = new List<GameObject>();
    private List<GameObject> Lines = new List<GameObject>();

    /// <summary>
    /// Old dots and lines are destroyed before the lists are cleared, so reopening the dialog never
    /// stacks a new chart on top of the old one.
    /// </summary>
    protected override void OnCreate()
    {
        foreach (GameObject obj in Lines)
        {
            Destroy(obj);
        }
        foreach (GameObject dot in Dots)
        {
            Destroy(dot);
        }
        Lines.Clear();
        Dots.Clear();
        LeanTween.delayedCall(gameObject, 0.1f, () =>
        {
            GetLotteryTrend();
        });
        
    }

    protected override void onGetEveryColorOutCome(JsonObject json)
    {
        // Twenty columns (0..19) span nineteen intervals and seven rows (0..6) span six, so column
        // 19 and row 6 land exactly on EndPoint.
        GridWidth = (EndPoint.position.x-StartPoint.position.x) / 19;
        GridHeight = (EndPoint.position.y - StartPoint.position.y) / 6;
        List<int> datas = JsonConvert.DeserializeObject <List<int>>(json["outCome"].ToString());
        if (json.ContainsKey("lastGoldDragon") && json.ContainsKey("lastGoldTurtle"))
        {
            string goldDragen = json["lastGoldDragon"].ToString();
            string goldTurtle = json["lastGoldTurtle"].ToString();
            // A value equal to the fixed sentinel string compared here is shown as an empty label.
            LastGoldDragenTime.text = goldDragen == "1970-01-01 08:00:00" ? string.Empty : goldDragen;
            LastGoldTurtleTime.text = goldTurtle == "1970-01-01 08:00:00" ? string.Empty : goldTurtle;
        }
        // Padding goes at the front so the newest values stay right-aligned; for example, 15
        // outcomes get 5 leading -1 entries and columns 0-4 stay empty. With more than 20 outcomes
        // the count is negative and nothing is inserted.
        int count = 20 - datas.Count;
        for(int i=0;i<count;i++)
        {
            datas.Insert(0,-1);
        }
        Draw(datas);
    }

    protected override void OnDispose()
    {
        LeanTween.cancel(gameObject);
    }

    /// <summary>
    /// Column indexes the horizontal step and row the vertical step, both measured from StartPoint
    /// in world space.
    /// </summary>
    private Vector3 GetPosition(int column,int row)
    {
        float x=StartPoint.position.x +GridWidth*column;
        float y=StartPoint.position.y +GridHeight*row;
        return new Vector3(x,y,0);
    }

    private void Draw(List<int> data)
    {
        for(int i=0;i<data.Count;i++)
        {
            // Negative entries are padding and get neither a dot nor an outgoing line.
            if (data[i]<0)
            {
                continue;
            }
            if(i+1<data.Count)
            {
                DrawLine(GetPosition(i,data[i]),GetPosition(i+1,data[i+1]));
            }
            DrawDot(GetPosition(i,data[i]));
        }
    }

    /// <summary>
    /// Scaling Y by the distance and rotating the up axis onto the direction makes the line span
    /// both points, given a prefab one unit long along Y whose pivot sits at its start.
    /// </summary>
    private void DrawLine(Vector3 startPosition,Vector3 endPosition)
    {
        Vector3 direction=endPosition -startPosition;

        GameObject go=Instantiate(LinePrefab);
        go.transform.SetParent(transform,false);
        go.transform.position = startPosition;
        
        float distance=Vector3.Distance(startPosition,endPosition);
        go.transform.localScale=new Vector3(1,distance,1);
        go.transform.eulerAngles=Quaternion.FromToRotation(Vector3.up, direction).eulerAngles;

        Lines.Add(go);
    }

    private void DrawDot(Vector3 position)
    {
        GameObject go=Instantiate(DotPrefab);
        go.transform.SetParent(transform,false);
        Dots.Add(go);
        go.transform.position = position;
    }
}
