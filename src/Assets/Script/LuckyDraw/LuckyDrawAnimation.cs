/*
 * Runs a timed card-flip lucky draw: Refresh loads the rewards and winning index, Go starts the
 * flip, and a pick reveals the win on the chosen card. Each stage is a LeanTween delayed call on
 * this gameObject, and every new stage cancels the pending ones first. With no input it still
 * finishes: Go is auto-pressed after 12 s, card 0 is picked 14 s later, and 11 s after a pick the
 * result is reported.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class LuckyDrawAnimation : MonoBehaviour
{
    public Animator DrawAnimator;

    public Sprite StartSprite;
    public Sprite EndSprite;

    public Image ButtonContent;

	public GameObject GoButton;
	
    public List<LuckyDrawItem> LuckDrawItems;

    /// <summary>
    /// Set in Start; the card click handlers do nothing while it is null.
    /// </summary>
    public static LuckyDrawAnimation Instance;

    public SpriteRenderer GreenLightSpriteRender;

    /// <summary>
    /// After the first Go press, Go closes the draw instead of flipping.
    /// </summary>
    private bool IsButtonBeClicked = false;

    private List<S_LuckyDrawRewardItem> _rewardInfo;
    private long _money;
    private long _diamon;
    /// <summary>
    /// Index into _rewardInfo of the reward actually won, whichever card is picked.
    /// </summary>
    private int _luckyIndex;

    /// <summary>
    /// Must run before any pick because SelectItem reads _rewardInfo; LuckDrawItems needs at least
    /// as many entries as rewardInfo.
    /// </summary>
    public void Refresh(List<S_LuckyDrawRewardItem> rewardInfo, int luckyIndex, long money, long diamon)
    {
        Debug.Log("Refresh");
        _rewardInfo = rewardInfo;
        _luckyIndex = luckyIndex;
        for (int i = 0; i < _rewardInfo.Count; i++)
        {
            LuckDrawItems[i].Refresh(rewardInfo[i]);
        }
        _money = money;
        _diamon = diamon;
    }

    void Start()
    {
        // Set back to true in Quite.
        GameObject.Find("BlackImage").GetComponent<GUIRayIgnore>().Isignore = false;
        Instance = this;
        LeanTween.delayedCall(gameObject, 12, () =>
        {
            OnDisplayCompleted();
        });

        LeanTween.delayedCall(gameObject, 1, () =>
        {
            GoButton.SetActive(true);
            ButtonContent.sprite = StartSprite;
        });
    }

    public void OnGoButtonClicked()
    {
        if (!IsButtonBeClicked)
        {
            // Drops the 12 s auto-press and the 1 s button reveal if they have not fired yet.
            LeanTween.cancel(gameObject);
            DrawAnimator.SetTrigger("Flip");
            LeanTween.delayedCall(gameObject, 14, () =>
            {
                SelectItem(0);
            });
            IsButtonBeClicked = true;
            GoButton.SetActive(false);
        }
        else
        {
            Quite();
        }
    }

    public void OnItemClicked(int index)
    {
        if (!GreenLightSpriteRender.gameObject.activeSelf)
        {
            return;
        }
        SelectItem(index);
        
           
    }

    private void SelectItem(int index)
    {
        // Cancels the 14 s auto-pick so a manual pick is not followed by a second one.
        LeanTween.cancel(gameObject);
        DrawAnimator.SetInteger("ItemIndex",index);
        LeanTween.delayedCall(gameObject, 11, () =>
        {
            Quite();
        });
        
            LeanTween.delayedCall(gameObject, 1, () =>
            {
                OnFlipCompleted();
            });

        // With four rewards, _luckyIndex 2 and index 0, card 0 shows reward 2 and rewards 0, 1 and
        // 3 are shuffled onto cards 1, 2 and 3; both lists hold one fewer entry than the rewards.
        LuckyDrawItem luckyDrawItem = LuckDrawItems[index];
        luckyDrawItem.Refresh(_rewardInfo[_luckyIndex]);

        List<S_LuckyDrawRewardItem> leftItems = new List<S_LuckyDrawRewardItem>();
        List<LuckyDrawItem> wrongItems = new List<LuckyDrawItem>();
        for (int i = 0; i < _rewardInfo.Count; i++)
        {
            if (i != _luckyIndex)
            {
                leftItems.Add(_rewardInfo[i]);
            }
            if (i!=index)
            {
                wrongItems.Add(LuckDrawItems[i]);
            }
        }
        Utility.Shuffle(leftItems);
        for (int i = 0; i < wrongItems.Count; i++)
        {
            wrongItems[i].Refresh(leftItems[i]);
        }
        
    }

    void OnDisplayCompleted()
    {
        OnGoButtonClicked();
    }

    void OnFlipCompleted()
    {
        GoButton.SetActive(true);
        ButtonContent.sprite = EndSprite;
    }

    private void Quite()
    {
        GameObject.Find("BlackImage").GetComponent<GUIRayIgnore>().Isignore = true;
        GameControler.Instance.ShowLuckyDrawResult(_rewardInfo[_luckyIndex],_money,_diamon);
        Destroy(gameObject);
    }

}
