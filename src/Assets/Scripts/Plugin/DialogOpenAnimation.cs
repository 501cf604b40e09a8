/*
 * Plays a dialog's open and close effect over a shared dimming image: Begin pops the dialog in and
 * fades the image up, End hides it again, and with IsAuto both run from the enable and disable
 * callbacks. End leaves the image shown while another active dialog still hangs under it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogOpenAnimation : MonoBehaviour 
{
    GameObject _blackImage;
    public bool IsAuto = true;
    private GameObject BlackImage
    {
        get
        {
            // The lottery image is preferred over the general one; GameObject.Find sees only
            // active objects, and a null result is searched for again on the next access.
            if (_blackImage == null)
            {
                GameObject targetObj = GameObject.Find("LotteryBlackImage");
                if (targetObj != null)
                {
                    _blackImage = targetObj;
                }
                else
                {
                    _blackImage = GameObject.Find("BlackImage");
                }
            }
            return _blackImage;
        }
    }

    void OnEnable()
    {
        if (IsAuto)
        {
            Begin();
        }
    }

    void OnDisable()
    {
        if (IsAuto)
        {
            End();
        }
    }

    public void Begin()
    {

        if (BlackImage != null)
        {
            LeanTween.scale(gameObject, new Vector3(1f, 1f, 0), 0.2f).setFrom(new Vector3(0.8f, 0.8f, 0.8f)).setEase(LeanTweenType.easeOutBack);
            Color cl = BlackImage.GetComponent<Image>().color;
            // Fades alpha from 0 to 0.8 over 0.4 s only when the image is fully transparent, so
            // dimming already shown by another dialog is not restarted.
            if (cl.a == 0)
            {
                LeanTween.value(gameObject, (float value) =>
                {
                    BlackImage.GetComponent<Image>().color = new Color(cl.r, cl.g, cl.b, value);
                }, 0f, 0.8f, 0.4f);
            }

            BlackImage.GetComponent<GUIRayIgnore>().Isignore = false;
        }
    }

    public void End()
    {

        if (BlackImage == null)
        {
            return;
        }

        Color cl = BlackImage.GetComponent<Image>().color;

        //需求改变，当2层父级时，当前dialong在上层
        if (IsBlackImageIgnore)
        {
            // Stops tweens on this dialog, including the fade started in Begin, before the alpha
            // is forced to 0.
            LeanTween.cancel(gameObject);
            BlackImage.GetComponent<Image>().color = new Color(cl.r, cl.g, cl.b, 0);
            BlackImage.GetComponent<GUIRayIgnore>().Isignore = true;
        }
    }



    #region 需求改变，特殊情况-活动挂接在黑幕上级

    private bool IsBlackImageIgnore
    {
        get
        {
            var levelUpReward = GameObject.Find("LevelUpReward");
            if (levelUpReward != null)
                return false;

            // Only direct children of the image are checked; any active one other than this dialog
            // that has this component keeps the image visible.
            for (int i = 0; i < BlackImage.transform.childCount; i++)
            {
                var objItem = BlackImage.transform.GetChild(i);
                if (objItem.gameObject.activeSelf && objItem != transform && objItem.GetComponent<DialogOpenAnimation>() != null)
                {
                    return false;
                }
            }
            return true;
        }
    }

    #endregion

    // Use this for initialization
    void Start()
    {
        OnEnable();
    }


    void OnDestroy()
    {
        OnDisable();
    }
}
