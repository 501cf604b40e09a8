/*
 * Drives a prop button's display. It shows the owned count, or the diamond price when none are
 * owned, and an enabled or disabled icon tied to the player's VIP level. A cooldown overlay's fill
 * serves as the progress value, and clicks are forwarded to an assignable handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropButton : MonoBehaviour
{
    public Image CDImage;
    public Image DiamondImage;//碎钻图片
    public Image PropImage;
    public Text NumText;

    public Sprite EnableSprite;
    public Sprite DisableSprite;

    private int _acount = 0;

    /// <summary>
    /// Price is only read when Count is set, so assign Price before Count for the price label to
    /// appear.
    /// </summary>
    public long Price
    {
        get;
        set;
    }

    public GenericDelegate OnClickHandler;

    public int Count
    {
        get
        {
            return _acount;
        }
        set
        {
            // The stored count never goes below zero. With count 0 and Price 30 the label reads 30
            // beside the diamond icon; with Price 0 both are hidden.
            _acount = Mathf.Max(0,value);
            NumText.text = value.ToString();
            if(_acount == 0)
            {
                DiamondImage.gameObject.SetActive(true);
                if(Price > 0)
                {
                    NumText.text = Price.ToString();
                }
                else
                {
                    DiamondImage.gameObject.SetActive(false);
                    NumText.text = string.Empty;
                }

            }else
            {
                DiamondImage.gameObject.SetActive(false);
            }
        }
    }

    private int _vipLevel = 0;
    public int VIPLevel
    {
        get
        {
            return _vipLevel;
        }
        set
        {
            _vipLevel = value;
            // Setting the required level recomputes IsEnable at once; required level 3 with player
            // level 2 gives disabled. Later changes to the player's level are not picked up until
            // this is set again.
            IsEnable = Global.Instance.PlayerInfo.vip_level >= _vipLevel;
        }
    }

    private bool _isEnable;
    public bool IsEnable
    {
        get 
        {
            return _isEnable;
        }
        set
        {
            _isEnable = value;
            if(PropImage != null)
                PropImage.sprite = value ? EnableSprite : DisableSprite;
        }
    }

    public bool IsInProgress
    {
        get
        {
            // A button counts as cooling down only while it is enabled, its overlay is visible and
            // its fill is above zero.
            if( IsEnable&& CDImage.gameObject.activeSelf && Progress > 0)
            {
                return true;
            }

            return false;
        }
    }

    public float Progress
    {
        get
        {
            return CDImage.gameObject.GetComponent<Image>().fillAmount;
        }
        set
        {
            // A progress of 0 hides the overlay, and Progress then still reads 0 from the hidden
            // image's fill.
            CDImage.gameObject.SetActive(value != 0);
            CDImage.gameObject.GetComponent<Image>().fillAmount = value;
        }
    }

    public void OnClicked()
    {
        if (OnClickHandler != null)
            OnClickHandler();
    }
}
