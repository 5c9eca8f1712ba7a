/*
 * Owns the frame background control of the background UI layer. InstantiateChildren creates that
 * control from a prefab under the view container and builds its children. Wake first lays out the
 * canvas and then wakes the control. Because WakeChildren uses the instance, InstantiateChildren
 * must run before Wake.
 */
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class BackgroundUIViewController : ViewController
    {
        [InjectedAsset(true)] [SerializeField] private GameObject _frameBackgroundPrefab;

        private ControlFrameBackground _frameBackground;

        #region InstantiateChildren

        public void InstantiateChildren()
        {
            // The frame background is created under _viewElementsContainer with the name
            // ControlFrameBackground, and its own children are built right away.
            _frameBackground = GameObjectUtils.InstantiateFromPrefabAndGetComponent<ControlFrameBackground>(_frameBackgroundPrefab, _viewElementsContainer, false, "ControlFrameBackground");
            _frameBackground.InstantiateChildren();
        }
        #endregion

        #region Wake

        public override void Wake()
        {
            // base.Wake calls LayoutWithinHierarchy, so the canvas plane distance is set before
            // the child wakes.
            base.Wake();
            WakeChildren();
        }

        private void WakeChildren()
        {
            _frameBackground.Wake();
        }

        #endregion

        #region View

        public override void LayoutWithinHierarchy()
        {
            if(_UICanvas != null)
            {
                // planeDistance is how far in front of the camera a Screen Space - Camera canvas
                // is drawn.
                _UICanvas.planeDistance = _distanceToCamera;
            }
            else
            {
                Debug.LogError("LayoutWithinHierarchy, canvas is null.");
            }
        }

        #endregion

        /// <summary>
        /// This is null until InstantiateChildren has run. UserInterfaceController reads
        /// navigationBarBackground from it before waking the main UI.
        /// </summary>
        public ControlFrameBackground frameBackground
        {
            get
            {
                return _frameBackground;
            }
        }
    }
}
