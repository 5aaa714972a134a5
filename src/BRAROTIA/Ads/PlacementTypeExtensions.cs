/*
 * Gives each placement type a fixed upper-case label; RewardVideo maps to "REWARD", and any value
 * outside the three handled types throws.
 */
using System;
namespace BRAROTIA.Ads
{
	public static class PlacementTypeExtensions
	{
	    public static string EventStringValue(this PlacementType type)
	    {
	        switch (type)
	        {
	            case PlacementType.Banner:
	                return "BANNER";
	
	            case PlacementType.Interstitial:
	                return "INTERSTITIAL";
	
	            case PlacementType.RewardVideo:
	                return "REWARD";
	
	            default:
	                throw new Exception("Unknown PlacementType");
	        }
	    }
	}
} // namespace BRAROTIA.Ads
