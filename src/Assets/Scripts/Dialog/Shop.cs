/*
 * A shop dialog that lists either gold or diamond goods, chosen by a bool left in
 * Global.Instance.Context before it is created. Setting the selection property clears the grid,
 * swaps the title sprite, shows loading and requests the matching list. The reply arrives in
 * onGetTradeConf, which builds one item per trade entry and fills the VIP progress area. Clicking
 * an item hands its data to the inherited payment call, and ShowVIP tears this dialog down before
 * spawning the VIP dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Shop : SDKDialog
{
    public Transform GridLayout;

    public GameObject GoodPrefab;

    public Text CurrentVIPLevel;

    public Text NextVIPText;

    public Text PayText;

    public Slider ExpSlider;

    public Sprite GoldTitleSprite;

    public Sprite DiamonSprite;

    public Image TitleImage;

    public GameObject ShowVIPButton;

    public List<GameObject> TradeItems = new List<GameObject>();

    public List<Sprite> DiamondSprites;

    public List<Sprite> GoldSprites;

    public GameObject VIPArea;

    private bool _isGoodShopSelected;

    /// <summary>
    /// The setter does all the tab-switching work, so assigning the same value again still clears
    /// and reloads the list.
    /// </summary>
    private bool IsGoodShopSelected
    {
        get
        {
            return _isGoodShopSelected;
        }
        set
        {
            ClearLayout();
            _isGoodShopSelected = value;
            TitleImage.sprite = value ? GoldTitleSprite : DiamonSprite;
            Loading.Show(false);
            if (value)
            {
                GetGoldGoods();
            }
            else
            {
                GetDiamodGoods();
            }
        }
    }

    protected override void OnCreate()
    {
        base.OnCreate();      
        // Context is cast straight to bool, so whoever spawns the shop must store a bool there
        // first; UnlockCannonMulti stores false to open the diamond list.
        IsGoodShopSelected = (bool)Global.Instance.Context;
    }

    protected override void OnDispose()
    {
        ClearLayout();
    }

    protected override void onGetTradeConf(SimpleJson.JsonObject json)
    {
        Loading.Hidden();
        Debug.Log(json.ToString());
        S_TradeConfig result = Newtonsoft.Json.JsonConvert.DeserializeObject<S_TradeConfig>(json.ToString());
        if(result != null && result.tradeList !=null)
        for (int i = 0; i < result.tradeList.Count;i++)
        {
            var item = Instantiate(GoodPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            item.transform.SetParent(GridLayout,false);
            var config = result.tradeList[i];
            // Sprites are picked by list position, not by item id, so each sprite list needs at
            // least as many entries as the trade list.
            var sprite = config.type == 1 ? GoldSprites[i] : DiamondSprites[i];
            item.GetComponent<Good>().SetData(config,sprite, result.tradeStoreText,OnClickGoodItem);
            TradeItems.Add(item);
        }
        if (result.vipLevel >= ConfigManager.GameConfig.MAX_VIP_LEVEL)
        {
            VIPArea.SetActive(false);
            ShowVIPButton.SetActive(false);
        }
        else
        {
            VIPArea.SetActive(true);
            ShowVIPButton.SetActive(true);
            CurrentVIPLevel.text = string.Format("VIP{0}", result.vipLevel);
            // A zero target is checked to avoid dividing by zero; for example 30 of 120 experience
            // sets the slider to 0.25.
            ExpSlider.value = result.nextVipExp == 0 ? 0 : (float)result.currVipExp / (float)result.nextVipExp;
            PayText.text = string.Format(Word.VIPPay, result.needExp);
            NextVIPText.text = string.Format("VIP{0}", result.vipLevel + 1);
        }
    }
   
    public void ClearLayout()
    {
        for (int i = 0; i < GridLayout.childCount;i++)
        {
            Destroy(GridLayout.GetChild(i).gameObject);
        }
        TradeItems.Clear();
    }

    public void ShowVIP()
    {
        Dispose();
        ClearLayout();
        Parent = null;
        DialogFactory.Instance.DeSpwan(transform);
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.VIP);
    }

    private void OnClickGoodItem(S_TradeItem itemData)
    {
        PayForProduct(itemData);
    }
}
