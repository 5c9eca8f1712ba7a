/*
 * Holds install jobs and runs audio uninstalls on the pen one at a time. InstallQueueItem wraps
 * either a product with its install type or an audio product, plus the token source used to cancel
 * that job; IsAudioBook tells the two kinds apart. PenAudioUninstallQueue keeps a list whose head
 * is the running uninstall. Add and Cancel feed the list, Uninstall hands the head to the pen
 * service and sets the busy flag, and OnUninstallComplete clears the flag, reports the audio,
 * drops the head and then starts the next uninstall or reports the queue as done. Wake must run
 * before any other call, since it creates the list.
 */
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{

	public class InstallQueueItem
	{
		/// <summary>
		/// Product job: Audio is left empty, so IsAudioBook is false and the caller's install type
		/// is kept.
		/// </summary>
		public InstallQueueItem(Product product, InstallType installType, CancellationTokenSource cancellationTokenSource)
		{
			Product = Optional<Product>.Of(product);
			Audio = Optional<AudioProduct>.Empty();
			InstallType = installType;
			CancellationTokenSource = cancellationTokenSource;
		}
		
		/// <summary>
		/// Audio job: Product is left empty and the type is fixed to InstallOnPen.
		/// </summary>
		public InstallQueueItem(AudioProduct audio, CancellationTokenSource cancellationTokenSource)
		{
			Product = Optional<Product>.Empty();
			Audio = Optional<AudioProduct>.Of(audio);
			InstallType = InstallType.InstallOnPen;
			CancellationTokenSource = cancellationTokenSource;
		}

		public bool IsAudioBook => Audio.IsPresent;
		
		public Optional<Product> Product { get; }
		public Optional<AudioProduct> Audio { get; }
		public InstallType InstallType { get; }
		public CancellationTokenSource CancellationTokenSource { get; }
	}

	public class PenAudioUninstallQueue
	{
		/// <summary>
		/// True from Uninstall until the head's completion or its cancel; while set, no second
		/// uninstall is started.
		/// </summary>
		private bool _isInstalling;
		private IPenService _penService;
		private System.Action _onQueueCompleteCallback;
		private System.Action<AudioProduct> _onUninstallCompleteCallback;
		
		public List<AudioProduct> Audios { get; private set; }
		public int Count => Audios.Count;

		public void Wake(IPenService penService, System.Action<AudioProduct> onUninstallCompleteCallback, System.Action onQueueCompleteCallback)
		{
			Audios = new List<AudioProduct>();
			_penService = penService;
			_onQueueCompleteCallback = onQueueCompleteCallback;
			_onUninstallCompleteCallback = onUninstallCompleteCallback;
		}

		public void Add(AudioProduct audio)
		{
			Audios.Add(audio);
			UpdateQueue();
		}

		public void Cancel(AudioProduct audio, bool pauseQueue)
		{
			RemoveAudioByCancel(audio);
			// With pauseQueue true the remaining items stay in the list but nothing new is
			// started.
			if (!_isInstalling && Audios.Count > 0 && !pauseQueue)
			{
				UninstallNextProduct();
			}
		}
		
		private void UpdateQueue()
		{
			if (!_isInstalling && Audios.Count > 0)
			{
				UninstallNextProduct();
			}
		}

		private void UninstallNextProduct()
		{
			if (Audios.Count > 0)
			{
				if (!_isInstalling)
				{
					Uninstall(CurrentAudio);
				}
			}
			else
			{
				_onQueueCompleteCallback();
			}
		}

		private void Uninstall(AudioProduct audio)
		{
			_penService.Uninstall(audio, OnUninstallComplete, TiptoiServices.PenController.PenErrorHandler.OnUninstallAudioError);
			_isInstalling = true;
		}

		private void OnUninstallComplete(AudioProduct audioProduct)
		{
			// A completion for an audio that is no longer at the head, e.g. one cancelled in the
			// meantime, leaves the busy flag unchanged.
			if (audioProduct == CurrentAudio)
			{
				_isInstalling = false;
			}
			_onUninstallCompleteCallback(audioProduct);
			if (Audios.Count > 0 && Audios[0] == audioProduct)
			{
				// Nulling the head and then removing null drops index 0, because that slot is now
				// the first null entry in the list.
				Audios[0] = null;
				Audios.Remove(Audios[0]);
			}
			// Starts the next uninstall, or fires the queue-complete callback when the list is now
			// empty.
			UninstallNextProduct();
		}

		private void RemoveAudioByCancel(AudioProduct audio)
		{
			// Checked before removal, because afterwards the head would be a different audio.
			var currentlyInstalling = audio == CurrentAudio;
			Audios.Remove(audio);
			if (currentlyInstalling)
			{
				_isInstalling = false;
			}
		}

		/// <summary>
		/// Head of the list, the running uninstall, or null when the list is empty.
		/// </summary>
		private AudioProduct CurrentAudio
		{
			get
			{
				AudioProduct audioProduct = null;
				if (Audios.Count > 0)
				{
					audioProduct = Audios[0];
				}

				return audioProduct;
			}
		}

		public bool Contains(AudioProduct audio)
		{
			return Audios.Contains(audio);
		}
	}
}
