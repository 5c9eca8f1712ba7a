/*
 * Immutable payload for the tutorial overlay, set once in the constructor. It carries which
 * tutorial to show and whether a completion button appears, which defaults to false.
 */
namespace Garroza.Tiptoi.UILayer
{
    using Garroza.Tiptoi.Common;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using SolbeVan.Fenvitia.Attributo;
    using SolbeVan.Fenvitia.Utilito.ExtensionMethods;

    //--------------------------------------------------------------------------
    public class TutorialOverlayData : ContentOverlayData
    {
        private TutorialKind _tutorialKind;
        private bool _showCompletionButton;

        public TutorialOverlayData(TutorialKind tutorialKind, bool showCompletionButton = false)
        {
            _tutorialKind = tutorialKind;
            _showCompletionButton = showCompletionButton;
        }

        public TutorialKind TutorialKind { get { return _tutorialKind; } }
        public bool ShowCompletionButton { get { return _showCompletionButton; } }
    }
}
