/*
 * Lists the Android intro carousel resource kinds: one control and one variation.
 */
namespace AssetBundles
{
    public enum IntroCarouselRessourceKind
    {
        android_control,
        android_variation1
    }
}
