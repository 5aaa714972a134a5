using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BRAROTIA.Core.StartApplication.Demo
{
    /// <summary>
    /// A demo resource that takes one second to load and shows its progress on the status label.
    /// </summary>
    public class DummyRequiredResource : IRequiredResource
    {
        private readonly string _id;
        private bool _loaded;

        public DummyRequiredResource(string id)
        {
            _id = id;
        }

        public override bool NeedToBeLoaded()
        {
            return !_loaded;
        }

        public override IEnumerator Load(Text statusLabel)
        {
            statusLabel.text = "Loading " + _id;
            yield return new WaitForSeconds(1f);
            _loaded = true;
            statusLabel.text = _id + " loaded";
        }
    }
}
