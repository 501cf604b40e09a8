using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 活动轮播图：子项横向排列，每隔 StayTime 秒向左滑到下一张，循环播放
/// </summary>
public class Carousel : MonoBehaviour
{
    public float StayTime = 3f;
    public float MoveTime = 0.5f;

    private readonly List<RectTransform> _children = new List<RectTransform>();
    private int _currentIndex;
    private float _stayedTime;

    /// <summary>
    /// 当前显示的子项序号
    /// </summary>
    public int CurrentIndex
    {
        get { return _currentIndex; }
    }

    public void AddChild(RectTransform child)
    {
        child.SetParent(transform, false);
        child.localScale = Vector3.one;
        _children.Add(child);
        Layout();
    }

    void Update()
    {
        if (_children.Count < 2)
        {
            return;
        }
        _stayedTime += Time.deltaTime;
        if (_stayedTime >= StayTime)
        {
            _stayedTime = 0f;
            int previous = _currentIndex;
            _currentIndex = (_currentIndex + 1) % _children.Count;
            Layout();
            Slide(_children[previous], _children[_currentIndex]);
        }
    }

    /// <summary>
    /// 当前项在中间，之后的依次排在右边，前一项在左边
    /// </summary>
    private void Layout()
    {
        float width = GetComponent<RectTransform>().sizeDelta.x;
        int count = _children.Count;
        for (int i = 0; i < count; i++)
        {
            int offset = (i - _currentIndex + count) % count;
            if (offset == count - 1 && count > 2)
            {
                offset = -1;
            }
            LeanTween.cancel(_children[i].gameObject);
            _children[i].localPosition = new Vector3(offset * width, 0f, 0f);
        }
    }

    /// <summary>
    /// 上一项从中间滑出到左边，当前项从右边滑入到中间
    /// </summary>
    private void Slide(RectTransform previous, RectTransform current)
    {
        float width = GetComponent<RectTransform>().sizeDelta.x;
        Vector3 rest = previous.localPosition;
        previous.localPosition = Vector3.zero;
        LeanTween.moveLocalX(previous.gameObject, -width, MoveTime).setEase(LeanTweenType.easeOutQuad).onComplete = () =>
        {
            previous.localPosition = rest;
        };
        current.localPosition = new Vector3(width, 0f, 0f);
        LeanTween.moveLocalX(current.gameObject, 0f, MoveTime).setEase(LeanTweenType.easeOutQuad);
    }
}
