using System;
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// Where the install fly-in animation of a product or licence starts.
    /// </summary>
    public interface IProductAnimatorSource {
        RectTransform GetProductAnimatorSource(Product product);
        RectTransform GetLicenseAnimatorSource(AudioContentLicense license);
    }

    public interface IProductAnimatorDestination {
        RectTransform ProductAnimatorDestination { get; }
    }

    /// <summary>
    /// Receives scroll-wheel events that no scroll view under the pointer took.
    /// </summary>
    public interface IFallbackScrollable {
        Type ScrollingUIType { get; }
        void OnFallbackScroll(PointerEventData data);
    }

    public interface IShadowFrameable {
        bool ShadowFrameEnabled { get; }
        Image ShadowTargetImage { get; }
        int ShadowSiblingIndex { get; }
    }

    public interface INavigationBarBackground {
        void AdjustRolloutToActiveButton(float buttonAnchoredPosY);
    }

    /// <summary>
    /// Set-only: the switcher keeps the handler and calls it, nobody reads it back.
    /// </summary>
    public interface ILanguageSwitcher {
        OnLanguageSwitchRequest OnLanguageSwitchRequest { set; }
    }

    public interface IDropdownSearchbarEventHandler {
        void OnSearchbarTextChanged(string inputText);
        void OnFullSearch(string inputText);
        void OnClearSearchbar();
        void OnProductSelected(string productId);
    }

    public interface ISearchEngineAccess {
        List<string> GetDropdownSearchSuggestions(string text, ProductSearchFilter filter);
        DetailedSearchResult GetDetailedSearchResult(string text, ContentScreenKind kind);
    }

    /// <summary>
    /// A view that shows a downloadable image once it is loaded.
    /// </summary>
    public interface IDownloadableImageView {
        void OnImageReady(Sprite sprite);
    }
}
