/*
 * Shows a server-supplied list of activities in a scroller, with a large content image for the
 * selected entry and a Go button that either opens an external link or moves to another screen.
 * OnCreate requests the quest list. onGetPlayerQuests wraps each entry in an ActivityItemAdapter,
 * preselects one entry and fills the scroller. Picking a row runs ItemSelectedChanged, which moves
 * the selection flag, decides whether the Go button shows and loads the content image. Content and
 * link URLs are looked up by activity id in Global.Instance.ActivityConfigInfo.
 */
using UnityEngine;
using EnhancedUI;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine.UI;

public class NewActivity : DialogBase {

    /// <summary>
    /// Row height passed to the scroller when the list is refreshed.
    /// </summary>
    private const float  ITEMS_SIZE =110f;
    public EnhancedScroller Scroller;

    public Image ContentImage;




    [HideInInspector]
    public NewActivityItem SelectedItem;
    public GameObject GoButton;
    public Sprite TransparentSprite;

    /// <summary>
    /// Invoked just before this dialog despawns itself to open the shop or the preferential
    /// recharge page.
    /// </summary>
    public GenericDelegate Jump2OtherPageHandler;

    /// <summary>
    /// The selection flag is kept both on the row view and on its adapter data, so both references
    /// are tracked and cleared when the selection changes.
    /// </summary>
    ActivityItemAdapter SelectedItemData;

    /// <summary>
    /// Compared against the Jump value of the selected activity; InVisiable (0) means no in-game
    /// destination.
    /// </summary>
    enum GoButtonMeaning{
        InVisiable,
        GoGame,
        GoShop,
        GoBullFight,
        GoLottery,
        GoDice,
        GoWaterSlotMachine
    }
    List<ActivityItemAdapter> ActivityList = new List<ActivityItemAdapter>();

    /// <summary>
    /// Activity to preselect. When it is null or matches no entry, the first entry is selected.
    /// </summary>
    private int? _activityID;

    /// <summary>
    /// The request is sent first. The loading indicator shown here is hidden again in
    /// onGetPlayerQuests.
    /// </summary>
    protected override void OnCreate() {
        GetActivityList();
        Loading.Show(false);
        GoButton.SetActive(false);
        Scroller.itemSelected = ItemSelectedChanged;
    }

    /// <summary>
    /// Only stores the id. It takes effect when the quest list response arrives, so it must be
    /// called before that response to change the preselection.
    /// </summary>
    public void Show(int? activityID) {
        _activityID = activityID;
    }

    /// <summary>
    /// Detaches the selection callback and external handler, and resets the content image to the
    /// transparent sprite.
    /// </summary>
    protected override void OnDispose() {
        Scroller.itemSelected = null;
        Scroller.Reset();
        GetComponent<DialogOpenAnimation>().End();
        ContentImage.sprite = TransparentSprite;
        Jump2OtherPageHandler = null;
    }

    void ResetBeforeSwitch() {
        Scroller.Reset();
    }

    /// <summary>
    /// Clears the flag on both the old row and its data, sets it on the new row (whose setter also
    /// updates its data), then updates the Go button and the content image.
    /// </summary>
    void ItemSelectedChanged(ListItemBase listItemBase) {
        if (SelectedItem != null) {
            SelectedItem.IsSelected = false;
        }
        if (SelectedItemData!=null) {
            SelectedItemData.IsSelected = false;
        }

        SelectedItem = listItemBase as NewActivityItem;
        SelectedItemData = SelectedItem.ItemData;

        if (SelectedItem!=null) {
            SelectedItem.IsSelected = true;
        }

        // A null Jump or a Jump of 0 hides the button. Any other value shows it.
        if (SelectedItem.ItemData.Jump !=null && SelectedItem.ItemData.Jump.Value !=(int)GoButtonMeaning.InVisiable) {
            GoButton.SetActive(true);
        } else {
            GoButton.SetActive(false);
        }

        // A configured link also shows the button, even when Jump hid it. GetOpenURL returns
        // "none" when there is no link.
        if (!"none".Equals(GetOpenURL(SelectedItemData.ID))) {
            GoButton.SetActive(true);
        }
        //切换图判断逻辑
        DisplayContent(GetContentURL(SelectedItemData.ID));
    }

