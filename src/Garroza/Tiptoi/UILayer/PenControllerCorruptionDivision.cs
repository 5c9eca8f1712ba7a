/*
 * Runs a check, confirmed by the user, for corrupted game files on the pen. A two-button popup
 * asks for confirmation. On confirm, a busy popup appears, the install queue is cancelled and
 * cleared, and the pen service checks for and deletes corrupt files. When the service reports
 * back, the busy popup closes, the pen screen and state region refresh, and the user gets either a
 * list of affected products to reinstall through PenController or a completion notice. Wake must
 * supply the PenController before any check starts.
 */
using UnityEngine;
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.UILayer.ExtensionMethods;
using System.Linq;
using UnityEngine.Events;

namespace Garroza.Tiptoi.UILayer
{
    public class PenControllerCorruptionDivision : MonoBehaviour
    {
        private PenController _penController;

        #region public members

        public void Wake(PenController penController)
        {
            _penController = penController;
        }

        public void CheckAndDeleteCorruptedFiles()
        {
            // Only the confirm button starts the check; the decline button has no action.
            MainUI.Instance.ShowPopup(new TwoButtonPopupData(
                                            Localizer.Get("popup_check_corrupted_files_head")
                                            , Localizer.Get("popup_check_corrupted_files_message")
                                            , new PopupButtonData(Localizer.Get("popup_check_corrupted_files_confirm"), StartCorruptionCheck)
                                            , new PopupButtonData(Localizer.Get("popup_check_corrupted_files_decline"))
                                            ));
        }

        #endregion

        #region private members

        private void StartCorruptionCheck()
        {
            MainUI.Instance.ShowPopup(new BusyPopupData(Localizer.Get("popup_checking_corrupted_files_head"), Localizer.Get("popup_checking_corrupted_files_message")));
            _penController.InstallDivision.ForceCancelQueueAndClear();
            // Errors go to the pen error handler instead of CompleteCorruptionCheck, so
            // CompleteCorruptionCheck runs only on success.
            _penController.PenService.CheckAndDeleteCorruptGameFiles(
                                                CompleteCorruptionCheck,
                                                _penController.PenErrorHandler.OnCheckAndDeleteCorruptGameFilesError);
        }

        private void CompleteCorruptionCheck(List<Product> corruptedProducts)
        {
            MainUI.Instance.HidePopup(PopupKind.Busy);
            // Both pen views refresh whether or not any corrupted product was found.
            _penController.PenScreen.UpdatePen();
            _penController.PenStateRegion.UpdatePen();

            // When products were found, the popup shows one picture per product: its first THUMB
            // picture, or the default when it has none. Three products give three entries, and
            // confirming reinstalls that same list.
            if (corruptedProducts.Count > 0)
            {
                MainUI.Instance.ShowPopup(new PictureListPopupData(
                                                          Localizer.Get("popup_reinstall_corrupted_files_head")
                                                        , Localizer.Get("popup_reinstall_corrupted_files_message")
                                                        , new PopupButtonData(Localizer.Get("popup_reinstall_corrupted_files_confirm"), () => OnReinstallCorruptedProducts(corruptedProducts))
                                                        , new PopupButtonData(Localizer.Get("popup_reinstall_corrupted_files_decline"))
                                                        , corruptedProducts.Select(x => x.GetPicturesWithTag(Tag.THUMB).FirstOrDefault()).ToList()
                                                        ));
            }
            else
            {
                // When nothing was found, a notice appears whose button has no action.
                MainUI.Instance.ShowPopup(new OneButtonPopupData(
                                                         Localizer.Get("popup_check_corrupted_files_completed_head")
                                                       , Localizer.Get("popup_check_corrupted_files_completed_message")
                                                       , new PopupButtonData(Localizer.Get("popup_check_corrupted_files_completed_button"))
                                                       , null
                                                       , false
                                                        ));
            }
        }

        private void OnReinstallCorruptedProducts(List<Product> products)
        {
            // Hands the whole list to PenController as an InstallOnPen request, so the reinstall
            // takes the same path as any other install input.
            _penController.OnInstallProductsInput(products, InstallType.InstallOnPen);
        }

        #endregion

        #region public accessors

        public LocalizationManager Localizer
        {
            get
            {
                return LocalizationManager.Instance;
            }
        }

        #endregion
    }
}
