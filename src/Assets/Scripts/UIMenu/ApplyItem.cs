using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ApplyItem : EnhancedUI.ListItemBase {
    public List<ApplyItemRender> Renders;

    public override void SetData(object objectData) {
        List<S_Friend> friends = objectData as List<S_Friend>;
        foreach (ApplyItemRender render in Renders) {
            render.gameObject.SetActive(false);
        }
        if (null != friends) {
            for (int i = 0; i < friends.Count; i++) {
                Renders[i].gameObject.SetActive(true);
                Renders[i].SetData(friends[i]);
            }
        }
    }
}
