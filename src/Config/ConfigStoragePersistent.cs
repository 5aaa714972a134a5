/*
 * Persists a ConfigStorageContainer as two bytes in a file under Unity's persistent data path. The
 * file is read once in the constructor and the result is cached, so GetConfig returns the cached
 * object and SaveConfig replaces the cache and rewrites the file. A missing file or one of any
 * other length yields default flags.
 */
using System.IO;

namespace Config
{
    public class ConfigStoragePersistent : ConfigStorageContainer.ConfigStorage
    {
        private static readonly string ConfigStorageDataPath = UnityEngine.Application.persistentDataPath + "/config-storage";

        private ConfigStorageContainer _config;

        public ConfigStoragePersistent()
        {
            if (!File.Exists(ConfigStorageDataPath))
            {
                _config = new ConfigStorageContainer();
                
                return;
            }

            using (FileStream fileStream = File.OpenRead(ConfigStorageDataPath))
            using (var reader = new BinaryReader(fileStream))
            {
                // BinaryWriter stores each bool as one byte, so a valid file is exactly two bytes.
                // Any other length falls back to both flags false.
                if (fileStream.Length != 2)
                {
                    _config = new ConfigStorageContainer();
                    return;
                }

                var hasWonSubscription = reader.ReadBoolean();
                var fourthSlideDisabled = reader.ReadBoolean();
                _config = new ConfigStorageContainer(hasWonSubscription, fourthSlideDisabled);
            }
        }

        public void SaveConfig(ConfigStorageContainer config)
        {
            // The cache is replaced before the file is written, so if writing throws, GetConfig
            // already returns the new values.
            _config = config;

            using (FileStream fileStream = File.Create(ConfigStorageDataPath))
            using (var writer = new BinaryWriter(fileStream))
            {
                // The write order must match the read order in the constructor: subscription
                // first, fourth slide second.
                writer.Write(config.HasWonSubscriptionValue);
                writer.Write(config.FourthSlideDisabledValue);
            }
        }

        public ConfigStorageContainer GetConfig()
        {
            return _config;
        }
    }
}
