/*
 * Dialog listing ten cannon entries. OnCreate builds them from the prefab only when the list is
 * empty. SetState then marks each entry as locked, owned or in use from the VIP level and the
 * current cannon, and clicks come back to OnClickItem.
 */
using UnityEngine;
using System.Collections.Generic;

public class Equipment : DialogBase
{
	public GameObject EquipmentItemPrefab;
	public Transform GridLayout;

	public List<EquipmentItem> Items = new List<EquipmentItem> ();

	#region DialogBase
	protected override void OnCreate ()
	{
		if (Items.Count == 0) {
			for (int i = 0; i < 10; i++) {
				var item = Instantiate (EquipmentItemPrefab);
				item.transform.SetParent (GridLayout, false);
				var equip = item.GetComponent<EquipmentItem> ();
				Items.Add (equip);
			}
		} 
	
		SetState ();
	}

	protected override void OnDispose ()
	{
	}
	#endregion

	public void SetState ()
	{
		// Items must hold at least ten entries. With vip_level 3 and CannonType 2, items 0-3 are
		// owned, item 2 is in use and items 4-9 are locked.
		for (int i = 0; i < 10; i++) {
			var item = Items [i];
			if (i <= Global.Instance.PlayerInfo.vip_level) {
				if (i == GameControler.Instance.Me.CannonType) {
					item.Reset (i, EquipmentItem.EquipmentStateEnum.OwnUse, OnClickItem);
				} else {
					item.Reset (i, EquipmentItem.EquipmentStateEnum.OwnNotUse, OnClickItem);
				}
			} else {
				item.Reset (i, EquipmentItem.EquipmentStateEnum.NotOwn, OnClickItem);
			}
		}
	}

	public void OnCloseButtonClick ()
	{
		DialogFactory.Instance.DeSpwan (transform); 
		SoundControler.Instance.PlaySound (SoundTypeEnum.Close);
	}

	public void OnClickItem (EquipmentItem item)
	{
		// A locked item swaps this dialog for the VIP dialog, which records Equipment as its
		// parent. An in-use item does nothing.
		if (item.EquipmentState == EquipmentItem.EquipmentStateEnum.NotOwn) {
			DialogFactory.Instance.DeSpwan (transform);
			var dialogTran = DialogFactory.Instance.Spwan (DialogFactory.PrefabTypeEnum.VIP);
			dialogTran.GetComponent<DialogBase> ().Parent = DialogFactory.PrefabTypeEnum.Equipment;
		} else if (item.EquipmentState == EquipmentItem.EquipmentStateEnum.OwnNotUse) {
			GameControler.Instance.ChangeChairCannon (item.CannonType, GameControler.Instance.Me.CurrentEnergyCannon);
		} else {
		}
	}

}
