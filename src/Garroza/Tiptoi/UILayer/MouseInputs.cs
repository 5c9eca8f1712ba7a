/*
 * Routes mouse scroll events to fallback scroll handlers, split into those belonging to full
 * screens and those belonging to overlays. One ScrollInputs is created lazily and shared through
 * MouseInputs.Scrolling. Handlers subscribe and unsubscribe themselves, and OnScroll forwards each
 * event to one group depending on what MainUI currently shows.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
    public static class MouseInputs
    {
        static ScrollInputs _scrollInputs;

        public static ScrollInputs Scrolling
        {
            get
            {
                if (_scrollInputs == null)
                {
                    _scrollInputs = new ScrollInputs();
                }

                return _scrollInputs;
            }
        }
    }

    public class ScrollInputs
    {
        public ScrollInputs()
        {
            ScreenScrollables = new List<IFallbackScrollable>();
            OverlayScrollables = new List<IFallbackScrollable>();
        }

        public void SubscribeToFallbackScrolls(IFallbackScrollable scrollable)
        {
            var scrollables = GetListFor(scrollable);
            if (scrollables != null)
            {
                AddDistinct(scrollable, scrollables);
            }
        }

        public void UnsubscribeFromFallbackScrolls(IFallbackScrollable scrollable)
        {
            var scrollables = GetListFor(scrollable);
            if (scrollables != null)
            {
                RemoveDistinct(scrollable, scrollables);
            }
        }

        /// <summary>
        /// Chooses the list by the handler's declared UI type; any type other than ContentScreen or
        /// ContentOverlay gets null, so subscribing and unsubscribing silently ignore it.
        /// </summary>
        List<IFallbackScrollable> GetListFor(IFallbackScrollable scrollable)
        {
            if (scrollable.ScrollingUIType.Equals(typeof(ContentScreen)))
            {
                return ScreenScrollables;
            }
            if(scrollable.ScrollingUIType.Equals(typeof(ContentOverlay)))
            {
                return OverlayScrollables;
            }
            
            return null;
        }

        /// <summary>
        /// Adding the same handler twice has no effect, so a handler receives each scroll at most
        /// once.
        /// </summary>
        void AddDistinct(IFallbackScrollable scrollable, List<IFallbackScrollable> scrollables)
        {
            if (!scrollables.Contains(scrollable))
            {
                scrollables.Add(scrollable);
            }
        }

        void RemoveDistinct(IFallbackScrollable scrollable, List<IFallbackScrollable> scrollables)
        {
            if (scrollables.Contains(scrollable))
            {
                scrollables.Remove(scrollable);
            }
        }

        /// <summary>
        /// An open popup stops the scroll entirely, and a shown overlay takes it in place of the
        /// screens. Screen handlers receive it only when neither is shown, and handlers run in
        /// subscription order.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {
            if (MainUI.Instance.PopupIsShown())
            {
                return;
            }
            if (MainUI.Instance.OverlayIsShown)
            {
                OverlayScrollables.ForEach(o => o.OnFallbackScroll(eventData));
                return;
            }
            
            ScreenScrollables.ForEach(s => s.OnFallbackScroll(eventData));
        }

        List<IFallbackScrollable> ScreenScrollables { get; set; }
        
        List<IFallbackScrollable> OverlayScrollables { get; set; }
    }
}
