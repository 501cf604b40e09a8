/*
 * Tab whose background and label sprites follow its selection state.
 */
using UnityEngine;
using UnityEngine.UI;

public class BullFightRankTab : MonoBehaviour
{
    public Image BackgroundImage;
    public Image WordImage;
    public Sprite NormalSprite;
    public Sprite HighLightSprite;
    public Sprite WordNormalSprite;
    public Sprite WordHighLightSprite;

    private bool _isSelected;

    public bool IsSelected
    { 
        get { return _isSelected; }
        // Both sprites are swapped even when the value doesn't change, so assigning the current
        // state re-applies its look.
        set
        {
            _isSelected = value;
            BackgroundImage.sprite = value ? HighLightSprite : NormalSprite;
            WordImage.sprite = value ? WordHighLightSprite : WordNormalSprite;
        }
    }
}
