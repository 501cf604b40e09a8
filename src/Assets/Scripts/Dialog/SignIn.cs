/*
 * Runs a ten-slot sign-in wheel. The Go button asks the base dialog to sign in, and the server
 * reply arrives in onPlayerSignIn, which spins Pointer to the slot holding the won reward. While
 * the spin and reward display run, _allowClose is false. That blocks Go and Close and lets Update
 * light the slot under the pointer each frame. When the sequence ends, closing is re-enabled and
 * the dialog despawns, whose OnDispose fires CloseHandler once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SignIn : DialogBase
{
    public List<GameObject> Lights;

    public Transform Pointer;

    public GameObject Reward;
    
    private S_SignIn _signIn;

    public GenericDelegate CloseHandler;

    private int StartAngle = 3575;

    /// <summary>
    /// Reward amount per wheel slot, in slot order; each slot spans 36 degrees.
    /// </summary>
    private static readonly List<int> RewardMap = new List<int>() {20000, 2000, 12000, 6000, 14000, 16000, 8000, 18000, 10000, 4000 };

    private bool _allowClose = true;

    private int _preIndex;

    protected override void OnCreate()
    {
    }

    protected override void OnDispose()
    {
        // The handler is cleared after it is called, so it runs only once even if the dialog is
        // disposed again.
        if (CloseHandler != null)
        {
            CloseHandler();
            CloseHandler = null;
        }
    }

    private int GetAngleFromReward(int reward)
    {
        var index = -1;
        for (int i = 0; i < RewardMap.Count; i++)
        {
            if (RewardMap[i] == reward)
            {
                index = i;
                break;
            }
        }
        // Example: reward 6000 is at index 3, giving 3575 + 108 plus a truncated offset of 5 to
        // 30, so 3688 to 3713 degrees. A reward not in the map leaves index -1 and lands one slot
        // before StartAngle.
        return StartAngle + 36*index + (int)Random.Range(5f, 30f);
    }

    public void OnGoButtonClicked()
    {
        // Ignored while the wheel spins, so a second sign-in cannot start mid-spin.
        if (!_allowClose)
        {
            return;
        }
        SignIn(ConfigManager.GameConfig.SignInVersion);
    }

    public void OnCloseButtonClicked()
    {
        if (_allowClose)
        {
            DialogFactory.Instance.DeSpwan(transform);
        }
    }

    public void Close()
    {
        OnCloseButtonClicked();
    }

    void Update()
    {
        if (_allowClose)
        {
            return;
        }
        // localEulerAngles.z lies in 0 to 360, so dividing by 36 gives slot 0 to 9, and the modulo
        // keeps the index in range at the top end.
        var index = Mathf.FloorToInt(Pointer.transform.localEulerAngles.z/36);
        index = index%10;
        if (index >= Lights.Count)
        {
            return;
        }
        // Only the previous light is switched off, so one light stays on as the pointer moves.
        if (_preIndex != index)
        {
            Lights[_preIndex].gameObject.SetActive(false);
        }
        Lights[index].gameObject.SetActive(true);
        _preIndex = index;
    }

    protected override void onPlayerSignIn(SimpleJson.JsonObject json)
    {
        var signInResult = Newtonsoft.Json.JsonConvert.DeserializeObject<S_SignIn>(json.ToString());
        _allowClose = false;
        SoundControler.Instance.PlaySound(SoundTypeEnum.RotateTable);
        // The pointer is tweened from 0 to the reward angle over 8 seconds, easing out.
        LeanTween.value(gameObject, v =>
        {
            Utility.SetRotation(Pointer, v);
        }, 0, GetAngleFromReward(signInResult.rewardCount), 8). setEase(LeanTweenType.easeOutQuart).onComplete = () =>
        {
            SoundControler.Instance.PlaySound(SoundTypeEnum.GoldFinger);
            var rewardFX = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.GetReward);
            // Timeline after the spin stops: the effect is removed at 2 s, the popup appears at 1
            // s and is destroyed at 3 s, and the dialog closes at 3 s.
            LeanTween.delayedCall(2f, () =>
            {
                DialogFactory.Instance.DeSpwan(rewardFX);
            });
            Global.Instance.PlayerInfo.money = signInResult.money;
            Global.Instance.OnPlayerInfoChanged();
            LeanTween.delayedCall(1f, () =>
            {
                var reward = Instantiate(Reward);
                Destroy(reward, 2);
                VisualTreeHelper.FindChild(reward.transform, "VipMulti").GetComponent<Text>().text = signInResult.vipMulti.ToString();
                VisualTreeHelper.FindChild(reward.transform, "Money").GetComponent<Text>().text = signInResult.reward.ToString();
                LeanTween.delayedCall(2f, () =>
                {
                    // This must be set before OnCloseButtonClicked, which does nothing while
                    // _allowClose is false.
                    _allowClose = true;
                    OnCloseButtonClicked();
                });
            });
        };
    }
}
