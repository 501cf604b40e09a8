/// <summary>
/// 服务端坐标点（子弹出生位置等）
/// </summary>
public class Point
{
    public float x;
    public float y;

    public Point(float x, float y)
    {
        this.x = x;
        this.y = y;
    }
}
