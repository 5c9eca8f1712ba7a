/*
 * Declares shared enumerations for view space, product category, product location, sorting, search
 * filter, pen generation, navigation-bar buttons, window messages and pen startup phases.
 */
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
    public enum ViewSpaceKind {
        None,
        ThreeDimensional,
        UserInterface
    }

    public enum ProductCategoryKind {
        None,
        Book,
        Game,
        Puzzle,
        Gameworld,
        Token,
        AdventCalendar,
        Globe,
        Create,
        Starterset,
        Sticker
    }

    public enum ProductLocation {
        /// <summary>
        /// Numbering starts at 1, so a default-initialized ProductLocation holds 0, which matches
        /// no named member.
        /// </summary>
        Remote = 1,
        Local = 2,
        Pen = 3
    }

    [System.Flags]
    public enum ProductSortingKind {
        Newest,
        Alphabetical
    }

    public enum OldPenGeneration {
        GEN1,
        GEN2,
        GEN3
    }

    public enum ProductSearchFilter {
        /// <summary>
        /// Explicit values fix the numbers at 0, 1 and 2 regardless of member order.
        /// </summary>
        All = 0,
        Product = 1,
        Audio = 2
    }

    public enum NavigationBarButtonKind {
        None,
        Download,
        Catalog,
        AudioBook,
        Pen,
        Help,
    }
    
    public enum WindowsWindowMessage {
        Unknown,
        WantsToKnowMinMaxInfo,
        WantsToSetWindowCursor,
        CloseButtonPressed,
        MouseMoved,
    }

    public enum PenStartupPhaseKind {
        CheckLanguage,
        CheckFirmware,
        InstallLocalProducts,
        ShowWifiPrompt,
    }
}
