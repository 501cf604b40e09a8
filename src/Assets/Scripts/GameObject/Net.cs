/*
 * Net effect that turns its Fx on or off from the FX setting and returns itself to the NetFactory
 * pool 0.5 s after each enable.
 */
using UnityEngine;

public class Net : MonoBehaviour
{
    public GameObject Fx;

    private void OnStart()
    {
        OnEnable();
    }

    private void OnEnable()
    {
        if (Fx != null)
        {
            Fx.SetActive(Setting.IsFXOpen);
        }
        Invoke("Dispose", 0.5f);
    }

    private void Dispose()
    {
        NetFactory.Instance.DeSpwan(transform);
    }
}
