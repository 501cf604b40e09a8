using UnityEngine;

/// <summary>
/// 自转（装饰物、网），冰冻时暂停
/// </summary>
public class AutoRotation : MonoBehaviour
{
    /// <summary>
    /// 每秒转过的角度
    /// </summary>
    public float Speed = 90f;

    public bool IsPause;

    void Update()
    {
        if (!IsPause)
        {
            transform.Rotate(new Vector3(0f, 0f, Speed * Time.deltaTime));
        }
    }
}
