/*
 * Builds the header's pen-state, user-hub and download-queue regions under its own transform,
 * wakes them and registers them with the display registrables. InstantiateChildren must run before
 * Wake, Init and Localize, which use the region fields. AdjustLayout places the pen-state region
 * directly left of the user hub and gives the download-queue region the remaining width. Layout is
 * recomputed on Init, on every window resize and after localization. A logo click asks the main UI
 * to show the Download screen.
 */
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using Garroza.Tiptoi.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// Header section of the frame window with main user interface elements (e.g. label denoting
    /// currently displayed screen). Can be interacted with even if a particular screen is blocking
    /// the rest of the main UI with an overlay.
    /// </summary>
    public class FrameHeader : UIElement
    {
        #region Inject

        [InjectedAsset(true)] [SerializeField] private GameObject _penStateRegionPrefab;

        [InjectedAsset(true)] [SerializeField] private GameObject _userHubRegionPrefab;
        
        [InjectedAsset(true)] [SerializeField] private GameObject _downloadQueueRegionPrefab;

        [Space] [InjectedComponent(true)] [SerializeField] private ForwardingButton _logoButton;

        /// <summary>
        /// Indexed by the integer value of the preferred language, so it needs an entry for every
        /// language value.
        /// </summary>
        [InjectedAsset(true)] [SerializeField] private Sprite[] _logoSpritesByLanguageKind;

        #endregion

        #region Backing fields

        private PenStateRegion _penStateRegion;
        private UserHubRegion _userHubRegion;
        private DownloadQueueRegion _downloadQueueRegion;
        
        private OnLanguageSwitchRequest _onLanguageButtonClickedCallback;
        /// <summary>
        /// Stored by Wake and invoked when the user hub's settings button is clicked.
        /// </summary>
        private OnButtonClick _onSettingsButtonClickedCallback;

        #endregion

        #region Public methods

        #region UI Lifecycle methods

        /// <summary>
        /// Instantiates items automatically
        /// </summary>
        public void InstantiateChildren()
        {
            _penStateRegion =
                GameObjectUtils.InstantiateFromPrefabAndGetComponent<PenStateRegion>(_penStateRegionPrefab, transform, false,
                    "PenStateRegion");
            _userHubRegion = 
                GameObjectUtils.InstantiateFromPrefabAndGetComponent<UserHubRegion>(_userHubRegionPrefab, transform, false, "UserHubRegion");
            _downloadQueueRegion =
                GameObjectUtils.InstantiateFromPrefabAndGetComponent<DownloadQueueRegion>(_downloadQueueRegionPrefab, transform, false,
                    "DownloadQueueRegion");
        }

        public void Wake(
            IPenDisplayRegistrable penDisplayRegistrable,
            IUserDisplayRegistrable userdisplayRegistrable,
            IUserAccountManager userAccountManager,
            OnButtonClick onSettingsButtonClicked)
        {
            _onSettingsButtonClickedCallback = onSettingsButtonClicked;
            
            _penStateRegion.Wake();
            // Passes the private forwarder, which reads the stored callback at click time.
            _userHubRegion.Wake(userAccountManager, OnUserHubSettingsButtonClicked);
            _downloadQueueRegion.Wake();

            penDisplayRegistrable.RegisterPenStateRegion(this._penStateRegion);
            penDisplayRegistrable.RegisterDownloadRegion(this._downloadQueueRegion);
            userdisplayRegistrable.RegisterUserHubRegion(_userHubRegion);

            // Assigned last, so the logo works only after the regions are woken and registered.
            _logoButton.PointerClickCallback = OnLogoButtonClick;
        }

        /// <summary>
        /// Initializes the window with their initial data. Should be called before the window is displayed.
        /// Child contents are not activated by this method.
        /// </summary>
        public void Init()
        {
            this._penStateRegion.Init();

            // Keeps the download-queue width in step with the window size.
            UserInterfaceController.OnWindowResized += AdjustLayout;
            
            AdjustLayout();
        }

        /// <summary>
        /// Localizes this frame window and its sub-objects
        /// </summary>
        public void Localize()
        {
            // Picks the logo sprite for the preferred language before the regions are localized.
            _logoButton.image.sprite = _logoSpritesByLanguageKind[(int)LocalizationManager.Instance.PreferredLanguage];
            this._penStateRegion.Localize();
            _userHubRegion.Localize();
            _downloadQueueRegion.Localize();
            
            // Runs after the regions are localized, so the layout uses their current widths.
            AdjustLayout();
        }

        #endregion

        /// <summary>
        /// Example: with the user hub at x = -100 and 200 wide, the pen-state region goes to x =
        /// -300. With a header 1000 wide, a pen-state region 150 wide and the queue at x = 20, the
        /// queue gets 1000 - 150 - 200 - 20 = 630.
        /// </summary>
        private void AdjustLayout()
        {
            _penStateRegion.AnchoredPosition = new Vector2(_userHubRegion.AnchoredPosition.x - _userHubRegion.Width, 0);
            _downloadQueueRegion.Width = Width - _penStateRegion.Width - _userHubRegion.Width - _downloadQueueRegion.AnchoredPosition.x;
        }

        #endregion

        #region UI Events

        /// <summary>
        /// Requests the Download screen with no data through the main UI rather than through the
        /// content window directly.
        /// </summary>
        private void OnLogoButtonClick(PointerEventData eventData)
        {
            MainUI.Instance.RequestShowScreen(ContentScreenKind.Download, Optional<ContentScreenData>.Empty());
        }

        #endregion
        
        #region Callbacks

        private void OnUserHubSettingsButtonClicked()
        {
            _onSettingsButtonClickedCallback.Invoke();
        }

        #endregion

        #region Product Animation
        
        /// <summary>
        /// Interface for registering product animator destination
        /// </summary>
        public IProductAnimatorDestination ProductAnimatorDestination => this._downloadQueueRegion;
        
        #endregion
    }
}
