/*
 * Resolves which in-app subscription variation this installation gets, asking a remote service at
 * most once per instance and persisting the answer. The constructor loads a stored variation; if
 * one exists, no request is made. Otherwise a local default is used until RequestVariation posts a
 * JSON body through an AsyncJob. On a parsed response, an HTTP or network error, or a failed job,
 * the current variation is saved and passed to the callback, so a later instance finds it in
 * storage and skips the request. GetVariation returns the current value synchronously, which is
 * the default until a response arrives.
 */
using System;
using System.Collections;
using Async;
using JetBrains.Annotations;
using BRAROTIA.GameEvent;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Utils;

namespace InAppOptimization
{
    public class InAppOptimizationManagerImpl : InAppOptimizationManager
    {
        private const string Url = "https://optimization.example/v1/inapp-optimization/resolve-variation";
        private const string UrlDev = "https://dev.optimization.example/v1/inapp-optimization/resolve-variation";
        private const string VariationDefault = "subscription.weekly.07.07.99";
        private const string AppId = "YOUR_APP_ID";
        private const string RequestHeaderAppKeyAndroid = "YOUR_ANDROID_APP_KEY";
        private const string RequestHeaderAppKeyIos = "YOUR_IOS_APP_KEY";
        private const string EndPointVersion = "v1";
        private const string TestKey = "test_0001";

        /// <summary>
        /// UnityWebRequest timeout, in seconds.
        /// </summary>
        private const int TimeoutSeconds = 3;

        private InAppOptimizationVariationData _variation;
        private readonly Devices.DeviceManager _deviceManager;
        private readonly AsyncJobExecutor _asyncJobExecutor;

        private readonly InAppOptimizationStorage _inAppOptimizationStorage;
        /// <summary>
        /// True once a stored variation exists or a request has started; after that,
        /// RequestVariation answers from memory.
        /// </summary>
        private bool _doesNotNeedRequestAnymore;

        /// <summary>
        /// The job from the latest request, kept so it can be cancelled.
        /// </summary>
        [CanBeNull] private AsyncJob _asyncJob;

        public InAppOptimizationManagerImpl(Devices.DeviceManager deviceManager, AsyncJobExecutor asyncJobExecutor, InAppOptimizationStorage inAppOptimizationStorage)
        {
            Precondition.CheckNotNull(deviceManager);
            Precondition.CheckNotNull(asyncJobExecutor);
            Precondition.CheckNotNull(inAppOptimizationStorage);

            _deviceManager = deviceManager;
            _asyncJobExecutor = asyncJobExecutor;
            _inAppOptimizationStorage = inAppOptimizationStorage;
            _variation = _inAppOptimizationStorage.Load();
            if (_variation == null)
            {
                _doesNotNeedRequestAnymore = false;
                _variation = CreateDefaultInAppOptimizationVariation();
            }
            else
            {
                _doesNotNeedRequestAnymore = true;
            }
        }

        public void RequestVariation(Action<InAppOptimizationVariation> callback)
        {
            // The callback runs synchronously with the variation held in memory.
            if (_doesNotNeedRequestAnymore)
            {
                callback(_variation);
                return;
            }

            // Set before the request starts, so a second call made while the request is in flight
            // gets the current, default, variation at once instead of starting another request.
            _doesNotNeedRequestAnymore = true;
            var requestBody = CreateRequestBody();
            var enumerator = CreateRequestEnumerator(requestBody, callback);
            if (_asyncJob != null)
            {
                _asyncJobExecutor.Cancel(_asyncJob);
            }
            // The completion handler acts only on failure; on success the enumerator has already
            // saved the variation and called back.
            _asyncJob = new AsyncJob(enumerator, succeeded =>
            {
                if (!succeeded)
                {
                    _inAppOptimizationStorage.Save(_variation);
                    callback(_variation);
                }
            });
            _asyncJobExecutor.Execute(_asyncJob);
        }

        public InAppOptimizationVariation GetVariation()
        {
            return _variation;
        }

