/*
 * The base for the view controllers. It holds the camera, the container that children are placed
 * under, the distance from the camera, and either a UI canvas or a 3D container. By default Wake
 * only calls the subclass's LayoutWithinHierarchy.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public abstract class ViewController : MonoBehaviour
    {
        /// <summary>
        /// The inspector limits this distance to between 1 and 100; subclasses use it as canvas
        /// plane distance or container depth.
        /// </summary>
        [InlineRanged(1.0f, 100.0f, true)] [SerializeField] protected float      _distanceToCamera;

        [InjectedComponent(true)] [SerializeField] protected Camera    _camera;
        [InjectedComponent(true)] [SerializeField] protected Transform _viewElementsContainer;

        [HideInInspector] [SerializeField] public ViewSpaceKind _viewSpaceKind;
        [HideInInspector] [SerializeField] protected Canvas _UICanvas;
        [HideInInspector] [SerializeField] public Transform _3DContainer;

        public abstract void LayoutWithinHierarchy();

        public virtual void Wake()
        {
            LayoutWithinHierarchy();
        }

        /// <summary>
        /// Only the canvas reference is cleared; _3DContainer and _viewSpaceKind keep their values.
        /// </summary>
        public void EditorSetViewSpaceContainerToNull()
        {
            _UICanvas = null;
        }

        public ViewSpaceKind viewSpaceKind
        {
            get
            {
                return _viewSpaceKind;
            }
        }

        public Camera Camera
        {
            get
            {
                return _camera;
            }
        }

        public Canvas Canvas
        {
            get
            { 
               return _UICanvas; 
            } 
        }   
    }
}
