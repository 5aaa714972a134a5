/*
 * Builds the in-app optimization manager from the device manager and async job executor held by
 * the application graph, plus a new file-backed storage. Each call creates a fresh manager, which
 * reads storage again in its constructor.
 */
using Async;
using Devices;
using BRAROTIA.GameEvent;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace InAppOptimization
{
    public class InAppOptimizationModule
    {
        public InAppOptimizationModule()
        {
        }

        public InAppOptimizationManager CreateInAppOptimizationManager()
        {
            var deviceManager = GuitarApplication.ApplicationGraph.GetDeviceManager();
            var asyncJobExecutor = GuitarApplication.ApplicationGraph.GetAsyncJobExecutor();
            var inAppOptimizationStorage = CreateInappOptimizationStorage();
            return new InAppOptimizationManagerImpl(deviceManager, asyncJobExecutor, inAppOptimizationStorage);
        }

        private static InAppOptimizationStorage CreateInappOptimizationStorage()
        {
            return new InAppOptimizationStorageImpl();
        }
    }
}
