using UnityEngine;

/// <summary>
/// 黑幕的点击穿透开关：Isignore 为 true 时点击穿过本物体，为 false 时本物体挡住点击
/// </summary>
public class GUIRayIgnore : MonoBehaviour
{
    public bool Isignore = true;
}
