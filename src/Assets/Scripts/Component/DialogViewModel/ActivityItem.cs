/*
 * Shows one entry of an activity list. SetData takes an ActivityItemAdapter and fills the title
 * and the type icon. It applies the entry's selection state through IsSelected, which swaps the
 * background sprite and the DarkImage tint. An entry loaded as selected, or a click, leads to
 * ItemSelected; a click plays the click sound first.
 */
using EnhancedUI;
using UnityEngine;
using UnityEngine.UI;


public class ActivityItem : ListItemBase
{
    public Sprite NewSprite;
    public Sprite HotSprite;
    public Sprite LimitSprite;
    public Sprite ActivitySprite;
    public Sprite NoticeSprite;
    public Sprite SelectedBackgroudSprite;
    public Sprite NomalBackgroundSprite;


    public Image Background;
    public Image TagImage;
    public Image TypeImage;
    public Text Title;
    bool _isSelected = false;

    public Image DarkImage;

    [HideInInspector]
    public ActivityItemAdapter ItemData;
    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            _isSelected = value;
            Background.sprite = value ? SelectedBackgroudSprite : NomalBackgroundSprite;
            // When selected, the tint is white with alpha 0.5, so DarkImage shows at half opacity;
            // otherwise it is fully opaque.
            DarkImage.color = value ? new Color(1, 1, 1, 0.5f) : Color.white; 
        }
    }

    public override void SetData(object objectData)
    {
        ItemData = objectData as ActivityItemAdapter;

        if (ItemData != null)
        {
            Title.text = ItemData.Title;
        }

        IsSelected = ItemData.IsSelected;

        TypeImage.sprite = ItemData.IsActivity ? ActivitySprite : NoticeSprite;

        // Reads back the value just assigned, so an entry that arrives already selected calls
        // ItemSelected without a click.
        if (IsSelected)
        {
            ItemSelected();
        }    
    }

    public void OnClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        ItemSelected();
    }
}
