/*
 * Loads the counter from the file once, at construction, and rewrites the whole file on each
 * increment, so the value in memory and the file stay in step.
 */
using System;
using System.IO;
using UnityEngine;

namespace GuitarApplication
{
    /// <summary>
    /// Keeps the launch counter in a four-byte file, so it survives restarts.
    /// </summary>
    public class StatisticsPersistent : IStatistics
    {
        private readonly string _path = Application.persistentDataPath + "/statistics";
        private int _numberAppLaunches;

        public StatisticsPersistent()
        {
            // Only a file of exactly four bytes is read; a missing file or one of any other size
            // leaves the count at 0.
            if (File.Exists(_path) && new FileInfo(_path).Length == 4)
            {
                _numberAppLaunches = BitConverter.ToInt32(File.ReadAllBytes(_path), 0);
            }
        }

        public int GetNumberAppLaunches()
        {
            return _numberAppLaunches;
        }

        public void IncrementNumAppLaunches()
        {
            _numberAppLaunches++;
            File.WriteAllBytes(_path, BitConverter.GetBytes(_numberAppLaunches));
        }
    }
}
