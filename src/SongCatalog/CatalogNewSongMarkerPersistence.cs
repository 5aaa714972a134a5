/*
 * Stores the new-song marker state as JSON in a file under Unity's persistent data path: the
 * catalog versions whose songs count as new, and the ids of songs already loaded. Loading falls
 * back to empty lists when the file is absent, when JsonUtility rejects it with ArgumentException,
 * or when either list is missing. Saving overwrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SongCatalog
{
    /// <summary>
    /// JsonUtility reads and writes the public fields of a Serializable class, which is how both
    /// lists reach the file.
    /// </summary>
    [System.Serializable]
    public class CatalogNewSongMarkerPersistence
    {
        private const string PersistentFileName = "/catalogNewSongMarker.dat";

        public List<int> SongCatalogVersionsToMarkAsNew;
        public List<string> AlreadyLoadedSongIds;

        public CatalogNewSongMarkerPersistence()
        {
            SongCatalogVersionsToMarkAsNew = new List<int>();
            AlreadyLoadedSongIds = new List<string>();
        }

        public static CatalogNewSongMarkerPersistence loadFromFile()
        {
            if (File.Exists(Application.persistentDataPath + PersistentFileName))
            {
                try
                {
                    string json = File.ReadAllText(Application.persistentDataPath + PersistentFileName);
                    CatalogNewSongMarkerPersistence data = JsonUtility.FromJson<CatalogNewSongMarkerPersistence>(json);
                    if (data != null && data.SongCatalogVersionsToMarkAsNew != null && data.AlreadyLoadedSongIds != null)
                    {
                        return data;
                    }
                }
                catch (ArgumentException)
                {
                }
            }

            return new CatalogNewSongMarkerPersistence();
        }

        public void saveToFile()
        {
            File.WriteAllText(Application.persistentDataPath + PersistentFileName, JsonUtility.ToJson(this));
        }
    }
}
