/*
 * Runs the VIP dialog. On creation it requests the VIP config, and the reply fills the level,
 * experience bar and payment text, then picks a level page. Setting CurrentVIP redraws that page:
 * cannon sprite, perk text, name, arrow buttons and reward icons. The left and right buttons run
 * an animation that changes CurrentVIP halfway through while input is blocked.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VIP : DialogBase
{
    /// <summary>
    /// Page range: CurrentVIP is clamped to 1..9, and the text and config lists are read at level
    /// minus 1.
    /// </summary>
    const int MinVIP = 1;
    const int MaxVIP = 9;
    public Image CannonImage;
    public Text DetailText;
    public Text CurrentVIPText;
    public Slider ExpSlider;
    public Text PayText;
    public Text NextVIP;
    public Text ProgressText;
    public GameObject GoRightButton;
    public GameObject GoLeftButton;
    public List<Sprite> CannonSprites;
    public Transform ItemsContainer;
    S_VIPConfigs _configs;
    public GameObject BagItemPrefab;
    public GameObject VIPArrow;
    public Text VIPLevelText;
    public Text NameText;
    public List<Transform> ContentItems;

    /// <summary>
    /// Perk text per level, read at index level minus 1, so it needs one entry for each level from
    /// MinVIP to MaxVIP.
    /// </summary>
    public static List<string> DetailString = new List<string>
    {
        "可以领取VIP1礼包\n解锁强化铁炮\n每日签到奖励加成10%\n开启狂暴",
        "可以领取VIP2礼包\n解锁巨人手炮\n每日签到奖励加成20%\n开启神灯",
        "可以领取VIP3礼包\n解锁绯红玫瑰\n每日签到奖励加成30%",
        "可以领取VIP4礼包\n解锁风暴骑士\n每日签到奖励加成40%",
        "可以领取VIP5礼包\n解锁机械之灵\n每日签到奖励加成50%",
        "可以领取VIP6礼包\n解锁死灵的哀鸣\n每日签到奖励加成60%\n减免手续费1%\n击杀概率增加1%",
        "可以领取VIP7礼包\n解锁黄龙咆哮\n每日签到奖励加成70%\n减免手续费2%\n击杀概率增加2%",
        "可以领取VIP8礼包\n解锁白焰翼龙\n每日签到奖励加成80%\n减免手续费5%\n击杀概率增加3%",
        "可以领取VIP9礼包\n解锁次元穿梭之炮\n每日签到奖励加成100%\n免手续费\n击杀概率增加4%"
    };

    public static List<string> NameString = new List<string>
    {
        "强化铁炮",
       "巨人手炮",
       "绯红玫瑰",
       "风暴骑士",
       "机械之灵",
       "死灵的哀鸣",
       "黄龙咆哮",
       "白焰翼龙",
       "次元穿梭之炮"
    };

    int _currentVIP;

    protected override void OnCreate()
    {
        GetVIPConfig();
    }

    protected override void OnDispose()
    {
    }

    /// <summary>
    /// Tears this dialog down before spawning the shop: it is disposed, detached and returned to
    /// the factory.
    /// </summary>
    public void Go2Shop()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);

        Dispose();
        Parent = null;
        DialogFactory.Instance.DeSpwan(this.transform);
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        Global.Instance.Context = true;
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Shop);
    }

    protected override void onGetVipConfig(SimpleJson.JsonObject json)
    {
        _configs = JsonConvert.DeserializeObject<S_VIPConfigs>(json.ToString());
        CurrentVIP = _configs.vipLevel;
        CurrentVIPText.text = string.Format("VIP{0}", _configs.vipLevel);
        NextVIP.text = string.Format("VIP{0}", _configs.vipLevel + 1);
        VIPArrow.SetActive(_configs.vipLevel < MaxVIP);
        // Guards against a zero target; for example 300 of 1000 experience gives 0.3.
        ExpSlider.value = _configs.nextVipExp == 0 ? 0 : (float)_configs.currVipExp / _configs.nextVipExp;
        PayText.text = string.Format(Word.VIPPay, _configs.needExp);
        ProgressText.text = string.Format("{0}/{1}", _configs.currVipExp, _configs.nextVipExp);
        // This later assignment decides the page shown: one level above the player's, clamped, so
        // a player at 9 stays on page 9.
        CurrentVIP = Global.Instance.PlayerInfo.vip_level + 1;
    }

    int CurrentVIP
    {
        get
        {
            return _currentVIP;
        }
        set
        {
            // Clamps to MinVIP..MaxVIP, so stepping past either end changes nothing, e.g. 10
            // becomes 9 and 0 becomes 1.
            _currentVIP = Mathf.Max(MinVIP, Mathf.Min(MaxVIP, value));
            CannonImage.sprite = CannonSprites[_currentVIP];
            DetailText.text = DetailString[_currentVIP - 1];
            NameText.text = NameString[_currentVIP - 1];
            GoRightButton.SetActive(_currentVIP < MaxVIP);
            GoLeftButton.SetActive(_currentVIP > MinVIP);
            VIPLevelText.text = string.Format("VIP{0}", _currentVIP);
            // Destroy is deferred to the end of the frame, so childCount stays fixed during this
            // loop and each old reward icon is removed.
            for (int i = 0; i < ItemsContainer.childCount; i++)
            {
                var child = ItemsContainer.GetChild(i);
                GameObject.Destroy(child.gameObject);
            }

            // Before the config arrives no rewards are drawn; afterwards vipConfig is read at
            // level minus 1 and must hold an entry for every level.
            if (_configs != null && _configs.vipConfig != null)
            {
                int vipIndex = _currentVIP - 1;
                // Gold and jewels are added first, each only when non-zero, then each configured
                // item in order.
                if (_configs.vipConfig[vipIndex].reward.gold != 0)
                {
                    var bagItem = new S_BagItem
                    {
                        id = ConfigManager.GameConfig.GoldDropID,
                        count = (int)_configs.vipConfig[vipIndex].reward.gold
                    };
                    AddRewardItem(bagItem);
                }
                if (_configs.vipConfig[vipIndex].reward.jewel != 0)
                {
                    var bagItem = new S_BagItem
                    {
                        id = ConfigManager.GameConfig.DiamondDropID,
                        count = _configs.vipConfig[vipIndex].reward.jewel
                    };
                    AddRewardItem(bagItem);
                }
                foreach (var reward in _configs.vipConfig[vipIndex].reward.items)
                {
                    var bagItem = new S_BagItem
                    {
                        id = reward.id,
                        count = reward.count
                    };
                    AddRewardItem(bagItem);
                }
            }
        }
    }

    void AddRewardItem(S_BagItem bagItem)
    {
        var item = GameObject.Instantiate(BagItemPrefab);
        item.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        item.transform.SetParent(ItemsContainer, false);
        item.GetComponent<BagItem>().SetData(bagItem);
    }

    public void GoRight()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        StartCoroutine(GoAnimation(true));
    }

    public void GoLeft()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        StartCoroutine(GoAnimation(false));
    }

    /// <summary>
    /// Disables the EventSystem for the whole animation, so further clicks cannot start overlapping
    /// runs.
    /// </summary>
    IEnumerator GoAnimation(bool isRight)
    {
        EventSystem system = EventSystem.current;
        system.enabled = false;

        List<float> offsets = new List<float>();
        float delay = 0.15f;

        // Records each item's resting x, then drops it 500 units, with 0.15 s between items.
        foreach (var item in ContentItems)
        {
            offsets.Add(item.localPosition.x);
            LeanTween.moveLocalY(item.gameObject, -500f, 0.25f).setEase(LeanTweenType.easeOutQuad);
            yield return new WaitForSeconds(delay);
        }

        // The level changes only after every item has dropped, so the rebuild happens out of view.
        yield return new WaitForSeconds(0.1f);
        if (isRight)
        {
            CurrentVIP++;
        }
        else
        {
            CurrentVIP--;
        }

        // Each item restarts 450 units right of its recorded x, at y 0, and slides back, 0.2 s
        // apart.
        for (int i = 0; i < offsets.Count; i++)
        {
            ContentItems[i].localPosition = new Vector3(450f + offsets[i], 0f, 0f);
            LeanTween.moveLocalX(ContentItems[i].gameObject, offsets[i], 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(delay + 0.05f);
        }

        system.enabled = true;
    }

}
