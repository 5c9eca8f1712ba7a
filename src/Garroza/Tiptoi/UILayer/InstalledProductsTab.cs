/*
 * Builds the tab that lists what is on the connected pen in one grid and what could still go onto
 * it in a second grid, for either audio licenses or ordinary products depending on TabKind. Wake
 * stores the outer callbacks and wires both grids' buttons to private handlers that forward to
 * them, so Wake must run before Localize, UpdateDisplay or any click. UpdateDisplay fills the pen
 * grid and the PC grid from the current pen, licenses and catalog. UpdateLayout then stacks
 * headings, grids and regions top-down and sizes the scroll content to fit. SetSelected shows or
 * hides the tab through its canvas group.
 */
namespace Garroza.Tiptoi.UILayer
{
    using SolbeVan.Fenvitia.Attributo;
    using SolbeVan.Fenvitia.Utilito;
    using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
    using Garroza.Tiptoi.BusinessLayer;
    using Garroza.Tiptoi.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// Displays the products installed on the current Pen and those available on the PC that are not installed on the Pen. </summary>
    public class InstalledProductsTab : UIElement, IFallbackScrollable
    {
        [InjectedComponent(true), SerializeField]
        private PenInstalledProductGridLayouterMono _penGridMono;
        [InjectedComponent(true), SerializeField]
        private GridLayouterMono _pcGridMono;
        [InjectedComponent(true), SerializeField]
        private ScrollRect _scrollRect;

        [Space, InjectedComponent(true), SerializeField]
        private TipToiTextMesh _penNoProductsTextMesh;
        [InjectedComponent(true), SerializeField]
        private TipToiTextMesh _penHeadingTextMesh;
        [InjectedComponent(true), SerializeField]
        private TipToiTextMesh _pcHeadingTextMesh;

        [Space, InjectedComponent(true), SerializeField]
        private CanvasGroup _canvasGroup;

        [InjectedComponent(true), SerializeField]
        private RectTransform _scrollContentRect;
        [InjectedComponent(true), SerializeField]
        private RectTransform _penHeadingRect;
        [InjectedComponent(true), SerializeField]
        private RectTransform _pcHeadingRect;
        [InjectedComponent(true), SerializeField]
        private RectTransform _penRegionRect;
        [InjectedComponent(true), SerializeField]
        private RectTransform _pcRegionRect;

        /// <summary>
        /// Plain layouter objects created in Wake that drive the serialized grid components; they
        /// hold the item data and the used items that GetItemById searches.
        /// </summary>
        private PenInstalledProductGridLayouter _penGrid;
        private InstalledProductGridLayouter _pcGrid;

        /// <summary>
        /// Outer callbacks supplied to Wake; the click handlers invoke them directly, so Wake must
        /// have run before any button is pressed.
        /// </summary>
        private Action<InstalledProductGridLayouterItem> _onDeleteFromPenInput;
        private Action<InstalledProductGridLayouterItem> _onDeleteFromPCInput;
        private Action<InstalledProductGridLayouterItem> _onInstallInput;
        private Action _onDeleteRecordingsInput;

        /// <summary>
        /// Follows the active state set in LayoutPenProducts, so it reflects the last layout pass
        /// rather than the current grid data.
        /// </summary>
        private bool NoInstalledProductsTextIsShown { get => _penNoProductsTextMesh.gameObject.activeSelf; }

        private float SpacingHeadingToGrid { get { return 12; } }
        private float SpacingRegionToRegion { get { return 36; } }

        /// <summary>
        /// Anchored y grows negative downward here, and an ending position is the y just below an
        /// element; with the heading at zero and 40 units tall, PenHeadingEndingPos.y is -40.
        /// </summary>
        private Vector2 PenHeadingEndingPos { get { return new Vector2(0, -_penHeadingRect.anchoredPosition.y - _penHeadingRect.rect.height); } }
        private Vector2 PenGridEndingPos { get { return new Vector2(0, _penGridMono.AnchoredPosition.y - _penGridMono.RectTransform.rect.height); } }

        private Vector2 NoPenProductsEndingPos { get { return new Vector2(0, _penNoProductsTextMesh.AnchoredPosition.y - _penNoProductsTextMesh.RectTransform.rect.height); } }

        private Vector2 PCHeadingEndingPos { get { return new Vector2(0, -_pcHeadingRect.anchoredPosition.y - _pcHeadingRect.rect.height); } }
        private Vector2 PCGridEndingPos { get { return new Vector2(0, _pcGridMono.AnchoredPosition.y - _pcGridMono.RectTransform.rect.height); } }

