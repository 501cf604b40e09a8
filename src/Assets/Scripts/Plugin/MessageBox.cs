/*
 * Shows a modal message box with one or two buttons: ShowDialog creates one from a prefab, Show
 * lays out the buttons for the chosen style, sets the text and animates the dimming image, and a
 * click on either button reports true or false to the stored handler and then destroys the box.
 * Button layout and sprites come entirely from the Style setter.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour
{
    public enum StyleEnum
    {
        OKCancel = 0,
        OK = 1,
        DeleteOrGet = 2,
        ReconnectOrReturn = 3,
        Update = 4,
        UpdateOrGoOnGame = 5
    }

    //OKCancle 按钮位置
    public Sprite OKSprite;
    public Sprite CancelSprite;
    public Sprite ReConnectSprite;
    public Sprite ReturnLoginSprite;
    public Sprite UpdateSprite;
    public Sprite GoOnGameSprite;
    public Image OKImage;
    public Image CancelImage;


    public Text MessageText;
    public Transform OkButton;
    public Transform CancelButton;

    /// <summary>
    /// Local positions inside the box: two-button styles put OK at x -119 and Cancel at x 119,
    /// one-button styles centre OK, all at y -118.
    /// </summary>
    static readonly Vector3 LeftOKButtonPos = new Vector3(-119, -118,0);
    static readonly Vector3 RightCancelButtonPos = new Vector3(119, -118, 0);
    static readonly Vector3 CenterOKButtonPos = new Vector3(0,-118,0);


    public Image BlackImage;

    private GenericDelegate<bool> _handler;
    /// <summary>
    /// Assigning a style reconfigures the buttons at once; the backing field only records which
    /// style was last applied.
    /// </summary>
    private StyleEnum Style
    {
        get { return _style; }
        set {
            _style = value;
       
            if (_style == StyleEnum.OKCancel)
            {
                OkButton.localPosition = LeftOKButtonPos;
                OkButton.gameObject.SetActive(true);
                CancelButton.localPosition = RightCancelButtonPos;
                CancelButton.gameObject.SetActive(true);
                OKImage.sprite = OKSprite;
                CancelImage.sprite = CancelSprite;
            }
            else if (_style == StyleEnum.OK)
            {
                OkButton.localPosition = CenterOKButtonPos;
                OkButton.gameObject.SetActive(true);
                CancelButton.gameObject.SetActive(false);
                OKImage.sprite = OKSprite;
            }
            else if (_style == StyleEnum.DeleteOrGet)
            {
                OkButton.localPosition = LeftOKButtonPos;
                OkButton.gameObject.SetActive(true);
                CancelButton.localPosition = RightCancelButtonPos;
                CancelButton.gameObject.SetActive(true);
            }
            else if (_style == StyleEnum.ReconnectOrReturn)
            {
                OKImage.sprite = ReConnectSprite;
                CancelImage.sprite = ReturnLoginSprite;
            }
            else if(_style == StyleEnum.Update)
            {
                OkButton.localPosition = CenterOKButtonPos;
                OkButton.gameObject.SetActive(true);
                CancelButton.gameObject.SetActive(false);
                OKImage.sprite = UpdateSprite;
            }
            else if(_style == StyleEnum.UpdateOrGoOnGame)
            {
                OkButton.localPosition = LeftOKButtonPos;
                OkButton.gameObject.SetActive(true);
                CancelButton.localPosition = RightCancelButtonPos;
                CancelButton.gameObject.SetActive(true);
                OKImage.sprite = UpdateSprite;
                CancelImage.sprite = GoOnGameSprite;
            }
        }
    }
    private StyleEnum _style;

    public void Show(string text, StyleEnum style, GenericDelegate<bool> handler)
    {
       
        Style = style;
        _handler = handler;
        this.MessageText.text = text;

        if (BlackImage != null)
        {
            LeanTween.scale(BlackImage.gameObject, new Vector3(1f, 1f, 1f), 0.2f).setFrom(new Vector3(0.8f, 0.8f, 1)).setEase(LeanTweenType.easeOutBack);
            Color cl = BlackImage.GetComponent<Image>().color;
            // Alpha tweens from 0 to 0.8 over 0.4 s whatever it was before, keeping the image's
            // RGB.
            LeanTween.value(BlackImage.gameObject, (float value) =>
            {
                BlackImage.GetComponent<Image>().color = new Color(cl.r, cl.g, cl.b, value);
            }, 0f, 0.8f, 0.4f);

            BlackImage.GetComponent<GUIRayIgnore>().Isignore = false;
        }
    }

    /// <summary>
    /// The box is created at the world origin; with a null handler a click only plays the sound and
    /// closes the box.
    /// </summary>
    public static void ShowDialog(string text, StyleEnum style = StyleEnum.OK, GenericDelegate<bool> handler = null)
    {
        var go = (GameObject)Instantiate(ResourcesManager.MessageBoxPrefab, new Vector3(0,0,0), Quaternion.identity);
        go.GetComponent<MessageBox>().Show(text, style, handler);
    }

    public void OnOKButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        if (_handler != null)
        {
            // The handler runs before Destroy, and Unity defers the actual destruction to the end
            // of the frame, so the box still exists while the handler runs.
            _handler(true);
        }

        Destroy(gameObject);
    }

    public void OnCalcelButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        if (_handler != null)
        {
            // Cancel reports false through the same handler.
            _handler(false);
        }

        Destroy(gameObject);
    }
}
