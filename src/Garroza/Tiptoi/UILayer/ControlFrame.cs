/*
 * Builds and wires the frame around the content area: a header, a navigation bar and a footer,
 * each instantiated from a prefab under this transform. The owner calls InstantiateChildren, then
 * Wake, then Init and Localize, because every later step dereferences the child fields that
 * InstantiateChildren fills. Wake hands the services to the header and the navigation bar. It also
 * gives them private click handlers that forward settings clicks and navigation-bar clicks to the
 * IControlFrameAuthority, so the children never hold that controller themselves.
 */
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class ControlFrame : UIElement
    {
        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _headerPrefab;

        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _navigationBarPrefab;

        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _footerPrefab;

        private IControlFrameAuthority _mainUiViewController;
        private FrameHeader _header;
        private FrameFooter _footer;
        private NavigationBar _navigationBar;

        /// <summary>
        /// Reads through to the header, so it throws a NullReferenceException until
        /// InstantiateChildren has run.
        /// </summary>
        public IProductAnimatorDestination ProductAnimatorDestination => _header.ProductAnimatorDestination;

        public void InstantiateChildren()
        {
            _header = GameObjectUtils.InstantiateFromPrefabAndGetComponent<FrameHeader>(_headerPrefab, transform, false, "FrameHeader");
            _navigationBar = GameObjectUtils.InstantiateFromPrefabAndGetComponent<NavigationBar>(_navigationBarPrefab, transform, false, "NavigationBar");
            _footer = GameObjectUtils.InstantiateFromPrefabAndGetComponent<FrameFooter>(_footerPrefab, transform, false, "FrameFooter");
            // The header builds its own sub-elements only after it exists; the navigation bar and
            // footer get no such step here.
            _header.InstantiateChildren();
        }

        public void Wake(IControlFrameAuthority mainUiViewController, IPenDisplayRegistrable penDisplayRegistrable, INavigationBarBackground navigationBarBackground, IUserDisplayRegistrable userDisplayRegistrable, IUserAccountManager userAccountManager)
        {
            _mainUiViewController = mainUiViewController;
            // The controller is stored before the children are woken, so the handlers passed to
            // them can forward clicks from the first event on.
            WakeChildren(navigationBarBackground, penDisplayRegistrable, userDisplayRegistrable, userAccountManager);
        }

        private void WakeChildren(INavigationBarBackground navigationBarBackground, IPenDisplayRegistrable penDisplayRegistrable, IUserDisplayRegistrable userDisplayRegistrable, IUserAccountManager userAccountManager)
        {
            // Only the header and navigation bar are woken; the footer is set up solely through
            // Init and Localize.
            _header.Wake(penDisplayRegistrable, userDisplayRegistrable, userAccountManager, OnSettingsButtonClicked);
            _navigationBar.Wake(penDisplayRegistrable, OnNavigationBarButtonClicked, navigationBarBackground);
        }

        public void Init()
        {
            InitChildren();
        }

        private void InitChildren()
        {
            // The navigation bar is not initialised here; its buttons are created during its Wake.
            _header.Init();
            _footer.Init();
        }

        public void Localize()
        {
            _navigationBar.Localize();
            _header.Localize();
            _footer.Localize();
        }

        private void OnSettingsButtonClicked()
        {
            _mainUiViewController.OnSettingsButtonClicked();
        }

        public void OnSetActiveScreen(ContentScreenKind screenKind)
        {
            _navigationBar.OnSetActiveScreen(screenKind);
        }

        private void OnNavigationBarButtonClicked(NavigationBarButtonKind kind)
        {
            _mainUiViewController.OnNavigationBarButtonClicked(kind);
        }

        public NavigationBar NavigationBar => _navigationBar;
    }
}