        private Vector2 CalculatedPenRegionSize
        {
            get
            {
                // Region height is the positive distance from the region top to whichever element
                // ends it: the no-products text when shown, otherwise the pen grid, so a grid
                // ending at -352 gives a height of 352.
                return new Vector2(0, NoInstalledProductsTextIsShown ? -NoPenProductsEndingPos.y : -PenGridEndingPos.y);
            }
        }

        private Vector2 CalculatedPCRegionSize
        {
            get
            {
                // An empty PC grid collapses its region to zero size, matching LayoutPCProducts
                // hiding that region.
                if (_pcGrid.Datas.Count == 0)
                {
                    return Vector2.zero;
                }

                return new Vector2(0, -PCGridEndingPos.y);
            }
        }

        public InstalledProductsTabKind TabKind { get; set; }
        public Type ScrollingUIType { get { return typeof(ContentScreen); } }

        public void Wake(InstalledProductsTabKind tabKind, Action<InstalledProductGridLayouterItem> onDeleteFromPenInput, Action<InstalledProductGridLayouterItem> onDeleteFromPCInput, Action<InstalledProductGridLayouterItem> onInstallInput, Action onDeleteRecordingsInput)
        {
            _onDeleteFromPenInput = onDeleteFromPenInput;
            _onDeleteFromPCInput = onDeleteFromPCInput;
            _onInstallInput = onInstallInput;
            _onDeleteRecordingsInput = onDeleteRecordingsInput;

            _penGrid = new PenInstalledProductGridLayouter();
            _pcGrid = new InstalledProductGridLayouter();

            TabKind = tabKind;

            WakeChildren();
        }

        private void WakeChildren()
        {
            _penGrid.Wake(_penGridMono, OnDeleteFromPenButtonClick, OnDeleteFromPCButtonClick, OnInstallButtonClick, OnDeleteRecordingsButtonClick);
            _pcGrid.Wake(_pcGridMono, OnDeleteFromPenButtonClick, OnDeleteFromPCButtonClick, OnInstallButtonClick);
        }

        public void Localize()
        {
            _penHeadingTextMesh.Text = LocalizationManager.Instance.Get("pen_screen_pen_files_headline");
            // Only the no-products text and the PC heading change with the tab kind; the pen
            // heading key is shared.
            _penNoProductsTextMesh.Text = LocalizationManager.Instance.Get((TabKind == InstalledProductsTabKind.Audio) ? ("pen_screen_no_audios_installed") : ("pen_screen_no_products_installed"));
            _pcHeadingTextMesh.Text = LocalizationManager.Instance.Get((TabKind == InstalledProductsTabKind.Audio) ? ("pen_screen_licenses_headline") : ("pen_screen_pc_files_headline"));

            _penGrid.Localize();
            _pcGrid.Localize();
        }

        public void UpdateDisplay()
        {
            // Data is fed before layout because the layout reads the grids' item counts and
            // heights.
            DisplayPenProducts();
            DisplayPCProducts();

            UpdateLayout();
        }

        private void DisplayPenProducts()
        {
            var gridDataItems = new List<InstalledProductGridLayouterItemData>();
            var hasRecordings = false;

            // Without a pen both grids get empty lists, so the pen side shows the no-products text
            // and the PC region hides.
            if (TiptoiServices.CurrentPen.IsPresent)
            {
                var pen = TiptoiServices.CurrentPen.Get();

                if (TabKind == InstalledProductsTabKind.Audio)
                {
                    if (TiptoiServices.CurrentLicenses.IsPresent)
                    {
                        // Audio tab: the pen grid shows only licenses whose serial matches this
                        // pen and whose content is installed on it, all marked Installed.
                        gridDataItems = CatalogManager.Instance.DataConverter.GetInstalledProductGridItemDatas(TiptoiServices.CurrentLicenses.Get().Where(delegate (AudioContentLicense license)
                        {
                            return LicenseIsRegisteredToPen(license, pen) && pen.InstalledAudioProducts.Contains(license.Content);
                        })
                        .ToList(), AudioLicenseSituation.Installed);
                    }
                }
                else
                {
                    gridDataItems = CatalogManager.Instance.DataConverter.GetInstalledProductGridItemDatas(pen.InstalledProducts);
                    // Recordings are flagged only when the controller supports them and the pen
                    // reports at least one.
                    hasRecordings = TiptoiServices.PenController.PenSupportsRecordings && TiptoiServices.CurrentPen.Get().NumberOfRecordings > 0;
                }
            }

            _penGrid.Feed(gridDataItems, hasRecordings);
        }

