/*
 * Drives the look of a single-sprite fish: a body renderer, a shadow node that may hold child
 * sprites, an optional OneNet effect and an optional finger-guess icon. InitFish gives these their
 * sorting layer and orders and then sets the status to Normal. From then on, each status change
 * goes through the FishStatus setter, which tints, fades, freezes or starts a death effect.
 * SetRotation and ProcessShadow keep the body's facing and the shadow's offset in step with the
 * fish's heading. The OneNet instance is kept in a field and reused each time the fish is
 * initialised.
 */
using System;
using UnityEngine;

public class NormalFish : Fish
{
    /// <summary>
    /// Shadow opacity factor used when HaveDiPan is false: the shadow is drawn black at 0.4 times
    /// the current alpha, so a fade alpha of 0.5 gives a shadow alpha of 0.2.
    /// </summary>
    private const float ShadowAlpha = 0.4f;

    /// <summary>
    /// Picks how SetRotation turns FishBody: Horizontal snaps it to ±90 degrees, NoMatter defers to
    /// the base rotation, and Vertical leaves FishBody unturned there. Vertical also forces
    /// ProcessShadow to place a shadow that sits at the local origin.
    /// </summary>
    public enum ForbitTypeEnum
    {
        NoMatter,
        Horizontal,//水平游动
        Vertical,//上下游动
    }

    /// <summary>
    /// Says which way the sprite art faces; SetRotation uses it to decide whether to mirror Render
    /// and Shadow along x, and NoMatter never mirrors.
    /// </summary>
    public enum TowardTypeEnum
    {
        NoMatter,
        FaceRight,
        FaceLeft
    }

    public ForbitTypeEnum ForbitType;
    public bool? IsFaceRight = null;
    public TowardTypeEnum Toward;
    public Transform FishBody;
    public Transform Render;
    public Transform Shadow;
    /// <summary>
    /// Euler angles for which the shadow offset was last computed. ProcessShadow recomputes the
    /// offset only when the rotation differs from this value.
    /// </summary>
    private Vector3 _preShadowAngle = Vector3.one;
    public Transform FingerGuessIcon;
    /// <summary>
    /// Effect instance spawned once from FXFactory and then shown or hidden on each InitFish,
    /// depending on ActionConfig.IsOneNet.
    /// </summary>
    Transform _OneNet;

    /// <summary>
    /// True for the boss fish type, or for any fish whose Shadow has children. When true, the
    /// shadow is tinted white with the fish's alpha instead of black, and ProcessShadow leaves it
    /// alone.
    /// </summary>
    bool HaveDiPan
    {
        get
        {
            if (FishConfig.Type == ConfigManager.GameConfig.BossFishType)
            {
                return true;
            }
            else
            {
                if (Shadow.childCount > 0)
                {
                    return true;
                }

                return false;
            }
        }
    }

    protected override void InitFish()
    {
        base.InitFish();

        int renderSortOrder;
        int shadowSortOrder;
        // Orders come from the base class; the shadow order is reused below for the shadow's
        // children and, minus one, for the OneNet effect.
        GetSortOrder(out renderSortOrder, out shadowSortOrder);

        Render.GetComponent<SpriteRenderer>().sortingLayerName = "Fish";
        Render.GetComponent<SpriteRenderer>().sortingOrder = renderSortOrder;

        Shadow.GetComponent<SpriteRenderer>().sortingOrder = shadowSortOrder;

        // Child sprites under Shadow get the same layer and order as the shadow itself, so they
        // draw at the shadow's depth rather than their own.
        if (Shadow.childCount > 0)
        {
            foreach (SpriteRenderer renderer in VisualTreeHelper.FindChildren<SpriteRenderer>(Shadow))
            {
                renderer.sortingLayerName = "Fish";
                renderer.GetComponent<SpriteRenderer>().sortingOrder = shadowSortOrder;
            }
        }

        if (ActionConfig.IsOneNet)
        {
            if (_OneNet == null)
            {
                // Spawned only on the first InitFish that needs it; later inits reuse the same
                // instance.
                _OneNet = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.OneNet);
            }
            _OneNet.gameObject.SetActive(true);
            // Passing false keeps the effect's local pose, so it sits at the fish's origin however
            // the fish is placed in the world.
            _OneNet.transform.SetParent(transform, false);
            _OneNet.GetComponent<SpriteRenderer>().sortingLayerName = "Fish";
            // One below the shadow order, so the effect draws behind the shadow.
            _OneNet.GetComponent<SpriteRenderer>().sortingOrder = shadowSortOrder - 1;
            // Resets the colour because SetRenderAlpha also fades this effect, and a reused
            // instance could still hold the alpha from an earlier fade.
            _OneNet.GetComponent<SpriteRenderer>().color = Color.white;
        }
        else
        {
            if (_OneNet != null)
            {
                _OneNet.gameObject.SetActive(false);
            }
        }

