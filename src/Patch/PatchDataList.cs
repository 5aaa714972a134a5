using System.Collections.Generic;
using SongCatalog;
using UnityEngine;

namespace Patch
{
    /// <summary>
    /// The songs shipped with the app.
    /// </summary>
    [CreateAssetMenu]
    public class PatchDataList : ScriptableObject
    {
        public List<Song> Songs = new List<Song>();
    }
}
