/*
 * Runs one Update loop that invokes registered callbacks each frame, plus coroutine helpers that
 * run an action after a wait. Callbacks fire only while IsEnabled is true, and it starts false
 * until set. Wake must create the lists before any registration. Each registration also records
 * the short type name of the calling code in a serialized list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class UpdateManager : MonoBehaviour
    {
        /// <summary>
        /// Names of registering types, kept beside the callbacks; the update loop never reads them
        /// and Wake resets the list.
        /// </summary>
        [SerializeField, Inline(false)] List<string> _subscriberTypes;
        
        bool _isEnabled;

        List<Action> _updateSubscriptions;

        static UpdateManager _instance;

        public void Wake()
        {
            _updateSubscriptions = new List<Action>();
            _subscriberTypes = new List<string>();
        }
        
        void Update()
        {
            if (!_isEnabled)
            {
                return;
            }
            
            // The indexed loop runs callbacks in registration order; a delegate already present is
            // never added twice.
            for (var i = 0; i < _updateSubscriptions.Count; i++)
            {
                _updateSubscriptions[i].Invoke();
            }
        }

        public void RegisterUpdateCallback(Action callback)
        {
            if(!_updateSubscriptions.Contains(callback))
            {
                // Frame 1 is the method that called this one, so the recorded name is the caller's
                // type, e.g. Garroza.Tiptoi.UILayer.MainUI becomes MainUI.
                var callerType = new StackFrame(1).GetMethod().DeclaringType.ToString();
                _subscriberTypes.Add(ClearNameSpace(callerType));
                _updateSubscriptions.Add(callback);
            }
        }
        public void DeregisterUpdateCallback(Action callback)
        {
            if(_updateSubscriptions.Contains(callback))
            {
                var callerType = new StackFrame(1).GetMethod().DeclaringType;
                _subscriberTypes.Remove(ClearNameSpace(callerType.ToString()));
                _updateSubscriptions.Remove(callback);
            }
        }
        
        string ClearNameSpace(string callerTypeString)
        {
            var typeAsArray = callerTypeString.Split('.');
            return typeAsArray[typeAsArray.Length - 1];
        }
        
        public void DeclareAsSingleton()
        {
            _instance = this;
        }

        public static UpdateManager Instance
        {
            get { return _instance; }
        }
        
        public void WaitOneFrameThen(Action execute)
        {
            // Yielding null resumes on the next frame, so the action runs one frame later.
            StartCoroutine(WaitThen(null, execute));
        }

        public void WaitToEndOfFrameThen(Action execute)
        {
            StartCoroutine(WaitThen(new WaitForEndOfFrame(), execute));
        }

        public void WaitSecondsThen(float seconds, Action execute)
        {
            StartCoroutine(WaitThen(new WaitForSeconds(seconds), execute));
        }
        
        public void WaitSecondsThen(WaitForSeconds seconds, Action execute)
        {
            StartCoroutine(WaitThen(seconds, execute));
        }

        /// <summary>
        /// These coroutines run on this component, so pending actions are dropped if its game
        /// object is deactivated or destroyed.
        /// </summary>
        IEnumerator WaitThen(YieldInstruction waitInstr, Action execute)
        {
            yield return waitInstr;
            execute.Invoke();
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
    }
}
