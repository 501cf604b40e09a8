using UnityEngine;

public class ColliderDetection
{
    /// <summary>
    /// 圆（世界坐标的圆心与半径）是否与屏幕矩形相交
    /// </summary>
    public static bool IsCircleIntersectRectangle(float x, float y, float radius)
    {
        float yMin = ConfigManager.GameConfig.ScreenYMin;
        float yMax = ConfigManager.GameConfig.ScreenYMax;
        float xMin = yMin * Camera.main.aspect;
        float xMax = yMax * Camera.main.aspect;

        //矩形上离圆心最近的点
        float nearestX = Mathf.Clamp(x, xMin, xMax);
        float nearestY = Mathf.Clamp(y, yMin, yMax);
        float dx = x - nearestX;
        float dy = y - nearestY;
        return dx * dx + dy * dy <= radius * radius;
    }
}
