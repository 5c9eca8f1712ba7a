/*
 * Creates, fits and destroys one shadow frame for a frameable image, driven by two notifications:
 * a sprite change re-fits the frame, and an enabled change creates or destroys it. The frame is
 * spawned from a prefab as a child of this object at the sibling index the frameable asks for. The
 * frameable passed most recently is kept and used for that index.
 */
using UnityEngine;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;

namespace Garroza.Tiptoi.UILayer
{
    public class ShadowFrameHandler : MonoBehaviour
    {
        private IShadowFrameable Frameable { get; set; }
        private bool HasShadowFrame { get { return Frame != null; } }
        private ShadowFrame Frame { get; set; }

        [InjectedAsset]
        [SerializeField]
        private GameObject shadowFramePrefab;

        public void OnSpriteChanged(IShadowFrameable frameable)
        {
            Frameable = frameable;

            // Does nothing while the frame is disabled.
            if (!Frameable.ShadowFrameEnabled)
            {
                return;
            }

            if (!HasShadowFrame)
            {
                CreateShadowFrame();
            }

            Frame.Encompass(Frameable.ShadowTargetImage);
        }

        public void OnEnabledChanged(IShadowFrameable frameable)
        {
            Frameable = frameable;

            // Only transitions act: enabling with no frame creates and fits one, disabling with a
            // frame destroys it, and any other combination does nothing.
            if (Frameable.ShadowFrameEnabled && !HasShadowFrame)
            {
                CreateShadowFrame();
                Frame.Encompass(Frameable.ShadowTargetImage);
                
            }
            else if (!Frameable.ShadowFrameEnabled && HasShadowFrame)
            {
                DestroyShadowFrame();
            }
        }

        private void CreateShadowFrame()
        {
            Frame = GameObjectUtils.InstantiateFromPrefabAndGetComponent<ShadowFrame>(shadowFramePrefab, transform, false, "ShadowFrame");
            Frame.transform.SetSiblingIndex(Frameable.ShadowSiblingIndex);
        }

        private void DestroyShadowFrame()
        {
            UnityEngine.Object.Destroy(Frame.gameObject);
            // Cleared at once so HasShadowFrame reports false immediately, even though Unity
            // destroys the object later, and a later enable creates a fresh frame.
            Frame = null;
        }
    }
}
