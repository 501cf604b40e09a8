/*
 * Stake button whose sprites and interactable flag follow CurrentState. A click forwards the
 * button to the SelfSeat found among its parents, which decides the state of every button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiButton : MonoBehaviour {

    public Image TextImage;
	public Sprite NormalSprite;
	public Sprite SelectedSprite;
    public Sprite DisableSprite;

    public Sprite NormalTextSprite;
    public Sprite SelectedTextSprite;
    public Sprite DisableTextSprite;

    public enum StateEnum
    {
        Normal,
        Selected,
        Disable
    }

    private SelfSeat _self;

    /// <summary>
    /// Found on first use by searching parent transforms, then cached.
    /// </summary>
    private SelfSeat Self
    {
        get
        {
            if (_self == null)
            {
                _self = VisualTreeHelper.FindParent<SelfSeat>(transform).GetComponent<SelfSeat>();
            }
            return _self;
        }
    }

    private StateEnum _currentState;

    /// <summary>
    /// Each state sets the background, the optional text image and interactability; Disable is the
    /// only state that blocks clicks.
    /// </summary>
    public StateEnum CurrentState
    {
        get { return _currentState; }
        set
        {
            _currentState = value;
            switch (value)
            {
                case StateEnum.Disable:
                    GetComponent<Image>().sprite = DisableSprite;
                    if (TextImage != null)
                    {
                        TextImage.sprite = DisableTextSprite;
                    }
                    GetComponent<Button>().interactable = false;
                    break;
                case StateEnum.Normal:
                    GetComponent<Image>().sprite = NormalSprite;
                    if (TextImage != null)
                    {
                        TextImage.sprite = NormalTextSprite;
                    }
                    GetComponent<Button>().interactable = true;
                    break;
                case StateEnum.Selected:
                    GetComponent<Image>().sprite = SelectedSprite;
                    if (TextImage != null)
                    {
                        TextImage.sprite = SelectedTextSprite;
                    }
                    GetComponent<Button>().interactable = true;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Does not change the state itself; SelfSeat decides.
    /// </summary>
    public void OnClick()
    {
        Self.OnMultiSelectedChanged(this);
    }
}
