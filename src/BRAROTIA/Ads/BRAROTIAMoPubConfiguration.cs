using BRAROTIA.Core.Settings;
using UnityEngine;

namespace BRAROTIA.Ads
{
	/// <summary>
	/// Asset selecting which ad types are enabled and which AppLovin SDK key applies.
	/// </summary>
	public class BRAROTIAMoPubConfiguration : ScriptableObject
	{
	    public CoreSettings InternalCoreSettings;
	    
	    public bool Interstitials;
	    public bool Banners;
	    public bool RewardedVideos;
	    
	    public string PrototypeAppLovinSdkKey = "APPLOVIN_SDK_KEY_PLACEHOLDER";
	    public string BRAROTIAAppLovinSdkKey = "APPLOVIN_SDK_KEY_PLACEHOLDER";
	    
	    /// <summary>
	    /// The prototype build uses the prototype key; every other build target uses the BRAROTIA
	    /// key.
	    /// </summary>
	    public string AppLovinSdkKey { get { return (InternalCoreSettings.CurrentBuildTarget == BuildTarget.Prototype) ? PrototypeAppLovinSdkKey : BRAROTIAAppLovinSdkKey; } }
	}
} // namespace BRAROTIA.Ads
