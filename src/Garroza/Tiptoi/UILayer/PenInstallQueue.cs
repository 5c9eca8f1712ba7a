/*
 * Runs pen installs, updates and downloads one at a time from a list whose head is the running
 * job. Add appends an item and starts it if nothing is running. Install picks the service call
 * from the item kind and install type, passes the item's token source so the job can be cancelled,
 * and sets the busy flag. The completion handlers drop the head only when it matches the finished
 * job, start the next item, then report to the complete callback; a cancelled head is removed
 * through OnCancelCurrentlyInstallingProductResolved instead. Wake must be called first, since it
 * creates the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
	public class PenInstallQueue 
	{
		private IPenService _penService;
        private Action<float> _onItemProgressCallback;
        private Action<InstallQueueItem> _onItemCompleteCallback;

		/// <summary>
		/// True from Install until a matching completion, the cancel resolution or
		/// CancelAndRemoveAll; while set, UpdateQueue and InstallNextProduct start nothing.
		/// </summary>
		private bool _isInstalling;
		private List<InstallQueueItem> _itemQueue;

        private static PenController PenController { get { return TiptoiServices.PenController; } }

		
        public void Wake(IPenService penService, Action<float> onInstallProgressCallback, Action<InstallQueueItem> onInstallCompleteCallback)
        {
			_penService = penService;
            _onItemProgressCallback = onInstallProgressCallback;
            _onItemCompleteCallback = onInstallCompleteCallback;
			_itemQueue = new List<InstallQueueItem>();
        }

		
		public void Add(Product product, InstallType installType)
		{
            _itemQueue.Add(new InstallQueueItem(product, installType, new CancellationTokenSource()));
			UpdateQueue();
        }

		
		public void Add(AudioProduct audio)
        {
            _itemQueue.Add(new InstallQueueItem(audio, new CancellationTokenSource()));
			UpdateQueue();
        }

        
        /// <summary>
        /// Only requests cancellation, and the item stays at the head until
        /// OnCancelCurrentlyInstallingProductResolved removes it. Needs a non-empty queue, since
        /// CurrentItem is null otherwise.
        /// </summary>
        public void CancelCurrentItem()
        {
            CurrentItem.CancellationTokenSource.Cancel();
        }


		
		/// <summary>
		/// Only for waiting items, because the head is running and must be cancelled instead. If
		/// nothing matches, Remove is given null and the list is unchanged.
		/// </summary>
		public void RemoveNonCurrent(Product product)
		{
			if (IsCurrentItem(product))
			{
				throw new ArgumentException("Mustn't use RemoveNonCurrent() on the currently installing product.");
			}
			InstallQueueItem queueItem = _itemQueue.FirstOrDefault(i => i.Product.IsPresent && i.Product.Get() == product);
            _itemQueue.Remove(queueItem);
		}

        public void RemoveNonCurrent(AudioProduct audioProduct)
        {
            if (IsCurrentItem(audioProduct))
            {
                throw new ArgumentException("Mustn't use RemoveNonCurrent() on the currently installing product.");
            }
            InstallQueueItem queueItem = _itemQueue.FirstOrDefault(i => i.Audio.IsPresent && i.Audio.Get() == audioProduct);
            _itemQueue.Remove(queueItem);
        }


		public void CancelAndRemoveAll()
		{
			// Cancels the running job and clears the list without waiting for that job to stop.
			CurrentItem?.CancellationTokenSource.Cancel();
			_itemQueue.Clear();
			_isInstalling = false;
		}



		public void UpdateQueue()
		{
			if (!_isInstalling && _itemQueue.Count > 0)
			{
				InstallNextProduct();
			}
		}

		
        private void InstallNextProduct()
        { 				
			if (!_isInstalling && _itemQueue.Count > 0)
            {
				Install(CurrentItem);
            }
        }


        private void Install(InstallQueueItem item)
        {
			if (item == null)
			{
				Debug.LogWarning("Install(), item was null");
				return;
			}

		    if (item.IsAudioBook)
			{
                var audioBook = item.Audio.Get();
                _penService.Install(audioBook, OnAudioItemComplete, PenController.PenErrorHandler.OnInstallProductError, OnItemProgress, item.CancellationTokenSource);
            }
		    else
            {
				var product = item.Product.Get();

				switch (item.InstallType)
                {
				    case InstallType.InstallOnPen:
						_penService.Install(product, OnProductItemComplete, PenController.PenErrorHandler.OnInstallProductError, OnItemProgress, item.CancellationTokenSource);
                        break;
				    case InstallType.UpdateOnPen:
						_penService.UpdateSingleContent(product, OnProductItemComplete, PenController.PenErrorHandler.OnUpdateProductError, OnItemProgress, item.CancellationTokenSource);
					    break;
				    case InstallType.DownloadOnly:
						TiptoiServices.ManagerController.Download(product, OnProductItemComplete, PenController.PenErrorHandler.OnDownloadProductError, OnItemProgress, item.CancellationTokenSource);
					    break;
                }                
            }

			_isInstalling = true;
        }

		void OnItemProgress(float progress)
		{
            _onItemProgressCallback(progress);
        }

		/// <summary>
		/// Removes the head only if it matches the finished product. Otherwise, for example after
		/// CancelAndRemoveAll, the queue and a newer running job are left alone and the callback
		/// receives null.
		/// </summary>
		void OnProductItemComplete(Product product)
		{
            InstallQueueItem progressItem = null;
			if (_itemQueue.Count > 0)
			{
				InstallQueueItem item = _itemQueue[0];
				if (item.Product.IsPresent && item.Product.Get() == product)
				{
                    progressItem = item;
				    _itemQueue.Remove(item);
				    _isInstalling = false;
				}
			}

			// The next item starts before the complete callback runs, so the callback already sees
			// the new head; it receives null when the finished job did not match the head.
			InstallNextProduct();
            _onItemCompleteCallback(progressItem);
        }

        void OnAudioItemComplete(AudioProduct audioProduct)
        {
            InstallQueueItem progressItem = null;
            if (_itemQueue.Count > 0)
            {
                InstallQueueItem item = _itemQueue[0];
                if (item.Audio.IsPresent && item.Audio.Get() == audioProduct)
                {
                    progressItem = item;
                    _itemQueue.Remove(item);
                    _isInstalling = false;
                }
            }

            InstallNextProduct();
            _onItemCompleteCallback(progressItem);
        }


        /// <summary>
        /// Called once a cancelled head has stopped: it removes the head, clears the busy flag and
        /// starts the next item.
        /// </summary>
        public void OnCancelCurrentlyInstallingProductResolved()
        {
            _itemQueue.Remove(CurrentItem);
            _isInstalling = false;

            if (_itemQueue.Count > 0)
            {
                InstallNextProduct();
            }
        }



        public List<Product> GetEnqueuedProducts()
        {
            return _itemQueue.Where(x => x.Product.IsPresent).Select(y => y.Product.Get()).ToList();
        }


        public List<AudioProduct> GetEnqueuedAudios()
        {
            return _itemQueue.Where(x => x.Audio.IsPresent).Select(y => y.Audio.Get()).ToList();
        }




        /// <summary>
        /// Matches on shared game files. A product counts as queued when any queued product appears
        /// in the catalog's same-game-files list for it, not only when that product itself is
        /// queued.
        /// </summary>
        public bool Contains(Product product)
		{
			List<Product> products = ManagerService.Instance.Catalog.Get().GetProductsUsingTheSameGameFiles(product);
			return _itemQueue.Any(x => x.Product.IsPresent && products.Contains(x.Product.Get()));
        }

        public bool Contains(AudioProduct audio)
        {
            return _itemQueue.Any(x => x.Audio.IsPresent && x.Audio.Get() == audio);
        }

		/// <summary>
		/// False for an empty queue or an audio head; otherwise the head's product is compared with
		/// ==.
		/// </summary>
		public bool IsCurrentItem(Product product)
		{
			if (_itemQueue.Count == 0)
			{
				return false;
			}

			if (_itemQueue[0].IsAudioBook)
			{
				return false;
			}

			return _itemQueue[0].Product.Get() == product;
		}

		public bool IsCurrentItem(AudioProduct audioProduct)
		{
			if (_itemQueue.Count == 0)
			{
				return false;
			}

			if (!_itemQueue[0].IsAudioBook)
			{
				return false;
			}

			return _itemQueue[0].Audio.Get() == audioProduct;
		}





        public InstallQueueItem CurrentItem 
			{
				get 
				{
					InstallQueueItem result = null;
					if (_itemQueue.Count > 0)
					{
						result = _itemQueue[0];
					}
					return result;
				}
			}

        /// <summary>
        /// True when at least one audio item is queued, running or waiting.
        /// </summary>
        public bool ContainsAudio 
			{
				get 
				{ 
					return _itemQueue.Any(x => x.Audio.IsPresent);
				}
			}

        public bool IsEmpty { get { return _itemQueue.Count == 0; } }
        public int Count { get { return _itemQueue.Count; } }
    }
}