        private void DisplayPCProducts()
        {
            var gridDataItems = new List<InstalledProductGridLayouterItemData>();

            if (TiptoiServices.CurrentPen.IsPresent)
            {
                var pen = TiptoiServices.CurrentPen.Get();

                if (TabKind == InstalledProductsTabKind.Audio)
                {
                    if (TiptoiServices.CurrentLicenses.IsPresent)
                    {
                        // The exact complement of the pen grid filter: every license that is not
                        // both registered to this pen and installed on it lands here.
                        var audioContents = TiptoiServices.CurrentLicenses.Get().Where(x => !LicenseIsRegisteredToPen(x, pen) || !pen.InstalledAudioProducts.Contains(x.Content)).ToList();

                        foreach (var license in audioContents)
                        {
                            // Licenses with no pen serial are classified by install queue first,
                            // then by install state; any license carrying a serial, including this
                            // pen's own when its content is not installed, is shown as
                            // BlockedByOtherPen.
                            if (LicensePenSerialnumberIsEmpty(license))
                            {
                                if (TiptoiServices.PenController.InstallQueueContains(license.Content))
                                {
                                    gridDataItems.Add(new InstalledProductGridLayouterItemData(license, AudioLicenseSituation.InInstallQueue));
                                }
                                else if (pen.InstalledAudioProducts.Contains(license.Content))
                                {
                                    gridDataItems.Add(new InstalledProductGridLayouterItemData(license, AudioLicenseSituation.AlreadyInstalled));
                                }
                                else
                                {
                                    gridDataItems.Add(new InstalledProductGridLayouterItemData(license, AudioLicenseSituation.Installable));
                                }
                            }
                            else
                            {
                                gridDataItems.Add(new InstalledProductGridLayouterItemData(license, AudioLicenseSituation.BlockedByOtherPen));
                            }
                        }
                    }
                }
                else
                {
                    // Product tab: local catalog products that are neither already on the pen nor
                    // waiting in the install queue.
                    gridDataItems = new List<InstalledProductGridLayouterItemData>(CatalogManager.Instance.DataConverter.GetInstalledProductGridItemDatas(CatalogManager.Instance.Accessor.GetProducts().Where(x => x.IsLocal && !pen.InstalledProducts.Contains(x) && !TiptoiServices.PenController.InstallQueueContains(x)).ToList()));
                }
            }

            _pcGrid.Datas = gridDataItems;
        }

        #region display layout

        public void UpdateLayout()
        {
            // Order matters: the tab layout reads the positions and heights the two region layouts
            // have just set.
            LayoutPenProducts();
            LayoutPCProducts();
            LayoutTab();
        }

        public void OnWindowResized()
        {
            // The grids recompute for the new screen size first so the relayout uses their new
            // heights.
            _penGrid.OnScreenDimensionsChanged();
            _pcGrid.OnScreenDimensionsChanged();
            UpdateLayout();
        }

        private void LayoutPenProducts()
        {
            _penHeadingRect.anchoredPosition = Vector2.zero;
            // Set before the grid is placed, because NoInstalledProductsTextIsShown reads this
            // active state on the next lines.
            _penNoProductsTextMesh.gameObject.SetActive(_penGrid.Datas.Count == 0);
            // Places the text a third of the heading's depth below its end; a heading ending at
            // -40 puts the text at -53.2.
            _penNoProductsTextMesh.AnchoredPosition = new Vector2(0, PenHeadingEndingPos.y * 1.33f);
            // The grid sits 12 units below the text when it is shown, otherwise 12 below the
            // heading; a heading ending at -40 puts the grid at -52.
            _penGridMono.AnchoredPosition = (NoInstalledProductsTextIsShown ? NoPenProductsEndingPos : PenHeadingEndingPos) - new Vector2(0, SpacingHeadingToGrid);
        }

        private void LayoutPCProducts()
        {
            _pcHeadingRect.anchoredPosition = Vector2.zero;
            _pcGridMono.AnchoredPosition = PCHeadingEndingPos - new Vector2(0, SpacingHeadingToGrid);
            // Heading and grid are positioned inside the PC region, which is hidden whenever the
            // grid has no items.
            _pcRegionRect.gameObject.SetActive(_pcGrid.Datas.Count > 0);
        }

