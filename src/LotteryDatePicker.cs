/*
 * Builds a vertical scroll list of the last itemCountMax days, newest first, and tracks which one
 * sits at targetPosition. Scrolling recomputes the index from the content offset and enlarges the
 * selected item. The new index is reported to the listener only after it has held for half a
 * second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LotteryDatePicker : MonoBehaviour
{
    [SerializeField] int itemCountMax = 7;
    [SerializeField] ScrollRect scrollView;
    [SerializeField] float itemInterval = 186.0f;
    [SerializeField] float itemOffset = -54.0f;
    [SerializeField] float targetPosition = 234.0f;

    private List<RectTransform> dateItems;
    private int currentItemIndex = -1;
    private Action<int> itemIndexChangeListener;
    private Coroutine eventReservation;

    public void Setup(DateTime today, Action<int> changeListener)
    {
        // Cancels any pending report from a previous setup before its items are destroyed.
        StopAllCoroutines();
        if (dateItems != null)
        {
            foreach (RectTransform rt in this.dateItems)
            {
                Destroy(rt.gameObject);
            }
        }

        // Reset to -1 so the closing SetCurrentItemIndex always sees a change and reports the
        // initial selection.
        this.currentItemIndex = -1;

        this.dateItems = new List<RectTransform>();
        var positionOffset = this.itemInterval * 0.5f;
        var positionY = this.itemOffset + this.itemInterval;
        var itemPrefab = UserResourceLoad.PrefabLoad("Bonus/", "LotteryDateItem");
        for (var itemIndex = 0; itemIndex < this.itemCountMax; ++itemIndex)
        {
            var itemObject = Instantiate(itemPrefab);
            var rectTransform = itemObject.GetComponent<RectTransform>();
            rectTransform.SetParent(this.scrollView.content, false);
            // With the defaults positionY starts at 132 and the offset is 93, so item 0 sits at y
            // -225 and item 1 at -411.
            rectTransform.anchoredPosition = new Vector2(0, -(positionY + positionOffset));

            var item = itemObject.GetComponent<LotteryDateItem>();
            item.Setup(today.AddDays(-itemIndex));

            this.dateItems.Add(rectTransform);

            positionY += this.itemInterval;
        }

        // Adds one interval plus itemOffset after the last item; with 7 items the content height
        // is 132 + 7*186 + 132 = 1566.
        positionY += this.itemInterval + this.itemOffset;
        this.scrollView.content.sizeDelta = new Vector2(this.scrollView.content.sizeDelta.x, positionY);

        this.itemIndexChangeListener = changeListener;
        this.SetCurrentItemIndex(this.GetCurrentItemIndex());
    }

    public void ScrollValueChanged(Vector2 pos)
    {
        // The pos argument is ignored; the index is recomputed from the content position.
        this.SetCurrentItemIndex(this.GetCurrentItemIndex());
    }

    private void SetCurrentItemIndex(int itemIndex)
    {
        // Acts only on change, so repeated scroll events at the same index don't restart the
        // delay.
        if (this.currentItemIndex != itemIndex)
        {
            this.currentItemIndex = itemIndex;

            for (var j = 0; j < this.dateItems.Count; ++j)
            {
                this.dateItems[j].localScale = Vector3.one * (j == this.currentItemIndex ? 1.0f : 0.7f);
            }

            if (this.eventReservation != null)
            {
                this.StopCoroutine(this.eventReservation);
            }

            // Each change restarts the half-second wait, so a fling reports only the index it
            // stops on.
            this.eventReservation = this.StartCoroutine(this.FireEvent());
        }
    }

    private IEnumerator FireEvent()
    {
        yield return new WaitForSeconds(0.5f);

        if (this.itemIndexChangeListener != null)
        {
            this.itemIndexChangeListener(this.currentItemIndex);
        }
        this.eventReservation = null;
    }

    private int GetCurrentItemIndex()
    {
        var offset = this.scrollView.content.anchoredPosition.y + targetPosition;
        // With defaults, content y 0 gives floor(288/186)-1 = 0 and y 186 gives floor(474/186)-1 =
        // 1. The result is not clamped, so overscroll can yield -1 or itemCountMax; in that case
        // no item is enlarged and the listener gets that value.
        return Mathf.FloorToInt((offset - this.itemOffset) / this.itemInterval) - 1;
    }

}
