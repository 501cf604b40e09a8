using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI
{
    public delegate void ItemSelectedDelegate(ListItemBase item);

    /// <summary>
    /// 列表控件：按数据生成列表项（复用已生成的项），纵向排列，第一项在顶部
    /// </summary>
    public class EnhancedScroller : MonoBehaviour
    {
        /// <summary>
        /// 列表项预制，须带 ListItemBase 组件
        /// </summary>
        public GameObject listItemPrefab;
        /// <summary>
        /// 显示中的列表项的父节点，滚动时移动它
        /// </summary>
        public Transform listItemContainer;
        /// <summary>
        /// 列表项被选中
        /// </summary>
        public ItemSelectedDelegate itemSelected;

        private readonly List<ListItemBase> _items = new List<ListItemBase>();
        private readonly Stack<ListItemBase> _pool = new Stack<ListItemBase>();
        private readonly List<float> _offsets = new List<float>();
        private float _startOffset;
        private float _contentHeight;
        private float _scrollPosition;

        public void Reload(List<object> data, float itemHeight)
        {
            Reload(data, itemHeight, 0f);
        }

        public void Reload(List<object> data, float itemHeight, float startOffset)
        {
            _startOffset = startOffset;
            Bind(data, SameHeights(itemHeight, data.Count), data.Count);
            ScrollTo(0f);
        }

        public void Reload(List<object> data, List<float> itemHeights, int count)
        {
            _startOffset = 0f;
            Bind(data, itemHeights, count);
            ScrollTo(0f);
        }

        /// <summary>
        /// 重新绑定数据，保持滚动位置
        /// </summary>
        public void Refresh(List<object> data, float itemHeight)
        {
            Bind(data, SameHeights(itemHeight, data.Count), data.Count);
            ScrollTo(_scrollPosition);
        }

        /// <summary>
        /// 清除所有列表项
        /// </summary>
        public void Reset()
        {
            while (_items.Count > 0)
            {
                Recycle(_items[_items.Count - 1]);
                _items.RemoveAt(_items.Count - 1);
            }
            _offsets.Clear();
            _contentHeight = 0f;
            ScrollTo(0f);
        }

        /// <summary>
        /// 滚动到第 index 项（index 等于项数时滚动到底部）
        /// </summary>
        public void JumpToIndex(int index)
        {
            if (_offsets.Count == 0)
            {
                return;
            }
            index = Mathf.Clamp(index, 0, _offsets.Count);
            ScrollTo(index < _offsets.Count ? _offsets[index] : _contentHeight);
        }

        private static List<float> SameHeights(float itemHeight, int count)
        {
            List<float> heights = new List<float>(count);
            for (int i = 0; i < count; i++)
            {
                heights.Add(itemHeight);
            }
            return heights;
        }

        private void Bind(List<object> data, List<float> itemHeights, int count)
        {
            while (_items.Count > count)
            {
                Recycle(_items[_items.Count - 1]);
                _items.RemoveAt(_items.Count - 1);
            }
            while (_items.Count < count)
            {
                _items.Add(GetItem());
            }
            _offsets.Clear();
            float y = _startOffset;
            for (int i = 0; i < count; i++)
            {
                RectTransform rect = _items[i].GetComponent<RectTransform>();
                rect.localPosition = new Vector3(0f, -y, 0f);
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, itemHeights[i]);
                _offsets.Add(y);
                y += itemHeights[i];
            }
            _contentHeight = y;
            RectTransform container = listItemContainer.GetComponent<RectTransform>();
            container.sizeDelta = new Vector2(container.sizeDelta.x, _contentHeight);
            for (int i = 0; i < count; i++)
            {
                _items[i].SetData(data[i]);
            }
        }

        private ListItemBase GetItem()
        {
            ListItemBase item;
            if (_pool.Count > 0)
            {
                item = _pool.Pop();
            }
            else
            {
                GameObject go = Instantiate(listItemPrefab);
                item = go.GetComponent<ListItemBase>();
                item.Scroller = this;
            }
            item.transform.SetParent(listItemContainer, false);
            item.transform.localScale = Vector3.one;
            item.gameObject.SetActive(true);
            return item;
        }

        private void Recycle(ListItemBase item)
        {
            item.gameObject.SetActive(false);
            item.transform.SetParent(transform, false);
            _pool.Push(item);
        }

        private void ScrollTo(float position)
        {
            float viewHeight = GetComponent<RectTransform>().sizeDelta.y;
            _scrollPosition = Mathf.Clamp(position, 0f, Mathf.Max(0f, _contentHeight - viewHeight));
            Vector3 p = listItemContainer.localPosition;
            listItemContainer.localPosition = new Vector3(p.x, _scrollPosition, p.z);
        }
    }
}
