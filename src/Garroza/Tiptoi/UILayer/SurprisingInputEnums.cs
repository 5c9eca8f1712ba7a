/*
 * Declares UI input callbacks for button clicks with or without a string id, sprite readiness,
 * input-field focus and text changes, animation completion and navigation-bar clicks.
 */
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
    public delegate void OnStringButtonClick(string id);

    public delegate void OnButtonClick();

    public delegate void OnSpriteReady(Sprite sprite);

    public delegate void OnInputFieldSelected();

    public delegate void OnInputFieldDeselected();

    public delegate void OnInputFieldTextChanged(string inputText);

    public delegate void OnDownloadAnimationCompleted(bool wigglePen);

    public delegate void OnAnimationCompleted();

    public delegate void OnNavigationButtonClick(NavigationBarButtonKind kind);
}
