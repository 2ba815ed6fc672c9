/*
 * Lays out the active children in one column or row, itemSize apart, so that the item at the
 * current offset sits at 0. Each drag event moves the offset and lays out every child again.
 * Ending a drag snaps to the nearest index, tells that child through IFScrollItem, and raises
 * onSelect with the child's Text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ScrollTool
{
    /// <summary>
    /// 翻页选择：子物体按 itemSize 排成一列（或一行），拖动松手后停在最近的一项，并通过 onSelect 回报该项文字
    /// </summary>
    public class FScrollPage : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class SelectEvent : UnityEvent<string> { }

        public FSlideType slideType = FSlideType.Vertical;
        public float itemSize = 60;
        public SelectEvent onSelect = new SelectEvent();

        public int NowItemID { get; set; }

        //第一项的位置，选中项位于 0
        private float offset;
        private List<FScollObject> items = new List<FScollObject>();

        /// <summary>
        /// 选中第 item 项；pos 为第一项的位置，为 0 时按 item 计算
        /// </summary>
        public void Init(int item, float pos)
        {
            NowItemID = item;
            // A pos of 0 means the offset is derived: item 2 with itemSize 60 gives an offset of
            // 120, which puts item 0 at 120 and item 2 at 0.
            offset = pos != 0 ? pos : item * itemSize;
            Layout();
        }

        private void Layout()
        {
            items.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (!child.gameObject.activeSelf)
                    continue;
                // Ids count only active children, so a hidden child takes no slot.
                int id = items.Count;
                Vector2 last = child.localPosition;
                Vector2 pos = slideType == FSlideType.Vertical ? new Vector2(0, offset - id * itemSize) : new Vector2(id * itemSize - offset, 0);
                child.localPosition = pos;
                items.Add(new FScollObject(child.GetComponent<RectTransform>(), id, pos, last));
                IFScrollItem scrollItem = child.GetComponent<IFScrollItem>();
                if (scrollItem != null)
                    scrollItem.OnScrollInit(this, id);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Horizontal deltas are negated so that, on both axes, moving toward later items
            // raises the offset.
            offset += slideType == FSlideType.Vertical ? eventData.delta.y : -eventData.delta.x;
            Layout();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (items.Count == 0)
                return;
            // An offset of 100 with itemSize 60 gives 1.67, which rounds to 2 and is clamped to
            // the last index. Math.Round sends halves to the even number, so both 1.5 and 2.5 give
            // 2.
            NowItemID = Math.Max(0, Math.Min(items.Count - 1, (int)Math.Round(offset / itemSize)));
            offset = NowItemID * itemSize;
            Layout();
            IFScrollItem scrollItem = items[NowItemID].rectTransform.GetComponent<IFScrollItem>();
            if (scrollItem != null)
                scrollItem.OnScrollPitch();
            // The chosen child needs a Text component; its text is what onSelect receives.
            onSelect.Invoke(items[NowItemID].rectTransform.GetComponent<Text>().text);
        }
    }
}
