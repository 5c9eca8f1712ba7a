/*
 * Startup phase that offers to install exclusive local products that are not yet complete on the
 * pen. OnPhaseBegin takes the catalog's exclusive local products and keeps those with at least one
 * game file missing from the current pen. It drops Create-category products when the pen cannot
 * record, and completes at once if nothing remains. Otherwise it installs directly when auto
 * install is on, or shows a popup with one thumbnail per product and an auto-install toggle.
 * Installing hands the list to the delegate from Wake and completes without waiting for a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolbeVan.Fenvitia.Attributo;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.UILayer.ExtensionMethods;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{

   public class PenInstallLocalProductsPhase : PenStartupPhase
   {
      /// <summary>
      /// Set by Wake; receives the filtered list when the user accepts or auto install is on.
      /// </summary>
      private Action<List<Product>> _updateProducts;
      /// <summary>
      /// Recomputed on each phase begin and shared by the popup, the install and the empty check.
      /// </summary>
      private List<Product> _exclusiveLocalProducts;


      #region Management and Execution
      
      public void Wake(Action onCompleteCallback, Action<List<Product>> updateProducts)
      {
         Wake(onCompleteCallback);
         this._updateProducts = updateProducts;
      }
      
      protected override void OnPhaseBegin()
      {
         base.OnPhaseBegin();
         
         var accessor = CatalogManager.Instance.Accessor;
         
         List<Product> exclusiveLocalProducts = accessor.GetExclusiveLocalProducts();
         // Worked case: of 3 products, one has every game file on the pen, so 2 remain. If one of
         // those is Create and the pen cannot record, 1 remains.
         _exclusiveLocalProducts = RemoveProductsWithGmeOnPen(exclusiveLocalProducts);
         _exclusiveLocalProducts = RemoveCreateProductsIfNoCreatePen(_exclusiveLocalProducts);
         
         if (HasNoExclusiveLocalProducts())
         {
            IsComplete = true;
            return;
         }

         if (PersistenceManager.Instance.AutoInstallLocalProducts)
         {
            InstallLocalProducts();
         }
         else
         {
            ShowInstallPopup();
         }
      }

      private void ShowInstallPopup()
      {
         // The busy popup is hidden so the question popup replaces it.
         MainUI.Instance.HidePopup(PopupKind.Busy);

         var pictures = new List<Picture>();
         var texts = LocalizationManager.Instance;

         AddProductPictures(_exclusiveLocalProducts, ref pictures);

         var popupData = new PictureListTogglePopupData(
            texts.Get("popup_pen_install_local_products_head"),
            texts.Get("popup_pen_install_local_products_message"),
            new PopupButtonData(texts.Get("popup_pen_install_local_products_button_yes"), OnPopupAcceptInput),
            new PopupButtonData(texts.Get("popup_pen_install_local_products_button_no"), OnPopupDeclineInput),
            pictures,
            new PopupToggleButtonData(texts.Get("popup_pen_install_local_products_toggle_auto_install"), 
               obj =>
               {
                  // Flips the stored preference on each press instead of reading obj, so two
                  // presses restore the old value. The change only affects later runs, because
                  // this run's branch is already chosen.
                  PersistenceManager.Instance.AutoInstallLocalProducts = !PersistenceManager.Instance.AutoInstallLocalProducts;
               })
         );
         
         MainUI.Instance.ShowPopup(popupData);
      }

      private void OnPopupAcceptInput()
      {
         InstallLocalProducts();
      }
      
      private void OnPopupDeclineInput()
      {
         IsComplete = true;
      }

      private void InstallLocalProducts()
      {
         _updateProducts.Invoke(_exclusiveLocalProducts);

         // Completion is set right after handing off, so the sequence moves on without waiting for
         // the install.
         IsComplete = true;
      }

      private bool HasNoExclusiveLocalProducts()
      {
         return _exclusiveLocalProducts.Count == 0;
      }

      private void AddProductPictures(List<Product> products, ref List<Picture> pictures)
      {
         foreach (Product product in products)
         {
            // FirstOrDefault adds a default entry for a product with no thumbnail-tagged picture,
            // keeping one entry per product.
            pictures.Add(product.GetPicturesWithTag(Tag.THUMB).FirstOrDefault());
         }
      }

      private List<Product> RemoveProductsWithGmeOnPen(List<Product> products)
      {
         // Get() is called without checking IsPresent, so a current pen is required here.
         var pen = TiptoiServices.CurrentPen.Get();
         // Keeps a product if any of its game files is missing on the pen. A product with no game
         // files is dropped, because Any on an empty sequence is false.
         return products
            .Where(product => product.GameFiles
               .Any(gameFile => !pen.GmeFileExists(gameFile.FileName)))
            .ToList();
      }

      private List<Product> RemoveCreateProductsIfNoCreatePen(List<Product> products)
      {
         var penSupportsRecording = TiptoiServices.PenController.PenSupportsRecordings;
         // When the pen supports recordings, the same list instance is returned unfiltered.
         return penSupportsRecording 
            ? products
            : products.Where(p => !CategoryUtility.ProductIsOfCategory(p, ProductCategoryKind.Create)).ToList();
      }
      
      #endregion

      #region Dynamic Properties

      public override PenStartupPhaseKind Kind => PenStartupPhaseKind.InstallLocalProducts;
      
      #endregion

   }

}
