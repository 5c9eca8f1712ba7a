/*
 * A singleton that fronts the currently connected pen. Awake caches the API accessor and wakes
 * PenConnection; searching for a pen is started and stopped only through the two connection-check
 * methods. GetPenRegistration queries the API by serial number and needs no connected pen. Every
 * other public method first checks PenIsConnected. If no pen is connected, it reports
 * NoPenConnectedException through onError and returns. Otherwise it starts the matching Pen
 * coroutine on this object, which then owns the callbacks.
 */
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.PenAccess;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Garroza.Tiptoi.BusinessLayer
{
    public class PenService : UnitySingleton<PenService>, IPenService
    {
        /// <summary>
        /// Set in Awake, so GetPenRegistration needs Awake to have run first.
        /// </summary>
        private ApiAccessor _apiAccessor;

        private PenService()
        {
        }

        /// <summary>
        /// Read from PenConnection on every access, so each call acts on whichever pen is current
        /// at that moment.
        /// </summary>
        static Optional<Pen> CurrentPen => PenConnection.CurrentPen;

        public bool PenIsConnected => PenConnection.CurrentPen.IsPresent;

        public override void Awake()
        {
            base.Awake();
            _apiAccessor = ApiAccessor.Instance;
            // Wakes the connection layer without starting the repeated search.
            PenConnection.Wake();
            Debug.Log("PenService initialized");
        }

        public void StartConnectionChecks()
        {
            Debug.Log("Connection checks started");
            // Keeps searching until StopConnectionChecks is called.
            PenConnection.StartSearchingRepeatedly();
        }

        public void StopConnectionChecks()
        {
            Debug.Log("Connection checks stopped");
            PenConnection.StopSearchingRepeatedly();
        }

        public void GetPenRegistration(string serialnumber, OnComplete<PenRegistration> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log($"GetPenRegistration called with serialnumber={serialnumber}");
            // Calls the API directly, so a result comes back even with no pen connected.
            _apiAccessor.GetPen(serialnumber, skeleton =>
            {
                PenRegistration penRegistration = PenRegistration.FromSkeleton(skeleton);
                onComplete?.Invoke(penRegistration);
            }, onError, progress =>
            {
                onProgress?.Invoke(progress);
            });
        }

        public void Register(OnComplete<PenRegistration> onComplete, OnError onError, OnProgress onProgress = null)
        {
            // The presence check and Get happen within the same call, so Get is only reached when
            // a pen was present at check time.
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().Register(onComplete, onError, onProgress));
        }

        public void TakeOwnership(OnComplete<PenRegistration> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().TakeOwnership(onComplete, onError, onProgress));
        }

        /// <summary>
        /// This overload takes a Product and reports it back; the next overload does the same for
        /// AudioProduct, with an optional cancel source in both.
        /// </summary>
        public void Install(Product product, OnComplete<Product> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().Install(product, onComplete, onError, onProgress, cancel));
        }

        public void Install(AudioProduct product, OnComplete<AudioProduct> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().Install(product, onComplete, onError, onProgress, cancel));
        }

        /// <summary>
        /// Removing a Product reports a list of products, while the AudioProduct overload below
        /// reports the single audio product.
        /// </summary>
        public void Uninstall(Product product, OnComplete<List<Product>> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().Uninstall(product, onComplete, onError, onProgress));
        }

        public void Uninstall(AudioProduct product, OnComplete<AudioProduct> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().Uninstall(product, onComplete, onError, onProgress));
        }

        /// <summary>
        /// UpdateFirmware, Initialize and ChangeLanguage all report a Firmware on success.
        /// </summary>
        public void UpdateFirmware(OnComplete<Firmware> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().UpdateFirmware(onComplete, onError, onProgress));
        }

        public void Initialize(OnComplete<Firmware> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().Initialize(onComplete, onError, onProgress));
        }

        public void ChangeLanguage(Language lang, OnComplete<Firmware> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().ChangeLanguage(lang, onComplete, onError, onProgress));
        }

        /// <summary>
        /// The cancel source is handed to the pen's coroutine, which decides when to honour it.
        /// </summary>
        public void UpdateSingleContent(Product product, OnComplete<Product> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().UpdateSingleContent(product, onComplete, onError, onProgress, cancel));
        }

        /// <summary>
        /// Both registration checks report a bool through onComplete rather than through onError.
        /// </summary>
        public void CheckIsRegisteredToCurrentUser(OnComplete<bool> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().CheckIsRegisteredToCurrentUser(onComplete, onError, onProgress));
        }

        public void CheckIsUnregistered(OnComplete<bool> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().CheckIsUnregistered(onComplete, onError, onProgress));
        }

        /// <summary>
        /// Reports the list of products produced by the pen's corrupt-file check.
        /// </summary>
        public void CheckAndDeleteCorruptGameFiles(OnComplete<List<Product>> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().CheckAndDeleteCorruptGameFiles(onComplete, onError, onProgress));
        }

        public void DeleteRecordings(OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().DeleteRecordings(onComplete, onError, onProgress));
        }

        /// <summary>
        /// Reports a PenRegistrationStatus value instead of the bools given by the two checks
        /// above.
        /// </summary>
        public void CheckRegistrationStatus(OnComplete<PenRegistrationStatus> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!PenIsConnected) { onError?.Invoke(new NoPenConnectedException()); return; }
            CoroutineUtils.StartSmoothCoroutine(this, CurrentPen.Get().CheckRegistrationStatus(onComplete, onError, onProgress));
        }
    }
}
