/*
 * One betting area (door) on the table. It shows total and own stakes, the revealed cards and the
 * win or lose result. Clicks go to BullFight only while the door is not frozen; the frozen flag
 * also switches the shape sprite between betting and balance looks. Show picks the player or
 * banker view from BullFight.Instance.IsSelfMaster and sets the private isWin flag, which drives
 * the win images. Hidden resets the stakes, texts and flags for the next round, and GoldPool holds
 * the coin objects that CoinFlyManager moves in and out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Door : MonoBehaviour
{
    public Image WinFlag;

    public Text TotleBetMoneyText;

    public Text SelfBetMoneyText;

    public GameObject SelfBetMoneyBackground;

    public Image ShapImage;

    public Sprite BetingShapSprite;

    public Sprite BalanceShapSprite;

    public Text BalanceMoneyText;

    public OpenCard OpenCardInstance;

    public Text NoMultiText;

    public Image WinOrLoseImage;

    public Sprite WinSprite;

    public Sprite LopseSprite;



    //用于存储金币的池子
    [HideInInspector]
    public List<GameObject> GoldPool;

    /// <summary>
    /// True once betting is closed; read by OnDoorClicked.
    /// </summary>
    private bool _IsFrozen = false;

    private long _selfMulti;

    private long _totleMulti;

    //赢的金币
    public long SelfWinMoney;

    /// <summary>
    /// Colour used for a gain; a loss is shown in white.
    /// </summary>
    private static readonly Color YELLOW = new Color(255f / 255f, 228f / 255f, 3f / 255f, 1);

    /// <summary>
    /// Setting this also swaps the shape sprite, so the two never disagree.
    /// </summary>
    public bool IsFrozen
    {
        get { return _IsFrozen; }
        set
        {
            _IsFrozen = value;
            if (value)
            {
                
                ShapImage.sprite = BalanceShapSprite;
            }
            else
            {
                ShapImage.sprite = BetingShapSprite;
            }
        }
    }

    //自己投的金额
    public long SelfMulti
    {
        get { return _selfMulti; }
        set
        {
            _selfMulti = value;
            SelfBetMoneyText.text = BullFightUtility.ConvertNumber2String(value);
            SelfBetMoneyBackground.SetActive(value == 0 ? false : true);
        }
    }

    /// <summary>
    /// Setting a value of 0 hides the total text.
    /// </summary>
    public long TotleMulti
    {
        get { return _totleMulti; }
        set
        {
            _totleMulti = value;
            TotleBetMoneyText.text = BullFightUtility.ConvertNumber2String(value);
            TotleBetMoneyText.gameObject.SetActive(!(value == 0));
        }
    }

    //总投的倍数
    public long MultiOnCurrentStage { get; set; }

    void Start()
    {

    }

    void Update()
    {

    }

    

    public void Show(S_BullFighttCardFace cardFace)
    {
        OpenCardInstance.Show(cardFace);
        if (BullFight.Instance.IsSelfMaster)
        {
            ShowOnSelfIsBanker(cardFace);
        }
        else
        {
            ShowOnSelfIsPlayer(cardFace);
        }
    }




    /// <summary>
    /// Player view: stake times card multiplier. A stake of 1000 at multiplier -3 shows "-" and
    /// 3000 converted, and sets SelfWinMoney to -3000. A multiplier of 0 also gets the "-" sign and
    /// counts as a loss.
    /// </summary>
    private void ShowOnSelfIsPlayer(S_BullFighttCardFace cardFace)
    {
        if (SelfMulti == 0)
        {
            this.BalanceMoneyText.text = string.Empty;
            this.NoMultiText.gameObject.SetActive(true);
            SelfWinMoney = 0;
        }
        else
        {
            long balanceMoney = SelfMulti * cardFace.multi;
            balanceMoney = balanceMoney < 0 ? -balanceMoney : balanceMoney;
            string balanceMoneyText = BullFightUtility.ConvertNumber2String(balanceMoney);
            string balanceMoneyMSGFormat = cardFace.multi > 0 ? "+{0}" : "-{0}";
            this.BalanceMoneyText.text = string.Format(balanceMoneyMSGFormat, balanceMoneyText);
            SelfWinMoney = SelfMulti * cardFace.multi;
            this.BalanceMoneyText.color = cardFace.multi > 0 ? YELLOW : Color.white;
        }

        this.isWin = cardFace.multi > 0;
    }

    /// <summary>
    /// Banker view with signs reversed: the banker wins the total stake times the multiplier when
    /// the door's multiplier is negative. SelfWinMoney is left unchanged here.
    /// </summary>
    private void ShowOnSelfIsBanker(S_BullFighttCardFace cardFace)
    {
        if (this.TotleMulti == 0)
        {
            this.NoMultiText.gameObject.SetActive(true);
        }
        else
        {
            long balanceMoney = TotleMulti * cardFace.multi;
            balanceMoney = balanceMoney < 0 ? -balanceMoney : balanceMoney;
            string balanceMoneyText = BullFightUtility.ConvertNumber2String(balanceMoney);
            string balanceMoneyMSGFormat = cardFace.multi < 0 ? "+{0}" : "-{0}";
            this.BalanceMoneyText.text = string.Format(balanceMoneyMSGFormat, balanceMoneyText);
            this.BalanceMoneyText.color = cardFace.multi < 0 ? YELLOW : Color.white;
        }

        this.isWin = cardFace.multi < 0;
    }

    /// <summary>
    /// Resets through the properties, so the stake texts and background hide as well.
    /// </summary>
    public void Hidden()
    {
        OpenCardInstance.Hidden();
        SelfMulti = 0;
        TotleMulti = 0;
        BalanceMoneyText.text = string.Empty;
        BalanceMoneyText.color = Color.white;
        NoMultiText.gameObject.SetActive(false);
        isWin = null;
    }

    public void OnDoorClicked()
    {
        if (!this.IsFrozen)
        {
            BullFight.Instance.OnClickDoor(this);
        }
    }

    /// <summary>
    /// Restores a door when joining a round in progress. Ten coins are added to whatever GoldPool
    /// already holds when there is any total stake.
    /// </summary>
    public void Init(long totleMulti, long selfMulti)
    {
        TotleMulti = totleMulti;
        SelfMulti = selfMulti;
        if (totleMulti > 0)
        {
            CoinFlyManager.Instance.InitGoldPool(this.transform.position, 10, GoldPool);
        }
    }

    /// <summary>
    /// Write-only tri-state: null hides both images, true shows the win sprite and flag, and false
    /// shows the lose sprite without the flag.
    /// </summary>
    private bool? isWin 
    {
        set 
        {
            if (value == null)
            {
                WinOrLoseImage.gameObject.SetActive(false);
                WinFlag.gameObject.SetActive(false);
            }
            else if (value.Value)
            {
                WinOrLoseImage.gameObject.SetActive(true);
                WinOrLoseImage.sprite = WinSprite;
                WinFlag.gameObject.SetActive(true);
            }
            else 
            {
                WinOrLoseImage.gameObject.SetActive(true);
                WinOrLoseImage.sprite = LopseSprite;
                WinFlag.gameObject.SetActive(false);
            }
        }
    }

}
