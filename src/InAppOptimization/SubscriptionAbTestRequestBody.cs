/*
 * Payload posted to the variation-resolve endpoint; its public lowercase snake_case fields become
 * the JSON keys when serialized with JsonUtility.
 */
namespace InAppOptimization
{
    public class SubscriptionAbTestRequestBody
    {
        public string installation_id;
        public string app_id;
        public string app_version;
        public string device_type;
        public string test_key;
        
        public SubscriptionAbTestRequestBody(string installationId, string appId, string appVersion, string deviceType, string inAppOptimizationTestKey)
        {
            installation_id = installationId;
            app_id = appId;
            app_version = appVersion;
            device_type = deviceType;
            test_key = inAppOptimizationTestKey;
        }
    }
}
