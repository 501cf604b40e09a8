/*
 * Renders one row of the activity list: the title, a highlighted background when selected and a
 * corner flag chosen by the Flags value. The selection state is mirrored into the adapter data, so
 * it is restored whenever the row is bound to that data again.
 */
using UnityEngine;
using EnhancedUI;
using UnityEngine.UI;

public class NewActivityItem : ListItemBase {

    public Image FlagImage;

    public Image BackgroundImage;
    public Sprite HightLightSprite;
    public Sprite NormalSprite;

    public Sprite SurpriseSprite;
    public Sprite PanicBuyingSprite;
    public Sprite RecommendSprite;

    public ActivityItemAdapter ItemData;

    public Text Title;

    private bool _isSelected;

    /// <summary>
    /// The setter updates the background sprite and the adapter's flag together.
    /// </summary>
    public bool IsSelected {
        get { return _isSelected; }
        set {
            _isSelected = value;
            BackgroundImage.sprite = value ? HightLightSprite : NormalSprite;
            ItemData.IsSelected = value;
        }
    }

    public override void SetData(object objectData) {
        ItemData = objectData as ActivityItemAdapter;
        if (ItemData!=null) {
            Title.text = ItemData.Title;
        }
        // Data that arrives already selected calls ItemSelected at bind time. This is how the
        // entry preselected by NewActivity becomes the selection.
        IsSelected = ItemData.IsSelected;
        if (IsSelected) {
            ItemSelected();
        }

        FlagImage.gameObject.SetActive(true);
        // Flags 1, 2 and 3 pick the surprise, panic-buying and recommend sprites. A value of 0 or
        // any other value hides the flag.
        switch (ItemData.Flags) {
            case 0:
                FlagImage.gameObject.SetActive(false);
                break;
            case 1:
                FlagImage.sprite = SurpriseSprite;
                break;
            case 2:
                FlagImage.sprite = PanicBuyingSprite;
                break;
            case 3:
                FlagImage.sprite = RecommendSprite;
                break;
            default:
                FlagImage.gameObject.SetActive(false);
                break;
        }
        
    }
     
    public void OnClick() {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        ItemSelected();
    }
}
