/*
 * Reward popup that drops in from y 800, counts down six seconds on its button, and then collects
 * itself as if clicked. Show builds one icon per item, plus gold and diamond entries when those
 * amounts are non-zero. Collecting moves those icons out of the popup, despawns it, and runs the
 * caller's handler. It then flies each icon to the target position and destroys the icon there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class LevelUpReward : MonoBehaviour, IDialog
{
    public Transform Content;
    
    public GameObject RewardItemPrefab;

    public Text TitleText;

    public Text ButtonText;

    private Vector3 _targetPosition;
    
    private GenericDelegate _handler;

    private List<Transform> Items = new List<Transform>();

    public bool IsActive = true;

    public void Show(S_LevelUpReward reward, Vector3 targetPosition, GenericDelegate handler, bool isNoble = false)
    {
        if (isNoble)
        {
            gameObject.name = "LevelUpReward";
        }
        transform.position = new Vector3(0, 800, 0);
        IsActive = true;
        _handler = handler;
        // The countdown starts only after the drop-in tween ends; it runs from 6 to 0 over 6
        // seconds, and the text shows the floored value.
        LeanTween.move(gameObject, new Vector3(0, 0, 0), 0.5f).setEase(LeanTweenType.easeOutBack).onComplete = ()=>
        {
            LeanTween.value(gameObject, v =>
            {
                ButtonText.text = string.Format(Word.LevelUpReward_Text, Mathf.FloorToInt(v));
            }, 6, 0, 6).onComplete = () =>
            {
                OnGetButtonClicked();
            };
        };
        // With no reward, the popup still animates and auto-collects, but it adds no icons.
        if (reward == null)
        {
            return;
        }
        Items.Clear();
        if (isNoble)
        {
            TitleText.text = Word.NobleGiftTitle;
        }
        else
        {
            TitleText.text = string.Format(Word.LevelUpReward, reward.level);
        }
        _targetPosition = targetPosition;
        for (int i = 0; i < reward.reward.items.Count; i++)
        {
            int itemId = reward.reward.items[i].id;
            int count = reward.reward.items[i].count;
            AddChild(itemId, count);
        }

        if (reward.reward.gold != 0)
        {
            AddChild(ConfigManager.GameConfig.GoldDropID, reward.reward.gold);
        }

        if (reward.reward.jewel != 0)
        {
            AddChild(ConfigManager.GameConfig.DiamondDropID, reward.reward.jewel);
        }
    }

    private void AddChild(int type, long count)
    {
        GameObject reward = Instantiate(RewardItemPrefab);
        Items.Add(reward.transform);
        reward.GetComponent<Image>().sprite = ResourcesManager.LoadPropsSprite(type);
        VisualTreeHelper.FindChild<Text>(reward.transform).text = count.ToString();
        reward.transform.SetParent(Content,false);
        
    }

    public void OnGetButtonClicked()
    {
        // Stops the countdown so that an early click does not trigger collection a second time.
        LeanTween.cancel(gameObject);
        Debug.Log("OnGetButtonClicked");
        foreach (Transform rewardItem in Items)
        {
            // Keeping the world position leaves the icons where they are when the popup is
            // despawned.
            rewardItem.SetParent(transform.parent,true);
        }
        Debug.Log("SetParent");
        DialogFactory.Instance.DeSpwan(transform);
        Debug.Log("DeSpwan");
        if (_handler != null)
        {
            _handler();
        }
        Debug.Log("CallBack");
        for (int i = 0; i < Items.Count; i++)
        {
            Fly(i);
        }
        Debug.Log("End");
    }

    /// <summary>
    /// 飞
    /// </summary>
    public void Fly(int index)
    {
        Transform rewardItem = Items[index];
        float distance = Vector3.Distance(rewardItem.position, _targetPosition);
        const float speed = 600;
        // Flight time grows with distance at 600 units per second, and each icon starts 0.2 s
        // after the previous one: an icon 300 units away at index 2 waits 0.4 s and flies for 0.5
        // s.
        float time = distance/speed;

        float delayTime = index*(float) 0.2;
        
        // The delay runs on the shared dispatcher rather than on this popup, which has just been
        // despawned.
        UniRx.MainThreadDispatcher.StartCoroutine(DelayAction(delayTime,()=>
        {
            Debug.Log("Fly");
            LeanTween.move(rewardItem.gameObject, _targetPosition, time).setEase(LeanTweenType.easeInBack).
                onComplete = () =>
            {
                Destroy(rewardItem.gameObject);
            };
        }));
    }

    private IEnumerator DelayAction(float delay,GenericDelegate action)
    {
        yield return  new WaitForSeconds(delay);
        if (action != null)
        {
            action();
        }
    }
    
    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {
      OnGetButtonClicked();
    }
}
