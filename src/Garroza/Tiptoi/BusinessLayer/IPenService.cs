/*
 * Controls the pen: connection checks, server registration and ownership, installing and removing
 * game and audio products, firmware and language changes, recordings and corrupt game files. Every
 * operation reports through callbacks. Only the two Install overloads and UpdateSingleContent
 * accept a CancellationTokenSource.
 */
using System.Collections.Generic;
using System.Threading;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.BusinessLayer
{
    public interface IPenService
    {
        bool PenIsConnected { get; }

        void StartConnectionChecks();

        void StopConnectionChecks();

        /// <summary>
        /// Looks up a pen by serial number, unlike Register and TakeOwnership, which take no pen
        /// argument.
        /// </summary>
        void GetPenRegistration(string serialnumber, OnComplete<PenRegistration> onComplete, OnError onError, OnProgress onProgress = null);

        void Register(OnComplete<PenRegistration> onComplete, OnError onError, OnProgress onProgress = null);

        void TakeOwnership(OnComplete<PenRegistration> onComplete, OnError onError, OnProgress onProgress = null);

        void Install(Product product, OnComplete<Product> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null);

        void Install(AudioProduct product, OnComplete<AudioProduct> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null);

        /// <summary>
        /// Reports a list of products rather than only the one passed in.
        /// </summary>
        void Uninstall(Product product, OnComplete<List<Product>> onComplete, OnError onError, OnProgress onProgress = null);

        void Uninstall(AudioProduct product, OnComplete<AudioProduct> onComplete, OnError onError, OnProgress onProgress = null);

        void UpdateFirmware(OnComplete<Firmware> onComplete, OnError onError, OnProgress onProgress = null);

        /// <summary>
        /// Initialize, UpdateFirmware and ChangeLanguage each report a Firmware as their result.
        /// </summary>
        void Initialize(OnComplete<Firmware> onComplete, OnError onError, OnProgress onProgress = null);

        void ChangeLanguage(Language lang, OnComplete<Firmware> onComplete, OnError onError, OnProgress onProgress = null);

        void UpdateSingleContent(Product product, OnComplete<Product> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null);

        /// <summary>
        /// Reports only a bool, unlike CheckRegistrationStatus, which tells the four registration
        /// states apart.
        /// </summary>
        void CheckIsRegisteredToCurrentUser(OnComplete<bool> onComplete, OnError onError, OnProgress onProgress = null);

        void CheckIsUnregistered(OnComplete<bool> onComplete, OnError onError, OnProgress onProgress = null);

        /// <summary>
        /// Reports the affected products as a list.
        /// </summary>
        void CheckAndDeleteCorruptGameFiles(OnComplete<List<Product>> onComplete, OnError onError, OnProgress onProgress = null);

        void DeleteRecordings(OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null);

        void CheckRegistrationStatus(OnComplete<PenRegistrationStatus> onComplete, OnError onError, OnProgress onProgress = null);
    }
}
