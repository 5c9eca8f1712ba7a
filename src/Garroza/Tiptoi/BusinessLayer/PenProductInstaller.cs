using System;
using System.Collections;
using System.Threading;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.PenAccess;

namespace Garroza.Tiptoi.BusinessLayer
{
	/// <summary>
	/// Installs a <see cref="Product"/> on the tiptoi® pen.
	/// </summary>
	public class PenProductInstaller
	{
		/// <summary>
		/// The installer keeps per-run state in properties, so one instance should run a single
		/// Install at a time; a second call overwrites the state of the first.
		/// </summary>
		private Pen Pen { get; set; }


		private Product InstalledProduct { get; set; }

		private OnProgress ProgressCallback { get; set; }

		private CancellationTokenSource Cancel { get; set; }

		private InstallErrorToken ErrorToken { get; set; }

		private int InstallIndex { get; set; }

		private int InstallFileCount { get; set; }

		/// <summary>
		/// Starts the installation process as a Coroutine. Needs to be
		/// started with a Coroutine Starter, e.g. MonoBehavior.StartCoroutine:
		/// <code>
		/// 	StartCoroutine(installer.Install(pen, product, errorToken,
		/// 		onProgress, cancel));
		/// </code>
		/// </summary>
		/// <param name="pen">Pen that refers to the USB-mode tiptoi® Pen.
		/// This can be retrieved by <see cref="PenAccessor.Get"/>.</param>
		/// <param name="product">Product that is to be installed on the
		/// tiptoi® Pen.</param>
		/// <param name="errorToken">Describes the Error that occured during the
		/// Install() Coroutine.</param>
		/// <param name="onProgress">callback to report progress (0 to 1).
		/// </param>
		/// <param name="cancel">Cancellation Source. You need to Cancel() it to
		/// signal unscheduled shutdown.</param>
		/// <returns>Coroutine that executes the installation process.</returns>
		public IEnumerator Install(Pen pen, Product product, InstallErrorToken errorToken,
			OnProgress onProgress = null, CancellationTokenSource cancel = null)
		{
			Pen = pen;
			InstalledProduct = product;
			ProgressCallback = onProgress;
			Cancel = cancel;
			ErrorToken = errorToken;
			// step 1: Validate that a pen is connected and the product is not already installed:
			yield return ValidateInstallation();
			// Validation reports only through ErrorToken, so the token must be checked here before
			// any file is loaded.
			if (ErrorToken.HasError)
			{
				yield break;
			}

			// step 2: Install the product:
			yield return InstallProduct();
			if (ErrorToken.HasError)
			{
				yield break;

			}

			// step 3: Add the new product to the installed products on the pen:
			AddInstalledProductsToPenList();
		}

		private void SetErrorTokenError(Exception ex)
		{
			ErrorToken.Error = ex;
		}

		private IEnumerator ValidateInstallation()
		{
			if (!UsbPenAccessor.HasPenDrive)
			{
				SetErrorTokenError(new NoPenConnectedException());
				yield break;
			}

			if (Pen.InstalledProducts.Contains(InstalledProduct))
			{
				SetErrorTokenError(new InvalidOperationException(
					"The product with id=" + InstalledProduct.Id + " is" +
					" already installed on this pen. Run 'UpdateSingleContent' if you want to" +
					" update it or uninstall it first."));
			}
		}

		private IEnumerator InstallProduct()
		{
			InstallIndex = 0;
			ProgressCallback?.Invoke(0);
			InstallProductFiles();
			// Completion is driven by OnFileInstalled callbacks raising InstallIndex; the loop
			// only polls once per frame and stops early if any callback set an error.
			while (InstallIndex < InstallFileCount)
			{
				if (ErrorToken.HasError)
				{
					yield break;
				}
				yield return null;
			}
		}

		private void InstallProductFiles()
		{
			// All files are requested at once in the same frame, not one after another, so several
			// downloads and installs may overlap.
			var gameFiles = InstalledProduct.GameFiles;
			InstallFileCount = gameFiles.Count;
			gameFiles.ForEach(LoadFile);
		}

		private void LoadFile(GameFile file)
		{
			file.GetOrLoadFile(OnFileLoaded, SetErrorTokenError, OnLoadProgress, Cancel);
		}

		private void OnFileLoaded(string path)
		{
			UsbPenAccessor.Instance.InstallProduct(path, OnFileInstalled, SetErrorTokenError,
				OnInstallProgress, Cancel);
		}

		private void OnFileInstalled(string path)
		{
			InstallIndex++;
		}

		private void OnLoadProgress(float progress)
		{
			ProgressCallback?.Invoke(ConvertToOverallProgress(progress));
		}

		private void OnInstallProgress(float progress)
		{
			// Download progress fills 0 to 0.5 and install progress fills 0.5 to 1. With 4 files,
			// InstallIndex 1 and progress 0.5, install reports 0.5 + (1.5 / 4) * 0.5 = 0.6875.
			ProgressCallback?.Invoke(0.5f + ConvertToOverallProgress(progress));
		}

		private float ConvertToOverallProgress(float progress)
		{
			// Zero game files would divide by zero here, but InstallProduct's loop then ends at
			// once and no callback ever calls this.
			return ((InstallIndex + progress) / InstallFileCount) * 0.5f;
		}

		private void AddInstalledProductsToPenList()
		{
			// Every product sharing the installed game files is marked as installed, not just the
			// requested one, so later Contains checks see them too.
			var productsWithInstalledGameFiles = ManagerService.Instance.Catalog.Get()
				.GetProductsUsingTheSameGameFiles(InstalledProduct);
			Pen.InstalledProducts.AddRange(productsWithInstalledGameFiles);
		}
	}
}
