/*
 * Content sync that reports completion through a single callback.
 */
using System;

namespace AdditionalContent
{
    public interface AdditionalContentSynchronizer
    {
        void Synchronize(Action onDone);
    }
}
