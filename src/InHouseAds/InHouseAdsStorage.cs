/*
 * Declares reading and writing the count of ads shown.
 */
namespace InHouseAds
{
    public interface InHouseAdsStorage
    {
        int ReadNumberOfAdsShown();
        void WriteNumberOfAdsShown(int n);
    }
}
