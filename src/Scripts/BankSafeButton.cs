using UnityEngine;

/// <summary>
/// 破产后等待救济金（保险箱）的按钮
/// </summary>
public class BankSafeButton : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hidden()
    {
        gameObject.SetActive(false);
    }
}
