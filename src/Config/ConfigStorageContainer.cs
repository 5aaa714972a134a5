/*
 * Immutable pair of flags stored for configuration: whether a subscription was won and whether the
 * fourth slide is disabled, both false by default. GetConfigAsJsonString renders them as a JSON
 * array of key/value objects for the backend.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Config
{
    [Serializable]
    public class ConfigStorageContainer
    {
        /// <summary>
        /// The subscription flag is exported under this key, not under a name of its own.
        /// </summary>
        private readonly string ConfigKey = "free_user"; // To reflect the configuration on backend side.
        private readonly string FourthSlideDisabledKey = "fourth_slide_disabled"; // To reflect the configuration on backend side.
        private readonly bool Value;
        public readonly bool FourthSlideDisabledValue;
        
        public ConfigStorageContainer(bool hasWonSubscriptionValue = false, bool fourthSlideDisabled = false)
        {
            Value = hasWonSubscriptionValue;
            FourthSlideDisabledValue = fourthSlideDisabled;
        }
        
        private string HasWonSubscriptionKey => ConfigKey;
        public bool HasWonSubscriptionValue => Value;

        [CanBeNull]
        public string GetConfigAsJsonString()
        {
            // Values are lowercased bool strings inside quotes, not JSON booleans. Defaults give
            // [{"key":"free_user", "value":"false"}, {"key":"fourth_slide_disabled",
            // "value":"false"}].
            return "[{\"key\":\"" + HasWonSubscriptionKey + "\", \"value\":\"" + HasWonSubscriptionValue.ToString().ToLower() +
                   "\"}" + ", {\"key\":\"" + FourthSlideDisabledKey + "\", \"value\":\"" + FourthSlideDisabledValue.ToString().ToLower() +
                   "\"}" + "]";
        }

        public interface ConfigStorage
        {
            void SaveConfig(ConfigStorageContainer config);
            ConfigStorageContainer GetConfig();
        }
    }
}
