/*
 * Drives the look of a fish drawn by several SpriteRenderers held in two lists. FishRender sprites
 * are tinted and have their Animators sped up, slowed or stopped. Decoration sprites are tinted,
 * and any AutoRotation components on them are paused or resumed. As with the single-sprite fish,
 * each status change goes through the FishStatus setter, which starts one death effect per fish,
 * fades out on leaving and applies Hurt and Forzen flags. InitFish sets the status to Normal
 * before the base initialisation, then places decorations at the shadow sorting order and body
 * sprites at the render order.
 */
using UnityEngine;
using System.Collections.Generic;

public class UniteFish : Fish
{
    /// <summary>
    /// Every entry needs an Animator, because the status setter and Struggle fetch it without a
    /// null check.
    /// </summary>
    public List<SpriteRenderer> FishRender;//用于渲染颜色
    /// <summary>
    /// An AutoRotation component on these entries is optional; entries without one are only tinted
    /// and faded.
    /// </summary>
    public List<SpriteRenderer> Decoration;//用于处理特效   比如头顶的大鹅；

    public override FishStatusEnum FishStatus
    {
        get
        {
            return base.FishStatus;
        }
        set
        {
            // Assigning the current status again does nothing.
            if (_FishStatus != value)
            {
                _FishStatus = value;

                if (value == FishStatusEnum.Dying && !_hasBeenKilled)
                {
                    // The flag makes the death effect run only once per fish, even if Dying is set
                    // again later.
                    _hasBeenKilled = true;                  
                    IsRenderHurt = false;
                    PlayLastWord();
                    switch (FishConfig.DyingWay)
                    {
                        case (int)DyingWayEnum.FadeOut:
                            FadeOut();
                            break;
                        case (int)DyingWayEnum.Struggle:
                            Struggle();
                            break;
                        case (int)DyingWayEnum.Reward:
                            BounsFishDie();
                            break;
						default:
							break;
                    }
                }
                else if (value == FishStatusEnum.Die)
                {
                    // Hands the transform straight back to FishFactory for despawning.
                    FishFactory.Instance.DeSpwan(transform);
                }
                else if (value == FishStatusEnum.Leaving)
                {
                    // Fades both lists from alpha 1 to 0 over FishLeaveScreenMaxTime, then sets
                    // Die.
                    LeanTween.value(gameObject, (v) =>
                    {
                        SetRenderAlpha(v);
                    }, 1, 0, ConfigManager.GameConfig.FishLeaveScreenMaxTime).onComplete = () =>
                    {
                        FishStatus = FishStatusEnum.Die;
                        DeSpwan();
                    };
                }
                else if (value == FishStatusEnum.Normal)
                {
                    // Normal clears the tint, restores animator speed 1 and resumes any decoration
                    // rotation.
                    IsRenderHurt = false;

                    foreach (var renderer in FishRender)
                    {
                        renderer.GetComponent<Animator>().speed = 1;
                    }

                    foreach (var renderer in Decoration)
                    {
                        var auto = renderer.GetComponent<AutoRotation>();
                        if (auto != null)
                        {
                            auto.IsPause = false;
                        }
                    }
                }
                else
                {
                    // Other values are flag combinations; for example, Hurt|Forzen tints the
                    // sprites and also stops their animation and rotation.
                    if ((value & FishStatusEnum.Hurt) == FishStatusEnum.Hurt)
                    {
                        IsRenderHurt = true;
                    }
                    else if ((value & FishStatusEnum.Hurt) != FishStatusEnum.Hurt)
                    {
                        IsRenderHurt = false;
                    }


                    if ((value & FishStatusEnum.Forzen) == FishStatusEnum.Forzen)
                    {
                        foreach (var renderer in FishRender)
                        {
                            renderer.GetComponent<Animator>().speed = 0;
                        }

                        foreach (var renderer in Decoration)
                        {
                            var auto = renderer.GetComponent<AutoRotation>();
                            if (auto != null)
                            {
                                auto.IsPause = true;
                            }
                        }
                    }
                    else if ((value & FishStatusEnum.Forzen) != FishStatusEnum.Forzen)
                    {
                        foreach (var renderer in FishRender)
                        {
                            renderer.GetComponent<Animator>().speed = 1;
                        }

                        foreach (var renderer in Decoration)
                        {
                            var auto = renderer.GetComponent<AutoRotation>();
                            if (auto != null)
                            {
                                auto.IsPause = false;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tints both lists with HurtColor, or resets them to white. Either way the whole colour is
    /// replaced, so a fade alpha is lost.
    /// </summary>
    protected virtual bool IsRenderHurt
    {
        set
        {
            if (value)
            {
                foreach (var renderer in FishRender)
                {
                    renderer.color = ConfigManager.GameConfig.HurtColor;
                }

                foreach (var renderer in Decoration)
                {
                    renderer.color = ConfigManager.GameConfig.HurtColor;
                }
            }
            else
            {
                foreach (var renderer in FishRender)
                {
                    renderer.color = Color.white;
                }

                foreach (var renderer in Decoration)
                {
                    renderer.color = Color.white;
                }
            }
        }
    }

    protected override void InitFish()
    {
        // Runs before base.InitFish. It resets tint and animation only if the status was not
        // already Normal.
        FishStatus = FishStatusEnum.Normal;

        int renderSortOrder;
        int shadowSortOrder;
        GetSortOrder(out renderSortOrder, out shadowSortOrder);
        base.InitFish();
        // Decorations take the shadow order and body sprites the render order, so decorations draw
        // at the shadow's depth.
        foreach (var renderer in Decoration)
        {
            renderer.sortingLayerName = "Fish";
            renderer.sortingOrder = shadowSortOrder;
        }

        foreach (var renderer in FishRender)
        {
            renderer.sortingLayerName = "Fish";
            renderer.sortingOrder = renderSortOrder;
        }

    }

    /// <summary>
    /// One-second fade in which the fish also turns from its starting z angle. At v = 0.5 it is
    /// half faded and has turned by half of DyingRotateOffset.
    /// </summary>
    void FadeOut()
    {
        float angle = transform.eulerAngles.z;
        LeanTween.value(gameObject, (v) =>
        { 
            SetRenderAlpha(v);
            Utility.SetRotation(transform, angle + (1 - v) * DyingRotateOffset);
        }, 1, 0, 1);
    }

    /// <summary>
    /// Only the body animators speed up; decoration rotation is left as it is.
    /// </summary>
    void Struggle()
    {
        foreach (var renderer in FishRender)
        {
            renderer.GetComponent<Animator>().speed = StruggleSpeedMulti;
        }
    }

    /// <summary>
    /// Sets both lists to white with alpha v, which replaces any hurt tint.
    /// </summary>
    void SetRenderAlpha(float v)
    {
        foreach (var renderer in FishRender)
        {
            renderer.color = new Color(1, 1, 1, v);
        }

        foreach (var renderer in Decoration)
        {
            renderer.color = new Color(1, 1, 1, v);
        }
    }
}
