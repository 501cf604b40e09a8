using UnityEngine;

namespace EnhancedUI
{
    /// <summary>
    /// EnhancedScroller 的列表项基类
    /// </summary>
    public class ListItemBase : MonoBehaviour
    {
        /// <summary>
        /// 所属的列表，由 EnhancedScroller 在绑定数据前设置
        /// </summary>
        internal EnhancedScroller Scroller;

        /// <summary>
        /// 绑定一条数据；没有数据的项不显示
        /// </summary>
        public virtual void SetData(object objectData)
        {
            gameObject.SetActive(objectData != null);
        }

        /// <summary>
        /// 通知所属列表该项被选中
        /// </summary>
        protected void ItemSelected()
        {
            if (Scroller != null && Scroller.itemSelected != null)
            {
                Scroller.itemSelected(this);
            }
        }
    }
}
