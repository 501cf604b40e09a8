/*
 * Lists the saved accounts from Authen.AccountPassWordMap in an EnhancedScroller, one SwitchItem
 * row per account name. A row click goes through the inherited ItemSelected to the scroller's
 * itemSelected callback, which keeps a single selected row and its data object. OK logs in with
 * the stored password of the selected name and closes the dialog. A row's delete button removes
 * the account from the list and the map and refreshes the scroller. Instance is set in Start, and
 * the delete buttons depend on it.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using EnhancedUI;
using UnityEngine;

/// <summary>
/// A scroller row showing one saved account name, with a highlight for the selected row.
/// </summary>
public class SwitchItem : ListItemBase
{
    public Text NickName;
    public Image ItemBackImage;
    public Sprite NormalSprite;
    public Sprite HighLightSprite;
    public GameObject DeleteButton;
    private SwitchAccount.SwitchItemData _data;
    private Authen _authon = new Authen();
    public SwitchAccount.SwitchItemData Data
    {
        get { return _data; }
    }
    public bool IsSelected
    {
        get { return _data.IsSelected; }
        set
        {
            // Selection is stored on the data object, so the highlight follows the account entry
            // rather than the row object.
            _data.IsSelected = value;
            ItemBackImage.sprite = value ? HighLightSprite : NormalSprite;
        }
    }
    public override void SetData(object objectData)
    {
        _data = objectData as SwitchAccount.SwitchItemData;
        NickName.text = _data.NickName;
        IsSelected = _data.IsSelected;
        if (IsSelected)
        {
            // Reports an already selected entry again, so the dialog's SelectedItem points at the
            // row now showing it.
            ItemSelected();
        }
        // The delete button is hidden for the account that is currently logged in.
        DeleteButton.SetActive( _data.NickName != _authon.CurUserName );
    }

    public void OnClick()
    {
        IsSelected = true;
        ItemSelected();
    }

    public void OnDeleteButtonClicked()
    {
        SwitchAccount.Instance.RemoveItem(_data);
    }
}
public class SwitchAccount : DialogBase
{
    /// <summary>
    /// Row height passed to the scroller on every Reload and Refresh.
    /// </summary>
    private const float ItemHeight = 73f;
    public class SwitchItemData
    {
        public string NickName;
        public bool IsSelected;
    }
    public static SwitchAccount Instance;
    private SwitchAccount.SwitchItemData SelectedItemData;
    public EnhancedScroller Scroller;
    private SwitchItem SelectedItem;
    private Authen _authon = new Authen();
    /// <summary>
    /// Holds SwitchItemData objects typed as object for the scroller. Entries are only removed from
    /// it together with their map key, through RemoveItem.
    /// </summary>
    private List<object> AccountList = new List<object>();
    
    public void OnCloseButtonClicked()
    {
        DialogFactory.Instance.DeSpwan(transform);
    }
    protected override void OnCreate()
    {
    }
    protected override void OnDispose()
    {
    }
    void Start()
    {
        Instance = this;
        Scroller.itemSelected = OnItemSelectedChanged;
        if (_authon.AccountPassWordMap != null)
        {
            foreach (KeyValuePair<string, string> pair in _authon.AccountPassWordMap)
            {
                SwitchItemData switchItemData = new SwitchItemData();
                switchItemData.NickName = pair.Key;
                switchItemData.IsSelected = false;
                AccountList.Add(switchItemData);
            }
            this.Scroller.Reload(AccountList, ItemHeight, 0f);
        }
    }

    /// <summary>
    /// Clears the previous row and the previous data separately, because each is tracked on its
    /// own, then highlights the new row and plays the flip sound.
    /// </summary>
    private void OnItemSelectedChanged(ListItemBase item)
    {
        if (this.SelectedItem != null)
        {
            this.SelectedItem.IsSelected = false;
        }
        if (this.SelectedItemData != null)
        {
            this.SelectedItemData.IsSelected = false;
        }
        this.SelectedItem = item as SwitchItem;
        this.SelectedItemData = this.SelectedItem.Data;
        if (this.SelectedItem != null)
        {
            this.SelectedItem.IsSelected = true;
            SoundControler.Instance.PlaySound(SoundTypeEnum.Flip);
        }
    }

    public void OnOKButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Close);
        if (SelectedItemData == null)
        {
            return;
        }
        string userName = SelectedItemData.NickName;
        // The name comes from the map in Start, and RemoveItem drops list and map entries
        // together. Within this dialog, the selected name therefore has a stored password.
        string password = _authon.AccountPassWordMap[userName];
        _authon.LoginRequestEx(userName, password);
        DialogFactory.Instance.DeSpwan(transform);
    }

    public void RemoveItem( SwitchItemData itemData )
    {
        AccountList.Remove(itemData);
        // Drops the selection when the removed entry was selected, so OK cannot log in with a
        // deleted account.
        if (itemData == SelectedItemData)
        {
            SelectedItemData = null;
        }
        // Removes the saved password for this name, then writes the map back through
        // AccountPassWordMap before the scroller is refreshed.
        _authon.AccountPassWordMap.Remove(itemData.NickName);
        _authon.AccountPassWordMap = _authon.AccountPassWordMap;
        this.Scroller.Refresh( AccountList, ItemHeight);
    }
}
