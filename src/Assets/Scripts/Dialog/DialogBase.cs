/*
 * Base for dialogs. Create marks the dialog as showing, registers events, then runs the subclass
 * OnCreate hook. Dispose clears the flag, runs the base disposal, then OnDispose. Close hands the
 * transform back to the first factory instance that exists.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class DialogBase : WorldBehaviour
{
    bool _isShowing;
    public DialogFactory.PrefabTypeEnum? Parent;

    public bool IsShowing
    {
        get { return _isShowing; }
        set { _isShowing = value; }
    }

    public void Create()
    {
        IsShowing = true;
        RegisterEvent();
        OnCreate();
    }
    public override void Dispose()
    {
        IsShowing = false;
        base.Dispose();
        OnDispose();
    }

    public void Close()
    {
        // The checks run in order, so the dice, bull-fight or lottery pools take precedence over
        // DialogFactory.
        if (DiceFactory.Instance != null)
        {
            DiceFactory.Instance.DeSpwan(transform);
            return;
        }
        if (BullFightFactory.Instance != null)
        {
            BullFightFactory.Instance.DeSpwan(transform);
            return;
        }
        if (LotteryDialog.Instance != null)
        {
            LotteryDialog.Instance.DeSpwan(transform);
            return;
        }
        DialogFactory.Instance.DeSpwan(transform);
    }
    protected abstract void OnCreate();
    protected abstract void OnDispose();
}
