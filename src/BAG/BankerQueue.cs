using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BankListItem : EnhancedUI.ListItemBase
{
    public Image HeaderImage;
    public Text NickNameText;
    public Text GoldText;
    private S_BullFightRoleInfo RoleInfo;
    public Sprite PlaceHolder;

    public GameObject VIPBackground;

    public Text VIP;

    public override void SetData(object objectData)
    {
        RoleInfo = objectData as S_BullFightRoleInfo;

        HeaderImage.sprite = PlaceHolder;
        if (RoleInfo!=null)
        {
            AsyncImageDownload.CreateSingleton().SetAsyncImage(RoleInfo.avatar, HeaderImage,
                new AsyncImageDownload.CheckHandler(url => RoleInfo!= null && url == RoleInfo.avatar), true);
        }
        
        NickNameText.text = RoleInfo.nickName;
        GoldText.text = BullFightUtility.ConvertNumber2String(RoleInfo.money);
        VIPBackground.SetActive(RoleInfo.vip >0);
        VIP.text = RoleInfo.vip.ToString();
    }
}

public class BankerQueue : MonoBehaviour {
    public Text MoneyText;

    private long _selfMoney;
    private long _bringMoney;
    public GameObject LeaveBankerButton;
    public GameObject BankerParts;

    private List<S_BullFightRoleInfo> _roles;
    public EnhancedUI.EnhancedScroller ListBox;

    public void OnCloseButtonClicked()
    {
        BullFightFactory.Instance.DeSpwan(transform);
    }

    public void On2BeBankerButtonClicked()
    {
        BullFight.Instance.Want2BeBanker(_bringMoney);
    }

    public void SetData(List<S_BullFightRoleInfo> roles, long money,bool isInQueue)
    {
        ListBox.Refresh(Utility.ToObjects(roles), ConfigManager.GameConfig.BullFightItemHgiht);
        _selfMoney = money;
        BankerParts.SetActive(!isInQueue);
        LeaveBankerButton.SetActive(isInQueue);
    }

    public void OnSliderValueChanged(float value)
    {
        _bringMoney = (long) (_selfMoney*value);
        MoneyText.text = BullFightUtility.ConvertNumber2String(_bringMoney);
        
    }

    public void LeaveBanker()
    {
        BullFight.Instance.LeaveBankerQueue();
    }
}
