/*
 * Declares showing the in-house store and an event raised when the store is dismissed.
 */
using System;

namespace InHouseAds
{
    public interface IInHouseStoreDisplayer
    {
        event Action OnInHouseStoreDismiss;
        void DisplayInHouseStore();
    }
}
