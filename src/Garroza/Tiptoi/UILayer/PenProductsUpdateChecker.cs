/*
 * Runs once the pen screen is about to open. It finds pen contents that need an update and are not
 * already queued for install. With none, it opens the pen screen directly. Otherwise it either
 * updates automatically, if the stored auto-update option is on, or asks through a popup that can
 * also switch that option on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.UILayer.ExtensionMethods;

namespace Garroza.Tiptoi.UILayer {
public class PenProductsUpdateChecker {
  LocalizationManager Localizer => LocalizationManager.Instance;
  Action EnterPenScreen { get; set; }
  List<Product> ProductsToBeUpdated { get; set; }

  public void StartPenProductsUpdateChecks(Action enterPenScreen) {
    EnterPenScreen = enterPenScreen;
    CollectProductsToBeUpdated();
    if (ProductsToBeUpdated.Count > 0) {
      UpdatePenProducts();
    } else {
      EnterPenScreen();
    }
  }

  void CollectProductsToBeUpdated() {
    var pen = TiptoiServices.CurrentPen.Get();
    var controller = TiptoiServices.PenController;

    // Products already in the install queue are left out, so the same update is not queued twice.
    ProductsToBeUpdated =
      (from product in pen.ContentNeedsUpdate where !controller.InstallQueueContains(product) select product)
      .ToList();
  }

  void UpdatePenProducts() {
    if (!PersistenceManager.Instance.AutoUpdateProducts) {
      ShowProductsToUpdatePopup();
      return;
    }

    TryEnterAndUpdate();
  }

  void ShowProductsToUpdatePopup() {
    // Each product must have at least one THUMB picture; the first one is shown in the list.
    MainUI.Instance.ShowPopup(new PictureListTogglePopupData(
      Localizer.Get("popup_update_pen_products_head"),
      Localizer.Get("popup_update_pen_products_message"),
      new PopupButtonData(Localizer.Get("popup_update_pen_products_accept"), TryEnterAndUpdate),
      new PopupButtonData(Localizer.Get("popup_update_pen_products_deny"), TryEnter),
      ProductsToBeUpdated.Select(x => x.GetPicturesWithTag(Tag.THUMB)[0]).ToList(),
      new PopupToggleButtonData(Localizer.Get("popup_update_pen_products_toggle"), ToggleAutoUpdate)
    ));
  }

  /// <summary>
  /// When the pen screen is not accessible, declining does nothing and the screen is not opened.
  /// </summary>
  void TryEnter() {
    if (TiptoiServices.PenController.PenScreenIsAccessible) {
      EnterPenScreen();
    }
  }

  /// <summary>
  /// The update is queued only when the pen screen is accessible; otherwise a connection error
  /// popup appears and nothing is installed or opened.
  /// </summary>
  void TryEnterAndUpdate() {
    if (TiptoiServices.PenController.PenScreenIsAccessible) {
      TiptoiServices.PenController.OnInstallProductsInput(ProductsToBeUpdated, InstallType.UpdateOnPen);
      EnterPenScreen();
    }
    else {
      MainUI.Instance.ShowPopup(
        new OneButtonPopupData(Localizer.Get("popup_error_pen_connection_head"),
                               Localizer.Get("popup_error_pen_connection_message"),
                               new PopupButtonData(Localizer.Get("popup_error_pen_connection_button"), null),
                               null,false));
    }
  }

  /// <summary>
  /// The toggle writes the stored option at once, whichever popup button is pressed afterwards.
  /// </summary>
  void ToggleAutoUpdate(bool toggled) {
    PersistenceManager.Instance.AutoUpdateProducts = toggled;
  }
}
}
