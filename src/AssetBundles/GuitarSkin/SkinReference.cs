using System;
using UnityEngine;

namespace AssetBundles.GuitarSkin
{
    /// <summary>
    /// Names the bundles that hold a guitar's skin: the main one and the slicing one (background),
    /// each either local or an Apple on-demand-resource tag.
    /// </summary>
    [Serializable]
    public class SkinReference
    {
        [SerializeField] private bool appleODR;
        [SerializeField] private string bundleName;
        [SerializeField] private string appleODRTag;
        [SerializeField] private string slicingBundleName;
        [SerializeField] private string slicingAppleODRTag;

        public bool IsAppleODR()
        {
            return appleODR;
        }

        public string BundleName()
        {
            return bundleName;
        }

        public string AppleODRTag()
        {
            return appleODRTag;
        }

        public string SlicingBundleName()
        {
            return slicingBundleName;
        }

        public string SlicingAppleODRTag()
        {
            return slicingAppleODRTag;
        }
    }
}
