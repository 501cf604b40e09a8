/*
 * Slides a panel 116 units left to close or right to open over 0.3 s. It is toggled by a button,
 * or closed automatically when the selected UI object is named EventListener. _isAnimating blocks
 * the button toggle while a slide is running.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SliderBar : MonoBehaviour {

    public Sprite CloseSprite;
    public Sprite OpenSprite;
    public Image OpenCloseImage;
    public void OnOpenCloseButtonClick()
    {
        if (!_isAnimating)
        {
            IsClose = !IsClose;
        }
    }

    /// <summary>
    /// The panel starts open, so the first toggle closes it.
    /// </summary>
    bool _isClose = false;//初始设置时打开的
    bool _isAnimating = false;
    bool IsClose
    {
        get
        {
            return _isClose;
        }
        set
        {
            // Setting the current value again does nothing, so repeated closes from Update start
            // no new tweens.
            if (_isClose != value)
            {
                _isClose = value;
                if (value)
                {
                    OpenCloseImage.sprite = OpenSprite;
                    _isAnimating = true;
                    // Each slide is relative to the current x, so open and close offsets cancel
                    // out only when each slide runs to completion.
                    LeanTween.moveX(gameObject, transform.position.x - 116, 0.3f).setEase(LeanTweenType.easeInQuad).onComplete = () => {
                        _isAnimating = false;
                    };

                }
                else
                {
                    OpenCloseImage.sprite = CloseSprite;
                    _isAnimating = true;
                    LeanTween.moveX(gameObject, transform.position.x + 116, 0.3f).setEase(LeanTweenType.easeOutQuad).onComplete = () => {
                        _isAnimating = false;
                    };

                }
            }
        }
    }

    void Update()
    {
         // This is checked every frame, and this path closes the panel without consulting
         // _isAnimating.
         GameObject selected = EventSystem.current.currentSelectedGameObject;
            if(selected != null && selected.transform.name == "EventListener")
            {
                IsClose = true;
            }

    }

  
    
   
}
