/*
 * Base for full content screens: subclasses name their kind and may override the empty hooks for
 * child setup, localization and transitions. Show and Hide set the serialized isShown flag and the
 * inherited Active property together, and Wake caches the object's CanvasGroup.
 */
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public abstract class ContentScreen : UIElement
    {
        [Inline(false)]
        [SerializeField] protected bool                  isShown;

        public Optional<ContentScreenData>               Data;

        private CanvasGroup _canvasGroup;
        
        public bool IsShown => isShown;
        public CanvasGroup CanvasGroup => _canvasGroup;

        public abstract ContentScreenKind ScreenKind { get; }

        public virtual void Wake()
        {
            // CanvasGroup returns null until Wake has run.
            _canvasGroup = gameObject.GetComponent<CanvasGroup>();
        }

        public virtual void InstantiateChildren()
        {
        }

        public virtual void Localize()
        {
        }

        public virtual void Show()
        {
            // Both are written together so IsShown keeps matching Active.
            isShown = true;
            Active  = true;
        }

        public virtual void Hide()
        {
            isShown = false;
            Active  = false;
        }

        public virtual void OnTransitingInComplete()
        {
        }

        public virtual void OnTransitingOutComplete()
        {
        }

        public virtual void OnCoveringOverlayHidden()
        {
        }
    }
}
