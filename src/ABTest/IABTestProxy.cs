/*
 * A proxy gives one test per key, and each test reports its variation through a callback.
 */
using System;

namespace ABTest
{
    public interface IABTestProxy
    {
        IABTest GetABTestForKey(string key);
    }

    public interface IABTest
    {
        void FetchVariation(Action<IABTest, IVariation> callback);
    }

    public interface IVariation
    {
        string GetKey();
    }
}
