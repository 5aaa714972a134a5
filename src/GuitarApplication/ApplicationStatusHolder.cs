using System;

namespace GuitarApplication
{
    /// <summary>
    /// Whether this app version is deployed, as the remote config service reports it.
    /// </summary>
    public interface ApplicationStatusHolder
    {
        void RunStep(Action onDone);
        bool IsDeployed();
    }
}
