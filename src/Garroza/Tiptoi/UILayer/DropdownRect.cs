/*
 * Generic controller that turns a list of item data into item views inside a
 * DropdownRectMonobehaviour's items container and forwards expand and retract calls to it. The
 * expected order is Wake, then SetData, then DisplayData. DisplayData rebuilds from scratch each
 * time: it destroys the old items, instantiates one item per data entry, stacks them vertically
 * and hands each item its data by index. Subclasses override GenerateItems to wire click callbacks
 * into their items.
 */
using System.Collections.Generic;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownRect<T, U> where T : DropdownRectItem where U : DropdownRectItemData
    {
        protected List<T> items;
        protected List<U> itemDatas;
        protected DropdownRectMonobehaviour dropdownRectMono;

        /// <summary>
        /// Must run first: it wakes the behaviour, which reads the item height from the prefab, and
        /// creates the lists that every other method uses.
        /// </summary>
        public void Wake(DropdownRectMonobehaviour cDropdownRectMono)
        {
            dropdownRectMono = cDropdownRectMono;
            dropdownRectMono.Wake();
            items = new List<T>();
            itemDatas = new List<U>();
        }

        /// <summary>
        /// Stores the list reference as is, so the caller's list and this one are the same object;
        /// Clear below empties it too.
        /// </summary>
        public virtual void SetData(List<U> cItemDatas)
        {
            itemDatas = cItemDatas;
        }

        public virtual void DisplayData()
        {
            DeleteAllItems();
            // Creating one item per data entry keeps items[i] and itemDatas[i] paired in
            // DisplayItems.
            GenerateItems(itemDatas.Count);
            LayoutItems();
            DisplayItems();
        }

        protected virtual void GenerateItems(int count)
        {
            for (int i = 0; i < count; i++)
            {
                T item = dropdownRectMono.DropdownRectItemPrefab.InstantiateFromPrefabAndGetComponent<T>(
                    dropdownRectMono.ItemsContainer,
                    false,
                    "Item");
                item.Wake();
                items.Add(item);
            }
        }

        /// <summary>
        /// Items are placed top down at -index * ItemHeight. After the last one, the container
        /// height is set to count * ItemHeight minus the behaviour's anchored y. Example: 3 items
        /// of height 40 with anchored y 0 sit at 0, -40 and -80, and the container becomes 120
        /// tall. With no items the loop does not run and the container size stays unchanged.
        /// </summary>
        protected virtual void LayoutItems()
        {
            for (int i = 0; i < items.Count; i++)
            {
                T item = items[i];
                float y = GetItemOffsetY(i);
                item.RectTransform.anchoredPosition = new Vector2(item.RectTransform.anchoredPosition.x, y);

                if (i == items.Count - 1)
                {
                    int index = i + 1;
                    dropdownRectMono.ItemsContainerSize = new Vector2(dropdownRectMono.ItemsContainerSize.x, -1 * (GetItemOffsetY(index) + dropdownRectMono.RectTransform.anchoredPosition.y));
                }
            }
        }

        protected virtual void DisplayItems()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].DisplayData(itemDatas[i]);
            }
        }

        /// <summary>
        /// Removes from the end so indices stay valid while the list shrinks.
        /// </summary>
        protected virtual void DeleteAllItems()
        {
            while (items.Count > 0)
            {
                int i = items.Count - 1;
                Object.Destroy(items[i].gameObject);
                items.RemoveAt(i);
            }
        }

        protected float GetItemOffsetY(int index)
        {
            return -index * dropdownRectMono.ItemHeight;
        }

        public void Clear()
        {
            DeleteAllItems();
            itemDatas.Clear();
        }

        public void Expand(bool animate = true)
        {
            dropdownRectMono.Expand(animate);
        }

        public void Retract(bool animate = true)
        {
            dropdownRectMono.Retract(animate);
        }

        /// <summary>
        /// parentLevel is the number of steps walked up from the hit object before looking for a T
        /// component. A value of 0 checks the hit object itself, and values above 4 are treated as
        /// 4. Returns false when there is no pointer data or nothing was hit.
        /// </summary>
        public bool IsPointerOverItem(int parentLevel = 1)
        {
            bool overItem = false;

            PointerEventData pointerEventData = TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData();
            GameObject overGO = null;

            if (pointerEventData != null) {
                overGO = pointerEventData.pointerCurrentRaycast.gameObject;
            }
            
            //The returned gameobject might not be the item gameobject itself, but could be a child of it. We check the parent the given number of levels up for an item component.
            if (overGO != null) {
                overItem = GetParentByLevel(overGO.transform, parentLevel).GetComponent<T>() != null;
            }
            return overItem;
        }

        private Transform GetParentByLevel(Transform child, int parentLevel)
        {
            int maxLevel = Mathf.Min(parentLevel, 4);

            Transform level = child;
            for (; maxLevel > 0; maxLevel--) {
                level = level.parent;
            }
            return level;
        }

        public bool IsExpanded
        {
            get
            {
                return this.dropdownRectMono.IsExpanded;
            }
        }
    }
}