        private void AddCustomHeaders(UnityWebRequest request)
        {
            var deviceType = CreateDeviceType();
            request.SetRequestHeader("Content-Type", "application/json");
            request.SetRequestHeader("X-App-Id", AppId);
            request.SetRequestHeader("X-App-Key", CreateRequestHeaderAppKey());
            request.SetRequestHeader("X-Device-Type", deviceType);
            request.SetRequestHeader("X-App-Version", Application.version);
        }

        /// <summary>
        /// Throws for any target other than Android or iOS.
        /// </summary>
        private string CreateRequestHeaderAppKey()
        {
            var deviceTarget = _deviceManager.GetDeviceTarget();
            switch (deviceTarget)
            {
                case Devices.DeviceTarget.Android:
                    return RequestHeaderAppKeyAndroid;
                case Devices.DeviceTarget.Ios:
                    return RequestHeaderAppKeyIos;
                case Devices.DeviceTarget.NotSupported:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string CreateEndPoint()
        {
            // The dev host is used in the editor or in development builds; other builds use the
            // production endpoint.
            var isEditor = _deviceManager.GetRuntimeType() == Devices.RuntimeType.Editor;
            var isDeviceInDev = _deviceManager.IsDevelopmentBuild();
            var useDevHost = isEditor || isDeviceInDev;
            return useDevHost ? UrlDev : Url;
        }

        private string CreateDeviceType()
        {
            var deviceTarget = _deviceManager.GetDeviceTarget();
            switch (deviceTarget)
            {
                case Devices.DeviceTarget.Android:
                    return "android";
                case Devices.DeviceTarget.Ios:
                    return "ios";
                default:
                    throw new ArgumentOutOfRangeException(nameof(deviceTarget), deviceTarget, null);
            }
        }

        private SubscriptionAbTestRequestBody CreateRequestBody()
        {
            var appVersion = Application.version;
            var installationId = GameEventSender.Instance().InstallationId;
            var deviceType = CreateDeviceType();
            return new SubscriptionAbTestRequestBody(installationId, AppId, appVersion, deviceType, TestKey);
        }

        private IEnumerator CreateRequestEnumerator(SubscriptionAbTestRequestBody requestBody, Action<InAppOptimizationVariation> callback)
        {
            // JsonUtility writes the request body's public snake_case fields as the JSON keys.
            var jsonParameters = JsonUtility.ToJson(requestBody);
            var request = new UnityWebRequest(CreateEndPoint())
            {
                uploadHandler = new UploadHandlerRaw(new System.Text.UTF8Encoding().GetBytes(jsonParameters)),
                downloadHandler = new DownloadHandlerBuffer(),
                method = "POST",
                timeout = TimeoutSeconds
            };

            AddCustomHeaders(request);

            // The using block disposes the request once the response has been handled, on either
            // branch.
            using (request)
            {
                yield return request.SendWebRequest();

                // On error the held variation, normally the local default, is saved, so this
                // installation will not request again in later sessions.
                if (request.isNetworkError || request.isHttpError)
                {
                    _inAppOptimizationStorage.Save(_variation);
                    callback(_variation);
                }
                else
                {
                    var text = request.downloadHandler.text;
                    // The response must contain variation, user_group_key and test_id. For a
                    // missing key the indexer returns null and the ToObject call on it throws.
                    var data = JObject.Parse(text);
                    var variation = data["variation"].ToObject<string>();
                    var userGroupKey = data["user_group_key"].ToObject<string>();
                    var testId = data["test_id"].ToObject<string>();
                    // The test key and endpoint version come from constants, not from the
                    // response.
                    _variation = InAppOptimizationVariationData.CreateNonLocal(variation, TestKey, testId, userGroupKey, EndPointVersion);
                    _inAppOptimizationStorage.Save(_variation);
                    callback(_variation);
                }
            }
        }

        private static InAppOptimizationVariationData CreateDefaultInAppOptimizationVariation()
        {
            return InAppOptimizationVariationData.CreateLocal(VariationDefault);
        }
    }
}
