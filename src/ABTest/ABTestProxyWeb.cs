/*
 * Finds which variation of a named test this installation is in. GetABTestForKey only wraps the
 * key in a WebABTest, and nothing is sent until FetchVariation runs RequestVariation as an
 * AsyncJob on the shared executor. The coroutine POSTs a JSON body built from the installation id,
 * app id, app version, device type and key. It then passes the parsed variation to the callback,
 * or the failure key on a network or HTTP error. The job's completion handler also reports the
 * failure key when the coroutine does not succeed.
 */
using System;
using System.Collections;
using Async;
using BRAROTIA.GameEvent;
using Devices;
using InAppOptimization;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Utils;

namespace ABTest
{
    /// <summary>
    /// Asks the optimization service which variation of a test this installation is in. A failed
    /// request or an answer without a variation reports the key "failed_default_choice".
    /// </summary>
    public class ABTestProxyWeb : IABTestProxy
    {
        public const string FailedVariationKey = "failed_default_choice";

        private const string Url = "https://optimization.example/v1/inapp-optimization/resolve-variation";
        private const string AppId = "YOUR_APP_ID";
        private const string AppKeyAndroid = "YOUR_ANDROID_APP_KEY";
        /// <summary>
        /// UnityWebRequest.timeout is in seconds, so a request still pending after 3 seconds is
        /// aborted and ends as an error.
        /// </summary>
        private const int TimeoutSeconds = 3;

        private readonly AsyncJobExecutor _asyncJobExecutor;
        private readonly DeviceManager _deviceManager;

        public ABTestProxyWeb(AsyncJobExecutor asyncJobExecutor, DeviceManager deviceManager)
        {
            Precondition.CheckNotNull(asyncJobExecutor);
            Precondition.CheckNotNull(deviceManager);
            _asyncJobExecutor = asyncJobExecutor;
            _deviceManager = deviceManager;
        }

        public IABTest GetABTestForKey(string key)
        {
            return new WebABTest(this, key);
        }

        private IEnumerator RequestVariation(IABTest test, string key, Action<IABTest, IVariation> callback)
        {
            var deviceType = _deviceManager.GetRuntimeTypeName();
            // The same device type string goes into both the body and the X-Device-Type header.
            var body = new SubscriptionAbTestRequestBody(GameEventSender.Instance().InstallationId, AppId,
                Application.version, deviceType, key);
            var request = new UnityWebRequest(Url)
            {
                uploadHandler = new UploadHandlerRaw(new System.Text.UTF8Encoding().GetBytes(JsonUtility.ToJson(body))),
                downloadHandler = new DownloadHandlerBuffer(),
                method = "POST",
                timeout = TimeoutSeconds
            };
            request.SetRequestHeader("Content-Type", "application/json");
            request.SetRequestHeader("X-App-Id", AppId);
            request.SetRequestHeader("X-App-Key", AppKeyAndroid);
            request.SetRequestHeader("X-Device-Type", deviceType);
            request.SetRequestHeader("X-App-Version", Application.version);

            // Disposes the request once the callback has run.
            using (request)
            {
                yield return request.SendWebRequest();

                // Starts as the failure key, so a network or HTTP error still reports a variation.
                var variation = FailedVariationKey;
                if (!request.isNetworkError && !request.isHttpError)
                {
                    // Only a successful reply is parsed, and its top-level "variation" property is
                    // read as a string.
                    variation = JObject.Parse(request.downloadHandler.text)["variation"].ToObject<string>();
                }
                callback(test, new Variation(variation));
            }
        }

        /// <summary>
        /// Holds only the proxy and the key; all network work stays in the proxy.
        /// </summary>
        private class WebABTest : IABTest
        {
            private readonly ABTestProxyWeb _proxy;
            private readonly string _key;

            public WebABTest(ABTestProxyWeb proxy, string key)
            {
                _proxy = proxy;
                _key = key;
            }

            /// <summary>
            /// Each call sends a new request; no variation is kept between calls.
            /// </summary>
            public void FetchVariation(Action<IABTest, IVariation> callback)
            {
                // A reply that cannot be read ends the job with false, which reports the failure key.
                var job = new AsyncJob(_proxy.RequestVariation(this, _key, callback), succeeded =>
                {
                    if (!succeeded)
                    {
                        callback(this, new Variation(FailedVariationKey));
                    }
                });
                _proxy._asyncJobExecutor.Execute(job);
            }
        }

        private class Variation : IVariation
        {
            private readonly string _key;

            public Variation(string key)
            {
                _key = key;
            }

            public string GetKey()
            {
                return _key;
            }
        }
    }
}
