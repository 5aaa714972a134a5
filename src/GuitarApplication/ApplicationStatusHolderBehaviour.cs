/*
 * Asks a remote configuration service whether this app version on this platform is in dev,
 * deployed or neither, and keeps the answer in a lazily created shared instance. RunStep wraps the
 * request coroutine in a job for the graph's async executor and calls back when the job ends. The
 * response is JSON whose status field maps to one of three internal states. No network, a network
 * or HTTP error, or an unknown value leaves the app as not deployed. Whether a response arrived at
 * all is tracked separately.
 */
using UnityEngine.Networking;
using System;
using System.Collections;
using Async;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace GuitarApplication
{
    public class ApplicationStatusHolderBehaviour : ApplicationStatusHolder
    {
        private enum AppStatus
        {
            Dev,
            NoDeployed,
            Deployed
        }

        private static ApplicationStatusHolderBehaviour _instance = null;

        public static ApplicationStatusHolderBehaviour Instance
        {
            get
            {
                // If there is no instance yet, then create one
                if (_instance == null) 
                {
                    _instance = new ApplicationStatusHolderBehaviour();
                }

                return _instance;
            }
        }

        private const string EndPoint = "https://remote-config.example/remote-config-learning-guitar";

        private const string VersionParamKey = "version";
        private const string PlatformParamKey = "platform";

        private const string ResponseStatusKey = "status";
        private const string DevAppStatusValue = "dev";
        private const string DeployedAppStatusValue = "deployed";

        private bool _didReceiveServerResponse;

        /// <summary>
        /// Starts as not deployed, so IsDeployed is false until an answer says otherwise.
        /// </summary>
        private AppStatus _internalAppStatus = AppStatus.NoDeployed;

        public ApplicationStatusHolderBehaviour()
        {
            // Flag setting
            _didReceiveServerResponse = false;
        }


        public bool IsDeployed()
        {
            // Both the dev and the deployed status count as deployed.
            return _internalAppStatus != AppStatus.NoDeployed;
        }

        /// <summary>
        /// Runs the status request on the graph's job executor; onDone is called whether it ends,
        /// fails or throws.
        /// </summary>
        public void RunStep(Action onDone)
        {
            // The device manager's runtime type name is sent as the platform parameter.
            var request = AppStatusRetrievingRequest(ApplicationGraph.GetDeviceManager().GetRuntimeTypeName());
            ApplicationGraph.GetAsyncJobExecutor().Execute(new AsyncJob(request, succeeded => onDone()));
        }

        public bool DidReceiveStatusFromServer()
        {
            return _didReceiveServerResponse;
        }

        public IEnumerator AppStatusRetrievingRequest(string devicePlatform)
        {
            // The query string carries the application version and the platform name as its two
            // parameters.
            string url = EndPoint + "?" + VersionParamKey + "=" + Application.version + "&" + PlatformParamKey + "=" + devicePlatform;
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                
                // Checked after the send: with no network the status is reset and the response
                // flag stays false.
                if(Application.internetReachability == NetworkReachability.NotReachable)
                {
                    _internalAppStatus = AppStatus.NoDeployed;
                    yield break;
                }

                // Set before the error check, so a network or HTTP error still counts as a
                // received response.
                _didReceiveServerResponse = true;

                if (request.isNetworkError || request.isHttpError)
                {
                    _internalAppStatus = AppStatus.NoDeployed;
                    yield break;
                }

                string responseText = request.downloadHandler.text;

                // Expects a JSON object with a string "status" member; its value picks the state
                // below.
                JObject responseDictionary = JObject.Parse(responseText);
                string appStatusString = responseDictionary[ResponseStatusKey].ToObject<string>();

                switch (appStatusString) 
                {
                    case DevAppStatusValue:
                    {
                        _internalAppStatus = AppStatus.Dev;
                        break;
                    }

                    case DeployedAppStatusValue:
                    {
                        _internalAppStatus = AppStatus.Deployed;
                        break;
                    }

                    default:
                    {
                         _internalAppStatus = AppStatus.NoDeployed;
                        break;
                    }
                }
            }
        }
    }
}
