using System.Collections.Generic;

/// <summary>
/// 鱼的轨迹配置（Config/Track.json）
/// </summary>
public class TrackConfig
{
    public int ID;
    public List<TrackPoint> MovePoints;

    public class TrackPoint
    {
        public float x;
        public float y;
        public float Angle;
    }
}
