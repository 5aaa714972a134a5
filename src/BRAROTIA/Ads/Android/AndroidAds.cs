// The Android-specific ads namespace that BRAROTIAMoPubWrapper imports; it holds no type yet.
namespace BRAROTIA.Ads.Android
{
}
