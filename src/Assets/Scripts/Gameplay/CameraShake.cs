using UnityEngine;

/// <summary>
/// 震屏，挂在主摄像机上
/// </summary>
public class CameraShake : MonoBehaviour
{
    public float ShakeTime = 0.5f;
    public float ShakeAmount = 0.2f;

    private float _leftTime;
    private Vector3 _originalPosition;

    public static void shakeCamera()
    {
        Camera camera = Camera.main;
        CameraShake shake = camera.GetComponent<CameraShake>();
        if (shake == null)
        {
            shake = camera.gameObject.AddComponent<CameraShake>();
        }
        shake.Shake();
    }

    private void Shake()
    {
        if (_leftTime <= 0f)
        {
            _originalPosition = transform.localPosition;
        }
        _leftTime = ShakeTime;
    }

    void Update()
    {
        if (_leftTime <= 0f)
        {
            return;
        }
        _leftTime -= Time.deltaTime;
        if (_leftTime > 0f)
        {
            Vector2 offset = Random.insideUnitCircle * ShakeAmount;
            transform.localPosition = _originalPosition + new Vector3(offset.x, offset.y, 0f);
        }
        else
        {
            transform.localPosition = _originalPosition;
        }
    }
}
