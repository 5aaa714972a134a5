/*
 * Declares the in-app optimization contracts: a manager that fetches a variation asynchronously or
 * returns the current one, a storage that saves and loads variation data, and the fields that
 * identify a variation.
 */
using System;

namespace InAppOptimization
{
    public interface InAppOptimizationManager
    {
        void RequestVariation(Action<InAppOptimizationVariation> callback);
        InAppOptimizationVariation GetVariation();
    }

    public interface InAppOptimizationStorage
    {
        void Save(InAppOptimizationVariationData v);
        InAppOptimizationVariationData Load();
    }

    public interface InAppOptimizationVariation
    {
        bool IsLocal();
        string GetVariation();
        string GetTestKey();
        string GetTestId();
        string GetUserGroupKey();
        string GetEndPointVersion();
    }
}
