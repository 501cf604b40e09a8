/*
 * Dialog with close and buy actions. Close plays a sound and despawns it; buy also sets
 * Global.Instance.Context to true and opens the shop dialog.
 */
using UnityEngine;

public class FirstPay : DialogBase
{
	#region DialogBase implementation
	protected override void OnCreate ()
	{
	}

	protected override void OnDispose ()
	{
	}
	#endregion

	public void OnCloseButtonClick ()
	{
		SoundControler.Instance.PlaySound (SoundTypeEnum.Close);
		DialogFactory.Instance.DeSpwan (transform);
	}

	public void OnBuyButtonClick ()
	{
		SoundControler.Instance.PlaySound (SoundTypeEnum.Click);
		DialogFactory.Instance.DeSpwan (transform);
		Global.Instance.Context = true;
		DialogFactory.Instance.Spwan (DialogFactory.PrefabTypeEnum.Shop);
	}
}
