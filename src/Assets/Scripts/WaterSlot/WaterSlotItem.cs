using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 水浒传老虎机的一张牌
/// </summary>
public class WaterSlotItem : MonoBehaviour
{
    private const float ScrollSpaceTime = 0.05f;

    public Image CardImage;
    /// <summary>
    /// 牌面，下标为 CardType - 1（1-9，9 为水浒传）
    /// </summary>
    public List<Sprite> CardSprites;
    /// <summary>
    /// 连线时的选中框
    /// </summary>
    public GameObject ChosenFrame;
    /// <summary>
    /// 中奖牌的动画
    /// </summary>
    public Animator CardAnimator;
    public Color DarkColor = new Color(0.4f, 0.4f, 0.4f, 1f);

    private WaterCardStateEnum _state = WaterCardStateEnum.Invalid;

    /// <summary>
    /// 牌的类型，等到 Init/Appear 时才显示出来
    /// </summary>
    public int CardType { get; set; }

    /// <summary>
    /// 是否在中奖线上
    /// </summary>
    public bool IsSelected { get; set; }

    /// <summary>
    /// 所在中奖线的牌数
    /// </summary>
    public int LineItemsCount { get; set; }

    public WaterCardStateEnum State
    {
        get { return _state; }
        set
        {
            WaterCardStateEnum previous = _state;
            _state = value;
            switch (value)
            {
                case WaterCardStateEnum.Init:
                case WaterCardStateEnum.Appear:
                    ShowCard();
                    ChosenFrame.SetActive(false);
                    CardImage.color = Color.white;
                    break;
                case WaterCardStateEnum.RandomScroll:
                    ChosenFrame.SetActive(false);
                    CardImage.color = Color.white;
                    if (previous != WaterCardStateEnum.RandomScroll)
                    {
                        StartCoroutine(Scroll());
                    }
                    break;
                case WaterCardStateEnum.BeChosen:
                    ChosenFrame.SetActive(IsSelected);
                    break;
                case WaterCardStateEnum.DisplayAnimation:
                    if (IsSelected)
                    {
                        CardAnimator.SetInteger("LineItemsCount", LineItemsCount);
                        CardAnimator.SetInteger("CardType", CardType);
                    }
                    break;
                case WaterCardStateEnum.ShowResult:
                    ChosenFrame.SetActive(IsSelected);
                    CardImage.color = IsSelected ? Color.white : DarkColor;
                    break;
                case WaterCardStateEnum.Normal:
                    CardAnimator.SetInteger("CardType", 0);
                    ChosenFrame.SetActive(false);
                    CardImage.color = Color.white;
                    IsSelected = false;
                    break;
                default:
                    break;
            }
        }
    }

    private void ShowCard()
    {
        CardImage.sprite = CardSprites[CardType - 1];
    }

    private IEnumerator Scroll()
    {
        while (_state == WaterCardStateEnum.RandomScroll)
        {
            CardImage.sprite = CardSprites[Random.Range(0, CardSprites.Count)];
            yield return new WaitForSeconds(ScrollSpaceTime);
        }
    }
}
