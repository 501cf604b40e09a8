using System;
using UnityEngine;

/// <summary>
/// 铺满海面的触摸层：按下时通知一次 PointDown，按住期间每帧通知 Pressed（开炮）
/// </summary>
public class EventListener : MonoBehaviour
{
    public static EventListener Instance;

    public event Action PointDown;
    public event Action Pressed;

    bool _isPressed;

    /// <summary>
    /// 当前触摸点（屏幕坐标）
    /// </summary>
    public Vector3 CurrentInputPos
    {
        get { return Input.mousePosition; }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDisable()
    {
        _isPressed = false;
    }

    void Update()
    {
        if (!Input.GetMouseButton(0))
        {
            _isPressed = false;
            return;
        }
        if (!_isPressed)
        {
            _isPressed = true;
            if (PointDown != null)
            {
                PointDown();
            }
        }
        if (Pressed != null)
        {
            Pressed();
        }
    }
}
