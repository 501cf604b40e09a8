/*
 * Drives the weekly sign-in dialog. On creation it requests the sign-in page, and the reply goes
 * to SetData, which fills the header and hands each server reward entry to the matching day cell
 * or continuous-reward cell. Those cells read their status from bit masks in the page info.
 * Sign-in and continuous-reward replies both go through HandleReward, which merges the new counts
 * into the stored page, redraws, updates the player's money and jewels and plays the reward
 * effects. A separate callback turns error codes into a message box.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One weekday cell; WhichDay is used as a single bit, matched against 1 &lt;&lt; weekDate and the
/// rewardCount mask.
/// </summary>
public class SignInDayReward : MonoBehaviour
{
    public SignInDayEnum WhichDay;
    public Image Background;
    public List<Image> RewardProps;
    public List<Text> RewardText;
    public Sprite NormalSprite;
    public Sprite HighLightSprite;
    public Text NormalDateText;
    public Text HighlightDateText;
    public GameObject RewardFlag;
    public Material GrayMaterial;
    bool _isHighLight;
    public bool IsHighLight
    {
        get
        {
            return _isHighLight;
        }
        set
        {
            _isHighLight = value;
            Background.sprite = value ? HighLightSprite : NormalSprite;
            NormalDateText.gameObject.SetActive(!value);
            HighlightDateText.gameObject.SetActive(value);
        }
    }


    bool _hasReceiveReward;

    bool HasReceiveReward
    {
        get
        {
            return _hasReceiveReward;
        }
        set
        {
            _hasReceiveReward = value;
            RewardFlag.SetActive(value);
        }
    }

    bool _isMiss;

    bool IsMiss
    {
        get
        {
            return _isMiss;
        }
        set
        {
            _isMiss = value;
            // A missed day gets the grey material; null restores the default UI material.
            Material material = value ? GrayMaterial : null;
            Background.material = material;
        }
    }

    public void SetData(S_SignInWeeklyRewardItem info, S_SignInPageInfo pageInfo)
    {
        // Turns the weekday index into its bit: weekDate 2 gives 4, so the cell whose WhichDay is
        // 4 is highlighted.
        int currentDay = (1 << pageInfo.weekDate);
        IsHighLight = (currentDay == ((int)WhichDay));

        HasReceiveReward = (((pageInfo.rewardCount & (int)WhichDay) != 0));
                

        // Earlier days have smaller bits: with currentDay 4, unclaimed cells with bits 1 and 2 are
        // greyed as missed, while later cells are not.
        IsMiss = !HasReceiveReward && ((int)WhichDay < currentDay);

        List<DropItem> drops = new List<DropItem>();
        if (info.reward.gold > 0)
        {
            drops.Add(new DropItem { id = ConfigManager.GameConfig.GoldDropID, count = (int)info.reward.gold });
        }
        if (info.reward.jewel > 0)
        {
            drops.Add(new DropItem { id = ConfigManager.GameConfig.DiamondDropID, count = info.reward.jewel });
        }
        if (info.reward.items != null && info.reward.items.Count > 0)
        {
            drops.AddRange(info.reward.items);
        }

        for (int i = 0; i < drops.Count; i++)
        {
            // The cell shows at most two rewards; drops after the second are ignored, and
            // RewardProps and RewardText need an entry for each one shown.
            if (i >= 2)
            {
                break;
            }
            RewardProps[i].sprite = ResourcesManager.LoadPropsSprite(drops[i].id);
            // Telephone-fare drops get their own amount format instead of the X-prefixed count.
            if (drops[i].id == ConfigManager.GameConfig.TelephoneFare)
            {
                RewardText[i].text = Utility.ConvertTelephoneFare2String(drops[i].count);
            }
            else
            {
                RewardText[i].text = string.Format("X{0}", Utility.ConvertNumber2String(drops[i].count));
            }
        }
    }
}

/// <summary>
/// A cell for a continuous sign-in milestone, claimable once dateCount reaches DayNumber.
/// </summary>
public class SingnInContinueReward : MonoBehaviour
{
    public Image PropImage;
    public Text AmountText;
    public Image AlreadyFlag;
    public ContinueDayEnum WhichDay;
    public int DayNumber;
    public Animator JumpAnimator;

    public void SetData(S_SignInDayReardInfo info, S_SignInPageInfo pageInfo)
    {
        // Claimed state comes from the nextRewardCount mask; e.g. dateCount 3 with DayNumber 5 is
        // not yet claimable, while with DayNumber 3 it is unless already claimed.
        bool hasReceive = ((pageInfo.nextRewardCount & (int)WhichDay) != 0);
        bool canReceive = (!hasReceive) && (!(pageInfo.dateCount < DayNumber));

        DropItem item = new DropItem();

        // Type 0 encodes currency: itemId 1 is gold, any other id is diamonds; other types carry
        // the item id itself.
        if (info.type == 0)
        {
            if (info.itemId == 1)
            {
                item.id = ConfigManager.GameConfig.GoldDropID;
            }
            else
            {
                item.id = ConfigManager.GameConfig.DiamondDropID;
            }
        }
        else
        {
            item.id = info.itemId;
        }
        item.count = info.itemCount;

        // The button and the jump animation are enabled together, so only claimable cells bounce
        // and respond to clicks.
        GetComponent<Button>().enabled = canReceive;
        JumpAnimator.enabled = canReceive;
        AlreadyFlag.gameObject.SetActive(hasReceive);
        PropImage.sprite = ResourcesManager.LoadPropsSprite(item.id);

        if (item.id == ConfigManager.GameConfig.TelephoneFare)
        {
            AmountText.text = Utility.ConvertTelephoneFare2String(item.count);
        }
        else
        {
            AmountText.text = string.Format("X{0}", Utility.ConvertNumber2String(item.count));
        }
    }
}

public class WeeklySignIn : DialogBase
{
    public List<SignInDayReward> DayRewardItems;
    public List<SingnInContinueReward> ContinueRewardItems;
    public Text VIPLevelText;
    public Text RewardMultiText;
    public Slider ProgressSlider;
    public Text DayCountText;
    public GameObject RewardCanvasPrefab;
    public GameObject AttachmentPrefab;
    public Button GetRewardButton;
    S_SignInPageInfo _singnInData;
    public GenericDelegate CloseHandler;

    protected override void OnCreate()
    {
        GetSignInPage();
    }

    protected override void OnDispose()
    {
        if (CloseHandler != null)
        {
            CloseHandler();
            CloseHandler = null;
        }
    }

    public void OnClickSignInButton()
    {
        PlayerSignInNew();
    }


    /// <summary>
    /// Null input leaves the dialog unchanged. Otherwise the page is stored for later merges and
    /// drawn; the cell lists must be at least as long as the server's reward lists, since they are
    /// indexed in parallel.
    /// </summary>
    public void SetData(S_SignInPageInfo data)
    {
        if (data == null)
        {
            return;
        }

        _singnInData = data;

        GetRewardButton.interactable = !data.isSigned;
        DayCountText.text = data.dateCount.ToString();
        // Seven days fill the bar, e.g. dateCount 3 gives about 0.43.
        ProgressSlider.value = data.dateCount / 7f;
        VIPLevelText.text = Global.Instance.PlayerInfo.vip_level.ToString();
        // vipMulti is a fraction; 0.2 shows as 20%.
        RewardMultiText.text = string.Format("{0}%", data.vipMulti * 100f);

        if (data.signDayReward != null)
        {
            for (int i = 0; i < data.signDayReward.Count; i++)
            {
                ContinueRewardItems[i].SetData(data.signDayReward[i], data);
            }
        }
        if (data.signWeekReward != null)
        {
            for (int j = 0; j < data.signWeekReward.Count; j++)
            {
                DayRewardItems[j].SetData(data.signWeekReward[j], data);
            }
        }

    }

    /// <summary>
    /// Shared by the sign-in and continuous-reward replies, so both update the page in the same
    /// way.
    /// </summary>
    void HandleReward(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString());
        var rewardInfo = JsonConvert.DeserializeObject<S_SigninNewInfo>(json.ToString());

        // Merges the reply into the stored page before redrawing, so fields the reply lacks keep
        // their earlier values.
        SetData(ConvertReward2PageInfo(rewardInfo));
        Global.Instance.PlayerInfo.money = rewardInfo.money;
        Global.Instance.PlayerInfo.jewel = rewardInfo.jewel;
        Global.Instance.OnPlayerInfoChanged();

        GetRewardButton.interactable = !_singnInData.isSigned;
        SoundControler.Instance.PlaySound(SoundTypeEnum.GoldFinger);
        // The reward effect dialog lives 2 s; the reward canvas appears at 1 s and is destroyed 2
        // s after that, so the two overlap for a second.
        var rewardFX = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.GetReward);
        LeanTween.delayedCall(2f, () =>
        {
            DialogFactory.Instance.DeSpwan(rewardFX);
        });
        LeanTween.delayedCall(1f, () =>
        {
            if (RewardCanvasPrefab != null)
            {
                Debug.Log("RewardCanvasPrefab is not null");
            }
            var item = GameObject.Instantiate(RewardCanvasPrefab);
            GameObject.Destroy(item, 2f);
            // Reward entries go under the canvas child named Content: gold, then jewels, then
            // items.
            Transform panel = VisualTreeHelper.FindChild(item.transform, "Content");
            if (rewardInfo.rewardInfo.gold != 0)
            {
                GameObject goldItem = GameObject.Instantiate(AttachmentPrefab);
                goldItem.GetComponent<Attachment>().SetData(ConfigManager.GameConfig.GoldDropID, (int)rewardInfo.rewardInfo.gold);
                goldItem.transform.SetParent(panel, false);
            }
            if (rewardInfo.rewardInfo.jewel != 0)
            {
                GameObject jewelItem = GameObject.Instantiate(AttachmentPrefab);
                jewelItem.GetComponent<Attachment>().SetData(ConfigManager.GameConfig.DiamondDropID, rewardInfo.rewardInfo.jewel);
                jewelItem.transform.SetParent(panel, false);
            }
            if (rewardInfo.rewardInfo.items != null)
            {
                foreach (var drop in rewardInfo.rewardInfo.items)
                {
                    GameObject dropItem = GameObject.Instantiate(AttachmentPrefab);
                    dropItem.GetComponent<Attachment>().SetData(drop.id, drop.count);
                    dropItem.transform.SetParent(panel, false);
                }
            }
        });
    }

    protected override void onPlayerSignInNew(SimpleJson.JsonObject json)
    {
        HandleReward(json);
    }

    protected override void onPlayerSignInRewardNew(SimpleJson.JsonObject json)
    {
        HandleReward(json);
    }

    /// <summary>
    /// Updates the page stored by an earlier SetData in place, so a page must have been received
    /// first; isSigned is today's bit in the new mask, e.g. weekDate 3 and rewardCount 8 means
    /// signed.
    /// </summary>
    S_SignInPageInfo ConvertReward2PageInfo(S_SigninNewInfo info)
    {
        _singnInData.isSigned = (info.rewardCount & (1 << _singnInData.weekDate)) != 0;
        _singnInData.rewardCount = info.rewardCount;
        _singnInData.nextRewardCount = info.nextRewardCount;
        _singnInData.dateCount = info.dateCount;
        return _singnInData;
    }

    public void OnConueSignInButtonClicked(int day)
    {
        PlayerSinInContinueNew(day);
    }

    protected override void onGetSignPage(SimpleJson.JsonObject json)
    {
        Debug.Log(json.ToString());
        var singnInData = JsonConvert.DeserializeObject<S_SignInPageInfo>(json.ToString());
        if (singnInData != null)
        {
            SetData(singnInData);
        }
    }

    /// <summary>
    /// Only error packets are acted on; known codes get their own text, and any other code falls
    /// back to the unknown-error text with the code filled in.
    /// </summary>
    protected override void PlayerSignInNewCallBack(SimpleJson.JsonObject json)
    {
        var callBackPackage = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (callBackPackage.error)
        {
            string content = string.Format(Word.UNKNOWN_ERROR, callBackPackage.code);
            switch ((ServerErrorCode)callBackPackage.code)
            {
                case ServerErrorCode.FA_ERROR_PARAMS:
                    content = Word.FA_ERROR_PARAMSL;
                    break;
                case ServerErrorCode.PLAYER_NOT_LOGIN:
                    content = Word.PLAYER_NOT_LOGIN;
                    break;
                case ServerErrorCode.IS_SIGNED_ALREADY:
                    content = Word.IS_SIGNED_ALREADY;
                    break;
                case ServerErrorCode.IS_GET_SIGN_REWARD_ALREADY:
                    content = Word.IS_GET_SIGN_REWARD_ALREADY;
                    break;
                case ServerErrorCode.YOU_CAN_NOT_DO_THIS_YET:
                    content = Word.SINGNIN_CANNOT_NOW;
                    break;
                case ServerErrorCode.WITH_OUT_OP_TARGET:
                    content = Word.FAIL;
                    break;
            }
            MessageBox.ShowDialog(content, MessageBox.StyleEnum.OK, null);
        }
    }
}
