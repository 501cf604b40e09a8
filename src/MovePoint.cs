using UnityEngine;

/// <summary>
/// 鱼在轨迹上的一个点：客户端位置与朝向
/// </summary>
public class MovePoint
{
    public Vector2 Position;
    public float Angle;
}
