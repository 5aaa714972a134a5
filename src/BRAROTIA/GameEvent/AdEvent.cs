/*
 * Data for one ad event, serialised with JsonUtility. The fields are public because JsonUtility
 * writes only public fields or fields marked as serialisable.
 */
using System;
using UnityEngine;

namespace BRAROTIA.GameEvent
{
    [Serializable]
    public class AdEvent
    {
        public string advertiser;
        public string placementName;
        public string placementId;
        public string type;

        public AdEvent(string advertiser, string placementName, string placementId, string type)
        {
            this.advertiser = advertiser;
            this.placementName = placementName;
            this.placementId = placementId;
            this.type = type;
        }

        public string ToJSONString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
