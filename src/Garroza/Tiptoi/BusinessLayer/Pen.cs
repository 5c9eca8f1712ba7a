/*
 * Models one connected pen as a serializable snapshot of its identity, firmware, language,
 * installed content and storage figures, and carries out every change to the pen as a Unity
 * coroutine. Most public operations first check their preconditions: a logged-in user, a mounted
 * pen drive, or a loaded config or catalog. They then start callback-based calls on ApiAccessor,
 * UsbPenAccessor, UserService or the installer helpers, and yield null each frame until a flag or
 * Optional set inside a callback shows the work is done, then report through onComplete. After
 * changes to the drive, the cached space, GME version and product fields are re-read from
 * UsbPenAccessor. Callers must drive the returned IEnumerators with a coroutine runner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.PenAccess;

namespace Garroza.Tiptoi.BusinessLayer {
	/// <summary>
	/// The [SerializeField] fields are the persisted state. The two helper fields further down have
	/// no such attribute, so serialization does not carry them.
	/// </summary>
	[Serializable]
	public class Pen : JsonSerializable<Pen> {

		[SerializeField] private string _serialNumber;
		[SerializeField] private string _firmwareDescriptor;
		[SerializeField] private int _firmwareVersion;
		[SerializeField] private Generation _generation;
		[SerializeField] private Language _language;
		/// <summary>
		/// Catalog products whose game files are on the pen. Replaced by UpdateInstalledProducts
		/// and kept in step by Install, Uninstall and UpdateSingleContent.
		/// </summary>
		[SerializeField] private List<Product> _installedProducts;
		/// <summary>
		/// Catalog audio products found on the pen. TakeOwnership and the audio Install/Uninstall
		/// change this list in place, and UpdateInstalledAudios replaces it.
		/// </summary>
		[SerializeField] private List<AudioProduct> _installedAudioProducts;
		[SerializeField] private int _numberOfRecordings;
		/// <summary>
		/// Copied from UsbPenAccessor.FreeSpace and UsedSpace in UpdateSpaceUsage, in whatever unit
		/// the accessor reports. Both stay 0 after FromLogFile until that runs.
		/// </summary>
		[SerializeField] private int _freeSpace;
		[SerializeField] private int _usedSpace;
		[SerializeField] private bool _isInitialized;
		/// <summary>
		/// Maps each installed game filename to its version string. ContentNeedsUpdate parses that
		/// string as yyyyMMdd, so other formats make that property throw.
		/// </summary>
		[SerializeField] private Dictionary<string, string> _installedGmeVersions;

		/// <summary>
		/// Assigned only in FromLogFile. Install(Product) and Uninstall(Product) hand their work to
		/// these two helpers.
		/// </summary>
		private PenProductInstaller _productInstaller;
		private PenProductUninstaller _productUnInstaller;

		/// <summary>
		/// Takes identity and firmware data from the log file and leaves storage counts at 0 and
		/// content collections empty. UpdateVolatileData has to run before those fields describe
		/// the drive.
		/// </summary>
		public static Pen FromLogFile(PenLogFile penLogFile) {
			var pen = new Pen {
				_firmwareDescriptor = penLogFile.FirmwareDescriptor,
				_firmwareVersion = penLogFile.FirmwareVersion,
				_generation = penLogFile.Generation,
				_isInitialized = penLogFile.IsInitialized,
				_language = penLogFile.Language,
				_serialNumber = penLogFile.SerialNumber,
				_freeSpace = 0,
				_usedSpace = 0,
				_installedAudioProducts = new List<AudioProduct>(),
				_installedProducts = new List<Product>(),
				_installedGmeVersions = new Dictionary<string, string>(),
				_numberOfRecordings = 0,
				_productInstaller = new PenProductInstaller(),
				_productUnInstaller = new PenProductUninstaller()
			};

			return pen;
		}

		/// <summary>
		/// Registers the pen to the logged-in user with an empty display name. The API's progress
		/// is forwarded, and onComplete gets the registration the server returned rather than the
		/// one sent.
		/// </summary>
		public IEnumerator Register(OnComplete<PenRegistration> onComplete, OnError onError, OnProgress onProgress = null) {
			if (!UserService.Instance.CurrentUser.IsPresent) {
				onError?.Invoke(new InvalidOperationException("No user currently logged in. Call 'IUserService.Login' first."));
				yield break;
			}

			var result = Optional<PenRegistration>.Empty();
			var penRegistration = new PenRegistration {
				UserId = UserService.Instance.CurrentUser.Get().Id,
				SerialNumber = _serialNumber,
				DisplayName = "",
			};
			
			// RegisterPen is callback based; the completion lambda only stores the result, and the
			// loop below picks it up on a later frame.
			ApiAccessor.Instance.RegisterPen(PenRegistrationSkeleton.FromPenRegistration(penRegistration),
				complete => {
					result = Optional<PenRegistration>.Of(PenRegistration.FromSkeleton(complete));	
				}, onError, p => {
					onProgress?.Invoke(p);
				});

			while (!result.IsPresent) {
				yield return null;
			}
			onComplete?.Invoke(result.Get());
		}
		
		/// <summary>
		/// Takes ownership of a pen.
		///
		/// <b>WARNING!</b> when using this, registered audioproducts will be lost! <br/>
		/// But the licenses will not be lost.
		///
		/// Please use the method <see cref="Pen.Register"/> when trying to register an empty/unregistered pen.
		/// <seealso cref="Pen.CheckIsUnregistered"/>
		///
		///
		/// <see cref="Pen.CheckIsRegisteredToCurrentUser"/>
		/// <see cref="Pen.CheckIsUnregistered"/>
		/// <see cref="Pen.CheckRegistrationStatus"/>
		///
		/// </summary>
		public IEnumerator TakeOwnership(OnComplete<PenRegistration> onComplete, OnError onError, OnProgress onProgress = null) {
			// The pen drive must be mounted as well, because the previous owner's audio is removed
			// from the drive before the server record changes.
			if (!UserService.Instance.CurrentUser.IsPresent) {
				onError?.Invoke(new InvalidOperationException("No user currently logged in. Call 'IUserService.Login' first."));
				yield break;
			}

			if (!UsbPenAccessor.HasPenDrive) {
				onError?.Invoke(new NoPenConnectedException());
				yield break;
			}

			// Reads the server's current registration to learn the previous owner's user id, whose
			// audio licenses are looked up further down.
			var raw = Optional<PenRegistration>.Empty();
			ApiAccessor.Instance.GetPen(SerialNumber, (info) => {
				raw = Optional<PenRegistration>.Of(PenRegistration.FromSkeleton(info));
			}, onError);

			while (!raw.IsPresent) yield return null;

			var oldUserId = raw.Get().UserId;

			var result = Optional<PenRegistration>.Empty();

			// Removal from InstalledAudioProducts is deferred to after the loop, because removing
			// from a List while foreach walks it throws InvalidOperationException.
			var queue = InstalledAudioProducts.ToList();//copy
			var removed = new List<AudioProduct>();
			
			foreach (var p in InstalledAudioProducts) {
				bool uninstalled = false;
				// The local cached copy is deleted first, and only in its callback is the file
				// removed from the pen. The uninstalled flag flips only after both steps.
				p.AudioFile.DeleteLocalFile(deleted => {
					UsbPenAccessor.Instance.UninstallAudio(p.AudioFile.FileName, (complete2) => {
						uninstalled = true;	
					}, onError);
				}, onError);
				
				while (!uninstalled) yield return null;
				
				// delete license of audioproduct
				
				var licenses = new List<AudioContentLicense>(0);
				// Licenses are fetched from the previous owner's account for every product in
				// turn, and only the ones FromSkeleton can turn into a license are kept.
				ApiAccessor.Instance.GetAudioContentLicenses(oldUserId, 
					(skeletons) => {
						foreach (var skeleton in skeletons) {
							var license = AudioContentLicense.FromSkeleton(skeleton);
							if (license.IsPresent)
								licenses.Add(license.Get());
						}
					}, onError);
				
				while (licenses.Count == 0) yield return null;

				// Only a license bound to this pen's serial number for this exact content is
				// released. Licenses for other pens or unassigned ones are left alone.
				var currentLicense = licenses.Find(l => {
					return l.PenSerialNumber.IsPresent && l.PenSerialNumber.Get() == _serialNumber && l.Content.Equals(p);
				});
				
				// When no license matches, the product is still counted as removed, with no server
				// call.
				if (currentLicense != null) {
					bool licenseReleased = false;
					ApiAccessor.Instance.ReleaseLicense(currentLicense.Id, (complete2) => {
						licenseReleased = true;
					}, onError);

					while (!licenseReleased) yield return null;
				}
				
				queue.Remove(p);
				removed.Add(p);
			}
			
			// Now that the foreach is over, the removed products can be taken out of the live list
			// without disturbing an enumerator.
			removed.ForEach(p => {
				InstalledAudioProducts.Remove(p);
			});

			while (queue.Count != 0) {
				yield return null;
			}

			// The key file is deleted without a completion callback, so the coroutine goes on
			// without waiting for it.
			UsbPenAccessor.Instance.DeleteKeyFile(null, onError, null);

			bool updatePenUser = false;

			// Two nested updates run in order: the owner is first cleared with an empty id, and
			// only in that callback is the current user assigned. The flag is set only when the
			// second update returns.
			ApiAccessor.Instance.UpdatePenUser(_serialNumber, "", (_) => {
				ApiAccessor.Instance.UpdatePenUser(_serialNumber, UserService.Instance.CurrentUser.Get().Id, info => {
					result = Optional<PenRegistration>.Of( PenRegistration.FromSkeleton(info) );
					updatePenUser = true;
				}, onError, p => {
					onProgress?.Invoke(p);
				});				
			}, onError, p => {
				onProgress?.Invoke(p);
			});
			
			while (!updatePenUser) yield return null;
			
			// Refreshes the storage figures, since audio files were removed from the drive above.
			UpdateSpaceUsage();

			onComplete?.Invoke(result.Get());
		}

		/// <summary>
		/// Checks if the pen is registered to the currentUser; if there is no user logged in, an error is reported
		///
		/// <see cref="Pen.CheckIsRegisteredToCurrentUser"/>
		/// <see cref="Pen.CheckIsUnregistered"/>
		/// <see cref="Pen.CheckRegistrationStatus"/>
		///
		/// </summary>
		public IEnumerator CheckIsRegisteredToCurrentUser(OnComplete<bool> onComplete, OnError onError, OnProgress onProgress = null) {
			// Requires a logged-in user because the pen's owner id is compared with the current
			// user's id.
			if (!UserService.Instance.CurrentUser.IsPresent) {
				onError?.Invoke(new InvalidOperationException("No user currently logged in. Call 'IUserService.Login' first."));
				yield break;
			}

			var result = Optional<bool>.Empty();
			ApiAccessor.Instance.GetPen(_serialNumber,
				info => {
					// The server knows the pen but lists no owner, so it cannot belong to the
					// current user.
					if (string.IsNullOrEmpty(info.userId)) {
						result = Optional<bool>.Of(false);
						return;
					}
					result = Optional<bool>.Of(info.userId.Equals(UserService.Instance.CurrentUser.Get().Id));
				},
				error => {
					// An exact type match is used, so only an HttpErrorException itself (not a
					// subclass) with status 404 is read as "pen unknown", giving false. Every
					// other error goes to onError.
					if (error != null && error.GetType() == typeof(HttpErrorException)) {
						var exception = (HttpErrorException) error;
						if (HttpStatusCode.NotFound.Equals(exception.Status)) {
							result = Optional<bool>.Of(false);
							return;	
						}
						onError?.Invoke(error);
					} else {
						onError?.Invoke(error);	
					}
				});
			
      while (!result.IsPresent) {
        yield return null;
      }
      onComplete?.Invoke(result.Get());
		}

		/// <summary>
		/// Checks if the pen is a fresh container
		///
		/// <see cref="Pen.CheckIsRegisteredToCurrentUser"/>
		/// <see cref="Pen.CheckIsUnregistered"/>
		/// <see cref="Pen.CheckRegistrationStatus"/>
		///
		/// </summary>
		public IEnumerator CheckIsUnregistered(OnComplete<bool> onComplete, OnError onError, OnProgress onProgress = null) {			
			// Unlike the other checks, this needs no login. The pen counts as unregistered when
			// the server has no owner for it, or answers 404.
			var result = Optional<bool>.Empty();
			ApiAccessor.Instance.GetPen(_serialNumber,
				info => {
					result = Optional<bool>.Of(string.IsNullOrEmpty(info.userId));
				},
				error => {
					if (error != null && error.GetType() == typeof(HttpErrorException)) {
						var exception = (HttpErrorException) error;
						if (HttpStatusCode.NotFound.Equals(exception.Status)) {
							result = Optional<bool>.Of(true);
							return;	
						}
						onError?.Invoke(error);
					} else {
						onError?.Invoke(error);	
					}
				});
			
      while (!result.IsPresent) {
        yield return null;
      }
      onComplete?.Invoke(result.Get());			
		}

		/// <summary>
		/// Checks if the pen is a fresh container, not registered to anyone, registered to the current user, or registered to anyone
		///
		/// <see cref="Pen.CheckIsRegisteredToCurrentUser"/>
		/// <see cref="Pen.CheckIsUnregistered"/>
		/// <see cref="Pen.CheckRegistrationStatus"/>
		///
		/// </summary>
		public IEnumerator CheckRegistrationStatus(OnComplete<PenRegistrationStatus> onComplete, OnError onError, OnProgress onProgress = null) {
			// Maps the server answer to four states: FREE when the pen is known with no owner,
			// SELF when the owner is the current user, FOREIGN for any other owner, and
			// UNREGISTERED when the server answers 404.
			if (!UserService.Instance.CurrentUser.IsPresent) {
				onError?.Invoke(new InvalidOperationException("No user currently logged in. Call 'IUserService.Login' first."));
				yield break;
			}

			var result = Optional<PenRegistrationStatus>.Empty();
			ApiAccessor.Instance.GetPen(_serialNumber,
				info => {
					if (string.IsNullOrEmpty(info.userId)) {
						result = Optional<PenRegistrationStatus>.Of(PenRegistrationStatus.FREE);
						return;
					}
					if (info.userId.Equals(UserService.Instance.CurrentUser.Get().Id)) {
						result = Optional<PenRegistrationStatus>.Of(PenRegistrationStatus.SELF);
						return;
					}
					result = Optional<PenRegistrationStatus>.Of(PenRegistrationStatus.FOREIGN);
				},
				error => {
					if (error != null && error.GetType() == typeof(HttpErrorException)) {
						var exception = (HttpErrorException) error;
						if (HttpStatusCode.NotFound.Equals(exception.Status)) {
							result = Optional<PenRegistrationStatus>.Of(PenRegistrationStatus.UNREGISTERED);
							return;	
						}
						onError?.Invoke(error);
					} else {
						onError?.Invoke(error);	
					}
				});
			
      while (!result.IsPresent) {
        yield return null;
      }
      onComplete?.Invoke(result.Get());
		}

		public IEnumerator Install(Product product, OnComplete<Product> onComplete, OnError onError, OnProgress onProgress = null,
		                           CancellationTokenSource cancel = null) {
			// The installer reports failures through this token rather than a callback, so the
			// result is checked only after the nested coroutine has finished.
			var errorToken = new InstallErrorToken();
			
			// Yielding the installer's IEnumerator runs it as a nested coroutine. Execution
			// resumes here once it has completed.
			yield return _productInstaller.Install(this, product, errorToken, onProgress, cancel);
			// Storage and version data are refreshed even when the install failed, before the
			// error is reported, so partial changes on the drive are reflected.
			UpdateSpaceUsage();
			UpdateInstalledGmeVersions();

			if (errorToken.HasError) {
				onError?.Invoke(errorToken.Error);
				yield break;
			}
			
			onComplete?.Invoke(product);
		}
		
		public IEnumerator Install(AudioProduct product, OnComplete<AudioProduct> onComplete, OnError onError, OnProgress onProgress = null,
		                           CancellationTokenSource cancel = null) {
			// Audio needs the pen's generation to be listed in PenInfo.AudioSupportedGenerations.
			if (!SupportsAudio) {
				onError?.Invoke(new InvalidOperationException("This pen does not support audio content."));
				yield break;
			}

			if (!UsbPenAccessor.HasPenDrive) {
				onError?.Invoke(new NoPenConnectedException());
				yield break;
			}

			// Relies on AudioProduct equality to refuse a product that is already in the installed
			// list.
			if (_installedAudioProducts.Contains(product)) {
				onError?.Invoke(
					new InvalidOperationException("The audio product with id=" + product.Id +
					                              " is already installed on this pen."));
				yield break;
			}
			
			// check if the user has free license and if not, stop (otherwise user would install audio, but then get error, because he has no license - edge case)
			
			var licenses = new List<AudioContentLicense>(0);
			var licensesLoaded = false;
			// A null license list from the service is treated as empty, so the check below reports
			// "no free license" instead of failing.
			UserService.Instance.LoadLicenses(complete => {
				licenses = complete ?? new List<AudioContentLicense>(0);
				licensesLoaded = true;
			}, onError, null);

			while (!licensesLoaded) {
				yield return null;
			}

			// Candidates are this product's licenses that are either unassigned or already bound
			// to this pen.
			var currentProductLicences = licenses.FindAll(l => {
				return l.Content.Equals(product) && (!l.PenSerialNumber.IsPresent || l.PenSerialNumber.Get().Equals(_serialNumber));
			});
			
			// A license already bound to this pen is preferred over an unassigned one. With one
			// unassigned license and one bound here, the bound one is used, so reinstalling does
			// not take up a second license.
			var currentProductLicense = currentProductLicences.Any(l => {
				return l.PenSerialNumber.IsPresent && l.PenSerialNumber.Get().Equals(_serialNumber);
			}) ? currentProductLicences.First(l => {
				return l.PenSerialNumber.Get().Equals(_serialNumber);
			}) : currentProductLicences.FirstOrDefault(l => {
				return !l.PenSerialNumber.IsPresent;
			});
			
			

			// Stops before anything is downloaded when no usable license exists, so no audio ends
			// up on the pen without one.
			if (currentProductLicences.Count == 0 || currentProductLicense == null) {
				onError?.Invoke(new InvalidOperationException("You don't have a free license for this product."));
				yield break;
			}
			
			

			var result = Optional<AudioProduct>.Empty();
			// Progress is split across two phases: download maps to 0–0.5 and copying to the pen
			// maps to 0.5–1. Pen progress of 0.4 is reported as 0.5 + 0.2 = 0.7.
			product.AudioFile.GetOrLoadFile(path => {
				// Paths containing ".zip" are installed as a container into AudioFolder; any other
				// path is installed as a single audio file.
				if (path.Contains(".zip")) {
					UsbPenAccessor.Instance.InstallAudioContainer(path, product.AudioFolder,
						complete => { result = Optional<AudioProduct>.Of(product); }, onError,
						progress => { onProgress?.Invoke(0.5f + (progress * 0.5f)); }, cancel);
				}
				else {
					UsbPenAccessor.Instance.InstallAudio(path, product.AudioFolder,
						complete => { result = Optional<AudioProduct>.Of(product); }, onError,
						progress => { onProgress?.Invoke(0.5f + (progress * 0.5f)); }, cancel);
				}
			}, onError, progress => { onProgress?.Invoke(progress * 0.5f); }, cancel);
			
			while (!result.IsPresent) {
				yield return null;
			}
			
			bool licenseUpdated = false;
			
			// Checked after the files are copied. When no user is present, the just-installed
			// audio is removed again, without callbacks, before the error is reported.
			if (!UserService.Instance.CurrentUser.IsPresent) {
				onError?.Invoke(new InvalidOperationException("No current user present, log in user first."));
				UsbPenAccessor.Instance.UninstallAudio(product.AudioFile.FileName, null, null);
				yield break;
			}
			
			// Binds the chosen license to this pen's serial number on the server.
			ApiAccessor.Instance.UpdateAssignedPen(
				currentProductLicense.Id,
				_serialNumber,
				complete => {
					licenseUpdated = true;
				},
				onError,
				null);

			while (!licenseUpdated) yield return null;

			bool keyFileInstalled = false;
			// The key file is fetched only after the license assignment has completed, and is then
			// written to the pen. Completion waits for the write, not just the download.
			ApiAccessor.Instance.GetPenKeyFile(_serialNumber, keyFile => {
				UsbPenAccessor.Instance.WriteKeyFile(keyFile, complete => {
					keyFileInstalled = true;
				}, onError, null);
			}, onError, null);

			while (!keyFileInstalled) yield return null;

			UpdateSpaceUsage();
			// The product joins the installed list only after the files, license and key file
			// steps have all finished.
			InstalledAudioProducts.Add(result.Get());
			onComplete?.Invoke(result.Get());
		}

		public IEnumerator Uninstall(Product product, OnComplete<List<Product>> onComplete, OnError onError, OnProgress onProgress = null) {
			// The refresh and onComplete run inside the uninstaller's callback, so they happen
			// only when the uninstall succeeds.
			if (!UsbPenAccessor.HasPenDrive) {
				onError?.Invoke(new NoPenConnectedException());
				yield break;
			}

			yield return _productUnInstaller.UninstallProduct(this, product, products => {
				
				UpdateSpaceUsage();
				UpdateInstalledGmeVersions();

				onComplete?.Invoke(products);
			}, onError);
		}

		/// <summary>
		/// Reverses the audio install: local copy and pen file first, then the license bound to
		/// this pen, then a fresh key file.
		/// </summary>
		public IEnumerator Uninstall(AudioProduct product, OnComplete<AudioProduct> onComplete, OnError onError, OnProgress onProgress = null) {
			if (!UsbPenAccessor.HasPenDrive) {
				onError?.Invoke(new NoPenConnectedException());
				yield break;
			}
			
			bool uninstalled = false;
			product.AudioFile.DeleteLocalFile(deleted => {
				UsbPenAccessor.Instance.UninstallAudio(product.AudioFile.FileName, (complete2) => {
					uninstalled = true;	
				}, onError);
			}, onError);
			
			while (!uninstalled) yield return null;

			// Licenses come from the current user through UserService, unlike TakeOwnership, which
			// reads the previous owner's licenses from the API.
			var licenses = new List<AudioContentLicense>(0);
			var licensesPulled = false;
			
			UserService.Instance.LoadLicenses(resultLicenses => {
				licenses = resultLicenses;	
				licensesPulled = true;
			}, onError);
			
			while (!licensesPulled) yield return null;

			var currentLicense = licenses.Find(l => {
				return l.PenSerialNumber.IsPresent && l.PenSerialNumber.Get() == _serialNumber && l.Content.Equals(product);
			});

			// The license release and key file rewrite happen only when a license bound to this
			// pen exists. Otherwise only the files are removed.
			if (currentLicense != null) {
				bool licenseReleased = false;
				ApiAccessor.Instance.ReleaseLicense(currentLicense.Id, (complete2) => {
					licenseReleased = true;
				}, onError);

				while (!licenseReleased) yield return null;

				bool keyFileInstalled = false;
				ApiAccessor.Instance.GetPenKeyFile(_serialNumber, keyFile => {
					UsbPenAccessor.Instance.WriteKeyFile(keyFile, complete => {
						keyFileInstalled = true;
					}, onError, null);
				}, onError, null);

				while (!keyFileInstalled) yield return null;
			}

			UpdateSpaceUsage();

			// The product leaves the installed list whether or not a license was released.
			InstalledAudioProducts.Remove(product);
			onComplete?.Invoke(product);
		}

		public IEnumerator UpdateSingleContent(Product product, OnComplete<Product> onComplete, OnError onError, OnProgress onProgress = null,
		                                       CancellationTokenSource cancel = null) {
			if (!UsbPenAccessor.HasPenDrive) {
				onError?.Invoke(new NoPenConnectedException());
				yield break;
			}

			// Phase one deletes every game file locally and on the pen, all in parallel. Each
			// pen-side completion removes its file from this queue, and the loop below waits for
			// it to empty.
			var uninstallQueue = product.GameFiles.ToList();
			float overallProgress;
			List<GameFile> queue;
			int fileCount;
			product.GameFiles.ForEach(file => {
				file.DeleteLocalFile(deleted => {
					UsbPenAccessor.Instance.UninstallProduct(file.FileName, complete => {
						uninstallQueue.Remove(file);
					}, onError);
					
					// Version data is refreshed right after each local deletion, once the pen-side
					// uninstall has been started.
					UpdateInstalledGmeVersions();
				}, onError);
			});

			while (uninstallQueue.Count != 0) {
				yield return null;
			}

			// The product is left out of the installed list between the two phases and is added
			// back only after every file is reinstalled.
			InstalledProducts.Remove(product);
			
			overallProgress = 0f;
			// Phase two downloads and installs all files in parallel. overallProgress counts
			// finished files, and each completion removes its file from queue.
			queue = product.GameFiles.ToList();
			fileCount = queue.Count;
			product.GameFiles.ForEach(file => {
				file.GetOrLoadFile(
					path => {
						UsbPenAccessor.Instance.InstallProduct(path,
							complete => {
								overallProgress += 1;
								queue.Remove(file);
							}, onError,
							progress => {
								// With 4 files, 2 done and the current one halfway onto the pen,
								// this reports 0.5 + ((2 + 0.5) / 4) * 0.5 = 0.8125. Download
								// progress uses the same formula without the 0.5 offset.
								onProgress?.Invoke(0.5f + ((overallProgress + progress) / fileCount) * 0.5f);
							}, cancel
						);
					},
					error => onError?.Invoke(error),
					progress => {
						onProgress?.Invoke(((overallProgress + progress) / fileCount) * 0.5f);
					},
					cancel
				);
			});

			while (queue.Count != 0) {
				yield return null;
			}

			UpdateSpaceUsage();
			UpdateInstalledGmeVersions();
			InstalledProducts.Add(product);
			onComplete?.Invoke(product);
		}

		public IEnumerator UpdateFirmware(OnComplete<Firmware> onComplete, OnError onError, OnProgress onProgress = null) {
			if (!UsbPenAccessor.HasPenDrive) {
				onError?.Invoke(new NoPenConnectedException());
				yield break;
			}

			if (!ManagerService.Instance.Config.IsPresent) {
				onError?.Invoke(new InvalidOperationException("No local config present. Call 'IManagerService.LoadConfig' first."));
				yield break;
			}

			var config = ManagerService.Instance.Config.Get();
			var result = Optional<Firmware>.Empty();
			// Picks firmware for this generation whose version differs from the installed one,
			// higher or lower. Any and First share the predicate, so First cannot throw.
			if (!config.Firmwares.Any(fw => fw.PenGeneration == _generation && _firmwareVersion != fw.Version)) {
				onError?.Invoke(
					new InvalidOperationException("No local config present. Call 'IManagerService.LoadConfig' first."));
				yield break;
			}

			var toInstall = config.Firmwares
				.First(fw => fw.PenGeneration == _generation && _firmwareVersion != fw.Version);
			toInstall.GetOrLoadFile(path => {
				// The language passed to the pen comes from ManagerService, not from this pen's
				// own _language.
				UsbPenAccessor.Instance.InstallFirmware(path, toInstall.Checksum, ManagerService.Instance.Language, _generation, complete => {
					result = Optional<Firmware>.Of(toInstall);
				}, onError, onProgress);
			}, onError);

			while (!result.IsPresent) {
				yield return null;
			}

			onComplete?.Invoke(result.Get());
		}

		public IEnumerator Initialize(OnComplete<Firmware> onComplete, OnError onError, OnProgress onProgress = null) {
			if (!UsbPenAccessor.HasPenDrive) {
				onError?.Invoke(new NoPenConnectedException());
				yield break;
			}

			if (!ManagerService.Instance.Config.IsPresent) {
				onError?.Invoke(new InvalidOperationException("No local config present. Call 'IManagerService.LoadConfig' first."));
				yield break;
			}

			var result = Optional<Firmware>.Empty();
			// The first firmware for this generation is used whatever its version. Download maps
			// to 0–0.5 and the pen step to 0.5–1.
			if (!ManagerService.Instance.Config.Get().Firmwares.Any(fw => fw.PenGeneration == _generation)) {
				onError?.Invoke(new InvalidOperationException("No fitting firmware found for the connected pen and target language " + _language));
				yield break;
			}

			var toInstall = ManagerService.Instance.Config.Get().Firmwares
				.First(fw => fw.PenGeneration == _generation);
			toInstall.GetOrLoadFile(filepath => {
				UsbPenAccessor.Instance.Initialize(ManagerService.Instance.Language, filepath, toInstall.Checksum, _generation,
					complete => {
						result = Optional<Firmware>.Of(toInstall);
					}, onError, progress => {
						onProgress?.Invoke(0.5f + (progress * 0.5f));
					});
			}, onError, progress => {
				onProgress?.Invoke(progress * 0.5f);
			});

			while (!result.IsPresent) {
				yield return null;
			}

			onComplete?.Invoke(result.Get());
		}

		public IEnumerator ChangeLanguage(Language lang, OnComplete<Firmware> onComplete, OnError onError, OnProgress onProgress = null) {
			if (!UsbPenAccessor.HasPenDrive) {
				onError?.Invoke(new NoPenConnectedException());
				yield break;
			}

			// The language must appear in PenInfo.LanguageCompatibilty for this generation; an
			// unknown generation supports none.
			if (!SupportedLanguages.Contains(lang)) {
				onError?.Invoke(new InvalidOperationException("This pen (" + _generation + ", " + _serialNumber + ") does not support the desired language (" + lang + ")"));
				yield break;
			}

			if (!ManagerService.Instance.Config.IsPresent) {
				onError?.Invoke(new InvalidOperationException("No local config present. Call 'IManagerService.LoadConfig' first."));
				yield break;
			}

			var targetConfig = Optional<Config>.Empty();
			Exception configException = null;
			// A config for the target language's locale and the current operating system is
			// fetched from the server. Its firmware list, not the local config's, decides what is
			// installed.
			ApiAccessor.Instance.GetConfig(lang.ToLocaleString(), PlatformHelper.GetOperatingSystem(),
				skeleton => {
					// A parse failure is captured so the wait loop can end and the error be
					// reported, instead of waiting on a config that never arrives.
					try {
						targetConfig = Optional<Config>.Of(Config.FromSkeleton(skeleton));
					} catch (Exception exception) {
						configException = exception;
					}
				}, onError);

			// Ends as soon as either a config or a parse exception is present.
			while (!targetConfig.IsPresent && configException == null) {
				yield return null;
			}

			if (configException != null) {
				onError?.Invoke(configException);
				yield break;
			}


			var result = Optional<Firmware>.Empty();
			if (!targetConfig.Get().Firmwares.Any(fw => fw.PenGeneration == _generation)) {
				onError?.Invoke(new InvalidOperationException("No fitting firmware found for the connected pen and target language " + lang));
				yield break;
			}

			// As in Initialize, the first firmware for this generation is used, with the same
			// 0–0.5 download and 0.5–1 install progress split.
			var toInstall = targetConfig.Get().Firmwares.First(fw => fw.PenGeneration == _generation);
			toInstall.GetOrLoadFile(path => {
				UsbPenAccessor.Instance.ChangeLanguage(lang, path, _generation, complete => {
					result = Optional<Firmware>.Of(toInstall);
				}, onError, progress => {
					onProgress?.Invoke(0.5f + (progress * 0.5f));
				});
			}, onError, progress => {
				onProgress?.Invoke(progress * 0.5f);
			});

			while (!result.IsPresent) {
				yield return null;
			}

			onComplete?.Invoke(result.Get());
		}

		public IEnumerator CheckAndDeleteCorruptGameFiles(OnComplete<List<Product>> onComplete, OnError onError,
		                                                  OnProgress onProgress = null) {
			if (!UsbPenAccessor.HasPenDrive) {
				onError?.Invoke(new NoPenConnectedException());
				yield break;
			}

			var overallProgress = 0f;
			var corruptFiles = new List<GameFile>(0);
			// Flattens the game files of all installed products. A copy is iterated because each
			// verification callback removes its file from queue.
			var queue = InstalledProducts.SelectMany(p => p.GameFiles).ToList();
			var fileCount = queue.Count;

			foreach (var f in queue.ToList()) {
				var valid = Optional<bool>.Empty();
				// Files are verified one at a time: each iteration waits for its result before the
				// next check starts.
				UsbPenAccessor.Instance.VerifyProductCheckSum(f.FileName, verified => {
					valid = Optional<bool>.Of(verified);
					if (!verified) {
						corruptFiles.Add(f);
					}

					queue.Remove(f);
					overallProgress += 1;
				}, onError, progress => {
					// With 3 files, the second halfway done gives (1 + 0.5) / 3 = 0.5.
					onProgress?.Invoke((overallProgress + progress) / fileCount);
				});
				while (!valid.IsPresent) yield return null;
			}

			while (queue.Count != 0) {
				yield return null;
			}

			var corruptProducts = new List<Product>();

			if (corruptFiles.Count > 0) {
				// Corrupt files are deleted locally and on the pen in parallel. The wait below
				// ends when every pen-side removal has reported back.
				var uninstallQueue = corruptFiles.ToList();
				corruptFiles.ForEach(file => {
					file.DeleteLocalFile(deleted => {
						UsbPenAccessor.Instance.UninstallProduct(file.FileName, complete => {
							uninstallQueue.Remove(file);
						}, onError);
					}, onError);
				});

				while (uninstallQueue.Count != 0) {
					yield return null;
				}

				// Each corrupt file is mapped back to its catalog product, so this needs a loaded
				// catalog. A product with two corrupt files appears twice.
				corruptProducts = corruptFiles
					.Select(f => ManagerService.Instance.Catalog.Get().FindProductByGmeFilename(f.FileName).Get())
					.ToList();
				corruptProducts.ForEach(p => InstalledProducts.Remove(p));
				UpdateSpaceUsage();
				UpdateInstalledGmeVersions();
			}

			// Reports an empty list when every file verified correctly.
			onComplete.Invoke(corruptProducts);
		}

		/// <summary>
		/// This method will erase recordings on the pen. These recordings are not the same thing as orderable audioproducts! <br/>
		/// Most times these recordings are not valuable and can be deleted.
		/// </summary>
		public IEnumerator DeleteRecordings(OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null) {
			// Removes the pen's recordings, then re-reads their count. onComplete gets a
			// placeholder object because there is no result value.
			if (!UsbPenAccessor.HasPenDrive) {
				onError?.Invoke(new NoPenConnectedException());
				yield break;
			}

			var done = false;
			UsbPenAccessor.Instance.DeleteRecordings(complete => {
				done = true;
			}, error => {
				onError?.Invoke(error);
			}, onProgress);

			while (!done) {
				yield return null;
			}

			UpdateNumberOfRecordings();
			onComplete?.Invoke(new object());
		}


		public override string ToString() {
			// Multi-line summary of identity and firmware fields only; content lists and storage
			// figures are left out.
			return new StringBuilder()
				.Append("\n{")
				.Append($"\n\tgeneration={_generation}")
				.Append($"\n\tlanguage={_language}")
				.Append("\n\tfwDescriptor=" + _firmwareDescriptor)
				.Append($"\n\tfwVersion={_firmwareVersion}")
				.Append($"\n\tisInitialized={_isInitialized}")
				.Append("\n\tserialNumber=" + _serialNumber)
				.Append("\n}")
				.ToString();
		}

		private DateTime GmeVersionToDate(string version) {
			// Parses a version such as an eight-digit year-month-day string with the invariant
			// culture. Any other shape throws FormatException.
			return DateTime.ParseExact(version, "yyyyMMdd", CultureInfo.InvariantCulture);
		}

		private void UpdateSpaceUsage() {
			// Throws NoPenConnectedException when the drive is missing. In the coroutines this
			// escapes the iterator; UpdateVolatileData catches and logs it.
			if (!UsbPenAccessor.HasPenDrive) {
				throw new NoPenConnectedException();
			}

			_freeSpace = UsbPenAccessor.Instance.FreeSpace;
			_usedSpace = UsbPenAccessor.Instance.UsedSpace;
		}

		private void UpdateNumberOfRecordings() {
			// Reads the recording count straight from the accessor, with no drive check.
			_numberOfRecordings = UsbPenAccessor.Instance.Recordings.Count;
		}

		private void UpdateInstalledGmeVersions() {
			if (!UsbPenAccessor.HasPenDrive) {
				throw new NoPenConnectedException();
			}
			
			// ProductVersions yields an empty map for an uninitialized pen, so ContentNeedsUpdate
			// then finds nothing to update.
			_installedGmeVersions = ProductVersions;
		}

		/// <summary>
		/// Checks the content of the pen and returns whether the specified game is present or not.
		/// </summary>
		/// <param name="filename">The filename, which is used to identify a tiptoi game.</param>
		/// <returns>true if the game with the specified filename is installed on the pen</returns>
		public bool GmeFileExists(string filename) {
			// Filenames are compared case-insensitively with the invariant culture against the
			// drive's installed list, not against the cached product list.
			foreach (string s in UsbPenAccessor.Instance.InstalledProducts) {
				if (s.Equals(filename, StringComparison.InvariantCultureIgnoreCase)) {
					return true;
				}
			}

			return false;
		}

		public void RepairLanguageFileIfBroken() {
			// The check runs synchronously; only the repair is callback based. A repair error is
			// rethrown from inside the error callback.
			if (!UsbPenAccessor.Instance.VerifyLanguageFile(_generation)) {
				UsbPenAccessor.Instance.RepairLanguageFile(_generation, onComplete => {
					Debug.Log("Repaired language file.");
				}, ex => {
					throw ex;
				});
			}
		}

		public void UpdateVolatileData() {
			// Products and audios are refreshed first, then storage, versions and recordings. The
			// first exception stops the remaining steps and is only logged.
			try {
				UpdateInstalledProducts();
				UpdateInstalledAudios();
				UpdateSpaceUsage();
				UpdateInstalledGmeVersions();
				UpdateNumberOfRecordings();
			} catch (Exception e) {
				Debug.LogError(e);
			}
		}

		private void UpdateInstalledProducts() {
			if (!ManagerService.Instance.Catalog.IsPresent) {
				Debug.LogError("Could not fetch installed Audios because Catalog is missing.");
				_installedAudioProducts = new List<AudioProduct>();
			}

			// Installed game filenames from the drive are resolved to products through the
			// catalog.
			var catalog = ManagerService.Instance.Catalog.Get();

			var installedProductNames = UsbPenAccessor.Instance.InstalledProducts;
			_installedProducts = catalog.GetProductsByInstalledFileNames(installedProductNames);
		}

		private void UpdateInstalledAudios() {
			if (!ManagerService.Instance.Catalog.IsPresent) {
				Debug.LogError("Could not fetch installed Audios because Catalog is missing.");
				_installedAudioProducts = new List<AudioProduct>();
			}

			var catalog = ManagerService.Instance.Catalog.Get();

			var installedAudioProductNames = UsbPenAccessor.Instance.InstalledAudioProducts;
			// Audio names the catalog cannot resolve are dropped, so unknown content on the pen
			// does not appear in the list.
			_installedAudioProducts = installedAudioProductNames.Select(catalog.FindAudioProduct).Where(a => a.IsPresent).Select(a => a.Get()).ToList();

		}

		public Dictionary<string, string> ProductVersions {
			get {
				if (IsInitialized) {
					// Built fresh from the drive on every read. ToDictionary throws
					// ArgumentException if two entries share a filename.
					return UsbPenAccessor.Instance.InstalledProductList.ToDictionary(p => p.filename, p => p.version);
				}

				return new Dictionary<string, string>(0);
			}
		}

		public string SerialNumber => _serialNumber;

		public string FirmwareDescriptor => _firmwareDescriptor;

		public Generation Generation => _generation;

		public Language Language => _language;

		public List<Product> InstalledProducts => _installedProducts;

		public List<AudioProduct> InstalledAudioProducts => _installedAudioProducts;

		public int NumberOfRecordings => _numberOfRecordings;

		public int FreeSpace => _freeSpace;

		public int UsedSpace => _usedSpace;

		public bool IsInitialized => _isInitialized;

		/// <summary>
		/// An empty list for a generation missing from the compatibility map, so ChangeLanguage
		/// then refuses every language.
		/// </summary>
		public List<Language> SupportedLanguages =>
			PenInfo.LanguageCompatibilty.ContainsKey(_generation) ? PenInfo.LanguageCompatibilty[_generation] : new List<Language>();

		public bool SupportsAudio => PenInfo.AudioSupportedGenerations.Contains(_generation);

		/// <summary>
		/// Only the REV12 generation reports Wi-Fi support.
		/// </summary>
		public bool SupportsWifi => _generation == Generation.REV12;

		public List<Product> ContentNeedsUpdate {
			get {
				if (!ManagerService.Instance.Catalog.IsPresent) {
					throw new InvalidOperationException("No catalog present, call LoadCatalog first");
				}

				var needUpdate = new List<Product>(0);
				// Uses the cached version map from the last refresh, not the drive. A pen file
				// whose date is earlier than its catalog file's date marks the product; a product
				// with several outdated files is listed once for each.
				_installedGmeVersions.ToList().ForEach(e => {
					var product = ManagerService.Instance.Catalog.Get().FindProductByGmeFilename(e.Key);

					// Filenames not in the catalog, or whose product lacks that game file, are
					// skipped, not reported.
					if (!product.IsPresent) {
						return;
					}

					var gameFile = product.Get().FindGameFile(e.Key);

					if (!gameFile.IsPresent) {
						return;
					}

					var penDate = GmeVersionToDate(e.Value);
					var catalogDate = GmeVersionToDate(gameFile.Get().Version);
					if (penDate.CompareTo(catalogDate) < 0) {
						needUpdate.Add(product.Get());
					}
				});

				return needUpdate;
			}
		}

		public bool FirmwareNeedsUpdate {
			get {
				if (!ManagerService.Instance.Config.IsPresent) {
					throw new InvalidOperationException("No local config present. Call 'IManagerService.LoadConfig' first.");
				}

				// True only when this generation has firmware with a strictly higher version.
				// UpdateFirmware, by contrast, picks any firmware whose version differs.
				return ManagerService.Instance.Config.Get().Firmwares
					.Any(fw => _generation == fw.PenGeneration && _firmwareVersion < fw.Version);
			}
		}
	}
}
