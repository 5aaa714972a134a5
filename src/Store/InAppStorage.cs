/*
 * Keeps the unlocked product ids as a JSON array of strings in a file under Unity's persistent
 * data path. LoadFromFile returns an empty storage when the file is missing and also when its JSON
 * cannot be read, while other read errors propagate. SaveToFile overwrites the whole file with the
 * current list.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Store
{
    [Serializable]
    public class InAppStorage
    {
        public readonly List<string> UnlockedIaPs = new List<string>();

        public InAppStorage()
        {
        }

        public static InAppStorage LoadFromFile()
        {
            if (File.Exists(Application.persistentDataPath + "/iapData.dat"))
            {
                var storage = new InAppStorage();
                try
                {
                    var ids = JsonConvert.DeserializeObject<List<string>>(
                        File.ReadAllText(Application.persistentDataPath + "/iapData.dat"));
                    // A file holding JSON null deserializes to null and leaves the list empty.
                    if (ids != null)
                    {
                        storage.UnlockedIaPs.AddRange(ids);
                    }
                }
                catch (JsonException)
                {
                }

                return storage;
            }

            return new InAppStorage();
        }

        public void SaveToFile()
        {
            File.WriteAllText(Application.persistentDataPath + "/iapData.dat",
                JsonConvert.SerializeObject(UnlockedIaPs));
        }
    }
}
