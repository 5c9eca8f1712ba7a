/*
 * Drives the boot screen shown while the app loads: a content container switched by Show and Hide,
 * a logo chosen by preferred language, and a progress image whose material receives the progress
 * value.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

 namespace Garroza.Tiptoi.UILayer
 {
     public class BootupCover : UIElement
     {
         [InjectedComponent(true), SerializeField] RectTransform _contentContainer;
         [InjectedComponent(true), SerializeField] RectTransform _popupContainer;
         [InjectedComponent(true), SerializeField] RawImage _loadingProgressImage;

         [Space, InjectedComponent(true), SerializeField] Image _logoImage;
         [InjectedAsset(true), SerializeField] Sprite[] _logoSpritesByLanguageKind;

         public void Wake()
         {
             // Copies the material so that setting _Progress changes only this image and not the
             // shared material asset.
             _loadingProgressImage.material = new Material(_loadingProgressImage.material);
             UpdateProgress(0);
             _contentContainer.gameObject.SetActive(false);
         }
         
         public void Localize()
         {
             // The cast indexes the array by LanguageKind's numeric value, so the sprites must be
             // ordered to match the enum.
             _logoImage.sprite = _logoSpritesByLanguageKind[(int)LocalizationManager.Instance.PreferredLanguage];
         }
         
         public void Show()
         {
             if (!IsShown)
             {
                 _contentContainer.gameObject.SetActive(true);
             }
         }
         
         public void Hide()
         {
             if (IsShown)
             {
                 _contentContainer.gameObject.SetActive(false);
             }
         }

         /// <summary>
         /// activeSelf reports the container's own flag, so this can read true while a parent
         /// object is inactive.
         /// </summary>
         public bool IsShown => _contentContainer.gameObject.activeSelf;

         public void UpdateProgress(float progress)
         {
             _loadingProgressImage.material.SetFloat("_Progress", progress);
         }
     }
 }
