// Stand-in for the engine's loading of serialized data (scenes and prefab assets are not written):
// builds each prefab in code by one generic rule, with a small table of what the rule can't know.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
    public static class Prefabs
    {
        private const string Ui = "Garroza.Tiptoi.UILayer.";
        private static readonly Assembly App = Assembly.Load("App");

        /// <summary>Prefab fields ("Class.field") and the component that the code expects on the prefab.</summary>
        private static readonly Dictionary<string, string> PrefabComponents = new Dictionary<string, string>
        {
            ["Bootstrapper._appControllerPrefab"] = "AppController",
            ["AppController._appControllerInitializationPrefab"] = "AppControllerInitialization",
            ["AppControllerInitialization._updateManagerPrefab"] = "UpdateManager",
            ["AppControllerInitialization._catalogManagerPrefab"] = "CatalogManager",
            ["AppControllerInitialization._persistenceManagerPrefab"] = "PersistenceManager",
            ["AppControllerInitialization._apiAccessorPrefab"] = "Garroza.Tiptoi.API.ApiAccessor",
            ["AppControllerInitialization._managerControllerPrefab"] = "ManagerController",
            ["AppControllerInitialization._penControllerPrefab"] = "PenController",
            ["AppControllerInitialization._userControllerPrefab"] = "UserController",
            ["AppControllerInitialization._searchEnginePrefab"] = "SearchEngine",
            ["AppControllerInitialization._userInterfaceControllerPrefab"] = "UserInterfaceController",
            ["UserInterfaceController._localizationManagerPrefab"] = "LocalizationManager",
            ["UserInterfaceController._pictureLoadingManagerPrefab"] = "PictureLoadingManager",
            ["UserInterfaceController._cursorManagerPrefab"] = "CursorManager",
            ["UserInterfaceController._backgroundUIViewControllerPrefab"] = "BackgroundUIViewController",
            ["UserInterfaceController._background3DViewControllerPrefab"] = "Background3DViewController",
            ["UserInterfaceController._mainUIViewControllerPrefab"] = "MainUIViewController",
            ["UserInterfaceController._searchEnginePrefab"] = "SearchEngine",
            ["BackgroundUIViewController._frameBackgroundPrefab"] = "ControlFrameBackground",
            ["ControlFrameBackground._navigationBackgroundBarPrefab"] = "NavigationBarBackground",
            ["ControlFrameBackground._headerBackgroundPrefab"] = null,
            ["MainUIViewController._contentWindowPrefab"] = "ContentWindow",
            ["MainUIViewController._controlFramePrefab"] = "ControlFrame",
            ["MainUIViewController._bootupCoverPrefab"] = "BootupCover",
            ["MainUIViewController._popupCoverPrefab"] = "PopupCover",
            ["MainUIViewController._productAnimatorPrefab"] = "ProductAnimator",
            ["MainUIViewController._languageSelectionPrefab"] = "Bootup.LanguageInit.LanguageSelection",
            ["ControlFrame._headerPrefab"] = "FrameHeader",
            ["ControlFrame._navigationBarPrefab"] = "NavigationBar",
            ["ControlFrame._footerPrefab"] = "FrameFooter",
            ["FrameHeader._penStateRegionPrefab"] = "PenStateRegion",
            ["FrameHeader._userHubRegionPrefab"] = "UserHubRegion",
            ["FrameHeader._downloadQueueRegionPrefab"] = "DownloadQueueRegion",
            ["NavigationBar._navigationButtonPrefab"] = "NavigationBarButton",
            ["DownloadQueueRegion._downloadQueueItemPrefab"] = "DownloadQueueItem",
            ["ProductAnimator._productAnimatorItemPrefab"] = "ProductAnimatorItem",
            ["DownloadScreen._marketingModulePrefab"] = "MarketingModule",
            ["DownloadScreen._searchbarPrefab"] = "DropdownSearchbar",
            ["DownloadScreen._categoryFilterBarPrefab"] = "CategoryFilterBar",
            ["DownloadScreen._searchResultsGridPrefab"] = "SearchResultGrid",
            ["CatalogScreen._catalogSearchbarPrefab"] = "DropdownSearchbar",
            ["CatalogScreen._sortDropdownPrefab"] = "SortDropdown",
            ["CatalogScreen._ageDropdownPrefab"] = "AgeDropdown",
            ["CatalogScreen._categoryFilterbarPrefab"] = "CategoryFilterBar",
            ["CatalogScreen._productPanelPrefab"] = "ProductPanel",
            ["AudioScreen._searchbarPrefab"] = "DropdownSearchbar",
            ["AudioScreen._filterbarPrefab"] = "AudioFilterbar",
            ["AudioScreen._productPanelPrefab"] = "ProductPanel",
            ["AudioScreen._ageDropdownPrefab"] = "AgeDropdown",
            ["AudioScreen._sortDropdownPrefab"] = "SortDropdown",
            ["PenScreen._penShowcasePrefab"] = "PenShowcase",
            ["PenScreen._installedProductsDisplayPrefab"] = "InstalledProductsDisplay",
            ["InstalledProductsDisplay._installedProductsTabPrefab"] = "InstalledProductsTab",
            ["CategoryFilterBar._categoryFilterButtonPrefab"] = "CategoryFilterButton",
            ["AudioFilterbar._filterButtonPrefab"] = "CategoryFilterButton",
            ["MarketingGrid._marketingGridItemPrefab"] = "MarketingGridItem",
            ["ProductDetailTagPanel._tagItemPrefab"] = "ProductDetailTagItem",
            ["TutorialOverlayPaginator._dotPrefab"] = "TutorialPaginatorDot",
            ["ShadowFrameHandler.shadowFramePrefab"] = "ShadowFrame",
            ["GridLayouterMono._itemPrefab"] = "InstalledProductGridLayouterItem",
        };

        /// <summary>Prefab lists, in the order the code indexes them.</summary>
        private static readonly Dictionary<string, string[]> PrefabLists = new Dictionary<string, string[]>
        {
            ["ContentWindow._contentScreenPrefabs"] = new[] { "DownloadScreen", "CatalogScreen", "AudioScreen", "PenScreen", "HelpScreen" },
            ["ContentWindow._contentOverlayPrefabs"] = new[]
            {
                "AccountOverlay", "ProductDetailOverlay", "SettingsOverlay", "TutorialOverlay", "TutorialPromptOverlay",
                "WebViewOverlay", "WifiPenPromptOverlay"
            },
            // indexed by (int)PopupKind
            ["PopupCover._popupPrefabs"] = new[]
            {
                "Popup", "OneButtonPopup", "OneButtonTogglePopup", "TwoButtonPopup", "ThreeButtonPopup", "PictureListPopup",
                "PictureListTogglePopup", "ProgressPopup", "BusyPopup", "PCDownloadPopup", "ConnectPenPopup",
                "TwoButtonInputFieldPopup", "TrackingPopup"
            },
        };

        /// <summary>Components that a class fetches from its own GameObject.</summary>
        private static readonly Dictionary<string, string[]> AlsoNeeds = new Dictionary<string, string[]>
        {
            ["ContentScreen"] = new[] { "UnityEngine.CanvasGroup" },
            ["ContentOverlay"] = new[] { "UnityEngine.Animator" },
            ["PenStateRegion"] = new[] { "UnityEngine.Animator" },
            ["DownloadQueueItem"] = new[] { "UnityEngine.Animator" },
            ["MarketingGridItem"] = new[] { "UnityEngine.Animator" },
            ["ProductLiquidGridItem"] = new[] { "UnityEngine.Animator" },
            ["AccountInputField"] = new[] { "UnityEngine.Animator" },
            ["ProductAnimatorItem"] = new[] { "UnityEngine.Animation" },
            ["ProductDetailSamplePlayer"] = new[] { "UnityEngine.AudioSource" },
            ["ViewController"] = new[] { "UnityEngine.Canvas", "UnityEngine.UI.CanvasScaler", "UnityEngine.UI.GraphicRaycaster" },
        };

        /// <summary>Values the code can't run without ("Class.field").</summary>
        private static readonly Dictionary<string, Func<object>> Values = new Dictionary<string, Func<object>>
        {
            ["ApiAccessor._clientIdTesting"] = () => Setting("BACKEND_CLIENT_ID", "manager-client"),
            ["ApiAccessor._clientSecretTesting"] = () => Setting("BACKEND_CLIENT_SECRET", "manager-secret"),
            ["ApiAccessor._clientIdProduction"] = () => Setting("BACKEND_CLIENT_ID", "manager-client"),
            ["ApiAccessor._clientSecretProdution"] = () => Setting("BACKEND_CLIENT_SECRET", "manager-secret"),
            ["NavigationBar._buttonKinds"] = () => EnumList("NavigationBarButtonKind", "Download", "Catalog", "AudioBook", "Pen", "Help"),
            ["LocalizationManager.fileToImport"] = () => LocalizationTable(),
            ["ViewController._viewSpaceKind"] = () => EnumValue("ViewSpaceKind", "UserInterface"),
            ["ViewController._distanceToCamera"] = () => 100f,
            ["LiquidGridMono._preferredColumnCount"] = () => 4,
            ["LiquidGridMono._itemsMarginX"] = () => 16f,
            ["LiquidGridMono._itemsMarginY"] = () => 16f,
            ["LiquidGridMono._minItemSize"] = () => 150f,
            ["LiquidGridMono._maxItemSize"] = () => 260f,
            ["GridLayouterMono._preferredColumnCount"] = () => 4,
            ["GridLayouterMono._itemsMarginX"] = () => 16f,
            ["GridLayouterMono._itemsMarginY"] = () => 16f,
            ["GridLayouterMono._minItemSize"] = () => 150f,
            ["GridLayouterMono._maxItemSize"] = () => 260f,
            ["MarketingGrid._preferredColumnCount"] = () => 3,
            ["MarketingGrid._itemsMarginX"] = () => 16f,
            ["MarketingGrid._itemsMarginY"] = () => 16f,
            ["MarketingGrid._itemSizeMin"] = () => 150f,
            ["MarketingGrid._itemSizeMax"] = () => 300f,
            ["DownloadQueueRegion._itemWidth"] = () => 64f,
            ["DownloadQueueRegion._itemMargin"] = () => 8f,
            ["DropDownSearchbarRectMonobehaviour._standardItemHeight"] = () => 40f,
            ["DropDownSearchbarRectMonobehaviour._maxSizeScale"] = () => 1f,
            ["DropDownSearchbarRectMonobehaviour._visibleItemCount"] = () => 6,
            ["AudioScreen._headerMaxWidth"] = () => 900f,
            ["CatalogScreen._headerMaxWidth"] = () => 900f,
            ["MarketingGridItem._textCharacterLimit"] = () => 60,
            ["ProductLiquidGridItem._textCharacterLimit"] = () => 60,
            ["InstalledProductGridLayouterItem._productNameCharacterLimit"] = () => 60,
            ["DropdownSearchbar._dropdownIsAllowed"] = () => true,
            ["SortDropdown._defaultSorting"] = () => EnumValue("ProductSortingKind", "Newest"),
        };

        private static readonly Dictionary<string, GameObject> Built = new Dictionary<string, GameObject>();
        private static readonly Type[] AssetTypes =
        {
            typeof(Sprite), typeof(AnimationClip), typeof(RuntimeAnimatorController), typeof(TextAsset), typeof(Texture2D),
            typeof(Material), typeof(AudioClip), typeof(TMPro.TMP_FontAsset), typeof(UnityEngine.U2D.SpriteAtlas)
        };

        private static string Setting(string name, string fallback) =>
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)) ? fallback : Environment.GetEnvironmentVariable(name);

        public static Type AppType(string name) =>
            App.GetType(name.Contains('.') && !name.StartsWith("Bootup.") ? name : Ui + name, true);

        private static object EnumValue(string type, string name) => Enum.Parse(AppType(type), name);

        private static object EnumList(string type, params string[] names)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(AppType(type)));
            foreach (var n in names) list.Add(EnumValue(type, n));
            return list;
        }

        private static TextAsset LocalizationTable()
        {
            var path = Setting("LOCALIZATION_TABLE", Path.Combine(AppContext.BaseDirectory, "Localization", "Localization.tsv"));
            return new TextAsset(File.ReadAllText(path)) { name = "Localization" };
        }

        /// <summary>An inactive GameObject carrying the component, its fields filled by the rule.</summary>
        public static GameObject Build(string componentType, string key = null)
        {
            if (key != null && Built.TryGetValue(key, out var cached)) return cached;
            var prefab = NewObject(componentType == null ? "Prefab" : componentType.Split('.').Last(), null);
            prefab.SetActive(false);
            if (key != null) Built[key] = prefab;
            if (componentType != null) AddAndFill(prefab, AppType(componentType));
            return prefab;
        }

        private static GameObject NewObject(string name, Transform parent)
        {
            var go = new GameObject(name);
            var rect = go.AddComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            if (parent != null) rect.SetParent(parent, false);
            return go;
        }

        private static int _depth;

        private static Component AddAndFill(GameObject go, Type type)
        {
            var component = go.GetComponent(type) ?? go.AddComponent(type);
            if (++_depth > 16) throw new InvalidOperationException("prefab nesting too deep at " + type.Name);
            for (var t = type; t != null && t.Assembly == App; t = t.BaseType)
            {
                if (!AlsoNeeds.TryGetValue(t.Name, out var extras)) continue;
                foreach (var extra in extras)
                {
                    var extraType = typeof(Object).Assembly.GetType(extra, true);
                    if (go.GetComponent(extraType) == null) go.AddComponent(extraType);
                }
            }
            foreach (var c in go.GetComponents<Component>()) Fill(c);
            _depth--;
            return component;
        }

        private static void Fill(Component component)
        {
            var type = component.GetType();
            FillEngineComponent(component);
            for (var t = type; t != null && t.Assembly == App; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)) continue;
                    var key = t.Name + "." + field.Name;
                    var current = field.GetValue(component);
                    var value = ValueFor(component, field, key, current);
                    if (value != null) field.SetValue(component, value);
                }
            }
        }

        private static bool IsDefault(object value) =>
            value == null || (value is Object o && o == null) || (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())));

        private static object ValueFor(Component owner, FieldInfo field, string key, object current)
        {
            var ft = field.FieldType;
            if (Values.TryGetValue(key, out var make)) return make();
            if (PrefabComponents.TryGetValue(key, out var prefabType)) return Build(prefabType, key);
            if (PrefabLists.TryGetValue(key, out var list))
            {
                var prefabs = list.Select((c, i) => Build(c, key + "[" + i + "]")).ToArray();
                return ft.IsArray ? (object)prefabs : prefabs.ToList();
            }
            if (!IsDefault(current) && !(current is IList l && l.Count == 0 && ft.IsArray)) return null;
            if (ft == typeof(GameObject))
            {
                if (field.Name == "_itemPrefab") return Build(ItemPrefabFor(owner), key + "@" + ItemPrefabFor(owner));
                if (field.Name.EndsWith("Prefab")) return null;
                return NewObject(field.Name, owner.transform);
            }
            if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
            {
                for (var t = owner.transform; t != null; t = t.parent)
                {
                    var found = t.gameObject.GetComponent(ft);
                    if (found != null) return found;
                }
                return AddAndFill(NewObject(field.Name, owner.transform), ft);
            }
            if (AssetTypes.Any(a => a.IsAssignableFrom(ft))) return Asset(ft, field.Name);
            if (ft.IsArray && AssetTypes.Contains(ft.GetElementType()))
            {
                var array = Array.CreateInstance(ft.GetElementType(), 8);
                for (var i = 0; i < array.Length; i++) array.SetValue(Asset(ft.GetElementType(), field.Name + i), i);
                return array;
            }
            return null;
        }

        private static string ItemPrefabFor(Component owner)
        {
            for (var t = owner.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent(AppType("HelpScreen")) != null) return "HelpLiquidGridItem";
            return owner.GetType().Name == "LiquidGridMono" ? "ProductLiquidGridItem" : "InstalledProductGridLayouterItem";
        }

        private static object Asset(Type type, string name)
        {
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>The engine's own components get the child objects that the app reads from them.</summary>
        private static void FillEngineComponent(Component component)
        {
            if (component is TMPro.TMP_InputField input)
            {
                if (input.placeholder == null) input.placeholder = NewObject("Placeholder", input.transform).AddComponent<TMPro.TextMeshProUGUI>();
                if (input.textComponent == null) input.textComponent = NewObject("Text", input.transform).AddComponent<TMPro.TextMeshProUGUI>();
            }
            else if (component is UnityEngine.UI.ScrollRect scroll && scroll.content == null)
            {
                scroll.content = NewObject("Content", scroll.transform).GetComponent<RectTransform>();
            }
        }
    }
}
