/*
 * Persists one variation as a JSON object in a single file under the application's persistent data
 * path, overwriting the file on each save. Local variations store only the local flag and the
 * variation. Non-local ones also store the test key, test id, user group key and endpoint version.
 * Load returns null when the file is missing or when reading, parsing or building the variation
 * throws; the manager treats null as no stored variation.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace InAppOptimization
{
    public class InAppOptimizationStorageImpl : InAppOptimizationStorage
    {
        public static readonly string InAppOptimizationStorageDataPath = Application.persistentDataPath + "/in-app-optimization-storage";

        public void Save(InAppOptimizationVariationData inAppOptimizationVariation)
        {
            var data = new JObject
            {
                ["local"] = inAppOptimizationVariation.IsLocal(),
                ["variation"] = inAppOptimizationVariation.GetVariation()
            };
            // The test getters throw for local variations, so they are read only in the non-local
            // case.
            if (!inAppOptimizationVariation.IsLocal())
            {
                data["test_key"] = inAppOptimizationVariation.GetTestKey();
                data["test_id"] = inAppOptimizationVariation.GetTestId();
                data["user_group_key"] = inAppOptimizationVariation.GetUserGroupKey();
                data["end_point_version"] = inAppOptimizationVariation.GetEndPointVersion();
            }
            File.WriteAllText(InAppOptimizationStorageDataPath, data.ToString());
        }

        public InAppOptimizationVariationData Load()
        {
            if (!File.Exists(InAppOptimizationStorageDataPath))
            {
                return null;
            }

            try
            {
                var data = JObject.Parse(File.ReadAllText(InAppOptimizationStorageDataPath));
                var variation = data.Value<string>("variation");
                // Value<bool> gives false when the key is missing, so such a file is read as
                // non-local.
                if (data.Value<bool>("local"))
                {
                    return InAppOptimizationVariationData.CreateLocal(variation);
                }
                return InAppOptimizationVariationData.CreateNonLocal(
                    variation,
                    data.Value<string>("test_key"),
                    data.Value<string>("test_id"),
                    data.Value<string>("user_group_key"),
                    data.Value<string>("end_point_version"));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
