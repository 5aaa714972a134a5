using System.Collections.Generic;
using System.Linq;

namespace BRAROTIA.Audio
{
    /// <summary>
    /// Sample ids with their paths, kept in insertion order: the Android sampler maps ids to native
    /// indexes by position.
    /// </summary>
    public class SamplerConfiguration
    {
        private readonly List<KeyValuePair<string, string>> _internalSamples = new List<KeyValuePair<string, string>>();

        public void AddInternal(string sampleId, string resourcePath)
        {
            _internalSamples.Add(new KeyValuePair<string, string>(sampleId, resourcePath));
        }

        public IEnumerable<KeyValuePair<string, string>> GetInternalSamples()
        {
            return _internalSamples;
        }

        public IEnumerable<KeyValuePair<string, string>> GetExternalSamples()
        {
            return Enumerable.Empty<KeyValuePair<string, string>>();
        }
    }
}
