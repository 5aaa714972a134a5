/*
 * Startup controller that gives a one-item resource list to the assigned RequiredResourceLoader
 * and moves to the main demo menu when every resource reports loaded. Awake checks the loader and
 * builds the list; Start begins loading, so the list exists before the loader reads it.
 */
using System;
using System.Collections.Generic;
using BRAROTIA.Core.Demo;
using UnityEngine;

namespace BRAROTIA.Core.StartApplication.Demo
{
    public class StartApplicationDemoController : MonoBehaviour
    {
        public RequiredResourceLoader InternalResourceLoader;

        private List<IRequiredResource> _requiredResources;

        private void Awake()
        {
            if (InternalResourceLoader == null)
            {
                throw new ArgumentException("Resource Loader cannot be null.");
            }
            
            var dummyRequiredResource = new DummyRequiredResource("ID#1");
            _requiredResources = new List<IRequiredResource> { dummyRequiredResource };
        }
        
        private void Start()
        {
            LoadRequiredResources();
        }

        private void LoadRequiredResources()
        {
            InternalResourceLoader.Load(_requiredResources, success =>
            {
                if (success)
                {
                    StartApp();
                }
                else
                {
                    // Thrown inside the loader's coroutine callback, so no scene change happens
                    // and the app stays on this scene.
                    throw new Exception("Required resources failed");
                }
            });
        }
        
        private static void StartApp()
        {
            Router.GoToMainDemoScreen();
        }
    }
}
