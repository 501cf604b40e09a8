using System.Collections;
using UnityEngine;

/// <summary>
/// 桌上送出的礼物：沿弧线从送礼者飞到收礼者，停一下后销毁自己
/// </summary>
public class Gift : MonoBehaviour
{
    const float StayTime = 1.0f;

    /// <summary>
    /// 二次贝塞尔曲线，控制点为两端中点加上 bindVector
    /// </summary>
    public IEnumerator MoveToPosition(Vector3 from, Vector3 to, Vector3 bindVector, float time)
    {
        Vector3 control = (from + to) / 2 + bindVector;
        float elapse = 0;
        while (elapse < time)
        {
            float t = elapse / time;
            transform.position = (1 - t) * (1 - t) * from + 2 * t * (1 - t) * control + t * t * to;
            yield return null;
            elapse += Time.deltaTime;
        }
        transform.position = to;
        yield return new WaitForSeconds(StayTime);
        Destroy(gameObject);
    }
}
