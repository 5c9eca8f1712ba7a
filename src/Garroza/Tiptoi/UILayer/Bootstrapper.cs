/*
 * Starts the application from a scene object. It initializes logging, instantiates the app
 * controller prefab as a root object named AppController and registers it as the singleton. It
 * then drives the controller's initialization object through child creation, Wake and Init, and
 * reports completion.
 */
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
 {
     public class Bootstrapper : MonoBehaviour
     {
         [InjectedAsset(true), SerializeField] GameObject _appControllerPrefab;

         void Awake()
         {
#pragma warning disable
             LogHelper.Initialize();
     
             var appController = GameObjectUtils.InstantiateFromPrefabAndGetComponent<AppController>(
                 _appControllerPrefab,
                 null,
                 false,
                 "AppController"
             );
             appController.DeclareAsSingleton();
     
             appController.EnterInitialization(
                 out AppControllerInitialization appControllerInitialization
             );
             appControllerInitialization.AppController = appController;
             appControllerInitialization.InstantiateChildren();

             appControllerInitialization.Wake();
             appControllerInitialization.Init();
     
             appController.OnInitializationComplete(appControllerInitialization);
     
             // The bootstrapper is needed only for this one pass, so its own game object is
             // removed once initialization has been handed off.
             Destroy(gameObject);
         }
     }
 }