        // Goes through the setter, which only restores colours and animator speeds if the status
        // actually changes to Normal.
        FishStatus = FishStatusEnum.Normal;

        if (FingerGuessIcon != null)
        {
            FingerGuessIcon.GetComponent<SpriteRenderer>().sortingLayerName = "Fish";
            // One above the body order, so the icon draws over the fish.
            FingerGuessIcon.GetComponent<SpriteRenderer>().sortingOrder = renderSortOrder + 1;
            FingerGuessIcon.gameObject.SetActive(ActionConfig.IsFingerGuessFish);
        }
    }

    public override FishStatusEnum FishStatus
    {
        get
        {
            return base.FishStatus;
        }
        set
        {
            // Assigning the current status again does nothing at all.
            if (_FishStatus != value)
            {
                _FishStatus = value;
                if (value == FishStatusEnum.Die)
                {
                    DeSpwan();
                }
                else if (value == FishStatusEnum.Dying && !_hasBeenKilled)
                {
                    // _hasBeenKilled makes the death effect run once per fish, even if Dying is
                    // set again after another status.
                    IsRenderHurt = false;
                    _hasBeenKilled = true;
                    PlayLastWord();
                    // DyingWay is an int compared against the enum values. Any other value only
                    // clears the tint and plays the last word.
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
                else if (value == FishStatusEnum.Leaving)
                {
                    // Fades every renderer from alpha 1 to 0 over FishLeaveScreenMaxTime, then
                    // switches the status to Die.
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
                    RenderRestore();
                }
                else
                {
                    // Any other value is read as a combination of flags. For example, Hurt|Forzen
                    // both tints the body and stops the animators, while a value without Hurt
                    // clears the tint.
                    if ((value & FishStatusEnum.Hurt) == FishStatusEnum.Hurt)
                    {
                        IsRenderHurt = true;
                    }
                    else  
                    {
                        IsRenderHurt = false;
                    }
                    if ((value & FishStatusEnum.Forzen) == FishStatusEnum.Forzen)
                    {
                        RenderFrozen();
                    }
                    else
                    {
                        RenderUnFrozen();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Animator speed 0 holds the body and shadow on their current frame. The OneNet rotation is
    /// paused only while that effect is active.
    /// </summary>
    protected virtual void RenderFrozen()
    {
        Render.GetComponent<Animator>().speed = 0;
        Shadow.GetComponent<Animator>().speed = 0;
        if (_OneNet != null && _OneNet.gameObject.activeSelf)
        {
            _OneNet.GetComponent<AutoRotation>().IsPause = true;
        }
    }
    protected virtual void RenderUnFrozen()
    {
        Render.GetComponent<Animator>().speed = 1;
        Shadow.GetComponent<Animator>().speed = 1;
        if (_OneNet != null && _OneNet.gameObject.activeSelf)
        {
            _OneNet.GetComponent<AutoRotation>().IsPause = false;
        }
    }

    /// <summary>
    /// Applies one alpha to everything drawn. With HaveDiPan, the shadow's children are faded, or
    /// the shadow sprite itself when it has no children. Otherwise the shadow stays black at alpha
    /// times ShadowAlpha.
    /// </summary>
    protected virtual void SetRenderAlpha(float alpha)
    {
        Render.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
        if (HaveDiPan)
        {
            if (Shadow.childCount > 0)
            {
                foreach (SpriteRenderer renderer in VisualTreeHelper.FindChildren<SpriteRenderer>(Shadow))
                {
                    renderer.color = new Color(1, 1, 1, alpha);
                }
            }
            else
            {
                Shadow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
            }
            
        }
        else
        {
            Shadow.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, alpha * ShadowAlpha);
        }
        if (_OneNet != null && _OneNet.gameObject.activeSelf)
        {
            _OneNet.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
        }
    }

    /// <summary>
    /// Only the body's colour changes. Both branches replace the whole colour, so any fade alpha on
    /// the body is overwritten.
    /// </summary>
    protected virtual bool IsRenderHurt
    {
        set
        {
            if (value)
            {
                Render.GetComponent<SpriteRenderer>().color = ConfigManager.GameConfig.HurtColor;
            }
            else
            {
                Render.GetComponent<SpriteRenderer>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// Undoes hurt tint, fades and freezing for body and shadow. It sets the same colours
    /// SetRenderAlpha would give at alpha 1 and restarts both animators.
    /// </summary>
    protected virtual void RenderRestore()
    {
        Render.GetComponent<SpriteRenderer>().color = Color.white;
        if (HaveDiPan)
        {
            if (Shadow.childCount > 0)
            {
                foreach (SpriteRenderer renderer in VisualTreeHelper.FindChildren<SpriteRenderer>(Shadow))
                {
                    renderer.color = Color.white;
                }
            }
            else
            {
                Shadow.GetComponent<SpriteRenderer>().color = Color.white;
            }
        }
        else
        {
            Shadow.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, ShadowAlpha);
        }
        Render.GetComponent<Animator>().speed = 1;
        Shadow.GetComponent<Animator>().speed = 1;
    }

    /// <summary>
    /// One-second tween: at v = 0.5 the fish is half faded and has turned by half of
    /// DyingRotateOffset from the angle captured at the start.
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

    void Struggle()
    {
        // Speeds both animators by StruggleSpeedMulti; nothing here removes the fish.
        Render.GetComponent<Animator>().speed = StruggleSpeedMulti;
        Shadow.GetComponent<Animator>().speed = StruggleSpeedMulti;
    }

    protected override void ProcessShadow()
    {
        if (HaveDiPan) //水的背景存在  鱼不需要投影了
        {
            return;
        }
        // The shadow is shown only while Setting.IsFXOpen is on, and its position is updated only
        // then.
        Shadow.gameObject.SetActive(Setting.IsFXOpen);
        if (Setting.IsFXOpen)
        {
            var angle = transform.eulerAngles;
            // Recomputes only when the rotation changed, or for a Vertical fish whose shadow is
            // still at the local origin.
            if (_preShadowAngle != angle || (ForbitType == ForbitTypeEnum.Vertical && Shadow.localPosition == Vector3.zero))
            {
                // Offsets the shadow against the heading: at z = 0 it moves to (0, -ShadowOffset.y
                // × FishSize.y), and at z = 90 to (-ShadowOffset.x × FishSize.x, about 0).
                Vector3 pos = Vector3.zero;
                pos.x -= Mathf.Sin(angle.z * Mathf.Deg2Rad) * Fish.ShadowOffset.x * FishConfig.FishSize.x;
                pos.y -= Mathf.Cos(angle.z * Mathf.Deg2Rad) * Fish.ShadowOffset.y * FishConfig.FishSize.y;
                Shadow.localPosition = pos;
                _preShadowAngle = angle;
            }
        }
    }

    protected override void SetRotation(float angle)
    {
        if (ForbitType == ForbitTypeEnum.Horizontal)
        {
            // A flipped seat adds 180 degrees. For example, an angle of -30 with a flipped seat
            // gives 180 - 90 = 90.
            var flipRotation = SelfSeatCalibration.Instance.NeedFlipSeat ? 180 : 0;
            if (angle >= 0)
            {
                Utility.SetRotation(FishBody, flipRotation + 90);
            }
            else
            {
                Utility.SetRotation(FishBody, flipRotation - 90);
            }
        }
        else if (ForbitType == ForbitTypeEnum.NoMatter)
        {
            base.SetRotation(angle);
        }
        // The x scale becomes -1 when the art's facing disagrees with the direction of travel.
        // Unflipped, that means FaceRight with angle >= 0 or FaceLeft with angle < 0; a flipped
        // seat swaps these cases.
        Vector2 fishToward = new Vector2(1, 1);
        if (SelfSeatCalibration.Instance.NeedFlipSeat)
        {
            if ((Toward == TowardTypeEnum.FaceRight && angle < 0)
                || (Toward == TowardTypeEnum.FaceLeft && angle >= 0))
            {
                fishToward.x = -1;
            }
        }
        else
        {
            if ((Toward == TowardTypeEnum.FaceRight && angle >= 0)
                || (Toward == TowardTypeEnum.FaceLeft && angle < 0))
            {
                fishToward.x = -1;
            }
        }
        Render.localScale = fishToward;
        // The shadow gets the same scale so that it mirrors together with the body.
        Shadow.localScale = fishToward;
    }
}