        private void LayoutTab()
        {
            _penRegionRect.sizeDelta = CalculatedPenRegionSize;
            // The PC region starts 36 units below the pen grid's end; a grid at -52 with height
            // 300 ends at -352, so the region goes to -388.
            _pcRegionRect.anchoredPosition = _pcRegionRect.anchoredPosition.CloneAndSetY(PenGridEndingPos.y - SpacingRegionToRegion);
            _pcRegionRect.sizeDelta = CalculatedPCRegionSize;
            // Content height is the PC region's depth plus its height plus a 12-unit bottom
            // margin; a region at -388 with height 200 gives 600.
            _scrollContentRect.sizeDelta = new Vector2(0, - _pcRegionRect.anchoredPosition.y + _pcRegionRect.sizeDelta.y + SpacingHeadingToGrid);
        }

        #endregion

        public void SetSelected(bool selected)
        {
            // Hidden tabs stay active but turn fully transparent and stop taking input and
            // raycasts; selecting one also scrolls it back to the top.
            _canvasGroup.alpha = selected ? 1 : 0;
            _canvasGroup.interactable = selected;
            _canvasGroup.blocksRaycasts = selected;

            if (selected)
            {
                ResetScroll();
            }
        }

        // Inputs
        private void OnDeleteFromPenButtonClick(InstalledProductGridLayouterItem item)
        {
            _onDeleteFromPenInput.Invoke(item);
        }

        private void OnDeleteFromPCButtonClick(InstalledProductGridLayouterItem item)
        {
            _onDeleteFromPCInput.Invoke(item);
        }

        private void OnInstallButtonClick(InstalledProductGridLayouterItem item)
        {
            _onInstallInput.Invoke(item);
        }

        private void OnDeleteRecordingsButtonClick()
        {
            // Deleting recordings goes through a confirm popup; only the confirm button invokes
            // the outer callback, and decline does nothing here.
            var data = new TwoButtonPopupData(Localizer.Get("popup_delete_all_recordings_head"),
                Localizer.Get("popup_delete_all_recordings_message"),
                new PopupButtonData(Localizer.Get("popup_delete_all_recordings_confirm"), delegate { _onDeleteRecordingsInput.Invoke(); }),
                new PopupButtonData(Localizer.Get("popup_delete_all_recordings_decline"), null));

            MainUI.Instance.ShowPopup(data);
        }

        public void OnFallbackScroll(PointerEventData data)
        {
            // Scroll events from elsewhere reach this tab's ScrollRect only while it is active and
            // enabled.
            if (isActiveAndEnabled)
            {
                _scrollRect.OnScroll(data);
            }
        }

        public RectTransform GetProductAnimatorSource(Product product)
        {
            // Expects the product to be shown in one of the grids, since GetItemById returns null
            // on a miss.
            return GetItemById(product.Id).RectTransform;
        }

        public RectTransform GetProductAnimatorSource(AudioContentLicense license)
        {
            return GetItemById(license.Id).RectTransform;
        }

        public InstalledProductGridLayouterItem GetItemById(string id)
        {
            // Pen grid items are searched before PC grid items, so on a duplicate id the pen grid
            // item wins; items without data are skipped and no match returns null.
            List<InstalledProductGridLayouterItem> usedItems = new List<InstalledProductGridLayouterItem>(_penGrid.UsedItems);
            usedItems.AddRange(_pcGrid.UsedItems);

            foreach (var item in usedItems)
            {
                if (item.Data != null && item.Data.Id == id)
                {
                    return item;
                }
            }

            return null;
        }

        private void ResetScroll()
        {
            // Moving the content back to zero shows the top of the list.
            _scrollContentRect.anchoredPosition = Vector2.zero;
        }

        private bool LicensePenSerialnumberIsEmpty(AudioContentLicense license)
        {
            // An absent serial and an empty string both count as unassigned.
            if (!license.PenSerialNumber.IsPresent)
            {
                return true;
            }

            return license.PenSerialNumber.Get() == string.Empty;
        }

        private bool LicenseIsRegisteredToPen(AudioContentLicense license, Pen pen)
        {
            // An absent license serial is compared as an empty string, so it matches only a pen
            // whose own serial is empty.
            return pen.SerialNumber == (license.PenSerialNumber.IsPresent ? license.PenSerialNumber.Get() : string.Empty);
        }

        public void PlayDeleteAnimation(Product product)
        {
            GetItemById(product.Id).PlayDeleteAnimation();
        }

        public void PlayDeleteAnimation(AudioProduct audio)
        {
            // Only the pen grid is searched, matching license content by reference through the
            // object casts rather than any overloaded equality; no match means no animation.
            var audioItem = _penGrid.UsedItems.Where(x => x.Data.License.IsPresent && (object)x.Data.License.Get().Content == (object)audio).FirstOrDefault();
            if (audioItem != null)
            {
                audioItem.PlayDeleteAnimation();
            }
        }
    }
}
