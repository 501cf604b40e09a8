/*
 * One cell of the cannon list. Reset stores the cannon type, loads its sprite and name, applies a
 * state and keeps the click callback. The button then forwards clicks to that callback, passing
 * the cell itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentItem : MonoBehaviour
{
	public Sprite GetButtonBackSprite;
	public Sprite NormalButtonBackSprite;


	public Sprite EquipmentWord;
	public Sprite AlreadyEquipmentWord;
	public Sprite GetWord;

	public Text CannonNameText;
	public Image CannonImage;
	public Image SelectedImage;
	public Image LockImage;
	public Image WordImage;
	public Image ButtonImage;

	private int _CannonType;

	public GenericDelegate<EquipmentItem> ClickHandler;

	private EquipmentStateEnum _EquipmentState;

	public int CannonType {
		get {
			return _CannonType;
		}
	}

	public EquipmentStateEnum EquipmentState {
		get {
			return _EquipmentState;
		} 
		// Each state swaps the button background and caption sprites. Only NotOwn shows the lock,
		// and only OwnUse shows the selected marker.
		set {
			_EquipmentState = value;
			switch (value) {
			case EquipmentStateEnum.NotOwn:
				{
					ButtonImage.sprite = GetButtonBackSprite;
					WordImage.sprite = GetWord;

					LockImage.gameObject.SetActive (true);
					SelectedImage.gameObject.SetActive (false);
				}
				break;
			case EquipmentStateEnum.OwnNotUse:
				{
					ButtonImage.sprite = NormalButtonBackSprite;
					WordImage.sprite = EquipmentWord;

					LockImage.gameObject.SetActive (false);
					SelectedImage.gameObject.SetActive (false);
				}
				break;
			case EquipmentStateEnum.OwnUse:
				{
					ButtonImage.sprite = NormalButtonBackSprite;
					WordImage.sprite = AlreadyEquipmentWord;

					LockImage.gameObject.SetActive (false);
					SelectedImage.gameObject.SetActive (true);
				}
				break;
			}
		}
	}

	public void Reset (int cannonType, EquipmentStateEnum state, GenericDelegate<EquipmentItem> clickHandler)
	{
		_CannonType = cannonType;
		CannonImage.sprite = ResourcesManager.LoadGunSprite (cannonType);
		// Goes through the setter so the sprites and markers match the state.
		EquipmentState = state;
		ClickHandler = clickHandler;
		CannonNameText.text = Word.GetCannonName (cannonType);

	}

	public enum EquipmentStateEnum
	{
		OwnNotUse,
		OwnUse,
		NotOwn
	}

	public void OnButtonClick ()
	{
		// Clicks do nothing until Reset has supplied a handler.
		if (ClickHandler != null) {
			ClickHandler (this);
		}
	}
}
