/*
 * Shows one player's seat panel: gold and diamond balances clamped at zero, a temporary "+N" label
 * when gold rises, pop-up scores, avatar, VIP badge and bullet icon. The gold setter and Update
 * share IncreaseNumShowTime. The setter restarts a 2-second countdown, and Update runs it down
 * before clearing the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoBoard : MonoBehaviour
{
    public CannonLayoutEnum Layout;

    public Image AvatarImage;
    public Image FrameImage;
    public Text GoldText;
    public Text DiamondText;
    public Text IncreaseNumText;
    public Transform PopupPosition;
    public GameObject VIPObject; 
    public Text VIPText;

    GameObject ScorePrefab;

    private long _goldNumber;

    public Image DiamonBulletIcon;
    public Sprite DiamonSprite;

    private float IncreaseNumShowTime = 2.0f;


    private long _diamondNumber;

    public long GoldNumber
    {
        get { return _goldNumber; }
        set 
        {
            if (value < 0)
            {
                _goldNumber = 0;
            }
            else
            {
                // A rise from a nonzero balance shows the gain, so 100 to 150 shows "+50". The
                // first value set on a zero balance is not treated as a gain.
                if (_goldNumber != 0 && value > _goldNumber)
                {
                    IncreaseNumText.text = "+" + (value - _goldNumber).ToString();
                    IncreaseNumShowTime = 2.0f;
                }
                _goldNumber = value;
            }
            GoldText.text = _goldNumber.ToString();
        }
    }

    public long DiamondNumber
    {
        get { return _diamondNumber; }
        set
        {
            if (value < 0)
            {
                _diamondNumber = 0;
            }
            else
            {
                _diamondNumber = value;
            }
            DiamondText.text = _diamondNumber.ToString();
        }
    }

    
    /// <summary>
    /// The score prefab is fetched from ResourcesManager on first use and cached. Each call spawns
    /// a new pop-up at PopupPosition, which destroys itself after its animation.
    /// </summary>
    public void PopupNumber(int money)
    {
        if(ScorePrefab == null)
        {
            ScorePrefab = ResourcesManager.ScorePrefab;
        }

        var gameObj = (GameObject)Instantiate(ScorePrefab, PopupPosition.position, Quaternion.identity);
        
        gameObj.GetComponent<Score>().ShowNumber(Score.ScoreType.Gold, money);
    }

    public string AvatarID 
    {
        set
        {
            // The avatar is loaded asynchronously from the given ID into AvatarImage; the property
            // has no getter.
            if (AvatarImage != null)
                AsyncImageDownload.CreateSingleton().SetAsyncImage(value, AvatarImage, null, true);
        }
    }

    public int VIP
    {
        set
        {
            // The badge appears only for levels above 0, though the text is updated either way.
            VIPObject.SetActive(value > 0);
            VIPText.text = value.ToString();
        }
    }

   

    void Start()
    {
        // Screens with an aspect ratio below 1.7 hide the frame image.
        if (Camera.main.aspect < 1.7)
        {
            FrameImage.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Once the countdown drops below zero, the label is cleared every frame until a new gold
        // increase restarts it.
        if (IncreaseNumShowTime < 0)
        {
            IncreaseNumText.text = string.Empty;
        }
        else
        {
            IncreaseNumShowTime -= Time.deltaTime;
        }
    }

    public void ReplaceBulletWithDiamond()
    {
        DiamonBulletIcon.sprite = DiamonSprite;
    }
}
