/*
 * Lists popup layouts and Wi-Fi prompt overlay styles, plus parameterless button callbacks and
 * toggle callbacks that receive the new toggle value.
 */
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
    public enum PopupKind {
        Default,
        OneButton,
        OneButtonToggle,
        TwoButton,
        ThreeButton,
        PictureList,
        PictureListToggle,
        Progress,
        Busy,
        PCDownload,
        ConnectPen,
        TwoButtonInputField,
        Tracking
    }

    public enum WifiPenPromptOverlayStyle {
        Default,
        Tutorial,
    }

    public delegate void OnPopupButton();

    public delegate void OnPopupToggled(bool toggleValue);
}
