/*
 * Reports the catalog version as the highest song version, never below 1, even when empty.
 */
using UnityEngine;

namespace SongCatalog
{

	[CreateAssetMenu]
	public class SongHolder : RuntimeSet<Song>
	{
		public int GetVersion()
		{
			int maxVersion = 1;
			
			foreach (Song song in Items)
			{
				if (song.catalogVersion > maxVersion)
				{
					maxVersion = song.catalogVersion;
				}
			}
			
			return maxVersion;
		}
	}
}
