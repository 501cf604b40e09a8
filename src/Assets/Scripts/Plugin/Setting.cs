/*
 * A settings dialog whose music volume, sound volume and effects switch live in static properties
 * backed by PlayerPrefs, so other code can read them without the dialog. OnCreate copies the
 * stored values into the sliders and places the switch knob; button and slider events write back
 * through the private setters.
 */
using UnityEngine;
using UnityEngine.UI;

public class Setting : DialogBase
{

    #region 属性

    public static float BGMVolume
    {
        get
        {
            // Defaults to 1 when nothing is stored; the setter also hands the new value to
            // SoundControler.
            return PlayerPrefs.GetFloat("BGMVolume", 1);

        }
        private set
        {
            PlayerPrefs.SetFloat("BGMVolume", value);
            SoundControler.Instance.SetMusicVolumn(value);
        }
    }

    public static float BGSVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("BGSVolume", 1);
        }

        // Only persists the value; nothing here passes it on to SoundControler.
        private set
        {
            PlayerPrefs.SetFloat("BGSVolume", value);
           
        }
    }

    

    private static bool? _isFXOpen;
    public static bool IsFXOpen
    {
        get
        {
            if(_isFXOpen == null)
            {
                // Read once and cached; any stored string other than "true" counts as off, e.g.
                // "True".
                _isFXOpen = PlayerPrefs.GetString("IsFXOpen","true") == "true";
            }
            
            return _isFXOpen.Value;

        }
        private set
        {
            var text = value ? "true" : "false";

            _isFXOpen = value;
            PlayerPrefs.SetString("IsFXOpen", text);
            
        }
    }
    #endregion

    #region 继承方法
    public Transform OpenButton;
    public Transform CloseButton;
    public Transform SwitchButton;
    public Slider BGMSlider;
    public Slider BGSoundSlider;

    

    protected override void OnCreate()
    {
        BGMSlider.value = BGMVolume;
        BGSoundSlider.value = BGSVolume;

        LayoutSwitchButton();
    }

    protected override void OnDispose()
    {

    }
    #endregion

    #region 事件
    public void OnFXOpenButtonClicked()
    {
        IsFXOpen = true;
        LayoutSwitchButton();
    }

    public void OnFXCloseButtonClicked()
    {
        IsFXOpen = false;

        SwitchButton.position = IsFXOpen ? OpenButton.position : CloseButton.position; ;
    }

    public void OnBGMSliderChanged(float value)
    {
        BGMVolume = value;
        BGMSlider.value = value;

    }

    public void OnBGSoundSliderChanged(float value)
    {
        BGSVolume = value;

        BGSoundSlider.value = value;
    }

    public void OnSwitchButtonClicked()
    {

        IsFXOpen = !IsFXOpen;

        LayoutSwitchButton();
    }

    #endregion

    #region 绘制方法
    private void LayoutSwitchButton()
    {
        // Moves the knob to the world position of the open or close marker.
        SwitchButton.position = IsFXOpen ? OpenButton.position : CloseButton.position; ;
    }
    #endregion
}
