/*
 * Contract shared by the banner, interstitial and reward video wrappers. Initialize hands over the
 * placement container and parent wrapper, and RegisterToMoPubEvents hooks MoPub callbacks. The
 * shown subclasses show content only after it has loaded.
 */
using System;
using System.Collections.Generic;
namespace BRAROTIA.Ads
{
	public abstract class PlacementTypeWrapper
    {
	    /// <summary>
	    /// Set by each subclass in Initialize.
	    /// </summary>
	    protected BRAROTIAMoPubApplicationPlacementContainer _placementsContainer;
	
	    public abstract void Initialize(List<Placement> placements, BRAROTIAMoPubApplicationPlacementContainer placementsContainer, BRAROTIAMoPubWrapper parentWrapper);
	    
	    public abstract void RegisterToMoPubEvents();
	
	    public abstract void LoadContent(string placementName, Action<PlacementLoadingState> loadingResult);
	
	    public abstract void DisplayContent(string placementName, Action<PlacementShowHideResult> displayCompletion, Action<PlacementInteractionState> closingCompletion = null);
	
	    public abstract string GetLastRequestedPlacementName();
	    public abstract string GetLastDisplayedPlacementName();
	}
} // namespace BRAROTIA.Ads
