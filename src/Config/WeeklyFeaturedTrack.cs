/*
 * Plain data for one weekly featured track as returned by the web endpoint. Its public fields are
 * filled by JsonUtility or through the constructor.
 */
using UnityEngine.Serialization;

namespace Config
{
    public class WeeklyFeaturedTrack
    {
        public string id;
        public string key;
        [FormerlySerializedAs("display_name")] 
        public string displayName;
        public int duration;
        public bool muted;
        public bool preview;
        [FormerlySerializedAs("preferred_skin")]
        public string preferredSkin;

        public WeeklyFeaturedTrack(string id, string key, string displayName, int duration, bool muted, bool preview, string preferredSkin)
        {
            this.id = id;
            this.key = key;
            this.displayName = displayName;
            this.duration = duration;
            this.muted = muted;
            this.preview = preview;
            this.preferredSkin = preferredSkin;
        }
    }
}
