/*
 * Keeps the 3D background in place. On wake it sets its 3D container's depth to the configured
 * camera distance. It also pins the sound-waves transform near the screen's bottom-left corner,
 * moving it again on every window resize. HighDpiSupport sizes the sound waves through SetScale.
 */
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class Background3DViewController : ViewController
    {
        [InjectedComponent(true)] [SerializeField] private Transform _tiptoiSoundWavesTransform;
        const float SOUNDWAVES_WORLD_OFFSET_X = 2.133F;

        public override void Wake()
        {
            // The subscription handles later resizes and the direct call handles the current
            // window size, so the waves are placed before the first resize happens.
            UserInterfaceController.OnWindowResized += AdjustSoundWavesToBottomLeftScreen;
            AdjustSoundWavesToBottomLeftScreen();
            base.Wake();
        }

        #region View

        public override void LayoutWithinHierarchy()
        {
            if(_3DContainer != null)
            {
               _3DContainer.localPosition =  _3DContainer.localPosition.CloneAndSetZ(_distanceToCamera);
            }
            else
            {
                Debug.LogError("LayoutWithinHierarchy, 3D container is null.");
            }
        }

        private void AdjustSoundWavesToBottomLeftScreen()
        {
            // In Unity screen coordinates (0,0) is the bottom-left pixel, so the ray starts at
            // that corner on the camera's near plane.
            var originRay = _camera.ScreenPointToRay(new Vector3(0, 0, 0));
            var origin = originRay.origin;
               
            // Only x and y follow the corner, shifted right by the fixed offset; z stays at the
            // transform's current depth.
            _tiptoiSoundWavesTransform.position = new Vector3(
                origin.x + SOUNDWAVES_WORLD_OFFSET_X, 
                origin.y, 
                _tiptoiSoundWavesTransform.position.z);
        }

        public void SetScale(float scale) {
            // The incoming value is multiplied by 20. For example, a DPI scale of 2 gives
            // localScale (40, 40, 1), and the z scale always stays 1.
            scale *= 20.0f;
            _tiptoiSoundWavesTransform.localScale = new Vector3(scale, scale, 1);
        }

        #endregion
    }
}
