/*
 * Shows the player's bag as a grid of BagItem cells built from the server's bag JSON, with a
 * detail panel for the selected cell. A click on a cell goes through the static Bag.Instance to
 * SelectedChangeed, which fills the panel and shows the sell, buy and give buttons allowed by the
 * item's typeMask. Those buttons open a BagSellBuy or GiveProp dialog with the selected item's
 * data. While the dialog is open it listens to Global.Instance.BagInfoChanged and rebuilds the
 * grid, and SelectedID carries the selection across rebuilds. Instance is set in Start, and every
 * cell click depends on it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// One bag cell showing an item's sprite and count. The same component also serves as the read-only
/// snapshot in the bag's detail panel.
/// </summary>
public class BagItem : MonoBehaviour
{
	public Image RenderImage;
	public Image BorderImage;
	public Sprite NormalBorderSprite;
	public Sprite SelectedBorderSprite;
	public Text  CounterText;
	private bool _isSelected;
	public S_BagItem ItemData;

	public bool IsSelected
	{
		get { return _isSelected;}
		set
		{
			// Returns early when the value is unchanged, so the border sprite is only swapped on a
			// real change.
			if (_isSelected == value) return;
			_isSelected = value;
			BorderImage.sprite = value ? SelectedBorderSprite : NormalBorderSprite;
		}
	}

	public void SetData(S_BagItem item)
	{
		// For null or id 0 the cell is blanked and the method returns before ItemData is assigned,
		// so any earlier ItemData stays in place.
		if (item == null)
		{
			RenderImage.gameObject.SetActive(false);
			CounterText.text = string.Empty;
            return;
        }
        if (item.id == 0)
        {
            RenderImage.gameObject.SetActive(false);
            CounterText.text = string.Empty;
            return;
        }
        Sprite image = ResourcesManager.LoadPropsSprite(item.id);
        if (image != null)
        {
            RenderImage.gameObject.SetActive(true);
            RenderImage.sprite = image;
		}
		else
		{
            RenderImage.gameObject.SetActive( false );
		}
        // The item whose id matches the configured TelephoneFare has its count shown through
        // Utility's conversion instead of as a plain number.
        if (item.id == ConfigManager.GameConfig.TelephoneFare)
        {
            CounterText.text = Utility.ConvertTelephoneFare2String(item.count);
        }
        else
        {
            CounterText.text = item.count.ToString();
        }
		ItemData = item;
	}

	public void OnClicked()
	{
		// Blank cells ignore clicks, so they can never become the selection.
		if (ItemData == null || ItemData.id == 0)
		{
			return;
		}
		SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
		Bag.Instance.SelectedChangeed(this);
	}
}
public delegate void OnSelectedChangedHandler(BagItem item);
public class Bag : DialogBase
{
    /// <summary>
    /// Bit flags read from S_BagItem.typeMask. For example, 3 means CanBuy|CanSell, and 5 means
    /// CanBuy|CanGive.
    /// </summary>
    [Flags]
    public enum TypeMaskEnum
    {
        CanBuy = 1 << 0,
        CanSell = 1 << 1,
        CanGive = 1 << 2      
    }

    public GameObject BagItemSnapShort;
    public Text        DescriptionText;
    public Text        SellPriceText;
    public Text BuyPriceText;
    public Text        NameText;
    public Transform   Layout;
    public GameObject  LeftArea;
    public GameObject  SellContent;
    public static Bag Instance = null;
    private BagItem _selectedItem;
    /// <summary>
    /// The id of the last selected item. When it is 0, the next rebuild auto-selects the first
    /// cell; otherwise the cell with this id is selected again.
    /// </summary>
    private int SelectedID;
    public GameObject BuyButton;
    public GameObject SellButton;
    public GameObject GiveButton;
    public Text GoldDiamonText;
    // Use this for initialization
    void Start()
    {
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The panel is cleared before the bag request goes out. SelectedID is reset so the first cell
    /// is auto-selected, and the Loading shown here is hidden again in onGetPlayerBag.
    /// </summary>
    protected override void OnCreate()
    {
        Clear();
        GetComponent<DialogOpenAnimation>().Begin();
        GetBagInfo();
        SelectedID = 0;
        Global.Instance.BagInfoChanged += OnBagInfoChanged;
        Loading.Show(false);
    }

    protected override void OnDispose()
    {
        Clear();
        // Without this unsubscribe, a later BagInfoChanged would still run GetBagInfo on the
        // closed dialog.
        Global.Instance.BagInfoChanged -= this.OnBagInfoChanged;
    }
    void OnBagInfoChanged()
    {
        GetBagInfo();
    }
    public void OnSellButtonClicked()
    {
        Transform dialog = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.BagSellBuy);
        if (dialog != null && _selectedItem != null && _selectedItem.ItemData != null)
        {
            dialog.GetComponent<BagSellBuy>().SetData(_selectedItem.ItemData, false);
        }
    }

    public void OnGiveButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        Transform giveTransform = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.GiveProp);
        GiveProp giveDialog = giveTransform.GetComponent<GiveProp>();
        if (giveDialog != null && _selectedItem != null && _selectedItem.ItemData != null)
        {
            giveDialog.SetData(_selectedItem.ItemData);
        }
    }

    public void OnBuyButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        Transform dialog = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.BagSellBuy);
        if (dialog != null && _selectedItem != null && _selectedItem.ItemData != null)
        {
            dialog.GetComponent<BagSellBuy>().SetData( _selectedItem.ItemData, true);
        }
    }
    protected override void onGetPlayerBag(JsonObject json)
    {
        Loading.Hidden();
        // The bag array is read from the "bag" key. One default-constructed entry is appended, so
        // the grid always has one extra cell after the real items.
        List<S_BagItem> result = JsonConvert.DeserializeObject<List<S_BagItem>>(json["bag"].ToString());
        result.Add(new S_BagItem());
        bool frstSelect = true;
        // Unity's Destroy takes effect at the end of the frame, so childCount does not shrink
        // during this loop. The new cells are appended after the old ones.
        for (int i = 0; i < Layout.childCount; i++)
        {
            Destroy(Layout.GetChild(i).gameObject);
        }
        foreach (S_BagItem item in result)
        {
            GameObject obj = Instantiate(ResourcesManager.BagItemPrefab);
            obj.GetComponent<BagItem>().SetData(item);
            obj.transform.SetParent(Layout, false);
            // With no earlier selection, only the first cell is clicked, and the flag is cleared
            // even if that cell is blank. Otherwise the cell whose id equals SelectedID is
            // clicked; for example, with SelectedID 7 after a sale, the rebuilt cell for item 7 is
            // selected again.
            if (frstSelect && SelectedID == 0)
            {
                obj.GetComponent<BagItem>().OnClicked();
                frstSelect = false;
            }
            else if (SelectedID != 0 && item.id == SelectedID)
            {
                obj.GetComponent<BagItem>().OnClicked();
            }
        }
    }
    private void Dispose()
    {
        base.Dispose();
        for (int i = 0; i < Layout.childCount; i++)
        {
            Destroy(Layout.GetChild(i).gameObject);
        }
        Layout.DetachChildren();
        GetComponent<DialogOpenAnimation>().End();
    }

    /// <summary>
    /// Moves the highlight to the new cell, remembers its id for rebuilds and fills the detail
    /// panel. All action buttons are hidden first and then re-enabled per flag.
    /// </summary>
    public void SelectedChangeed(BagItem item)
    {
        if (_selectedItem != null)
        {
            _selectedItem.IsSelected = false;
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        LeftArea.SetActive(true);
        _selectedItem = item;
        SelectedID = _selectedItem.ItemData.id;
        _selectedItem.IsSelected = true;
        DescriptionText.text = string.Format("{0}:{1}", _selectedItem.ItemData.name, _selectedItem.ItemData.des);
        TypeMaskEnum type = (TypeMaskEnum)_selectedItem.ItemData.typeMask;
        SellButton.SetActive(false);
        BuyButton.SetActive(false);
        GiveButton.SetActive(false);
        SellContent.SetActive(false);
        Debug.Log(type);
        // Sell and buy share SellContent and GoldDiamonText. When both flags are set, the buy
        // block runs last, so the label shows the diamond name.
        if ((type & TypeMaskEnum.CanSell) == TypeMaskEnum.CanSell)
        {
            SellButton.SetActive(true);
            SellContent.SetActive(true);
            GoldDiamonText.text = Word.GoldName;
            SellPriceText.text = _selectedItem.ItemData.gold.ToString();
        }
        if ((type & TypeMaskEnum.CanBuy) == TypeMaskEnum.CanBuy)
        {
            BuyButton.SetActive(true);
            SellContent.SetActive(true);
            GoldDiamonText.text = Word.DiamonName;
            BuyPriceText.text = _selectedItem.ItemData.jewel.ToString();
        }

        if ((type & TypeMaskEnum.CanGive) == TypeMaskEnum.CanGive)
        {
            GiveButton.SetActive(true);
        }
        NameText.text = _selectedItem.ItemData.name;
        // Mirrors the selected item into the snapshot cell of the detail panel.
        BagItemSnapShort.GetComponent<BagItem>().SetData( item.ItemData );
    }

    /// <summary>
    /// Resets the detail panel to empty. GiveButton and SellContent are not touched here;
    /// SelectedChangeed sets them itself.
    /// </summary>
    private void Clear()
    {
        SellButton.SetActive(false);
        GoldDiamonText.text = string.Empty;
        BuyButton.SetActive(false);
        DescriptionText.text = string.Empty;
        SellPriceText.text = string.Empty;
        BuyPriceText.text = string.Empty;
        NameText.text = string.Empty;
        BagItemSnapShort.GetComponent<BagItem>().SetData(null);
        LeftArea.SetActive(false);
    }
    /// <summary>
    /// Shared by BagSellBuy and GiveProp. It maps a server error code to a localized message, falls
    /// back to UNKNOWNERROR for any other code, and shows the message in an OK box.
    /// </summary>
    public static void ShowErrorMessage(ServerErrorCode code)
    {
        string message = string.Empty;
        switch (code)
        {
            case ServerErrorCode.PARAM_MISSING:
                message = Word.BAG_CLIENT_ERROR;
                break;
            case ServerErrorCode.NOT_ENOUGH_MONEY:
                message = Word.BAG_NOT_ENOUGH_DIAMON;
                break;
            case ServerErrorCode.TARGET_COUNT_TOO_LESS:
                message = Word.BAG_NOT_ENOUGH_ITEM;
                break;
            case ServerErrorCode.YOU_CAN_NOT_DO_THIS_OP:
                message = Word.BAG_CAN_NOT_OPERATION;
                break;
            case ServerErrorCode.YOU_CAN_NOT_DO_THIS_YET:
                message = Word.BAG_SERVER_ERROR;
                break;
            case ServerErrorCode.WITH_OUT_OP_TARGET:
                message = Word.BAG_UID_NOT_EXIST;
				break;
            case ServerErrorCode.YOU_VIP_LEVEL_TOO_LOW:
                message = Word.YOU_VIP_LEVEL_TOO_LOW;
                break;
			default:
				message = Word.UNKNOWNERROR;
				break;
        }
        MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK, null);
    }
}
