using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace InHouseAds
{
    /// <summary>
    /// Keeps the number of in-house ads shown in a file under the app's persistent data folder.
    /// </summary>
    public class InHouseAdsStoragePersistent : InHouseAdsStorage
    {
        private static string GetDataPath()
        {
            return Application.persistentDataPath + "/inHouseAds.dat";
        }

        public int ReadNumberOfAdsShown()
        {
            // A missing or unreadable file counts as no ad shown yet.
            if (!File.Exists(GetDataPath()))
            {
                return 0;
            }
            try
            {
                return JsonConvert.DeserializeObject<int>(File.ReadAllText(GetDataPath()));
            }
            catch (JsonException)
            {
                return 0;
            }
        }

        public void WriteNumberOfAdsShown(int n)
        {
            File.WriteAllText(GetDataPath(), JsonConvert.SerializeObject(n));
        }
    }
}
