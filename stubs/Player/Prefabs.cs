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
            ["LanguageSelection._languageButtonPrefab"] = "LanguageSelectionButton",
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

        /// <summary>Lists of parts inside a prefab: a child object each, carrying the component.</summary>
        private static readonly Dictionary<string, string[]> PartLists = new Dictionary<string, string[]>
        {
            ["AccountOverlay._displays"] = new[] { "AccountWelcomeDisplay", "LoginDisplay", "RegisterDisplay" },
            ["PictureListPopup._images"] = new[] { "ProductImage", "ProductImage", "ProductImage", "ProductImage" },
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
            ["GradientImage"] = new[] { "UnityEngine.UI.Image" },
            ["ProductDetailSamplePlayer"] = new[] { "UnityEngine.AudioSource" },
            ["ViewController"] = new[] { "UnityEngine.Canvas", "UnityEngine.UI.CanvasScaler", "UnityEngine.UI.GraphicRaycaster" },
        };

        /// <summary>Tiles whose animator has a controller.</summary>
        private static readonly HashSet<string> Hovered = new HashSet<string> { "MarketingGridItem", "ProductLiquidGridItem" };

        /// <summary>Components that the code fetches from the object of a field ("Class.field").</summary>
        private static readonly Dictionary<string, string> FieldAlsoNeeds = new Dictionary<string, string>
        {
            ["CategoryFilterBar._scrollViewRect"] = "UnityEngine.UI.ScrollRect",
            ["AccountGenderDropdown._dropdownButton"] = "UnityEngine.Animator",
            ["StateDropdown.expandButton"] = "UnityEngine.Animator",
            ["FrameFooter._legalNoticeTextMesh"] = "TextMeshLinker",
            ["RegisterDisplay._newsletterBodyTextMesh"] = "TextMeshLinker",
            ["RegisterDisplay._termsOfServiceTextMesh"] = "TextMeshLinker",
            ["UserHubShopButton._cartCounter"] = "TMPro.TextMeshProUGUI",
            ["TrackingPopup._messageText"] = "TextMeshLinker",
            ["TrackingPopup._imprintText"] = "TextMeshLinker",
            ["ProductDetailShopFrame._openShopButton"] = "TipToiTextMesh",
            ["TutorialOverlay._completeButton"] = "TipToiTextMesh",
            ["ProductDetailOverlay._productVisualizationRect"] = "UnityEngine.UI.Image",
        };

        /// <summary>Parts that sit inside another part of the prefab ("Class.field" and the field of the part that holds it).</summary>
        private static readonly Dictionary<string, string> Inside = new Dictionary<string, string>
        {
            // the tab buttons and their labels sit in the container that is hidden on pens without audio
            ["InstalledProductsDisplay._productsTabButton"] = "_tabButtonsContainer",
            ["InstalledProductsDisplay._audiosTabButton"] = "_tabButtonsContainer",
            ["InstalledProductsDisplay._productsTabButtonTextMesh"] = "_productsTabButton",
            ["InstalledProductsDisplay._audiosTabButtonTextMesh"] = "_audiosTabButton",
            // the link text is the label of the button that opens the page
            ["AccountWidget._toOnlineAccountTextMesh"] = "_toOnlineAccountButton",
        };

        /// <summary>Values the code can't run without ("Class.field").</summary>
        private static readonly Dictionary<string, Func<Component, object>> Values = new Dictionary<string, Func<Component, object>>
        {
            ["ApiAccessor._clientIdTesting"] = _ => Setting("BACKEND_CLIENT_ID", "manager-client"),
            ["ApiAccessor._clientSecretTesting"] = _ => Setting("BACKEND_CLIENT_SECRET", "manager-secret"),
            ["ApiAccessor._clientIdProduction"] = _ => Setting("BACKEND_CLIENT_ID", "manager-client"),
            ["ApiAccessor._clientSecretProdution"] = _ => Setting("BACKEND_CLIENT_SECRET", "manager-secret"),
            ["NavigationBar._buttonKinds"] = _ => EnumList("NavigationBarButtonKind", "Download", "Catalog", "AudioBook", "Pen", "Help"),
            ["LocalizationManager.fileToImport"] = _ => LocalizationTable(),
            ["ViewController._viewSpaceKind"] = owner => EnumValue("ViewSpaceKind", owner.GetType().Name == "Background3DViewController" ? "ThreeDimensional" : "UserInterface"),
            ["ViewController._distanceToCamera"] = _ => 100f,
            ["LiquidGridMono._preferredColumnCount"] = _ => 4,
            ["LiquidGridMono._itemsMarginX"] = _ => 16f,
            ["LiquidGridMono._itemsMarginY"] = _ => 16f,
            ["LiquidGridMono._minItemSize"] = _ => 150f,
            ["LiquidGridMono._maxItemSize"] = _ => 260f,
            ["GridLayouterMono._preferredColumnCount"] = _ => 4,
            ["GridLayouterMono._itemsMarginX"] = _ => 16f,
            ["GridLayouterMono._itemsMarginY"] = _ => 16f,
            ["GridLayouterMono._minItemSize"] = _ => 150f,
            ["GridLayouterMono._maxItemSize"] = _ => 260f,
            ["MarketingGrid._preferredColumnCount"] = _ => 3,
            ["MarketingGrid._itemsMarginX"] = _ => 16f,
            ["MarketingGrid._itemsMarginY"] = _ => 16f,
            ["MarketingGrid._itemSizeMin"] = _ => 150f,
            ["MarketingGrid._itemSizeMax"] = _ => 300f,
            ["DownloadQueueRegion._itemWidth"] = _ => 64f,
            ["DownloadQueueRegion._itemMargin"] = _ => 8f,
            // the pending count's text sits in the part that is shown only while items are pending
            ["DownloadQueueRegion._pendingTransform"] = owner => owner.transform.Find("_pendingTextMesh").GetComponent<RectTransform>(),
            ["DropDownSearchbarRectMonobehaviour._standardItemHeight"] = _ => 40f,
            ["DropDownSearchbarRectMonobehaviour._maxSizeScale"] = _ => 1f,
            ["DropDownSearchbarRectMonobehaviour._visibleItemCount"] = _ => 6,
            ["AudioScreen._headerMaxWidth"] = _ => 900f,
            ["CatalogScreen._headerMaxWidth"] = _ => 900f,
            ["MarketingGridItem._textCharacterLimit"] = _ => 60,
            ["ProductLiquidGridItem._textCharacterLimit"] = _ => 60,
            ["InstalledProductGridLayouterItem._productNameCharacterLimit"] = _ => 60,
            ["DropdownSearchbar._dropdownIsAllowed"] = _ => true,
            // the search bar's move between the screen's home and its search results
            ["DownloadScreen._animationCurve"] = _ => AnimationCurve.Linear(0, 0, 1, 1),
            // the display's parts sit in its content: showing and hiding the content shows and hides them
            ["AccountDisplay._content"] = owner => owner.GetComponent<RectTransform>(),
            // one tutorial per TutorialKind: its pages' localisation keys (the slides are blank)
            ["TutorialOverlay._tutorials"] = owner => Tutorials(owner, ("Download", new[] { "tutorial_download_page_1", "tutorial_download_page_2", "tutorial_download_page_3" })),
            ["SortDropdown._defaultSorting"] = _ => EnumValue("ProductSortingKind", "Newest"),
            // a mask by position: both sortings
            ["SortDropdown._sortingsToDisplay"] = _ => Enum.ToObject(AppType("ProductSortingKind"), 3),
        };

        private static readonly Dictionary<string, GameObject> Built = new Dictionary<string, GameObject>();
        private static readonly Type[] AssetTypes =
        {
            typeof(Sprite), typeof(AnimationClip), typeof(RuntimeAnimatorController), typeof(TextAsset), typeof(Texture2D),
            typeof(Material), typeof(AudioClip), typeof(TMPro.TMP_FontAsset), typeof(UnityEngine.U2D.SpriteAtlas)
        };

        /// <summary>
        /// Read afresh at each call from an environment variable, an unset or empty one giving the
        /// fallback; a Unity prefab would instead hold the value saved in it.
        /// </summary>
        private static string Setting(string name, string fallback) =>
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)) ? fallback : Environment.GetEnvironmentVariable(name);

        public static Type AppType(string name) =>
            App.GetType(name.Contains('.') && !name.StartsWith("Bootup.") ? name : Ui + name, true);

        /// <summary>An engine component by its full name, else the app's.</summary>
        private static Type ComponentType(string name) => typeof(Object).Assembly.GetType(name) ?? AppType(name);

        private static object EnumValue(string type, string name) => Enum.Parse(AppType(type), name);

        private static object EnumList(string type, params string[] names)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(AppType(type)));
            foreach (var n in names) list.Add(EnumValue(type, n));
            return list;
        }

        /// <summary>TutorialOverlay's serialized tutorials (private structs): a kind and its pages, each a slide and a key.</summary>
        private static object Tutorials(Component owner, params (string kind, string[] keys)[] tutorials)
        {
            const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic;
            var tutorialType = owner.GetType().GetNestedType("Tutorial", BindingFlags.NonPublic);
            var pageType = owner.GetType().GetNestedType("TutorialPage", BindingFlags.NonPublic);
            var made = Array.CreateInstance(tutorialType, tutorials.Length);
            for (var t = 0; t < tutorials.Length; t++)
            {
                var pages = Array.CreateInstance(pageType, tutorials[t].keys.Length);
                for (var p = 0; p < pages.Length; p++)
                {
                    var page = Activator.CreateInstance(pageType);
                    pageType.GetField("_imageSprite", Fields).SetValue(page, BlankSprite());
                    pageType.GetField("_textlocalizationKey", Fields).SetValue(page, tutorials[t].keys[p]);
                    pages.SetValue(page, p);
                }
                var tutorial = Activator.CreateInstance(tutorialType);
                tutorialType.GetField("_kind", Fields).SetValue(tutorial, EnumValue("TutorialKind", tutorials[t].kind));
                tutorialType.GetField("_pages", Fields).SetValue(tutorial, pages);
                made.SetValue(tutorial, t);
            }
            return made;
        }

        private static TextAsset LocalizationTable()
        {
            // The table comes from a file on disk at each fill, LOCALIZATION_TABLE overriding the
            // path under the program's base directory, and File.ReadAllText throws if the file is
            // absent; in Unity the field would hold the TextAsset saved with the prefab.
            var path = Setting("LOCALIZATION_TABLE", Path.Combine(AppContext.BaseDirectory, "Localization", "Localization.tsv"));
            return new TextAsset(File.ReadAllText(path)) { name = "Localization" };
        }

        /// <summary>Forgets the prefabs built for an earlier scene.</summary>
        public static void Clear() => Built.Clear();

        /// <summary>An inactive GameObject carrying the component, its fields filled by the rule.</summary>
        public static GameObject Build(string componentType, string key = null)
        {
            if (key != null && Built.TryGetValue(key, out var cached)) return cached;
            var prefab = NewObject(componentType == null ? "Prefab" : componentType.Split('.').Last(), null);
            // Every prefab is built inactive, where a Unity prefab's root keeps the active state
            // it was saved with; while the object is inactive, Unity runs no Awake for the
            // components added to it below.
            prefab.SetActive(false);
            if (componentType != null && (componentType.EndsWith("Item") || componentType.EndsWith("Button") || componentType.EndsWith("Dot")))
            {
                // items and buttons have a size of their own; screens, overlays and regions fill their parent
                var rect = prefab.GetComponent<RectTransform>();
                rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
                // All such prefabs get the same centred 200 by 60 size, where a saved prefab keeps
                // the layout it was given.
                rect.sizeDelta = new Vector2(200, 60);
            }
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
                    if (go.GetComponent(extraType) != null) continue;
                    var added = go.AddComponent(extraType);
                    // a tile's animator runs its controller (a blank one): the tile shows its download button on hover
                    if (added is Animator animator && Hovered.Contains(t.Name))
                        animator.runtimeAnimatorController = (RuntimeAnimatorController)Asset(typeof(RuntimeAnimatorController), "controller");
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
            // Only fields declared by the app's own classes are filled, walking up until the first
            // base type from another assembly; fields of engine and library classes keep their
            // defaults apart from what FillEngineComponent sets, where Unity restores every
            // serialized field.
            for (var t = type; t != null && t.Assembly == App; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var key = t.Name + "." + field.Name;
                    // Readonly fields and non-public fields without [SerializeField] are skipped
                    // as Unity skips them, but a public field marked [NonSerialized] is still
                    // filled here, whereas Unity leaves it out.
                    if (field.IsInitOnly || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || (SetInCode(field) && !Values.ContainsKey(key))) continue;
                    var current = field.GetValue(component);
                    var value = ValueFor(component, field, key, current);
                    if (value != null) field.SetValue(component, value);
                }
                foreach (var place in Inside.Where(p => p.Key.StartsWith(t.Name + ".")))
                    PartOf(component, t, place.Key.Substring(t.Name.Length + 1)).SetParent(PartOf(component, t, place.Value), false);
            }
        }

        private static Transform PartOf(Component owner, Type type, string field)
        {
            var value = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
            return value is GameObject go ? go.transform : ((Component)value).transform;
        }

        /// <summary>A field marked not editable (e.g. [InjectedComponent(false)]) is set by the code, not the prefab, unless the table holds its value.</summary>
        private static bool SetInCode(FieldInfo field) =>
            field.GetCustomAttributesData().Any(a => a.AttributeType.Namespace == "SolbeVan.Fenvitia.Attributo"
                                                     && a.ConstructorArguments.Any(arg => arg.Value is bool b && !b));

        private static bool IsDefault(object value) =>
            value == null || (value is Object o && o == null) || (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())));

        private static object ValueFor(Component owner, FieldInfo field, string key, object current)
        {
            var ft = field.FieldType;
            if (Values.TryGetValue(key, out var make)) return make(owner);
            if (PrefabComponents.TryGetValue(key, out var prefabType)) return Build(prefabType, key);
            if (PrefabLists.TryGetValue(key, out var list))
            {
                var prefabs = list.Select((c, i) => Build(c, key + "[" + i + "]")).ToArray();
                return ft.IsArray ? (object)prefabs : prefabs.ToList();
            }
            if (PartLists.TryGetValue(key, out var parts))
            {
                var elementType = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                var made = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (var part in parts) made.Add(AddAndFill(NewObject(part, owner.transform), AppType(part)));
                if (!ft.IsArray) return made;
                var array = Array.CreateInstance(elementType, made.Count);
                made.CopyTo(array, 0);
                return array;
            }
            if (!IsDefault(current) && !(current is IList l && l.Count == 0 && ft.IsArray)) return null;
            if (ft == typeof(GameObject))
            {
                var item = ItemPrefabFor(owner, field.Name);
                if (item != null) return Build(item, key + "@" + item);
                // A prefab field that neither a table nor ItemPrefabFor names stays null here,
                // whereas Unity would give it whatever prefab was saved.
                if (field.Name.EndsWith("Prefab")) return null;
                var part = NewObject(field.Name, owner.transform);
                if (FieldAlsoNeeds.TryGetValue(key, out var needed))
                    AddAndFill(part, ComponentType(needed));
                return part;
            }
            // Fields typed as an abstract component get nothing here, though a saved Unity prefab
            // can point them at any concrete subclass.
            if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
            {
                // a Transform field names a part of the prefab: always a child of its own
                for (var t = owner.transform; t != null && !typeof(Transform).IsAssignableFrom(ft); t = t.parent)
                {
                    // Instead of the object saved with the prefab, a component field takes the
                    // nearest matching component on the owner or its parents, else a new child
                    // carrying one; a Transform field skips the search and always gets a new
                    // child.
                    var found = t.gameObject.GetComponent(ft);
                    if (found != null) return found;
                }
                var child = NewObject(field.Name, owner.transform);
                var made = typeof(Transform).IsAssignableFrom(ft) ? child.transform : AddAndFill(child, ft);
                if (FieldAlsoNeeds.TryGetValue(key, out var extra))
                    AddAndFill(child, ComponentType(extra));
                return made;
            }
            if (AssetTypes.Any(a => a.IsAssignableFrom(ft))) return Asset(ft, field.Name);
            if (ft.IsArray && AssetTypes.Contains(ft.GetElementType()))
            {
                // An asset array always gets eight blank entries here, named by field and index
                // (for a field f, f0 to f7), where Unity restores the saved length and assets.
                var array = Array.CreateInstance(ft.GetElementType(), 8);
                for (var i = 0; i < array.Length; i++) array.SetValue(Asset(ft.GetElementType(), field.Name + i), i);
                return array;
            }
            // serialized data is never null: empty lists, arrays and strings, data objects with their defaults
            if (current != null) return null;
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.GetCustomAttribute<SerializableAttribute>() != null && !ft.IsAbstract)
                return ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(ft, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ft);
            return null;
        }

        /// <summary>Dropdowns whose item prefab the generic holders carry.</summary>
        private static readonly (string owner, string item)[] DropdownItems =
        {
            ("DropdownSearchbar", "DropdownSearchbarItem"), ("StateDropdown", "DropdownSelectableRectItem"),
            ("AccountGenderDropdown", "DropdownAccountGenderRectItem"), ("LanguageSwitcher", "DropDownLanguageRectItem")
        };

        /// <summary>The item prefab of a generic holder, settled by the widget that holds it.</summary>
        private static string ItemPrefabFor(Component owner, string field)
        {
            var ancestors = new List<Component>();
            for (var t = owner.transform; t != null; t = t.parent) ancestors.AddRange(t.GetComponents<Component>());
            bool Has(string type) => ancestors.Any(c => AppType(type).IsInstanceOfType(c));
            if (field == "_itemPrefab")
            {
                if (owner.GetType().Name != "LiquidGridMono") return "InstalledProductGridLayouterItem";
                return Has("HelpScreen") ? "HelpLiquidGridItem" : "ProductLiquidGridItem";
            }
            if (field == "_dropdownRectItemPrefab")
                return DropdownItems.Where(d => Has(d.owner)).Select(d => d.item).FirstOrDefault();
            return null;
        }

        /// <summary>A blank placeholder for art and other assets.</summary>
        private static object Asset(Type type, string name)
        {
            Object asset;
            if (type == typeof(Sprite)) asset = BlankSprite();
            else if (type == typeof(Texture2D)) asset = new Texture2D(4, 4);
            else if (type == typeof(TextAsset)) asset = new TextAsset("");
            else if (type == typeof(AnimationClip))
            {
                // the code times overlays by a clip's first event and reports an animation's end (e.g. a download
                // queue item's) only after a positive length: a blank clip is one frame long
                var clip = new AnimationClip();
                clip.AddEvent(new AnimationEvent { time = 0 });
                clip.SetCurve("", typeof(Transform), "blank", AnimationCurve.Linear(0, 0, 1 / clip.frameRate, 0));
                asset = clip;
            }
            else if (type == typeof(UnityEngine.U2D.SpriteAtlas))
            {
                var atlas = new UnityEngine.U2D.SpriteAtlas();
                atlas.SetSprites(new[] { BlankSprite() });
                asset = atlas;
            }
            else asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        private static Sprite BlankSprite() => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100);

        /// <summary>The engine's own components get the child objects that the app reads from them.</summary>
        private static void FillEngineComponent(Component component)
        {
            // A TMP_InputField is also a Selectable, but only this first branch runs for it, so
            // its image is not filled; each engine component gets at most one of these fixes.
            if (component is TMPro.TMP_InputField input)
            {
                if (input.placeholder == null) input.placeholder = NewObject("Placeholder", input.transform).AddComponent<TMPro.TextMeshProUGUI>();
                if (input.textComponent == null) input.textComponent = NewObject("Text", input.transform).AddComponent<TMPro.TextMeshProUGUI>();
            }
            else if (component is UnityEngine.UI.Selectable selectable && selectable.image == null)
            {
                // a button's look: its image on the same object
                selectable.image = selectable.GetComponent<UnityEngine.UI.Image>() ?? selectable.gameObject.AddComponent<UnityEngine.UI.Image>();
            }
            else if (component is Animation animation && animation.clip == null)
            {
                // a legacy animation plays its clip: a blank one
                animation.clip = (AnimationClip)Asset(typeof(AnimationClip), "clip");
            }
            else if (component is UnityEngine.UI.ScrollRect scroll && scroll.content == null)
            {
                scroll.content = NewObject("Content", scroll.transform).GetComponent<RectTransform>();
            }
        }
    }
}
