/*
 * Checks Google Play subscription purchases and reports, per SKU, whether each is valid.
 * GooglePlaySubInfos pulls the SKU and purchase token out of a receipt string in which the Payload
 * field holds JSON whose json field holds JSON again. In the editor, VerifySubscription fakes
 * success for every SKU after two seconds. On device, it posts the SKUs and tokens with app id and
 * key headers to a validation endpoint on a coroutine of the given MonoBehaviour. It then hands
 * the parsed map to the completion, or null on a network or HTTP error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;


namespace Store.Android {
    [Serializable]
    public class BRAROTIAGooglePlayReceipt {
        [SerializeField] public string TransactionID;
        [SerializeField] public string Payload;

        /// <summary>
        /// Filled by GetGooglePlaySubInfosFromJsonString from the second-level payload, replacing
        /// whatever JsonUtility read for it.
        /// </summary>
        public BRAROTIAGooglePlayReceiptPayload ReceiptPayload;
    }

    [Serializable]
    public class BRAROTIAGooglePlayReceiptPayloadContainer {
        [SerializeField] public string json;
    }

    [Serializable]
    public class BRAROTIAGooglePlayReceiptPayload {
        [SerializeField] public string packageName;
        [SerializeField] public string productId;
        [SerializeField] public string purchaseToken;
    }


    public class GooglePlaySubInfos {
        public readonly string Sku;
        public readonly string PurchaseToken;

        public GooglePlaySubInfos(string sku, string purchaseToken) {
            Sku = sku;
            PurchaseToken = purchaseToken;
        }
        
        public static GooglePlaySubInfos GetGooglePlaySubInfosFromJsonString(string json)
        {
            // Three JsonUtility passes: the outer receipt, then its Payload string as a container,
            // then the container's json string as the payload holding productId and purchaseToken.
            // Field names must match the JSON keys exactly.
            var receipt = JsonUtility.FromJson<BRAROTIAGooglePlayReceipt>(json);
            var receiptPayloadContainer = JsonUtility.FromJson<BRAROTIAGooglePlayReceiptPayloadContainer>(receipt.Payload);
            receipt.ReceiptPayload = JsonUtility.FromJson<BRAROTIAGooglePlayReceiptPayload>(receiptPayloadContainer.json);

            return new GooglePlaySubInfos(
                sku: receipt.ReceiptPayload.productId,
                purchaseToken: receipt.ReceiptPayload.purchaseToken
            );
        }
    }

    public class BRAROTIAGooglePlaySubscriptionVerificator {
        /// <summary>
        /// True selects the fake editor validation; false sends the real HTTP request.
        /// </summary>
        private readonly bool _editor;

        public BRAROTIAGooglePlaySubscriptionVerificator(MonoBehaviour monoBehaviour, bool editor, string endAppId, string endAppKey, string eventInstallationId, string endInstallationId = null) {
            MonoBehaviour = monoBehaviour;
            _editor = editor;
            EndAppId = endAppId;
            EndAppKey = endAppKey;
            EventInstallationId = eventInstallationId;
            EndInstallationId = endInstallationId;
        }

        public string EndAppId { get; private set; }
        public string EndAppKey { get; private set; }
        public string EventInstallationId { get; private set; }
        public string EndInstallationId { get; private set; }
        public MonoBehaviour MonoBehaviour { get; private set; }

        public void VerifySubscription(List<GooglePlaySubInfos> subsInfos, Action<Dictionary<string,bool>> completion) {
            if (_editor) {
                VerifySubscriptionEditorRuntime(subsInfos, completion);
            } else {
                VerifySubscriptionAndroidRuntime(subsInfos, completion);
            }
        }

        void VerifySubscriptionEditorRuntime(List<GooglePlaySubInfos> subsInfos, Action<Dictionary<string,bool>> completion)
        {
            MonoBehaviour.StartCoroutine(FakeServerValidation(subsInfos, completion));
        }

        private static IEnumerator FakeServerValidation(List<GooglePlaySubInfos> subsInfos, Action<Dictionary<string,bool>> completion)
        {
            // Waits two seconds, then marks every SKU valid. A SKU listed twice makes
            // Dictionary.Add throw before completion is called.
            yield return new WaitForSeconds(2);
            var fakeResult = new Dictionary<string, bool>();
            foreach (var subsInfo in subsInfos)
            {
                fakeResult.Add(subsInfo.Sku, true);
            }
            completion(fakeResult);
        }

        private void VerifySubscriptionAndroidRuntime(List<GooglePlaySubInfos> subsInfos, Action<Dictionary<string,bool>> completion) {
            // The body has the shape {"install_id": ..., "bundle": <application identifier>,
            // "in_apps": [{"sku": ..., "token": ...}]}.
            Dictionary<string, object> postInformation = new Dictionary<string, object> {
                { "install_id", EventInstallationId },
                { "bundle", Application.identifier }
            };

            var subs = new List<Dictionary<string, string>>();
            foreach (var subsInfo in subsInfos)
            {
                Dictionary<string, string> subInformation = new Dictionary<string, string> {
                    {"sku", subsInfo.Sku },
                    {"token", subsInfo.PurchaseToken }
                };
                subs.Add(subInformation);
            }
            
            postInformation.Add("in_apps", subs);
            var postJson = JsonConvert.SerializeObject(postInformation);
            var encodedBody = new System.Text.UTF8Encoding().GetBytes(postJson);
           
            // Development builds post to the dev host and release builds to production. The body
            // is sent raw as UTF-8 JSON, and the reply is buffered for parsing.
            var request = new UnityWebRequest(
                GetVerifyUrl(Debug.isDebugBuild),
                "POST"
            ) {
                uploadHandler = new UploadHandlerRaw(encodedBody),
                downloadHandler = new DownloadHandlerBuffer(),
            };
            AddCustomHeaders(request);
            
            // Runs on the MonoBehaviour's coroutine, so if that game object is destroyed or
            // deactivated first, completion is never called.
            MonoBehaviour.StartCoroutine(Post(request, result =>
            {
                // On a network or HTTP error the completion gets null: no result.
                if (request.isNetworkError || request.isHttpError)
                {
                    completion(null);
                    return;
                } 
                
                var results = new Dictionary<string, bool>();
                string jsonString = request.downloadHandler.text;
                // Expects {"validation": [{"sku": ..., "validated": true|false}]}. A malformed
                // body, a missing key or a repeated SKU throws inside the coroutine instead of
                // calling completion.
                JObject json = JObject.Parse(jsonString);
                JArray validation = json["validation"].ToObject<JArray>();
                for (var i = 0; i < validation.Count; i++)
                {
                    JToken resInfos = validation[i];
                    results.Add(
                        resInfos["sku"].ToObject<string>(),
                        resInfos["validated"].ToObject<bool>()
                    );
                }
                completion(results);
            }));
        }
        
        private static IEnumerator Post(UnityWebRequest request, Action<UnityWebRequest> completion)
        {
            // using disposes the request only after completion returns, so the completion must
            // read the response synchronously.
            using(request) {
                yield return request.SendWebRequest();
                completion(request);
            }
        }
        
        private void AddCustomHeaders(UnityWebRequest request)
        {
            // Content-Type marks the body as JSON; the other two headers carry the app id and key
            // passed to the constructor.
            request.SetRequestHeader("Content-Type", "application/json");
            request.SetRequestHeader("X-End-App-Id", EndAppId);
            request.SetRequestHeader("X-End-Key", EndAppKey);
        }
        
        private static string GetVerifyUrl(bool isDevelopmentBuild)
        {
            return isDevelopmentBuild
                ? "https://dev.validation.example/0.4/in_app/validation/android"
                : "https://validation.example/0.4/in_app/validation/android";
        }
    }
}
