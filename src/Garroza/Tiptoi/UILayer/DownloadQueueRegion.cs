/*
 * Shows the download queue as a current item, up to three pooled queue items and a pending counter
 * for entries that do not fit. The shared state is the ordered entry list: index 0 goes to the
 * current item and later entries go to the pooled slots. Enqueue, dequeue, cancel-all and width
 * changes all end in Layout. Layout derives the slot count from the width, moves pooled items
 * between the used and unused containers, positions them and feeds them. Enqueue and dequeue first
 * drop entries that the pen controller's install queue no longer holds. Wake must run before all
 * of this, because it creates the lists.
 */
namespace Garroza.Tiptoi.UILayer
{
    using SolbeVan.Fenvitia.Attributo;
    using SolbeVan.Fenvitia.Utilito.Utils;
    using Garroza.Tiptoi.BusinessLayer;
    using Garroza.Tiptoi.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class DownloadQueueRegion : UIElement, IProductAnimatorDestination
    {
        [InjectedComponent(true), SerializeField]
        private CurrentDownloadQueueItem _currentItem;
        [InjectedComponent(true), SerializeField]
        private RectTransform _currentItemProductAnimatorDestination;
        [InjectedAsset(true), SerializeField]
        private GameObject _downloadQueueItemPrefab;
        [InjectedComponent(true), SerializeField]
        private RectTransform _usedItemsContainer;
        [InjectedComponent(true), SerializeField]
        private RectTransform _unusedItemsContainer;
        [InjectedComponent(true), SerializeField, Space]
        private TipToiTextMesh _pendingTextMesh;
        [InjectedComponent(true), SerializeField]
        private RectTransform _pendingTransform;
        [Inline(true), SerializeField, Space]
        private float _itemWidth;
        [Inline(true), SerializeField]
        private float _itemMargin;
        /// <summary>
        /// Slot order: slot 0 sits nearest the anchor, and each later slot lies further left.
        /// </summary>
        private List<DownloadQueueItem> _usedItems;
        private List<DownloadQueueItem> _unusedItems;
        /// <summary>
        /// Queue order. Entry 0 is the one the current item shows.
        /// </summary>
        private List<DownloadQueueItemData> _datas;
        /// <summary>
        /// Number of visible pooled slots, from 0 to 3.
        /// </summary>
        private int _currentItemCount;
        private Action<Product> _onCancelProductInput;
        private Action<AudioProduct> _onCancelAudioInput;

        private int CalculateItemCount()
        {
            // Example: a width of 1000, a current item of 200, a pending width of 50, a margin of
            // 10 and an item width of 90 give (1000-200-100-20)/100 = 6.8. That is floored to 6,
            // and Layout clamps it to 3. A region that is too narrow yields a negative count,
            // which is clamped to 0.
            return (int) Mathf.Floor((((this.Width - this._currentItem.Width) - (2f * this._pendingTransform.rect.width)) - (2f * this._itemMargin)) / this.ItemMarginedWidth);
        }

        public void DequeueDataWithId(string productId)
        {
            this._datas.Remove(this._datas.Find(data => data.Id == productId));
            this.SanitizeData();
            this.Layout();
        }

        public void EnqueueDownloadData(DownloadQueueItemData data)
        {
            this._datas.Add(data);
            this.SanitizeData();
            this.Layout();
        }

        private void FeedItems()
        {
            if (this._datas.Count > 0)
            {
                this._currentItem.Feed(Optional<DownloadQueueItemData>.Of(this._datas[0]));
            }
            else
            {
                this._currentItem.Feed(Optional<DownloadQueueItemData>.Empty());
            }
            // Runs over every used slot and every entry after the head, whichever count is larger.
            int count = Mathf.Max(this._datas.Count - 1, this._usedItems.Count);
            for (int i = 0; i < count; i++)
            {
                bool hasItem = i < this._usedItems.Count;
                // Slot i shows entry i + 1, because entry 0 is on the current item.
                bool hasData = (i + 1) < this._datas.Count;
                if (hasItem && hasData)
                {
                    this._usedItems[i].Feed(Optional<DownloadQueueItemData>.Of(this._datas[i + 1]));
                }
                else if (hasItem)
                {
                    // Slots with no matching entry are cleared.
                    this._usedItems[i].Feed(Optional<DownloadQueueItemData>.Empty());
                }
                else
                {
                    if (!hasData || (this._usedItems.Count <= 0))
                    {
                        break;
                    }
                    // There are more entries than slots, so the last slot is overwritten with the
                    // last entry. Example with 3 slots and 6 entries: slots 0 to 2 first get
                    // entries 1 to 3, then slot 2 gets entry 5. Entries 3 and 4 are counted only
                    // by the pending text.
                    this._usedItems[this._usedItems.Count - 1].Feed(Optional<DownloadQueueItemData>.Of(this._datas[this._datas.Count - 1]));
                    break;
                }
            }
        }

        private void Layout()
        {
            this._currentItemCount = Mathf.Clamp(this.CalculateItemCount(), 0, 3);
            // The order matters. LayoutItems and FeedItems index _usedItems, and PoolItems sizes
            // it to the slot count first.
            this.PoolItems();
            this.LayoutItems();
            this.FeedItems();
        }

        private void LayoutItems()
        {
            // The counter shows when entries after the head outnumber the slots. With 6 entries
            // and 3 slots the text reads 6 - 3 - 1 = 2. The text is set even when the counter
            // stays hidden.
            bool hasPending = this._currentItemCount < (this._datas.Count - 1);
            this._pendingTextMesh.Text = ((this._datas.Count - this._currentItemCount) - 1).ToString();
            this._pendingTransform.gameObject.SetActive(hasPending);
            // Slots step left by item width plus margin, starting half an item width left of the
            // anchor. With a width of 90 and a margin of 10 the positions are -35, -135 and -235.
            float startX = -this._itemWidth / 2f;
            for (int i = 0; i < this._currentItemCount; i++)
            {
                if ((i == (this._currentItemCount - 1)) && hasPending)
                {
                    // When the counter shows, the last slot moves a further pending width left and
                    // drops the margin. For example, -45 - 200 - 50 = -295 instead of -235, which
                    // leaves room for the counter before it.
                    float x = (startX - (i * this.ItemMarginedWidth)) - this._pendingTransform.rect.width;
                    this._usedItems[i].AnchoredPosition = new Vector2(Mathf.Round(x), 0f);
                }
                else
                {
                    this._usedItems[i].AnchoredPosition = new Vector2(Mathf.Round(((startX - (i * this.ItemMarginedWidth)) + this._itemMargin)), 0f);
                }
            }
            int precedingCount = (this._currentItemCount == 0) ? 0 : (this._currentItemCount - 1);
            // The counter goes precedingCount slots left of the current item's left edge, less
            // half its own width, and is rounded like the slots.
            float pendingX = ((this._currentItem.AnchoredPosition.x - (this._currentItem.Width / 2f)) - (precedingCount * this.ItemMarginedWidth)) - (this._pendingTransform.rect.width / 2f);
            this._pendingTransform.anchoredPosition = new Vector2(Mathf.Round(pendingX), 0f);
        }

        public void OnCancelAll()
        {
            // Clears every entry without sanitizing. Layout then feeds the current item and all
            // slots as empty.
            this._datas.Clear();
            this.Layout();
        }

        public void OnCurrentDownloadCompleted(OnDownloadAnimationCompleted onAnimationCompleted)
        {
            this._currentItem.PlayCompletedAnimation(onAnimationCompleted);
        }

        public void OnDownloadCanceled(string productId, bool animate = true, OnAnimationCompleted onAnimationCompleted = null)
        {
            DownloadQueueItem downloadQueueItem = null;
            // Checks the current item first, then the visible slots. An entry hidden behind the
            // pending counter is not found here.
            if (productId != this._currentItem.ProductId)
            {
                downloadQueueItem = this._usedItems.Find(item => (productId == item.ProductId));
            }
            else
            {
                downloadQueueItem = this._currentItem;
            }
            if (downloadQueueItem == null)
            {
                // Only warns; the entry stays in the list.
                Debug.LogWarning("Canceled product Id does not exist in visual download queue!");
            }
            else
            {
                // When animating, removal and the caller's callback wait until the cancel clip has
                // played, so the item keeps its data until then.
                Action dequeue = delegate {
                    this.DequeueDataWithId(productId);
                    if (onAnimationCompleted != null)
                    {
                        onAnimationCompleted();
                    }
                };
                if (animate && (downloadQueueItem != null))
                {
                    downloadQueueItem.PlayCancelAnimation(new OnAnimationCompleted(dequeue.Invoke));
                }
                else
                {
                    dequeue();
                }
                // Runs right away, before any deferred dequeue, and without a Layout.
                this.SanitizeData();
            }
        }

        public void OnItemCancelButtonClick(DownloadQueueItemData itemData)
        {
            // Routes to the callback that matches the entry's kind, so that setter must have been
            // assigned.
            if (itemData.Product.IsPresent)
            {
                this._onCancelProductInput(itemData.Product.Get());
            }
            else if (itemData.Audio.IsPresent)
            {
                this._onCancelAudioInput(itemData.Audio.Get());
            }
        }

        private void PoolItems()
        {
            int targetCount = Mathf.Max(0, this._currentItemCount);
            int pooledCount = this._usedItems.Count + this._unusedItems.Count;
            // Instances are created but never destroyed, so the pool grows to the largest slot
            // count seen, which is at most 3.
            if (targetCount > pooledCount)
            {
                for (int i = pooledCount; i < targetCount; i++)
                {
                    // New items start in the unused container. Each is wired to this region's
                    // cancel handler and localized once.
                    DownloadQueueItem item = GameObjectUtils.InstantiateFromPrefabAndGetComponent<DownloadQueueItem>(this._downloadQueueItemPrefab, this._unusedItemsContainer, false, "QueueItem" + i);
                    item.Wake(new Action<DownloadQueueItemData>(this.OnItemCancelButtonClick));
                    item.Localize();
                    this._unusedItems.Add(item);
                }
            }
            // Surplus used items are taken from the front of the list and parked in the unused
            // container.
            while (this._usedItems.Count > targetCount)
            {
                DownloadQueueItem releasedItem = this._usedItems[0];
                releasedItem.RectTransform.SetParent(this._unusedItemsContainer);
                this._unusedItems.Add(releasedItem);
                this._usedItems.Remove(releasedItem);
            }
            // Missing slots are filled from the unused items, and the creation step above
            // guarantees there are enough. Each reused item is cleared so that no stale entry
            // shows before FeedItems runs.
            while (this._usedItems.Count < targetCount)
            {
                DownloadQueueItem reusedItem = this._unusedItems[0];
                reusedItem.RectTransform.SetParent(this._usedItemsContainer);
                reusedItem.Feed(Optional<DownloadQueueItemData>.Empty());
                this._usedItems.Add(reusedItem);
                this._unusedItems.Remove(reusedItem);
            }
        }

        public void SetProgressOfCurrentDownload(float progress)
        {
            this._currentItem.Progress = progress;
        }

        private void SanitizeData()
        {
            // Entries are copied into separate lists first, so removing from _datas below does not
            // disturb the query that is enumerating it.
            List<Product> products = (from data in this._datas
                where data.Product.IsPresent
                select data.Product.Get()).ToList<Product>();
            List<AudioProduct> audios = (from data in this._datas
                where data.Audio.IsPresent
                select data.Audio.Get()).ToList<AudioProduct>();
            products.ForEach(delegate (Product product) {
                // An entry whose product the pen controller no longer queues is removed, matched
                // by Id.
                if (!TiptoiServices.PenController.InstallQueueContains(product))
                {
                    this._datas.Remove(this._datas.Find(data => data.Id == product.Id));
                }
            });
            audios.ForEach(delegate (AudioProduct audio) {
                if (!TiptoiServices.PenController.InstallQueueContains(audio))
                {
                    this._datas.Remove(this._datas.Find(data => data.Id == audio.Id));
                }
            });
        }

        /// <summary>
        /// Must run before Width is set or any entry is added, since the lists are created here.
        /// </summary>
        public void Wake()
        {
            this._currentItem.Wake(new Action<DownloadQueueItemData>(this.OnItemCancelButtonClick));
            this._usedItems = new List<DownloadQueueItem>();
            this._unusedItems = new List<DownloadQueueItem>();
            this._datas = new List<DownloadQueueItemData>();
        }

        /// <summary>
        /// Unused items are localized too, so pooled items show current text when they are reused.
        /// </summary>
        public void Localize()
        {
            this._currentItem.Localize();
            foreach (DownloadQueueItem usedItem in this._usedItems)
            {
                usedItem.Localize();
            }
            foreach (DownloadQueueItem unusedItem in this._unusedItems)
            {
                unusedItem.Localize();
            }
        }

        public override float Width
        {
            set
            {
                base.Width = value;
                // Each new width lays the region out again immediately.
                this.Layout();
            }
        }

        public Action<Product> OnCancelProductInput
        {
            set
            {
                this._onCancelProductInput = value;
            }
        }

        public Action<AudioProduct> OnCancelAudioInput
        {
            set
            {
                this._onCancelAudioInput = value;
            }
        }

        /// <summary>
        /// The step between two slots.
        /// </summary>
        private float ItemMarginedWidth
        {
            get
            {
                return (this._itemWidth + this._itemMargin);
            }
        }

        public RectTransform ProductAnimatorDestination
        {
            get
            {
                // Picks the slot where the next enqueued entry would land. With 3 slots and 2
                // entries, the index is min(2, 1) = 1, the slot that shows entry 2 once it is
                // added. With no entries or no slots, the index is -1, which falls back to the
                // current item's destination. With more entries than slots, it is the last slot,
                // which FeedItems fills with the last entry.
                int index = Mathf.Min(this._usedItems.Count - 1, this._datas.Count - 1);
                return ((index <= -1) ? this._currentItemProductAnimatorDestination : this._usedItems[index].ImageRectTransform);
            }
        }
    }
}
