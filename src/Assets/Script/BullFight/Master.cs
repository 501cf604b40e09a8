/*
 * Banker seat. It extends SeatPlayer with a banker name, card display, a banker button sprite and
 * a row of fellow-banker avatars. A system banker is shown when RoleInfo is null or carries
 * Invalid_UID; clicks on it are ignored. Fellow avatars fill BankerFellowers slots in order
 * through FellowerCount, and ClearAllFellower resets both the slots and the stored list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Master : SeatPlayer
{
    public Sprite ToBeBankerSprite;

    public Sprite BankerQueueSprite;

    public Image BankerButtonImage;

    public Sprite DefaultMasterHeader;

    public Text NickNameText;

    public OpenCard OpenCardInstance;

    public List<Image> BankerFellowers;

    /// <summary>
    /// Next free slot in BankerFellowers; shared by both AddBankerFellower overloads.
    /// </summary>
    private int FellowerCount;

    public Sprite DefaultFellowerSprite;



    private List<S_PlayerInfoFellowBankerInfo> Fellowers = new List<S_PlayerInfoFellowBankerInfo>();

    public void Show(S_BullFighttCardFace cardFace)
    {
        OpenCardInstance.Show(cardFace);
    }

    public void Hidden()
    {
        OpenCardInstance.Hidden();
    }

    /// <summary>
    /// Fills the seat with config values; the Invalid_UID it sets is what IsSystemBanker and
    /// HasBeenTaken check.
    /// </summary>
    public void SystemPlayerTakeSeat()
    {
        this._avatar = null;
        this.Header.sprite = DefaultMasterHeader;
        this.VIP = 0;
        this.NickNameText.text = Word.SystemBanker;
        this.Money = ConfigManager.GameConfig.SystemBankerMoney;
        this.RoleInfo = new S_BullFightRoleInfo()
        {
            uid = ConfigManager.GameConfig.Invalid_UID,
        };
        this.BankerButtonImage.sprite = ToBeBankerSprite;
    }


    public bool IsSystemBanker
    {
        get
        {
            if (RoleInfo == null)
            {
                return true;
            }
            if (RoleInfo.uid == ConfigManager.GameConfig.Invalid_UID)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Only entries added through the info overload count, because the URL overload stores nothing
    /// in Fellowers.
    /// </summary>
    public bool IsSelfFellowBanker
    {
        get
        {
            for (int i = 0; i < Fellowers.Count; i++)
			{
                if (Fellowers[i].uid == Global.Instance.UID)
            	{
            		 return true;
            	}
			}
            return false;
        }
    }

    public override void PlayerTakeSeat(S_BullFightRoleInfo role)
    {
        base.PlayerTakeSeat(role);
        this.NickNameText.text = role.nickName;
        // When the player themself is the banker, the button shows the queue sprite instead of the
        // become-banker sprite.
        this.BankerButtonImage.sprite = role.uid == Global.Instance.UID ? 
            BankerQueueSprite : 
            ToBeBankerSprite;
    }

    public override void PlayerLeaveSeat()
    {
        base.PlayerLeaveSeat();
        this.NickNameText.text = string.Empty;
        this.Header.gameObject.SetActive(true);
        this.BankerButtonImage.sprite = ToBeBankerSprite;
    }

    /// <summary>
    /// Popups appear 100 units below the seat.
    /// </summary>
    protected override UnityEngine.Vector3 GetPopupLocation()
    {
        return new UnityEngine.Vector3(Location.x, Location.y - 100, Location.z);
    }

    public void AddBankerFellower(S_PlayerInfoFellowBankerInfo info)
    {
        // Fellowers beyond the available slots are dropped, both visually and from the list.
        if (FellowerCount < BankerFellowers.Count)
        {
            Fellowers.Add(info);
            var image = BankerFellowers[FellowerCount];
            image.sprite = HeaderPlaceHolder;
            AsyncImageDownload.CreateSingleton().SetAsyncImage(info.avatar, image, null, false);

            FellowerCount++;
        }
    }

    public void AddBankerFellower(List<string> fellowers)
    {
        if (fellowers != null)
        {
            foreach (var item in fellowers)
            {
                if (FellowerCount < BankerFellowers.Count)
                {
                    // Fills slots with images only; duplicates and entries past the last slot are
                    // not tracked.
                    AsyncImageDownload.CreateSingleton().SetAsyncImage(item, BankerFellowers[FellowerCount++], null, true);
                }
            }
        }
    }

    //清空所有提示头像
    public void ClearAllFellower()
    {
        foreach (var image in BankerFellowers)
        {
            image.sprite = DefaultFellowerSprite;
        }
        FellowerCount = 0;
        Fellowers.Clear();
    }

    public override void OnClick()
    {
        if (!IsSystemBanker)
        {
            BullFight.Instance.OnClickSeat(this);
        }
    }
}
