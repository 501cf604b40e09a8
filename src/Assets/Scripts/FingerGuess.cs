/*
 * Runs a guessing-game dialog. SetData fills the reward labels and starts a countdown, and a pick
 * goes to GameControler.StartFingerGuess. The reply arrives at OnStartFingerGuess and plays the
 * Balance coroutine, which reveals both picks, the outcome and the next buttons. Go-on resets the
 * stage for another round. Balancing, the close button or the end of the countdown all settle
 * through GameControler and destroy the dialog. The action, go-on and balance handlers first pass
 * a shared half-second click throttle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FingerGuess : MonoBehaviour
{
	private const int MaxGuessRound = 2;

	public Animator PKAnimator;
	public LoopAnimation PlayerLoopAnimation;
	public LoopAnimation SystemLoopAnimation;

	public GameObject Menu;
	public GameObject InfoDetail;
	public GameObject SelectedFX;

	public Text GoldPoolText;
	public Text MenuDetailText;

	public GameObject WinAnimation;
	public GameObject LoseAnimation;
	public GameObject DrawAnimation;

	public GameObject LeftBalanceButton;
	public GameObject CenterBalanceButton;
	public GameObject RightBalanceButton;

	public Text LeftTimeText;

	private S_FingerGuessPageInfo _data;

	private int _currentActionID;

	private float _preCheckTime;

	/// <summary>
	/// Values match winLostStatus, so the result casts directly. Hidden matches no case in
	/// ShowResultAnimation, so passing it just turns all three animations off.
	/// </summary>
	private enum PKResultEnum
	{
		Win = -1,
		Draw = 0,
		Lose = 1,
		Hidden = 2
	}

	private enum ButtonLayoutTypeEnum
	{
		Both,
		OnlyBalance,
		Hidden
	}

	void Start ()
	{
	}

	void Update ()
	{
	}

	private int _goldPool;

	private int GoldPool {
		get {return _goldPool;} 
		// The label shows the page's psrGold plus this pool, so _data must be set first, as
		// SetData does.
		set {
			_goldPool = value;
			GoldPoolText.text = string.Format ("{0}+{1}", Utility.ConvertNumber2String (_data.psrGold), Utility.ConvertNumber2String (_goldPool));
		}
	}
	private int _nextReward;

	private int NextReward {
		get{ return _nextReward;}
		set {
			_nextReward = value;
			MenuDetailText.text = Utility.ConvertNumber2String (_nextReward);
		}
	}

	public void SetData (S_FingerGuessPageInfo data)
	{
		_data = data;
		NextReward = _data.nextAward;
		GoldPool = 0;
		// waitTimer is divided as an int, so 4500 gives a 4-second countdown.
		StartTimerTick (_data.waitTimer / 1000);
	}

	public void OnCloseButtonClicked ()
	{
		GameControler.Instance.FingerGuessBalance ();
		DialogFactory.Instance.DeSpwan (transform);
		GameControler.Instance.OnFingerGuessPageClosed ();
		Destroy (gameObject);
	}

	public void OnActionButtonClicked (int id)
	{
		if (!CheckCanGoOnByIntervle ()) {
			return;
		}
		_currentActionID = id;
		GameControler.Instance.StartFingerGuess (id);
		Debug.Log ("OnActionButtonClicked");
	}

	private IEnumerator Balance (S_FingerGuessResult result, int playerID)
	{
		// Toggling off then on re-enables the effect, so anything started on enable plays again
		// even if it was already active.
		SelectedFX.SetActive (false);
		SelectedFX.SetActive (true);
		PlayerLoopAnimation.CurrentSelected = playerID;
		SystemLoopAnimation.CurrentSelected = result.PSRResult;
		Menu.SetActive (false);
		InfoDetail.SetActive (false);

		yield return new WaitForSeconds (1f);
		PKAnimator.SetTrigger ("Complete");

		yield return new WaitForSeconds (0.8f);
		ShowResultAnimation ((PKResultEnum)result.winLostStatus);

		yield return new WaitForSeconds (0.5f);

		// Only the center button shows after round MaxGuessRound or a loss. Otherwise the left and
		// right buttons show.
		if (result.psrCounter == MaxGuessRound || result.winLostStatus == (int)PKResultEnum.Lose) {
			ShowButtonLayout (ButtonLayoutTypeEnum.OnlyBalance);
		} else {
			ShowButtonLayout (ButtonLayoutTypeEnum.Both);	
		}

		NextReward = result.nextAward;
		GoldPool = result.psrAward;
	}

	private void ShowResultAnimation (PKResultEnum result)
	{
		WinAnimation.SetActive (false);
		LoseAnimation.SetActive (false);
		DrawAnimation.SetActive (false);

		switch (result) {
		case PKResultEnum.Win:
			{
				WinAnimation.SetActive (true);
			}
			break;
		case PKResultEnum.Lose:
			{
				LoseAnimation.SetActive (true);
			}
			break;
		case PKResultEnum.Draw:
			{
				DrawAnimation.SetActive (true);
			}
			break;
		}
	}

	private void ShowButtonLayout (ButtonLayoutTypeEnum layoutType)
	{
		LeftBalanceButton.SetActive (false);
		CenterBalanceButton.SetActive (false);
		RightBalanceButton.SetActive (false);
		switch (layoutType) {
		case ButtonLayoutTypeEnum.Both:
			{
				LeftBalanceButton.SetActive (true);
				RightBalanceButton.SetActive (true);
			}
			break;
		case ButtonLayoutTypeEnum.OnlyBalance:
			{
				CenterBalanceButton.SetActive (true);
			}
			break;
		}
	}

	public void OnBalanceButtonClicked ()
	{
		if (!CheckCanGoOnByIntervle ()) {
			return;
		}
		OnCloseButtonClicked ();
	}

	public void OnGoOnButtonClicked ()
	{
		if (!CheckCanGoOnByIntervle ()) {
			return;
		}
		ShowButtonLayout (ButtonLayoutTypeEnum.Hidden);
		ShowResultAnimation (PKResultEnum.Hidden);

		PKAnimator.SetTrigger ("Start");

		SystemLoopAnimation.Reset ();
		PlayerLoopAnimation.Reset ();

		LeanTween.delayedCall (1f, () => {
			Menu.SetActive (true);
			InfoDetail.SetActive (true);
		});
	}

	public void OnStartFingerGuess (S_FingerGuessResult result)
	{  
		StartCoroutine (Balance (result, _currentActionID));
	}

	public void StartTimerTick (int leftTime)
	{
		// Cancelling first stops any earlier countdown on this object, so calling again restarts
		// it. The label then counts leftTime down to 0 over leftTime seconds and closes the dialog
		// at the end.
		LeanTween.cancel (gameObject);
		LeanTween.value (gameObject, v => {
			LeftTimeText.text = string.Format (Word.FingerGuessLeftTime, Mathf.RoundToInt (v));
		}, (float)leftTime, 0f, (float)leftTime).onComplete = () => {
			OnCloseButtonClicked ();
		};
	}

	/// <summary>
	/// Passes only when more than 0.5 s have passed since the previous call. Every call, even a
	/// rejected one, resets the timestamp, so with clicks at 10.0, 10.3 and 10.6 s both later
	/// clicks are rejected.
	/// </summary>
	private bool CheckCanGoOnByIntervle ()
	{
		var interval = Time.realtimeSinceStartup - _preCheckTime;
		_preCheckTime = Time.realtimeSinceStartup;

		return interval > 0.5f;
	}
}
