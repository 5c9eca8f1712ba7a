/*
 * Declares callback types for selection-state changes and toggle-button clicks.
 */
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
    public delegate void SelectionStateCallback(int state, bool instant);

    public delegate void OnToggleButtonClick(ToggleButton toggleButton);

}
