/*
 * Shows a set of avatar items and keeps at most one of them highlighted as the player's chosen
 * avatar. On first creation it fills the container with ten items built from the configured avatar
 * URLs, then highlights the item whose URL equals the player's stored avatar. Clicking a different
 * item moves the highlight, requests the avatar change and shows loading. The reply either saves
 * the new URL as the player's avatar and notifies listeners, or restores the highlight from the
 * stored avatar.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectedHeader : DialogBase {
    /// <summary>
    /// 显示出头像的父节点
    /// </summary>
    public Transform ItemsContainer;

    /// <summary>
    /// 预制的头像GameObject
    /// </summary>
    public GameObject HeaderItemPrefab;

    private HeaderItem _selectedItem;

    protected override void OnCreate() {
        // Items are only created when the container is empty, so reopening the dialog reuses the
        // existing ten instead of adding more.
        if (ItemsContainer.childCount == 0) {
            for (int i = 0; i < 10; i++) {
                var go = GameObject.Instantiate(HeaderItemPrefab);
                if (go != null) {
                    go.transform.SetParent(ItemsContainer, false);
                    go.GetComponent<HeaderItem>().SetData(ConfigManager.GameConfig.HeaderURLs[i], OnSelectedItemChanged);
                }
            }
        }
        // Clear any old highlight first; if no child's URL matches the stored avatar, no item
        // stays highlighted.
        if (_selectedItem != null) {
            _selectedItem.IsSelected = false;
        }
        for (int i = 0; i < ItemsContainer.childCount; i++) {
            var child = ItemsContainer.GetChild(i);
            if (child.GetComponent<HeaderItem>().URL == Global.Instance.PlayerInfo.avatar) {
                _selectedItem = child.GetComponent<HeaderItem>();
                _selectedItem.IsSelected = true;
                break;
            }
        }
    }

    protected override void OnDispose() {
    }

    private void OnSelectedItemChanged(HeaderItem item) {
        // Clicking the item that is already selected sends no request.
        if (_selectedItem == item) {
            return;
        }
        if (_selectedItem != null) {
            _selectedItem.IsSelected = false;
        }
        _selectedItem = item;
        _selectedItem.IsSelected = true;
        ChangeAvatar(_selectedItem.URL);
        Loading.Show(false);
    }

    protected override void OnChangedAvatar(SimpleJson.JsonObject json) {
        Loading.Hidden();
        if (!Convert.ToBoolean(json["error"].ToString())) {
            Global.Instance.PlayerInfo.avatar = _selectedItem.URL;
			Global.Instance.OnPlayerInfoChanged();
        } else {
            // On failure the stored avatar is unchanged, so running OnCreate again moves the
            // highlight back to the item that matches it.
            OnCreate();
        }
    }
}
