/*
 * Pen screen variant of the installed product grid that can append one DeleteRecordingsItem after
 * the product tiles. Wake expects a PenInstalledProductGridLayouterMono, readies the delete item
 * in the unused container, then runs the base Wake. Feed stores the flag before assigning the
 * datas, and both the row count and the layout read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class PenInstalledProductGridLayouter : InstalledProductGridLayouter
    {
        private PenInstalledProductGridLayouterMono _mono;

        public void Wake(GridLayouterMono cGridLayouterMono, Action<InstalledProductGridLayouterItem> onDeleteFromPenInputCallback, Action<InstalledProductGridLayouterItem> onDeleteFromPCInputCallback, Action<InstalledProductGridLayouterItem> onInstallPenInputCallback, Action onDeleteRecordingsInputCallback)
        {
            _mono = cGridLayouterMono as PenInstalledProductGridLayouterMono;

            _mono.DeleteRecordingsItem.Wake(onDeleteRecordingsInputCallback);
            _mono.DeleteRecordingsItem.transform.SetParent(_mono.UnusedItemsContainer);

            Wake(cGridLayouterMono, onDeleteFromPenInputCallback, onDeleteFromPCInputCallback, onInstallPenInputCallback);
        }

        public override void Localize()
        {
            base.Localize();
            _mono.DeleteRecordingsItem.Localize();
        }

        private bool _showDeleteRecordingsItem;
        public void Feed(List<InstalledProductGridLayouterItemData> datas, bool showDeleteRecordingsItem)
        {
            _showDeleteRecordingsItem = showDeleteRecordingsItem;
            Datas = datas;
        }

        protected override int CalculateRowCount()
        {
            // The extra tile counts as one more data entry; for example, 5 datas in 3 columns give
            // ceil(6 / 3) = 2 rows.
            return Mathf.CeilToInt((float)(_showDeleteRecordingsItem ? datas.Count + 1 : datas.Count) / CurrentColumnCount);
        }

        protected override void LayoutItems()
        {
            base.LayoutItems();

            if(_showDeleteRecordingsItem)
            {
                // The tile takes position datas.Count + 1, in the last row. With 5 datas and 3
                // columns, (6 - 1) % 3 = 2 puts it in column 2 of row 1.
                int dataIndex = datas.Count + 1;
                _mono.DeleteRecordingsItem.transform.SetParent(_mono.UsedItemsContainer);
                _mono.DeleteRecordingsItem.Dimensions = new Dimensions(currentItemWidth, currentItemWidth).Round();
                _mono.DeleteRecordingsItem.RectTransform.anchoredPosition = new Vector2(
                    Mathf.Round((dataIndex - 1) % CurrentColumnCount * ItemsMarginedWidth), 
                    Mathf.Round(-(CurrentRowCount - 1) * ItemsMarginedHeigth));
            }
            else
            {
                // Without the flag, the tile is moved back to the unused container.
                _mono.DeleteRecordingsItem.transform.SetParent(_mono.UnusedItemsContainer);
            }
        }
    }
}
