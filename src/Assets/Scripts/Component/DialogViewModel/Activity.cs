/*
 * Shows a dialog that lists notices or player quests in a scroller. It displays the selected
 * entry's content either as text or as an image downloaded from a URL. OnCreate requests notices
 * and shows the loading indicator. The onGetNotice or onGetPlayerQuests reply handler then
 * rebuilds ActivityList from the server JSON, marks the first entry selected and refreshes the
 * scroller. Picking a row runs ItemSelectedChanged, which moves the selection flags, shows the Go
 * button when the entry has a non-zero Jump value and renders its content. Go reads that same Jump
 * value to open the shop or start a game.
 */
using Newtonsoft.Json;
using SimpleJson;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class Activity : DialogBase
{
    /// <summary>
    /// Values of an entry's Jump field: 0 hides the Go button, 1 starts a game and 2 opens the
    /// shop.
    /// </summary>
    private enum GoButtonMeaning
    {
        InVisiable = 0,
        GoGame,
        GoShop
    }

    public EnhancedUI.EnhancedScroller Scroller;
    public Sprite NormalSprite;
    public Sprite SelectedSprite;
    public Sprite SelectedActivityWordSprite;
    public Sprite UnSelectedActivityWordSprite;
    public Sprite SelectedBoardCastWordSprite;
    public Sprite UnSelectedBoardCastWordSprite;
    public Sprite TransParentSprite;

    public Image ContentImage;

    /// <summary>
    /// Holds adapters built from the latest server reply. Both reply handlers clear it before
    /// refilling it, so notices and quests are never mixed in it.
    /// </summary>
    private List<ActivityItemAdapter> ActivityList = new List<ActivityItemAdapter>();

    /// <summary>
    /// The row view currently selected. Only ItemSelectedChanged sets it; Go and the image download
    /// check read it.
    /// </summary>
    [HideInInspector]
    public NewActivityItem SelectedItem;
    /// <summary>
    /// Data of the selected row, kept beside the view so that the data's own IsSelected flag can
    /// also be cleared when another row is picked.
    /// </summary>
    ActivityItemAdapter SelectedItemData;

    public Text ContentText;
    public GameObject GoButton;

    /// <summary>
    /// Item size passed to Scroller.Refresh along with the entries.
    /// </summary>
    const float ITEMS_SIZE = 110f;

    bool _isActivitySelected = false;

    protected override void OnCreate()
    {
         // onGetNotice below handles the notice reply and hides the loading indicator again.
         GetNotice();
         Loading.Show(false);
         GoButton.SetActive(false);
         // Registers the selection handler; OnDispose removes it again.
         Scroller.itemSelected = ItemSelectedChanged;
    }

    /// <summary>
    /// Undoes OnCreate's handler registration and empties the scroller, text and image, so a
    /// reopened dialog starts blank.
    /// </summary>
    protected override void OnDispose()
    {
        Scroller.itemSelected = null;
        Scroller.Reset();
        GetComponent<DialogOpenAnimation>().End();
        ContentText.text = string.Empty;
        ContentImage.sprite = TransParentSprite;
    }

    private void ResetBeforeSwitch()
    {
        Scroller.Reset();
        ContentText.text = string.Empty;
    }

    private void ItemSelectedChanged(EnhancedUI.ListItemBase listItemBase)
    {
        // Both old flags are cleared before the new selection is taken, so at most one row view
        // and one data entry stay marked selected.
        if (SelectedItem != null)
        {
            SelectedItem.IsSelected = false;
        }
        if(SelectedItemData != null)
        {
            SelectedItemData.IsSelected = false;
        } 
            
        SelectedItem = listItemBase as NewActivityItem;
        SelectedItemData = SelectedItem.ItemData;
        
        if (SelectedItem != null)
        {
            SelectedItem.IsSelected = true;
        }

        // The Go button shows only when Jump has a value other than 0; Go repeats this check
        // before acting.
        if (SelectedItem.ItemData.Jump.HasValue && SelectedItem.ItemData.Jump.Value != (int)GoButtonMeaning.InVisiable)
        {
            GoButton.SetActive(true);
        }
        else
        {
            GoButton.SetActive(false);
        }

        DisplayContent(SelectedItem.ItemData.Content); 
    }

    /// <summary>
    /// Handles the quest reply by deserializing the "questList" array, wrapping each item in an
    /// adapter and preselecting the first. A null or empty list skips the Refresh call, so the
    /// scroller keeps whatever it showed before.
    /// </summary>
    protected override void onGetPlayerQuests(SimpleJson.JsonObject json)
    {
        Loading.Hidden();
        ActivityList.Clear();
        var activityItems = JsonConvert.DeserializeObject<List<S_ActivityItem>>(json["questList"].ToString());

        if(activityItems != null)
        {
            foreach(var item in activityItems)
            {
                ActivityList.Add(new ActivityItemAdapter(item));
            }
        }

        if (ActivityList != null && ActivityList.Count > 0)
        {
            // Only the data flag is set here. ItemSelectedChanged is not called, so the Go button
            // and content area stay unchanged until the user picks a row.
            ActivityList[0].IsSelected = true;
            Scroller.Refresh(ActivityList.ToObjects(), ITEMS_SIZE); 
        }
    }

    public void Go()
    {
        // Returns without acting when nothing is selected or when Jump is missing or 0.
        if(SelectedItem == null || SelectedItem.ItemData == null 
            || SelectedItem.ItemData.Jump.HasValue == false 
            || SelectedItem.ItemData.Jump == (int)GoButtonMeaning.InVisiable)
        {
            return;
        }

        if(SelectedItem.ItemData.Jump == (int)GoButtonMeaning.GoShop)
        {
            // Closes this dialog before spawning the shop, then records Activity as the shop
            // dialog's Parent.
            DialogFactory.Instance.DeSpwan(transform);

            Global.Instance.Context = false;

            var shop = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Shop);
            shop.GetComponent<DialogBase>().Parent = DialogFactory.PrefabTypeEnum.Activity; 
        }
        else if (SelectedItem.ItemData.Jump == (int)GoButtonMeaning.GoGame)
        {
            //调用游戏进入函数
            Camera.main.GetComponent<MainPageControler>().QuicklyStart();
        }
    }

    /// <summary>
    /// Follows the same flow as onGetPlayerQuests but reads the "notice" array into the list.
    /// </summary>
    protected override void onGetNotice(SimpleJson.JsonObject json)
    {
        Loading.Hidden();
        ActivityList.Clear();
        var noticeItems = JsonConvert.DeserializeObject<List<S_Notice>>(json["notice"].ToString());
        foreach (var item in noticeItems)
        {
            ActivityList.Add(new ActivityItemAdapter(item)); 
        }
        if (ActivityList != null && ActivityList.Count > 0)
        {
            ActivityList[0].IsSelected = true;
            Scroller.Refresh(ActivityList.ToObjects(), ITEMS_SIZE); 
        }
    }

    void DisplayContent(string content)
    {
        // The old text and image are cleared first, so stale content does not show while a
        // download is pending.
        ContentText.text = string.Empty;
        ContentImage.sprite = TransParentSprite;
        if (Regex.IsMatch(content, @"^http://([\w-]+\.)+[\w-]+(:\d+)?(/[\w-./?%&=]*)?$"))
        {
              AsyncImageDownload.CreateSingleton().SetAsyncImage(content,
                        ContentImage,
                         url =>
                         {
                             // The callback returns true only while the selected entry's content
                             // is still this URL. This lets the downloader tell a late image for a
                             // row the user already left apart from the current one.
                             if (SelectedItem != null && SelectedItem.ItemData.Content == url)
                             {
                                 return true;
                             }
                             else
                             {
                                 return false;
                             }
                         }, true); 
        }
        else
        {
            ContentText.text = content; 
        }
    }
}
