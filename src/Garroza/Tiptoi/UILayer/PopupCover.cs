/*
 * Owns one instance of each popup kind and shows them one at a time from a queue.
 * InstantiateChildren must run first to build the instances. Wake must run next to hook every
 * button to this class's three handlers and to create the queue that EnqueuePopup needs. The front
 * queue entry is the data of the popup on screen, and the others wait behind it. A button press
 * runs the matching callback from the shown data, hides the popup, drops its entry and shows the
 * next one, and the tint is on only while a popup is shown.
 */
using SolbeVan.Fenvitia.Utilito.Utils;
using System;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Attributo;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class PopupCover : UIElement
    {
        [SerializeField]
        [InjectedAsset]
        private GameObject[] _popupPrefabs;

        [SerializeField]
        [InjectedComponent]
        private Transform _activePopupContainer;

        [SerializeField]
        [InjectedComponent]
        private Transform _inactivePopupsContainer;

        [SerializeField]
        [InjectedComponent]
        private GameObject _tint;

        /// <summary>
        /// Filled once by InstantiateChildren with one popup per PopupKind value.
        /// </summary>
        private Dictionary<PopupKind, Popup> _popupsByKind;
        private Popup _currentActivePopup = null;
        /// <summary>
        /// Pending popup data in arrival order; while a popup is shown, index 0 holds its data.
        /// </summary>
        private List<PopupData> _dataQueue;

        public void InstantiateChildren()
        {
            _popupsByKind = new Dictionary<PopupKind, Popup>();
            foreach (PopupKind popupKind in Enum.GetValues(typeof(PopupKind)))
            {
                // Prefabs are indexed by the enum's integer value, so the array order must follow
                // PopupKind and cover every value, Default included.
                GameObject popupPrefab = _popupPrefabs[(int)popupKind];
                Popup popup = GameObjectUtils.InstantiateFromPrefabAndGetComponent<Popup>(popupPrefab, _inactivePopupsContainer, usePrototypeName: false, popupPrefab.name);
                // Each instance starts hidden under the inactive container, with no data.
                popup.Hide();
                _popupsByKind.Add(popupKind, popup);
            }
        }

        /// <summary>
        /// Each cast must match the prefab's component for that kind; kinds without buttons, such
        /// as Busy and Progress, need no wiring. Listeners are added on each call, so a second Wake
        /// would run every handler twice per click.
        /// </summary>
        public void Wake()
        {
            ((OneButtonPopup)_popupsByKind[PopupKind.OneButton]).Wake(new OnPopupButton(OnPopupButton1));
            ((OneButtonTogglePopup)_popupsByKind[PopupKind.OneButtonToggle]).Wake(new OnPopupButton(OnPopupButton1));
            ((TwoButtonPopup)_popupsByKind[PopupKind.TwoButton]).Wake(new OnPopupButton(OnPopupButton1), new OnPopupButton(OnPopupButton2));
            ((ThreeButtonPopup)_popupsByKind[PopupKind.ThreeButton]).Wake(new OnPopupButton(OnPopupButton1), new OnPopupButton(OnPopupButton2), new OnPopupButton(OnPopupButton3));
            ((PictureListPopup)_popupsByKind[PopupKind.PictureList]).Wake(new OnPopupButton(OnPopupButton1), new OnPopupButton(OnPopupButton2));
            ((PictureListTogglePopup)_popupsByKind[PopupKind.PictureListToggle]).Wake(new OnPopupButton(OnPopupButton1), new OnPopupButton(OnPopupButton2));
            ((PCDownloadPopup)_popupsByKind[PopupKind.PCDownload]).Wake(new OnPopupButton(OnPopupButton1));
            ((ConnectPenPopup)_popupsByKind[PopupKind.ConnectPen]).Wake(new OnPopupButton(OnPopupButton1));
            ((TwoButtonInputFieldPopup)_popupsByKind[PopupKind.TwoButtonInputField]).Wake(new OnPopupButton(OnPopupButton1), new OnPopupButton(OnPopupButton2));
            ((TrackingPopup)_popupsByKind[PopupKind.Tracking]).Wake(new OnPopupButton(OnPopupButton1), new OnPopupButton(OnPopupButton2));

            _tint.SetActive(value: false);

            _dataQueue = new List<PopupData>();
        }

        public void Localize()
        {
            ((TwoButtonInputFieldPopup)_popupsByKind[PopupKind.TwoButtonInputField]).Localize();
        }

        public void EnqueuePopup(PopupData popupData)
        {
            _dataQueue.Add(popupData);
            // The new entry is shown at once only if nothing else is on screen; otherwise it waits
            // in line.
            ShowFirstInQueue();
        }

        public void DequeuePopup(PopupKind kind)
        {
            // A shown popup of this kind is closed and the next one is shown, since its entry is
            // at index 0. Otherwise only the first queued entry of that kind is dropped, and any
            // later entries of that kind stay.
            if (PopupIsShown(kind))
            {
                HideAndRemoveFirstInQueue();
                return;
            }

            RemoveDataFromQueue(kind);
        }

        public void HideAllPopups()
        {
            foreach (Popup popup in _popupsByKind.Values)
            {
                popup.Hide();
                // Every popup goes back to the inactive container, shown or not, which matches the
                // state InstantiateChildren leaves.
                popup.transform.SetParent(_inactivePopupsContainer, worldPositionStays: false);
            }

            _dataQueue.Clear();
            _currentActivePopup = null;
            _tint.SetActive(value: false);
        }

        private void ShowFirstInQueue()
        {
            if (_dataQueue.Count <= 0)
            {
                return;
            }

            if (_currentActivePopup != null)
            {
                return;
            }

            PopupData data = _dataQueue[0];
            // An entry whose ValidateOnShow check returns false is dropped without being shown,
            // and the next entry is tried the same way.
            if (!data.ValidateOnShow.IsPresent || data.ValidateOnShow.Get()())
            {
                if (_currentActivePopup != null)
                {
                    return;
                }

                WebViewController.Hide();

                _currentActivePopup = _popupsByKind[data.Kind];
                _currentActivePopup.transform.SetParent(_activePopupContainer, worldPositionStays: false);
                _currentActivePopup.Show(data);
                _tint.SetActive(value: true);
            }
            else
            {
                _dataQueue.Remove(data);
                ShowFirstInQueue();
            }
        }

        private void HideAndRemoveFirstInQueue()
        {
            if (_currentActivePopup != null)
            {
                if (_dataQueue.Count > 0)
                {
                    // Removes the shown popup's entry, which sits at index 0.
                    _dataQueue.RemoveAt(0);
                }

                _currentActivePopup.transform.SetParent(_inactivePopupsContainer, worldPositionStays: false);
                // Hide clears the popup's Data, so button callbacks must have read it before this
                // point.
                _currentActivePopup.Hide();
                _currentActivePopup = null;
                _tint.SetActive(value: false);

                ShowFirstInQueue();
            }
        }

        private void RemoveDataFromQueue(PopupKind popupKind)
        {
            PopupData popupData = _dataQueue.Find((PopupData data) => data.Kind == popupKind);
            if (popupData != null)
            {
                _dataQueue.Remove(popupData);
            }
        }

        private void OnPopupButton1()
        {
            // The callback runs while this popup and its data are still current. Data it enqueues
            // goes to the back and waits until this popup is closed, which happens right after.
            HandleButton1Input(_currentActivePopup);
            HideAndRemoveFirstInQueue();
        }

        private void OnPopupButton2()
        {
            HandleButton2Input(_currentActivePopup);
            HideAndRemoveFirstInQueue();
        }

        private void OnPopupButton3()
        {
            HandleButton3Input(_currentActivePopup);
            HideAndRemoveFirstInQueue();
        }

        private void HandleButton1Input(Popup popup)
        {
            // Checked by base type, so OneButtonPopupData also covers its toggle, ConnectPen and
            // PCDownload subtypes, and TwoButtonPopupData covers the picture list, input field and
            // tracking data. Data of none of these types, such as Busy, runs no callback, and a
            // null ClickCallback is skipped.
            if (popup.Data is OneButtonPopupData)
            {
                (popup.Data as OneButtonPopupData).ButtonData.ClickCallback?.Invoke();
                return;
            }

            if (popup.Data is TwoButtonPopupData)
            {
                (popup.Data as TwoButtonPopupData).Button1Data.ClickCallback?.Invoke();
                return;
            }

            if (popup.Data is ThreeButtonPopupData)
            {
                (popup.Data as ThreeButtonPopupData).Button1Data.ClickCallback?.Invoke();
            }
        }

        private void HandleButton2Input(Popup popup)
        {
            // Button 2 is the deny button of two-button popups; one-button data has no second
            // button.
            if (popup.Data is TwoButtonPopupData)
            {
                (popup.Data as TwoButtonPopupData).Button2Data.ClickCallback?.Invoke();
                return;
            }

            if (popup.Data is ThreeButtonPopupData)
            {
                (popup.Data as ThreeButtonPopupData).Button2Data.ClickCallback?.Invoke();
            }
        }

        private void HandleButton3Input(Popup popup)
        {
            if (popup.Data is ThreeButtonPopupData)
            {
                (popup.Data as ThreeButtonPopupData).Button3Data.ClickCallback?.Invoke();
            }
        }

        public void SetProgressPopupProgress(float value)
        {
            // Ignored unless the progress popup is the one on screen.
            if (PopupIsShown(PopupKind.Progress))
            {
                ((ProgressPopup)_popupsByKind[PopupKind.Progress]).Progress = value;
            }
        }

        public bool PopupIsShown(PopupKind kind)
        {
            // Data is checked too, because a hidden popup has none.
            return _currentActivePopup != null && _currentActivePopup.Data != null && _currentActivePopup.Data.Kind == kind;
        }

        public bool HasActivePopup => _currentActivePopup != null;

        public PopupKind ActivePopupKind
        {
            get
            {
                // Reports the front entry, which is the shown popup's kind whenever one is shown,
                // and Default when the queue is empty.
                if (_dataQueue.Count > 0)
                {
                    return _dataQueue[0].Kind;
                }

                return PopupKind.Default;
            }
        }

        public bool HasShownConnectPenPopup { get; set; }

        public Popup CurrentActivePopup => _currentActivePopup;
    }
}
