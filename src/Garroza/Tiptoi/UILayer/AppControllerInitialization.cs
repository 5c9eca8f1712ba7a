/*
 * Builds and starts the object tree the app runs on. InstantiateChildren creates five container
 * objects under AppController and fills them from injected prefabs: the manager singletons, the
 * services stored in TiptoiServices, four division components, the search engine and the UI
 * controller. The forwarding properties at the end write the division, search engine and UI
 * references straight into AppController. Wake sets the window attributes and wakes each child,
 * and Init makes the final Init calls. AppController must be assigned before any of these, and
 * Wake and Init read the objects that InstantiateChildren stored.
 */
using Garroza.Tiptoi.UILayer.AppControl.Divisions;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class AppControllerInitialization : MonoBehaviour
    {
        /// <summary>
        /// Each of these prefabs is instantiated once by InstantiateChildren.
        /// </summary>
        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _managerControllerPrefab;

        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _penControllerPrefab;

        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _userControllerPrefab;

        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _updateManagerPrefab;

        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _catalogManagerPrefab;

        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _persistenceManagerPrefab;

        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _apiAccessorPrefab;

        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _userInterfaceControllerPrefab;

        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _searchEnginePrefab;

        /// <summary>
        /// Passed unchanged to WebViewController.Wake.
        /// </summary>
        [Space]
        [Inline(true)]
        [SerializeField]
        private Vector4 _webViewMargin;

        /// <summary>
        /// Must be set before InstantiateChildren, because the containers are parented to its
        /// transform and the forwarding properties write into it.
        /// </summary>
        public AppController AppController { get; set; }


        //-------------
        // Public API
        //-------------
        public void InstantiateChildren()
        {
            // The containers are created at scene root and only then parented, so every child
            // added later lands under AppController.
            InstantiateHierarchySkeleton(out var managerContainer, out var servicesContainer, out var divisionsContainer, out var utilsContainer, out var userInterfaceContainer);
            LayoutHierarchySkeleton(managerContainer, servicesContainer, divisionsContainer, utilsContainer, userInterfaceContainer);

            // This order fills TiptoiServices and the division properties before Wake reads them.
            InstantiateManagers(managerContainer);
            InstantiateServices(servicesContainer);
            InstantiateDivisions(divisionsContainer);
            InstantiateUtils(utilsContainer);
            InstantiateUserInterface(userInterfaceContainer);
        }

        public void Wake()
        {
            // The window attributes are set before any child wakes.
            AppWindowController.SetInitialWindowAttributes();
            WakeChildren();
        }

        private void WakeChildren()
        {
            UpdateManager.Instance.Wake();
            CatalogManager.Instance.Wake();

            // Each service receives AppController, which implements the matching authority
            // interface.
            TiptoiServices.ManagerController.Wake(AppController);
            TiptoiServices.PenController.Wake(AppController);
            TiptoiServices.UserController.Wake(AppController);

            // A new GameObject always has a Transform, so this lookup finds one. The web view
            // container sits directly under AppController, not in the UserInterface container.
            var webViewContainer = new GameObject("WebView").GetComponent<Transform>();
            webViewContainer.SetParent(AppController.transform, false);
            WebViewController.Wake(webViewContainer, _webViewMargin);

            TipToiBindings.Initialize();
            TiptoiLinkMessageHandler.Wake();

            // Only the bootup and language divisions receive AppController; the navigation
            // division, the search engine and the UI controller wake without it.
            BootupDivision.Wake(AppController);
            LanguageDivision.Wake(AppController);
            NavigationDivision.Wake();

            SearchEngine.Wake();
            UserInterfaceController.Wake();
        }

        public void Init()
        {
            InitChildren();
        }

        private void InitChildren()
        {
            CategoryUtility.Init();

            // The update manager is enabled before the services run their Init.
            UpdateManager.Instance.IsEnabled = true;
            ManagerController.Init();
            TiptoiServices.PenController.Init();
            TiptoiServices.UserController.Init();

            UserInterfaceController.Init();
        }


        //-------------
        // Private API
        //-------------

        private static void InstantiateHierarchySkeleton(out Transform managerContainer, out Transform servicesContainer, out Transform divisionsContainer, out Transform utilsContainer, out Transform userInterfaceContainer)
        {
            // Created unparented at scene root; LayoutHierarchySkeleton moves them.
            managerContainer = new GameObject("Managers").transform;
            servicesContainer = new GameObject("Services").transform;
            divisionsContainer = new GameObject("Divisions").transform;
            utilsContainer = new GameObject("Utils").transform;
            userInterfaceContainer = new GameObject("UserInterface").transform;
        }

        private void LayoutHierarchySkeleton(Transform managerContainer, Transform servicesContainer, Transform divisionsContainer, Transform utilsContainer, Transform userInterfaceContainer)
        {
            // Passing false for worldPositionStays keeps each container's local transform values
            // as they are, instead of adjusting them for the parent.
            managerContainer.SetParent(AppController.transform, false);
            servicesContainer.SetParent(AppController.transform, false);
            divisionsContainer.SetParent(AppController.transform, false);
            utilsContainer.SetParent(AppController.transform, false);
            userInterfaceContainer.SetParent(AppController.transform, false);
        }

        private void InstantiateManagers(Transform managersContainer)
        {
            var updateManager = GameObjectUtils.InstantiateFromPrefabAndGetComponent<UpdateManager>(_updateManagerPrefab, managersContainer, false, "UpdateManager");
            var catalogManager = GameObjectUtils.InstantiateFromPrefabAndGetComponent<CatalogManager>(_catalogManagerPrefab, managersContainer, false, "CatalogManager");
            var persistenceManager = GameObjectUtils.InstantiateFromPrefabAndGetComponent<PersistenceManager>(_persistenceManagerPrefab, managersContainer, false, "PersistenceManager");

            updateManager.DeclareAsSingleton();
            catalogManager.DeclareAsSingleton();
            persistenceManager.DeclareAsSingleton();
        }

        private void InstantiateServices(Transform servicesContainer)
        {
            // A null parent leaves the API accessor at scene root, outside the Services container,
            // and no reference to it is kept.
            GameObjectUtils.InstantiateFromPrefab(_apiAccessorPrefab, null, false, "ApiAccessor");
            // The services are stored in TiptoiServices before the pen and user controllers build
            // their own children.
            TiptoiServices.ManagerController = GameObjectUtils.InstantiateFromPrefabAndGetComponent<ManagerController>(_managerControllerPrefab, servicesContainer, false, "ManagerController");
            TiptoiServices.PenController = GameObjectUtils.InstantiateFromPrefabAndGetComponent<PenController>(_penControllerPrefab, servicesContainer, false, "PenController");
            TiptoiServices.UserController = GameObjectUtils.InstantiateFromPrefabAndGetComponent<UserController>(_userControllerPrefab, servicesContainer, false, "UserController");

            TiptoiServices.PenController.InstantiateChildren();
            TiptoiServices.UserController.InstantiateChildren();
        }

        private void InstantiateDivisions(Transform divisionsContainer)
        {
            // The divisions have no prefab: each one is an empty GameObject with its component
            // added in code.
            var bootupDivisionObj = new GameObject("BootupDivision");
            var languageDivisionObj = new GameObject("LanguageDivision");
            var updateDivisionObj = new GameObject("UpdateDivision");
            var navigationDivisionObj = new GameObject("NavigationDivision");

            bootupDivisionObj.transform.SetParent(divisionsContainer, false);
            languageDivisionObj.transform.SetParent(divisionsContainer, false);
            updateDivisionObj.transform.SetParent(divisionsContainer, false);
            navigationDivisionObj.transform.SetParent(divisionsContainer, false);

            // AddComponent(Type) returns a plain Component, so GetComponent fetches it with its
            // type. The setter stores it on AppController.
            BootupDivision = bootupDivisionObj.AddComponent(typeof(AppControllerBootupDivision)).GetComponent<AppControllerBootupDivision>();
            LanguageDivision = languageDivisionObj.AddComponent(typeof(Garroza.Tiptoi.UILayer.AppControl.Divisions.LanguageDivision)).GetComponent<Garroza.Tiptoi.UILayer.AppControl.Divisions.LanguageDivision>();
            UpdateDivision = updateDivisionObj.AddComponent(typeof(AppControllerUpdateDivision)).GetComponent<AppControllerUpdateDivision>();
            NavigationDivision = navigationDivisionObj.AddComponent(typeof(AppControllerNavigationDivision)).GetComponent<AppControllerNavigationDivision>();
        }

        private void InstantiateUtils(Transform utilsContainer)
        {
            // This replaces whatever AppController.SearchEngine held, including the instance
            // EnterInitialization copied from its serialized field.
            SearchEngine = GameObjectUtils.InstantiateFromPrefabAndGetComponent<SearchEngine>(_searchEnginePrefab, utilsContainer, false, "SearchEngine");
        }

        private void InstantiateUserInterface(Transform userInterfaceContainer)
        {
            UserInterfaceController = GameObjectUtils.InstantiateFromPrefabAndGetComponent<UserInterfaceController>(_userInterfaceControllerPrefab, userInterfaceContainer, false, "UserInterfaceController");
            // The UI controller builds its own children only after it has been stored on
            // AppController.
            UserInterfaceController.InstantiateChildren();
        }



        /// <summary>
        /// Forwarding properties: every read and write goes through to AppController, so nothing
        /// built here is kept on this component.
        /// </summary>
        private AppControllerBootupDivision BootupDivision { get { return AppController.BootupDivision; } set { AppController.BootupDivision = value; } }

        private LanguageDivision LanguageDivision { get { return AppController.LanguageDivision; } set { AppController.LanguageDivision = value; } }

        private AppControllerUpdateDivision UpdateDivision { get { return AppController.UpdateDivision; } set { AppController.UpdateDivision = value; } }

        private AppControllerNavigationDivision NavigationDivision { get { return AppController.NavigationDivision; } set { AppController.NavigationDivision = value; } }

        private SearchEngine SearchEngine { get { return AppController.SearchEngine; } set { AppController.SearchEngine = value; } }

        private UserInterfaceController UserInterfaceController { get { return AppController.UserInterfaceController; } set { AppController.UserInterfaceController = value; } }
    }
}
