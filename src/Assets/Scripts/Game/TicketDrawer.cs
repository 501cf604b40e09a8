using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 摸金（奖池）抽屉：显示奖池金额和已攒的次数
/// </summary>
public class TicketDrawer : MonoBehaviour
{
    public GameObject Content;
    public Text PoolText;
    public Text CountText;
    public Image ProgressImage;

    /// <summary>
    /// 抽屉是否拉开（内容是否显示）
    /// </summary>
    public bool IsOpen
    {
        get { return Content.activeSelf; }
        set { Content.SetActive(value); }
    }

    public void Open(int pool, int count, int maxCount)
    {
        PoolText.text = pool.ToString();
        CountText.text = string.Format("{0}/{1}", count, maxCount);
        ProgressImage.fillAmount = Mathf.Clamp01((float)count / maxCount);
        IsOpen = true;
    }
}
