/*
 * Pages through one of several configured tutorials, each a list of slide sprites with localized
 * text. Wake indexes the tutorials by kind, wires the buttons and gives ShowTutorialPage to the
 * paginator so dot clicks jump to a page. UpdateDisplay picks the tutorial named by the overlay
 * data, collects its non-skipped pages and shows the first; all navigation then goes through
 * ShowTutorialPage. The close and complete buttons both report this overlay's kind to the callback
 * from Wake.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class TutorialOverlay : ContentOverlay
    {
        [InjectedComponent]
        [SerializeField] private ForwardingButton _nextButton;
        [InjectedComponent]
        [SerializeField] private ForwardingButton _previousButton;
        [InjectedComponent]
        [SerializeField] private ForwardingButton _completeButton;
        [InjectedComponent]
        [SerializeField] private Image _image;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _textMesh;
        [InjectedAsset]
        [SerializeField] private SpriteAtlas _tutorialSlidesAtlas;
        [InjectedComponent]
        [SpaceAttribute]
        [SerializeField] private TutorialOverlayPaginator _paginator;
        
        [Inline]
        [SerializeField] private Tutorial[] _tutorials;
        private Tutorial                                      _currentTutorial;
        private int                                           _currentPageIndex;
        /// <summary>
        /// Built once in Wake; each configured Tutorial must have a distinct kind, since
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        private Dictionary<TutorialKind, Tutorial>            _tutorialsByKind;
        /// <summary>
        /// Pages actually shown, after skipping; _currentPageIndex and the paginator index into
        /// this list, not into Tutorial.Pages.
        /// </summary>
        private List<TutorialPage>                            _currentPages;
        private Action<ContentOverlayKind>                    _onClose;

        public void Wake(Action<ContentOverlayKind> onClose)
        {
            base.Wake();
            _onClose = onClose;
            
            _tutorialsByKind = new Dictionary<TutorialKind, Tutorial>();
            foreach (var tutorial in _tutorials)
            {
                _tutorialsByKind.Add(tutorial.Kind, tutorial);
            }
            _currentPages    = new List<TutorialPage>();
            
            _nextButton.PointerClickCallback     = OnNextButtonClick;
            _previousButton.PointerClickCallback = OnPreviousButtonClick;
            _completeButton.PointerClickCallback = OnCompleteButtonClick;
            
            _paginator.Wake(ShowTutorialPage);
            
            // Sets the mip map bias of every slide texture in the atlas to -0.5, writing only when
            // the value differs.
            var sprites = new Sprite[_tutorialSlidesAtlas.spriteCount];
            _tutorialSlidesAtlas.GetSprites(sprites);

            foreach (var sprite in sprites)
            {
                if (sprite.texture.mipMapBias != -0.5f)
                {
                    sprite.texture.mipMapBias = -0.5f;
                }
            }
        }

        public override void Localize()
        {
            _completeButton.gameObject.GetComponentInChildren<TipToiTextMesh>().Text = Localizer.Get("help_call_to_action_button");
        }

        public override void UpdateDisplay()
        {
            // Throws KeyNotFoundException if the data names a kind with no configured tutorial.
            _currentTutorial = _tutorialsByKind[Data.TutorialKind];
            
            _currentPages.Clear();
            for (int i = 0; i < _currentTutorial.Pages.Length; i++)
            {
                // The skip test uses the index in the full page array. Example: a Download
                // tutorial with four pages and a pen present yields pages 0, 2 and 3, so the
                // paginator gets three dots.
                if (!WillPageBeSkipped(_currentTutorial.Kind, i))
                {
                    _currentPages.Add(_currentTutorial.Pages[i]);
                }
            }

            // The paginator rebuilds its dots before ShowTutorialPage marks one, since
            // CurrentPageIndex indexes the new dot list.
            _paginator.PageCount = _currentPages.Count;
            ShowTutorialPage(0);
        }

        private void OnNextButtonClick(PointerEventData data)
        {
            ShowTutorialPage(_currentPageIndex + 1);
        }

        private void OnPreviousButtonClick(PointerEventData data)
        {
            ShowTutorialPage(_currentPageIndex - 1);
        }

        private void ShowTutorialPage(int pageIndex)
        {
            // Next and previous are hidden at the ends, so their plus or minus one requests stay
            // within 0 to Count - 1 while the buttons are shown.
            _currentPageIndex = MathematicsUtils.FitIntoRange(pageIndex, 0, _currentPages.Count - 1);
            _paginator.CurrentPageIndex = _currentPageIndex;
            
            _textMesh.Text = LocalizationManager.Instance.Get(_currentPages[_currentPageIndex].TextlocalizationKey);
            _image.sprite  = _currentPages[_currentPageIndex].ImageSprite;
            
            _nextButton.gameObject.SetActive    (_currentPageIndex < _currentPages.Count - 1);
            _previousButton.gameObject.SetActive(_currentPageIndex > 0);
            // Complete shows only on the last page and only if the data asks; with one page
            // neither next nor previous shows.
            _completeButton.gameObject.SetActive(_currentPageIndex == _currentPages.Count - 1 && Data.ShowCompletionButton);
        }

        private bool WillPageBeSkipped(TutorialKind currentTutorialKind, int pageIndex)
        {
            // Only page 1 of the Download tutorial is ever skipped, and only while a current pen
            // is present.
            return currentTutorialKind == TutorialKind.Download && pageIndex == 1 && TiptoiServices.CurrentPen.IsPresent;
        }

        private void OnCompleteButtonClick(PointerEventData data)
        {
            OnCloseButtonClick();
        }
        
        protected override void OnCloseButtonClick()
        {
            _onClose.Invoke(OverlayKind);
        }

        private TutorialOverlayData Data => (TutorialOverlayData)data;

        public override ContentOverlayKind OverlayKind => ContentOverlayKind.Tutorial;

        [Serializable]
        private struct Tutorial
        {
            [Inline]
            [SerializeField] private TutorialKind    _kind;
            [Inline]
            [SerializeField] private TutorialPage[]  _pages;

            public TutorialKind    Kind  => _kind;
            public TutorialPage[]  Pages => _pages;
        }

        [Serializable]
        private struct TutorialPage
        {
            [InjectedAsset]
            [SerializeField] private Sprite           _imageSprite;
            [Inline]
            [SerializeField] private string           _textlocalizationKey;

            public Sprite ImageSprite           => _imageSprite;
            public string TextlocalizationKey   => _textlocalizationKey;
        }
    }
}
