using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 解锁下一炮倍的抽屉：显示下一炮倍、需要的钻石和已有的钻石
/// </summary>
public class UnLockCannonDrawer : MonoBehaviour
{
    public static UnLockCannonDrawer Instance;

    public GameObject Content;
    public Text MultiText;
    public Text DiamondText;
    public Image ProgressImage;

    /// <summary>
    /// 抽屉是否拉开（内容是否显示）
    /// </summary>
    public bool IsOpen
    {
        get { return Content.activeSelf; }
        set { Content.SetActive(value); }
    }

    void Awake()
    {
        Instance = this;
    }

    public void Open(long cannonMulti, long needDiamond, long diamond)
    {
        UpdateInfo(cannonMulti, needDiamond, diamond);
        IsOpen = true;
    }

    public void UpdateInfo(long cannonMulti, long needDiamond, long diamond)
    {
        MultiText.text = cannonMulti.ToString();
        DiamondText.text = string.Format("{0}/{1}", diamond, needDiamond);
        ProgressImage.fillAmount = needDiamond > 0 ? Mathf.Clamp01((float)diamond / needDiamond) : 1;
    }

    /// <summary>
    /// 还有炮倍可以解锁时显示抽屉
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 炮倍已满，不再显示抽屉
    /// </summary>
    public void Hidden()
    {
        IsOpen = false;
        gameObject.SetActive(false);
    }
}
