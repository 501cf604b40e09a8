/*
 * Base seat view. Setting its properties keeps the name, money, VIP badge and avatar UI in step
 * with the backing fields. PlayerTakeSeat stores RoleInfo first and then sets the avatar, money,
 * VIP and name; PlayerLeaveSeat clears them and nulls RoleInfo. A null RoleInfo or Invalid_UID
 * means the seat is empty, and popups are skipped for a null RoleInfo. Subclasses override Money,
 * the seat handlers, OnClick and the popup position.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeatPlayer : MonoBehaviour {

    public Text NickNameText;

    public Text GoldText;

    public Image SitDownIcon;

    public Image Header;

    public Sprite HeaderPlaceHolder;

    public Transform LocationTransform;

    public S_BullFightRoleInfo RoleInfo = new S_BullFightRoleInfo();

    public GameObject VIPBackground;

    public Text VIPText;

    private int _vip = 0;

    protected long _money;

    protected string _avatar;
    private string _nickName;

    /// <summary>
    /// Empty when RoleInfo is null or carries Invalid_UID.
    /// </summary>
    public bool HasBeenTaken { get { return RoleInfo != null && RoleInfo.uid != ConfigManager.GameConfig.Invalid_UID; } }

    /// <summary>
    /// Uses LocationTransform when set, otherwise the seat's own position.
    /// </summary>
    public Vector3 Location 
    {
        get
        {
            if (LocationTransform != null)
            {
                return LocationTransform.position;
            }
            return this.transform.position;
        }
    }

    protected int VIP
    {
        get { return _vip; }
        set
        {
            _vip = value;
            if (VIPBackground != null)
            {
                // A VIP level of 0 hides the badge but the text still gets "0".
                VIPBackground.SetActive(_vip > 0);
            }
            if (VIPText != null)
            {
                VIPText.text = value.ToString();
            }
        }
    }

    public virtual long Money
    {
        get { return _money; }
        set
        {
            _money = value;
            if (GoldText != null)
            {
                GoldText.text = BullFightUtility.ConvertNumber2String(value);
                GoldText.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Setting the same URL again skips the download; null hides the header and shows the sit-down
    /// icon.
    /// </summary>
    protected string Avatar
    {
        get { return _avatar; }
        set
        {
            if (Header != null)
            {
                if (value != null)
                {
                    if (_avatar != value)
                    {
                        Header.sprite = HeaderPlaceHolder;
                        StartCoroutine(AsyncImageDownload.SimpleSetAsyncImage(value, Header, (url) =>
                        {
                            // Passes a check that the URL still equals the current
                            // RoleInfo.avatar, so RoleInfo has to be assigned before Avatar.
                            return RoleInfo != null && url == RoleInfo.avatar;
                        }));
                        Header.gameObject.SetActive(true);
                        if (SitDownIcon != null)
                        {
                            SitDownIcon.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    Header.gameObject.SetActive(false);
                    if (SitDownIcon != null)
                    {
                        SitDownIcon.gameObject.SetActive(true);
                    }
                }
            }
            _avatar = value;
        }
    }

    private string NickName
    {
        get { return _nickName; }
        set
        {
            _nickName = value;
            if (NickNameText != null)
            {
                NickNameText.text = value;
            }
        }
    }

    public virtual void PlayerTakeSeat(S_BullFightRoleInfo role)
    {
        RoleInfo = role;
        Avatar = role.avatar;
        Money = role.money;
        VIP = role.vip;
        NickName = role.nickName;
    }

    /// <summary>
    /// Avatar is set to null before RoleInfo, so the header hides. Header, GoldText and
    /// VIPBackground are used without null checks here.
    /// </summary>
    public virtual void PlayerLeaveSeat()
    {
        if (SitDownIcon != null)
        {
            SitDownIcon.gameObject.SetActive(true);
        }
        Avatar = null;
        Header.gameObject.SetActive(false);
        GoldText.gameObject.SetActive(false);
        RoleInfo = null;
        VIPBackground.SetActive(false);
        NickName = string.Empty;
    }

    public virtual void OnClick()
    {
        BullFight.Instance.OnClickSeat(this);
    }

    /// <summary>
    /// 显示赢取的数字
    /// </summary>
    /// <param name="modify"></param>
    public virtual void ShowPopupNumber(long modify)
    {

        if (RoleInfo == null)
        {
            return;
        }

        if (modify == 0)
        {
            return;
        }

        //生成弹窗
        Transform obj = null;
        string msg = string.Empty;
        //金额大于0就是赢了
        if (modify > 0)
        {
            obj = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.WinPopupNum);
            msg = string.Format("+{0}", BullFightUtility.ConvertNumber2String(System.Math.Abs(modify)));
        }
        else
        {
            //金额小于0就是输了
            obj = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.LosePopupNum);
            msg = string.Format("-{0}", BullFightUtility.ConvertNumber2String(System.Math.Abs(modify)));
        }

        obj.position = GetPopupLocation();

        obj.GetComponent<PopupNumber>().Show(msg);
    }

    protected virtual Vector3 GetPopupLocation()
    {
        return Location;
    }
}
