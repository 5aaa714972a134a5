/*
 * Loads startup resources one after another inside a coroutine and reports through a callback
 * whether all of them ended up loaded. Each resource decides whether it needs loading and supplies
 * its own coroutine, which receives the status label to write progress into.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BRAROTIA.Core.StartApplication
{
    public abstract class IRequiredResource
    {
        public abstract bool NeedToBeLoaded();
        public abstract IEnumerator Load(Text statusLabel);
    }
    
    public class RequiredResourceLoader : MonoBehaviour
    {
        public Text InternalStatusText;

        private void Awake()
        {
            if (InternalStatusText == null)
            {
                throw new ArgumentException("Status text cannot be null.");
            }
        }
        
        public void Load(List<IRequiredResource> requiredResources, Action<bool> doOnFinish)
        {
            StartCoroutine(LoadJob(requiredResources, doOnFinish));
        }

        private IEnumerator LoadJob(List<IRequiredResource> requiredResources, Action<bool> doOnFinish)
        {
            // Allow the app to be fully loaded before starting the loading ticket
            yield return null;
            
            foreach (var resource in requiredResources)
            {
                if (resource.NeedToBeLoaded())
                {
                    yield return resource.Load(InternalStatusText);
                }
            }
            
            // Success is judged by asking each resource again after all loads ran, so a resource
            // whose Load finished without clearing its need makes the result false. An empty list
            // gives true.
            var success = true;
            foreach (var resource in requiredResources)
            {
                if (resource.NeedToBeLoaded())
                {
                    success = false;
                }
            }
            
            doOnFinish(success);
        }
    }
}
