/*
 * Wraps a bullet count label. IsShow stores the flag and activates or deactivates the whole
 * object, and BulletCount reads and writes the label text directly.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class PVPBulletCount : MonoBehaviour 
{
    public Text CountText;

    private bool _isShow;
    public bool IsShow
    {
        get
        {
            return _isShow;
        }
        set
        {
            _isShow = value;
            gameObject.SetActive(value);
        }

    }

    public string BulletCount
    {
        get
        {
            return CountText.text;
        }
        set
        {
            CountText.text = value.ToString();
        }
    }
}