    protected override void onGetPlayerQuests(JsonObject json) {
        Debug.Log(json.ToString());
        Loading.Hidden();
        ActivityList.Clear();
        // Example: with _activityID 7 and entries whose ids are 3, 7 and 9, selectedIndex becomes
        // 1. With a null id or no match it stays 0.
        var items = JsonConvert.DeserializeObject<List<S_ActivityItem>>(json["questList"].ToString());
        if (items != null) {
            foreach (var item in items) {
                ActivityList.Add(new ActivityItemAdapter(item));
            }
        }
        if (ActivityList!=null && ActivityList.Count>0) {
            int selectedIndex = 0;
            for (int j = 0; j < ActivityList.Count; j++) {
                if (ActivityList[j].ID == _activityID) {
                    selectedIndex = j;
                    break;
                }
            }
            // The flag is set on the adapter before Refresh, so the row's SetData sees it and
            // reports the selection when the row is bound.
            ActivityList[selectedIndex].IsSelected = true;
            Scroller.Refresh(ActivityList.ToObjects(), ITEMS_SIZE);
            Scroller.JumpToIndex(selectedIndex);
        }
    }

    /// <summary>
    /// A configured link takes priority and is opened instead of any Jump destination. Otherwise
    /// the Jump value picks the target screen.
    /// </summary>
    public void Go() {
        if (SelectedItem!=null && SelectedItem.ItemData != null && !"none".Equals(GetOpenURL(SelectedItemData.ID))) {
           
            Application.OpenURL(GetOpenURL(SelectedItemData.ID));
            return;
        }
        if (SelectedItem == null || SelectedItem.ItemData == null || SelectedItem.ItemData.Jump == null || SelectedItem.ItemData.Jump == (int)GoButtonMeaning.InVisiable) {
            return;
        }
        if (SelectedItem.ItemData.Jump.Value == (int) GoButtonMeaning.GoShop) {
            if (Jump2OtherPageHandler != null) {
                Jump2OtherPageHandler();
            }
            // This dialog is despawned before the shop is spawned. The shop gets NewActivity as
            // its Parent.
            DialogFactory.Instance.DeSpwan(transform);
            Global.Instance.Context = true;
            var shop = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Shop);
            shop.GetComponent<DialogBase>().Parent = DialogFactory.PrefabTypeEnum.NewActivity;
        } else if (SelectedItem.ItemData.Jump.Value == (int)GoButtonMeaning.GoGame) {
            MainPageControler.Instance.QuicklyStart();
        } else if (SelectedItem.ItemData.Jump.Value == (int)GoButtonMeaning.GoBullFight) {
            MainPageControler.Instance.OnBullFightClicked();
        } else if (SelectedItem.ItemData.Jump.Value == (int)GoButtonMeaning.GoLottery) {
            MainPageControler.Instance.OnLotteryClicked();
        } else if (SelectedItem.ItemData.Jump.Value == (int)GoButtonMeaning.GoWaterSlotMachine) {
            MainPageControler.Instance.OnClickWaterSlotMachine();
        } else if (SelectedItem.ItemData.Jump.Value >= ConfigManager.GameConfig.PreferentialRechargeStartID && SelectedItem.ItemData.Jump.Value <= ConfigManager.GameConfig.PreferentialRechargeEndID) {
            if (Jump2OtherPageHandler != null) {
                Jump2OtherPageHandler();
            }
            DialogFactory.Instance.DeSpwan(transform);
            DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.PreferentialRecharge);
        }
    }

    /// <summary>
    /// The image is blanked first. The callback returns true only while the current selection still
    /// maps to this same content URL.
    /// </summary>
    void DisplayContent(string content) {
        ContentImage.sprite = TransparentSprite;
        AsyncImageDownload.CreateSingleton().SetAsyncImage(content, ContentImage,
            (url) => {
                if (SelectedItemData!=null && GetContentURL(SelectedItemData.ID) == content) {
                    return true;
                }
                return false;
                
            }
            );
    }

    /// <summary>
    /// Linear scan of the config. Returns null when the id is null, the config is missing or no
    /// entry matches.
    /// </summary>
    public string GetContentURL(int? activityID) {
        if (!activityID.HasValue) {
            return null;
        }
        if (Global.Instance.ActivityConfigInfo ==null) {
            return null;
        }
        foreach (var item in Global.Instance.ActivityConfigInfo) {
            if (item.id==activityID.Value && activityID.HasValue) {
                return item.bigUrl;
            }
        }
        return null;
    }

    public string GetOpenURL(int? activityID) {
        if (!activityID.HasValue) {
            return "none";
        }
        if (Global.Instance.ActivityConfigInfo == null) {
            return "none";
        }
        foreach (var item in Global.Instance.ActivityConfigInfo) {
            if (item.id == activityID.Value && activityID.HasValue) {
                // A null or empty jumpUrl is replaced by "none" and written back into the config
                // entry, so callers can compare against that sentinel.
                item.jumpUrl = string.IsNullOrEmpty(item.jumpUrl)?"none":item.jumpUrl;
                return item.jumpUrl;
            }
        }
        return "none";
    }
}
