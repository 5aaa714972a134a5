/*
 * Validates an app receipt by POSTing it as JSON to a remote service and reporting a ReceiptStatus
 * through a callback. Validate builds the body and headers, then starts the POST coroutine on the
 * supplied MonoBehaviour, so the result arrives later and not inside Validate. The callback reads
 * receipt.status from the JSON reply and maps it onto ReceiptStatus. Network, HTTP, parse and
 * lookup failures all report Unknown without ReceiptInfo. A TestReceipt status resends the same
 * receipt through a new validator that targets the sandbox service and reuses the same settings
 * and completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JetBrains.Annotations;
using BRAROTIA;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Utils;

namespace Store
{
    // ReSharper disable once InconsistentNaming
    public class BRAROTIAReceiptValidator : IReceiptValidator
    {
        /// <summary>
        /// Chooses the endpoint that Validate posts to. Production is the constructor default, and
        /// sandbox is used only for the TestReceipt retry.
        /// </summary>
        public enum VerifyReceiptURLType
        {
            production,
            sandbox
        }

        [NotNull] public string EndAppId { get; private set; }
        [NotNull] public string EndAppKey { get; private set; }
        [NotNull] public string EventInstallationId { get; private set; }
        /// <summary>
        /// When this is null, AddCustomHeaders leaves out the X-End-Installation-Id header.
        /// </summary>
        [CanBeNull] public string EndInstallationId { get; private set; }
        public VerifyReceiptURLType Service { get; private set; }

        public MonoBehaviour MonoBehaviour { get; private set; }
        public IDeviceInfoProvider DeviceInfoProvider { get; private set; }

        public BRAROTIAReceiptValidator(
            MonoBehaviour monoBehaviour,
            string endAppId, string endAppKey,
            string eventInstallationId, IDeviceInfoProvider deviceInfoProvider,
            string endInstallationId = null,
            VerifyReceiptURLType service = VerifyReceiptURLType.production)
        {
            MonoBehaviour = monoBehaviour;
            EndAppId = endAppId;
            EndAppKey = endAppKey;
            EventInstallationId = eventInstallationId;
            DeviceInfoProvider = deviceInfoProvider;
            EndInstallationId = endInstallationId;
            Service = service;
        }

        /// <summary>
        /// The completion callback runs from the coroutine after the response has been received.
        /// Callers must not expect a result by the time Validate returns.
        /// </summary>
        public void Validate([NotNull] string appReceipt, [NotNull] Action<VerifyReceiptResult> completion)
        {
            // The receipt is sent with the event installation id and the device model and country
            // code taken from DeviceInfoProvider.
            Dictionary<string, object> bodyData = new Dictionary<string, object>()
            {
                {"receipt", appReceipt},
                {"install_id", EventInstallationId},
                {"device_type", DeviceInfoProvider.GetDeviceModel()},
                {"country", DeviceInfoProvider.GetCountryCode()}
            };
            string postData = JsonConvert.SerializeObject(bodyData);
            byte[] bytes = new UTF8Encoding().GetBytes(postData);

            // The raw upload handler sends the JSON bytes unchanged. The buffer download handler
            // keeps the reply so the callback can read downloadHandler.text.
            UnityWebRequest www = new UnityWebRequest(Service.URLString())
            {
                uploadHandler = new UploadHandlerRaw(bytes),
                downloadHandler = new DownloadHandlerBuffer(),
                method = UnityWebRequest.kHttpVerbPOST
            };

            // Headers must be set now because POST sends the request as soon as the coroutine
            // starts.
            AddCustomHeaders(www);

            MonoBehaviour.StartCoroutine(POST(www, coroutineUnityWebRequest =>
            {
                // Unknown is the default, so every early return below reports Unknown.
                ReceiptStatus receiptStatus = ReceiptStatus.Unknown;
                JToken receiptInfo = null;
                try
                {
                    if (coroutineUnityWebRequest.isNetworkError || coroutineUnityWebRequest.isHttpError)
                    {
                        completion.Invoke(new VerifyReceiptResult{ReceiptStatus = receiptStatus});
                        return;
                    }

                    // A request can pass the HTTP error check and still have a reply code other
                    // than 200 or 203, such as 204. Such replies are also treated as Unknown.
                    if (coroutineUnityWebRequest.responseCode != 200 && coroutineUnityWebRequest.responseCode != 203)
                    {
                        completion.Invoke(new VerifyReceiptResult { ReceiptStatus = receiptStatus });
                        return;
                    }

                    string responseBody = coroutineUnityWebRequest.downloadHandler.text;
                    if (responseBody == null)
                    {
                        completion.Invoke(new VerifyReceiptResult { ReceiptStatus = receiptStatus });
                        return;
                    }

                    // Invalid JSON makes Parse throw, and the catch below turns that into Unknown.
                    JObject jsonObject = JObject.Parse(responseBody);
                    if (jsonObject == null)
                    {
                        completion.Invoke(new VerifyReceiptResult { ReceiptStatus = receiptStatus });
                        return;
                    }

                    // If the receipt object or its status field is missing, the indexer or
                    // ToObject throws, and the catch reports Unknown.
                    receiptInfo = jsonObject["receipt"];
                    int rawStatus = receiptInfo["status"].ToObject<int>();
                    // A status number that has no ReceiptStatus member is reported as Unknown
                    // rather than being cast to an undefined enum value.
                    if (!Enum.IsDefined(typeof(ReceiptStatus), rawStatus))
                    {
                        completion.Invoke(new VerifyReceiptResult { ReceiptStatus = receiptStatus });
                        return;
                    }

                    receiptStatus = (ReceiptStatus) rawStatus;
                    // The result of the retry reaches the caller only through the same completion.
                    // This callback returns without invoking completion itself.
                    if (receiptStatus == ReceiptStatus.TestReceipt)
                    {
                        BRAROTIAReceiptValidator validator = new BRAROTIAReceiptValidator(
                            MonoBehaviour,
                            EndAppId, EndAppKey,
                            EventInstallationId, DeviceInfoProvider,
                            EndInstallationId,
                            VerifyReceiptURLType.sandbox);
                        validator.Validate(appReceipt, completion);
                        return;
                    }
                }
                catch (Exception)
                {
                    // This catches every exception thrown above, including parse and field-lookup
                    // failures.
                    completion.Invoke(new VerifyReceiptResult { ReceiptStatus = ReceiptStatus.Unknown });
                    return;
                }

                // Only this path attaches ReceiptInfo. It is a JToken parsed from the buffered
                // text, so it stays readable after the request is disposed.
                completion.Invoke(new VerifyReceiptResult{ReceiptStatus = receiptStatus, ReceiptInfo = receiptInfo});
            }));
        }

        /// <summary>
        /// The using block disposes the request once completion returns. Completion must therefore
        /// read everything it needs from the request before returning.
        /// </summary>
        private IEnumerator POST(UnityWebRequest request, Action<UnityWebRequest> completion)
        {
            using (request)
            {
                yield return request.SendWebRequest();
                completion.Invoke(request);
            }
        }

        private void AddCustomHeaders(UnityWebRequest request)
        {
            request.SetRequestHeader("Content-Type", "application/json");
            request.SetRequestHeader("X-End-App-Id", EndAppId);
            request.SetRequestHeader("X-End-Key", EndAppKey);
            if (EndInstallationId != null)
            {
                request.SetRequestHeader("X-End-Installation-Id", EndInstallationId);
            }
        }
    }
}
