/*
 * Turns native ad request and display notifications, each delivered as one string, into calls on
 * InternalMopubWrapper. Each public handler parses the string into an ad service name and a
 * placement. It then forwards them to the request or display callback, with the placement type
 * fixed by that handler.
 */
using System.Linq;
using UnityEngine;

namespace BRAROTIA.Ads
{
	public class BRAROTIAMoPubNativeEventReceiver : MonoBehaviour
    {
	    private struct EventData
	    {
	        public string adServiceName;
	        public string placement;
	
	        public EventData(string adServiceName, string placement)
	        {
	            this.adServiceName = adServiceName;
	            this.placement = placement;
	        }
	    }
	    
	    /// <summary>
	    /// Split treats each character of this array as a separator on its own, so "#*#" leaves two
	    /// empty pieces: "net#*#abc" becomes net, empty, empty, abc.
	    /// </summary>
	    static char[] ParameterSeparator = new char[] { '#', '*', '#' };
	
	    /// <summary>
	    /// Must be assigned before any handler runs, since every handler calls into it.
	    /// </summary>
	    public BRAROTIAMoPubWrapper InternalMopubWrapper;
	
	    public void lowLevelInterstitialDisplayed(string parameters)
	    {
	        EventData eventData = StringParametersToData(parameters);
	        InternalMopubWrapper.OnAdDisplayNativeEventTriggered(PlacementType.Interstitial, eventData.adServiceName, eventData.placement);
	    }
	
	    public void lowLevelBannerDisplayed(string parameters)
	    {
	        EventData eventData = StringParametersToData(parameters);
	        InternalMopubWrapper.OnAdDisplayNativeEventTriggered(PlacementType.Banner, eventData.adServiceName, eventData.placement);
	    }
	
	    public void lowLevelRewardVideoDisplayed(string parameters)
	    {
	        EventData eventData = StringParametersToData(parameters);
	        InternalMopubWrapper.OnAdDisplayNativeEventTriggered(PlacementType.RewardVideo, eventData.adServiceName, eventData.placement);
	    }
	
	    public void lowLevelInterstitialRequested(string parameters)
	    {
	        EventData eventData = StringParametersToData(parameters);
	        InternalMopubWrapper.OnAdRequestNativeEventTriggered(PlacementType.Interstitial, eventData.adServiceName, eventData.placement);
	    }
	
	    public void lowLevelBannerRequested(string parameters)
	    {
	        EventData eventData = StringParametersToData(parameters);
	        InternalMopubWrapper.OnAdRequestNativeEventTriggered(PlacementType.Banner, eventData.adServiceName, eventData.placement);
	    }
	
	    public void lowLevelRewardVideoDRequested(string parameters)
	    {
	        EventData eventData = StringParametersToData(parameters);
	        InternalMopubWrapper.OnAdRequestNativeEventTriggered(PlacementType.RewardVideo, eventData.adServiceName, eventData.placement);
	    }
	
	    private static EventData StringParametersToData(string stringParameters)
	    {
	        // With no separator in the string, Split returns one piece, and the whole string
	        // becomes the service name with an empty placement.
	        string[] eventParameters = stringParameters.Split(ParameterSeparator);
	        int count = eventParameters.Count();
	        
	        if (count == 0 || count == 1)
	        {
	            return new EventData(stringParameters, string.Empty);
	        }
	    
	        // Only the first and last pieces are used, so anything between them is ignored;
	        // "a#b#c" gives service a and placement c.
	        string adServiceName = eventParameters.First();
	        string placement = eventParameters[count - 1];
	        
	        // An empty last piece, as in "a#", gives an empty placement.
	        if (string.IsNullOrEmpty(placement))
	        {
	            return new EventData(adServiceName, string.Empty);
	        }
	        
	        return new EventData(adServiceName, placement);
	    }
	}
} // namespace BRAROTIA.Ads
