/*
 * Presents an energy bar with three states. In Normal it fills in proportion to CurrentValue over
 * MaxValue; in Enable it shows full with a shining button; in Release it drains over the reward
 * time while a spark follows the bar's edge. Filling is signalled through EnergyBarFillComplete
 * and clicks go to the game controller. ReleaseBuff ends by reporting HitReward and returning to
 * Normal.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 能能条表现事件入口
/// 目前为子弹能量条
/// </summary>
public class EnergyBar : MonoBehaviour
{
    public enum EnergyBarStateEnum
    {
        Normal,//默认态
        Enable,//激活态
        Release//释放态
    }

    public Image InnerBar;
    public Image FlashImage;
    public GameObject SparkPoint;
    public GameObject ButtonShineEffect;
    public GameObject BuffReleaseEffect;
    public Transform TrackStartPosition;
    public Transform TrackEndPosition;
    
    /// <summary>
    /// HitReward is zeroed whenever the state becomes Normal or Enable. It is kept through Release
    /// so it can be read when the release ends.
    /// </summary>
    long _hitReward;
    public long HitReward {
        get { return _hitReward; }
        set { _hitReward = value; }

    }
    EnergyBarStateEnum _currentState;
    public EnergyBarStateEnum CurrentState
    {
        get { return _currentState; }
        set 
        { 
            _currentState = value;
            // Each state switches the three effect objects on or off but does not redraw the fill;
            // callers such as EnergyBarFillComplete do that separately.
            if(value == EnergyBarStateEnum.Normal)
            {
                SparkPoint.SetActive(false);
                ButtonShineEffect.SetActive(false);
                BuffReleaseEffect.SetActive(false);
                this._hitReward = 0;
            }else if(value == EnergyBarStateEnum.Enable)
            {
                SparkPoint.SetActive(false);
                BuffReleaseEffect.SetActive(false);
                ButtonShineEffect.SetActive(true);
                this._hitReward = 0;
            }
            else
            {
                SparkPoint.SetActive(true);
                ButtonShineEffect.SetActive(false);
                BuffReleaseEffect.SetActive(true);
            }
        }
    }


    int _maxValue;
    /// <summary>
    /// 绘制条的最大值
    /// </summary>
    public int MaxValue
    {
        get { return _maxValue; }
        set {
            _maxValue = value;
             ProcessSliderBar();
        }
    }

    int _currentValue;
    /// <summary>
    /// 绘制条当前值
    /// </summary>
    public int CurrentValue
    {
        get { return _currentValue; }
        set {
             _currentValue = value;
             ProcessSliderBar();
        }
    }

    /// <summary>
    /// 处理条绘制
    /// </summary>
    public void ProcessSliderBar()
    {
        // Only Normal maps value to fill; 30 of 120 gives 0.25. In Release the fill is left to the
        // tween in ReleaseBuff, and a MaxValue of 0 leaves the fill unchanged rather than dividing
        // by zero.
        if (this.CurrentState == EnergyBarStateEnum.Enable)
        {
            InnerBar.fillAmount = 1;
        }
        else  if (this.CurrentState == EnergyBarStateEnum.Normal 
            && this.MaxValue != 0
            )
        {
            InnerBar.fillAmount = (float)(CurrentValue) / (float)(MaxValue);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Both setters redraw, but with MaxValue 0 nothing changes. Setting Normal then turns off
        // all effects and clears HitReward.
        MaxValue =0;
        CurrentValue = 0;
      
        CurrentState = EnergyBarStateEnum.Normal;
    }

    public void OnClick()
    {
        GameControler.Instance.OnClickEnergyBar();
    }

    public void EnergyBarFillComplete()
    {
        this.CurrentState = EnergyBarStateEnum.Enable;
        ProcessSliderBar();
    }

    public void ReleaseBuff(S_SuddenRewardInfo info)
    {
        // rewardTime is in milliseconds, so 5000 drains the bar over 5 seconds.
        float time = info.rewardTime / (float)1000;
        this.CurrentState = EnergyBarStateEnum.Release;
        LeanTween.value(gameObject, 
            (float v) => {
                InnerBar.fillAmount = v;

                // As v falls from 1 to 0, the spark moves from the end marker's x to the start
                // marker's x while staying at the end marker's height.
                var x = TrackStartPosition.position.x + (TrackEndPosition.position.x - TrackStartPosition.position.x) * v;
                var y = TrackEndPosition.position.y;

                SparkPoint.transform.position = new Vector3(x,y,0);
            }
        , 1, 0, time).onComplete = () =>
        {
         

            // HitReward is read here, before switching to Normal, because that switch zeroes it.
            GameControler.Instance.ShowHitRewardBalanceAnimation(this.HitReward, info.rewardType);

            this.CurrentState = EnergyBarStateEnum.Normal;
        };

    }
}
