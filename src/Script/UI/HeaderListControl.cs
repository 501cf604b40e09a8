/*
 * Shows one avatar choice: SetData stores a URL and callback and starts an async load of that
 * image into HeaderImage, clicks pass the item to the callback, and IsSelected swaps the frame
 * between two border sprites.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 单个头像节点
/// </summary>
public class HeaderItem : MonoBehaviour
{
    /// <summary>
    /// 头像地址
    /// </summary>
    public string URL { get; set; }
    public Sprite NormalBorder;
    public Sprite SelectedBorder;

    /// <summary>
    /// 边框
    /// </summary>
    public Image FrameImage;

    /// <summary>
    /// 头像
    /// </summary>
    public Image HeaderImage;

    GenericDelegate<HeaderItem> OnSelectedChanged;
    bool _isSelected;

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="url"></param>
    /// <param name="onSelectedChanged"></param>
    public void SetData(string url, GenericDelegate<HeaderItem> onSelectedChanged)
    {
        OnSelectedChanged = onSelectedChanged;
        URL = url;

        //加载头像
        AsyncImageDownload.CreateSingleton().SetAsyncImage(url, HeaderImage,
            (u) =>
            {
                // The check returns true only while HeaderImage exists and its object is active.
                if (HeaderImage != null && HeaderImage.gameObject.activeSelf)
                {//如果这个节点还存在的话，就赋值，不然就放弃下载，这个节点已经不存在了
                    return true;
                }

                return false;
            }, true);
    }

    /// <summary>
    /// 当前是否被选中状态
    /// </summary>
    public bool IsSelected 
    {
        get
        {
            return this._isSelected;
        }
        set
        {
            _isSelected = value;
            // Setting this only changes the frame sprite and never calls the callback.
            FrameImage.sprite = value ? SelectedBorder : NormalBorder;
        }
    }

    public void OnClick()
    {
        // Before SetData runs, the callback is null, so a click does nothing.
        if (OnSelectedChanged != null)
        {
            OnSelectedChanged(this);
        }
    }
}
