// Stand-in for the MoPub Unity SDK's MoPubBase (the nested SDK types the app uses).
public class MoPubBase
{
    /// <summary>
    /// Carries only the ad unit id and networks in this stub; the SDK's configuration has further
    /// fields, such as the log level.
    /// </summary>
    public struct SdkConfiguration
    {
        public string AdUnitId;
        public RewardedNetwork[] NetworksToInit;
    }

    public class RewardedNetwork
    {
        public static readonly RewardedNetwork AdColony = new RewardedNetwork("AdColony");
        public static readonly RewardedNetwork AdMob = new RewardedNetwork("AdMob");
        public static readonly RewardedNetwork Chartboost = new RewardedNetwork("Chartboost");
        public static readonly RewardedNetwork Unity = new RewardedNetwork("Unity");
        public static readonly RewardedNetwork Facebook = new RewardedNetwork("Facebook");
        public static readonly RewardedNetwork Vungle = new RewardedNetwork("Vungle");

        public readonly string Name;
        private RewardedNetwork(string name) { Name = name; }
        public override string ToString() => Name;
    }

    public enum AdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }
}
