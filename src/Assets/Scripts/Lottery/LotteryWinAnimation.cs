/*
 * Plays the win and gold sounds, shows the score and scales the content up from zero, while the
 * object destroys itself five seconds after Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LotteryWinAnimation : MonoBehaviour
{

    public Text ScoreText;
    public Transform Content;

	// Use this for initialization
	void Start () {
        Destroy(gameObject, 5f);
	}
	
    public IEnumerator Show(string score)
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Lottery_Win);
        SoundControler.Instance.PlaySound(SoundTypeEnum.Glod);
        ScoreText.text = score;
        // setFrom(0) makes the tween start at zero scale; easeOutBack overshoots slightly before
        // settling at full size.
        LeanTween.scale(Content.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack).setFrom(0);
        yield return new WaitForSeconds(5f);
    }
}
