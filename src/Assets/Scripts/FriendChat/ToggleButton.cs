using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选中/未选中两态的页签按钮
/// </summary>
public class ToggleButton : MonoBehaviour
{
    public Image BackImage;
    public Sprite NormalSprite;
    public Sprite CheckedSprite;

    private bool _isChecked;
    public bool IsChecked
    {
        get { return _isChecked; }
        set
        {
            _isChecked = value;
            BackImage.sprite = value ? CheckedSprite : NormalSprite;
        }
    }
}
