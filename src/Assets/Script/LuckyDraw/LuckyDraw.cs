/*
 * Lucky draw dialog. When it is created, it asks the server for the draw info and shows a loading
 * indicator. The reply callback deserializes that info into _pageInfo and fills the page. The
 * player's count is compared with the first tier's minCount. That picks either a panel showing
 * progress toward unlocking, or a panel showing gold-pool progress toward the next tier. Picking a
 * tab highlights it and refills the reward list one item at a time, and _isLoading blocks further
 * tab clicks meanwhile. A draw reply that belongs to the local player replaces the dialog with a
 * reward animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using SimpleJson;
using Newtonsoft.Json;
using System.Linq;

public class LuckyDraw : DialogBase
{

    public Sprite NormalTabSprite;
    public Sprite HighLightTabSprite;
    public Sprite ShowAnimationSprite;
    public Sprite ShowDetailSprite;

    public Image ButtonContentImage;

    public Slider NotEnoughSlider;
    public Slider EnoughSlider;

    public GameObject NotEnoughPanel;
    public GameObject EnoughPanel;

    public Transform ItemsContainer;
    public GameObject ItemPrefab;

    public List<Image> TabBackImage;

    public List<Sprite> TabSprites;

    public Text NotEnoughProgressText;
    public Text EnoughProgressText;

    public Text GoldPoolText;
    public Image NextImage;

    public GameObject AnimationPrefab;
    public GameObject FishDetailButton;

    public GameObject WordImage;
    public Sprite ContineWordSprite;
    public Sprite MaxWordSprite;
    /// <summary>
    /// Set while ReLoadData is adding items; tab clicks are ignored until it clears.
    /// </summary>
    private bool _isLoading;

    private S_LuckDrawInfo _pageInfo;
    /// <summary>
    /// -1 means no tab is highlighted yet, so SelectTab skips resetting a previous sprite.
    /// </summary>
    private int _selectedTabIndex = -1;

    protected override void OnCreate()
    {
        GetLuckyDrawInfo();
        Loading.Show();
    }


    protected override void OnDispose()
    {
        Clear();
    }

    private void Clear()
    {
        // Destroy is deferred to the end of the frame, so childCount and the indices stay stable
        // during this loop.
        for (int i = 0; i < ItemsContainer.childCount; i++)
        {
            Transform child = ItemsContainer.GetChild(i);
            Destroy(child.gameObject);
        }
    }

    private void SelectTab(int tabIndex)
    {
        if (_selectedTabIndex>=0)
        {
            TabBackImage[_selectedTabIndex].sprite = NormalTabSprite;
        }
        TabBackImage[tabIndex].sprite = HighLightTabSprite;
        _selectedTabIndex = tabIndex;

        // The coroutine reads _selectedTabIndex, so it must be set before the coroutine starts.
        StartCoroutine(ReLoadData());
        // When the player qualifies, the button shows only on the tab of the tier the pool
        // currently falls in; otherwise it is always shown.
        if (_selectedTabIndex != CurrentFitIndex && IsEnough)
        {
            FishDetailButton.SetActive(false);
        }
        else
        {
            FishDetailButton.SetActive(true);   
        }
    }

    public void OnCloseButtonClicked()
    {
        Dispose();
        DialogFactory.Instance.DeSpwan(transform);
    }
    public void Close()
    {
         OnCloseButtonClicked();
    }
    public void OnTabItemClick(int index)
    {
        
        if (_isLoading)
        {
            return;
        }
        SelectTab(index);
    }

    public void ShowBounsFishDetail()
    {
        // Qualified players draw on the current tier, passed as its index plus one; others get the
        // dialog closed and the species instructions shown.
        if (IsEnough)
        {
            UseLuckDraw(CurrentFitIndex+1);
        }
        else
        {
            OnCloseButtonClicked();
            GameControler.Instance.ShowSpeciesInstructions(DialogFactory.PrefabTypeEnum.LuckyDraw);
        }
    }

    protected override void onUseLuckDraw(JsonObject json)
    {
        Debug.Log("Luckydraw" +json.ToString());
        int uid = Convert.ToInt32(json["uid"].ToString());
        int luckyDrawIndex = Convert.ToInt32(json["index"].ToString());
        long money = Convert.ToInt64(json["money"].ToString());
        long diamon = Convert.ToInt64(json["jewel"].ToString());
        // The reply is ignored unless it carries the local player's id.
        if (uid == Global.Instance.UID)
        {
            DisplayAnimation(luckyDrawIndex,money,diamon);
        }
    }

    IEnumerator ReLoadData()
    {
        _isLoading = true;
        Clear();
        var list = _pageInfo.list[_selectedTabIndex].rewardInfo;
        foreach (var item in list)
        {
            // Each item waits 0.07 s before it appears, so a tab of 8 rewards takes about 0.56 s
            // to fill.
            yield return new WaitForSeconds(0.07f);
            GameObject go = GameObject.Instantiate(ItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (go != null)
            {
                go.transform.SetParent(ItemsContainer);
                go.transform.localScale = Vector3.one;
                go.GetComponent<LuckyDrawItem>().Refresh(item);
            }
        }
        _isLoading = false;
    }

    protected override void onGetLuckDraw(JsonObject json)
    {
        Loading.Hidden();
        _pageInfo = JsonConvert.DeserializeObject<S_LuckDrawInfo>(json.ToString());
        RefreshPage();
    }

    private void RefreshPage()
    {
        if (_pageInfo == null)
        {
            return;
        }
        if (IsEnough)
        {
            EnoughPanel.gameObject.SetActive(true);
            NotEnoughPanel.gameObject.SetActive(false);
            // Progress targets the next tier, capped at index 5: with the pool in tier 2, it shows
            // tier 3's minGold.
            int index = Mathf.Min(CurrentFitIndex+1,5);
            NextImage.sprite = TabSprites[index];
            EnoughProgressText.text = string.Format("{0}/{1}",_pageInfo.pool, _pageInfo.list[index].minGold);
            // Example: a pool of 500 and a minGold of 1000 give "500/1000" and a value of 0.5,
            // which picks the continue word sprite; a bar at 1 or above picks the max sprite.
            EnoughSlider.value = (float)_pageInfo.pool / (float)_pageInfo.list[index].minGold;
            ButtonContentImage.sprite = ShowAnimationSprite;

            WordImage.GetComponent<Image>().sprite = EnoughSlider.value < 1f ? ContineWordSprite : MaxWordSprite;
        }
        else
        {
            NotEnoughPanel.gameObject.SetActive(true);
            EnoughPanel.gameObject.SetActive(false);
            NotEnoughProgressText.text = string.Format("{0}/{1}", _pageInfo.count, MinCount);
            NotEnoughSlider.value = (float)_pageInfo.count / (float)MinCount;
            ButtonContentImage.sprite = ShowDetailSprite;
        }
        GoldPoolText.text = _pageInfo.pool.ToString();

        // Runs last, so the highlighted tab and the reward items match the tier the pool fits.
        SelectTab (CurrentFitIndex);
    }

    private int MinCount
    {
        get { return _pageInfo.list[0].minCount; }
    }

    /// <summary>
    /// Only the first tier's minCount gates the whole draw.
    /// </summary>
    private bool IsEnough {
        get { return _pageInfo.count >= MinCount; }
    }

    /// <summary>
    /// Returns the first tier whose inclusive minGold–maxGold range holds the pool, or the last
    /// tier if none does. Example: tiers 0–100 and 101–1000 with a pool of 500: index 0 fails,
    /// index 1 matches, and the result is 1.
    /// </summary>
    private int CurrentFitIndex
    {
        get
        {
            int index = 0;
            for (int i = 0; i < _pageInfo.list.Count; i++)
            {
                index = i;
                if (_pageInfo.pool>= _pageInfo.list[i].minGold&& _pageInfo.pool <= _pageInfo.list[i].maxGold)
                {
                    break;
                }
            }
            return index;
        }
    }

    public void DisplayAnimation(int luckyIndex, long money, long diamon)
    {
        // The dialog is despawned before the animation is created; _pageInfo still supplies the
        // reward list of the current tier.
        DialogFactory.Instance.DeSpwan(transform);
        GameObject go = Instantiate(AnimationPrefab);
        go.GetComponent<LuckyDrawAnimation>().Refresh(_pageInfo.list[CurrentFitIndex].rewardInfo,luckyIndex,money,diamon);
    }
}
