// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): records that the SDK was initialised.
namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
            UnityEngine.StandIn.Print("[facebook] init");
        }
    }
}
