using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.PenAccess;

namespace Garroza.Tiptoi.BusinessLayer
{
	/// <summary>
	/// Uninstalls a product from a tiptoi® pen.
	/// </summary> 
	public class PenProductUninstaller
	{
		/// <summary>
		/// Counts finished file removals; UninstallClusters waits until it reaches the cluster
		/// count.
		/// </summary>
		private int CurrentUninstallIndex { get; set; }

		private bool UninstallFailed { get; set; }

		private Pen Pen { get; set; }

		private Product ProductToDelete { get; set; }

		private OnComplete<List<Product>> OnComplete;

		private OnError OnError { get; set; }

		private List<GameFileCluster> ClustersToUninstall { get; set; }

		/// <summary>
		/// Starts the uninstallation process as a Coroutine. Needs to be
		/// started with a Coroutine Starter, e.g. MonoBehavior.StartCoroutine:
		/// <code>
		/// 	StartCoroutine(uninstaller.UninstallProduct(pen, product,
		/// 		onComplete, onError));
		/// </code>
		/// </summary>
		/// <param name="pen">Pen that refers to the USB-mode tiptoi® Pen.
		/// This can be retrieved by <see cref="PenAccessor.Get"/>.</param>
		/// <param name="product">Product that is to be uninstalled from the
		/// tiptoi® Pen.</param>
		/// <param name="onComplete">callback for successful execution.</param>
		/// <param name="onError">callback for errors.</param>
		/// <returns>Coroutine that executes the uninstallation process.</returns>
		public IEnumerator UninstallProduct(Pen pen, Product product, OnComplete<List<Product>> onComplete,
			OnError onError)
		{
			Pen = pen;
			ProductToDelete = product;
			OnComplete = onComplete;
			OnError = onError;
			ClustersToUninstall = GetClustersToUninstall();
			yield return UninstallClusters();
		}


		/// <summary>
		/// Only clusters that include the product and that no other installed product still needs
		/// are removed.
		/// </summary>
		private List<GameFileCluster> GetClustersToUninstall()
		{
			return ManagerService.Instance.Catalog.Get().GameFileClusters.Where(c =>
					c.ConnectedProducts.Contains(ProductToDelete))
				.Where(c => CanClusterBeUninstalled(c)).ToList();
		}

		/// <summary>
		/// The first other installed product in the cluster decides the result: the cluster may go
		/// only if that product has exactly one game file. Products after it are not examined.
		/// </summary>
		private bool CanClusterBeUninstalled(GameFileCluster cluster)
		{
			var installedProducts = Pen.InstalledProducts;
			foreach (var productInCluster in cluster.ConnectedProducts)
			{
				if (productInCluster == ProductToDelete)
				{
					continue;
				}

				if (installedProducts.Contains(productInCluster))
				{
					return productInCluster.GameFiles.Count == 1;
				}
			}

			return true;
		}

		private IEnumerator UninstallClusters()
		{
			CurrentUninstallIndex = 0;
			UninstallFailed = false;
			ClustersToUninstall.ForEach(c => { UninstallCluster(c); });

			// If any delete or uninstall reports an error, the loop stops and OnComplete is not
			// called.
			while (!UninstallFailed && CurrentUninstallIndex < ClustersToUninstall.Count)
			{
				yield return null;
			}

			if (!UninstallFailed)
			{
				Complete();
			}
		}

		private void UninstallCluster(GameFileCluster cluster)
		{
			OnError onClusterError = delegate { UninstallFailed = true; };
			onClusterError += OnError;
			// The local copy is deleted first; the pen file is removed only in that callback.
			cluster.GameFile.DeleteLocalFile(deleted =>
			{
				UsbPenAccessor.Instance.UninstallProduct(cluster.GameFile.FileName,
					OnFileUninstalled, onClusterError);
			}, onClusterError);
		}

		private void OnFileUninstalled(string fileName)
		{
			CurrentUninstallIndex++;
		}

		private void Complete()
		{
			// Removes every product sharing the game files from the pen list, matching how the
			// installer added them.
			var productsWithUninstalledGameFiles = ManagerService.Instance.Catalog.Get().GetProductsUsingTheSameGameFiles(ProductToDelete);
			productsWithUninstalledGameFiles.ForEach(p => Pen.InstalledProducts.Remove(p));
			ClustersToUninstall.Clear();
			OnComplete(productsWithUninstalledGameFiles);

		}
	}
}
