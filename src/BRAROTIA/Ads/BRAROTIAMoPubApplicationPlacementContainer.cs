using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BRAROTIA.Ads
{
    /// <summary>
    /// Asset listing every ad placement of the application; placements are found by asset name
    /// in public calls and by ad unit id in SDK events.
    /// </summary>
    [CreateAssetMenu(menuName = "BRAROTIA/MoPub/Application Placement Container")]
    public class BRAROTIAMoPubApplicationPlacementContainer : ScriptableObject
    {
        public List<Placement> ApplicationPlacements = new List<Placement>();

        public static string[] GetPlacementIdsForTypeFromList(PlacementType type, List<Placement> placements)
        {
            return placements.Where(p => p.GetPlacementType() == type).Select(p => p.GetPlacementId()).ToArray();
        }

        public Placement GetPlacementWithName(string name)
        {
            return ApplicationPlacements.FirstOrDefault(p => p.name == name);
        }

        public Placement GetPlacementWithId(string adUnitId)
        {
            return ApplicationPlacements.FirstOrDefault(p => p.GetPlacementId() == adUnitId);
        }
    }
} // namespace BRAROTIA.Ads
