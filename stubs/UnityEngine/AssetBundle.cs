// Stand-in for Unity's UnityEngine.AssetBundle, AssetBundleCreateRequest and AssetBundleRequest (local bundles):
// a bundle is a folder (a path relative to the Resources folder, or absolute) whose files are its assets, named by
// file name without extension; a .png asset loads as a blank Sprite named "<bundle>/<asset>".
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly string _folder;
        bool _unloaded;

        AssetBundle(string folder)
        {
            _folder = folder;
            name = Path.GetFileName(folder.TrimEnd('/', '\\'));
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            string folder = Path.IsPathRooted(path) ? path : Path.Combine(StandIn.ResourcesRoot ?? "", path);
            var bundle = Directory.Exists(folder) ? new AssetBundle(folder) : null;
            if (bundle == null) Debug.LogError("Unable to open archive file: " + path);
            return new AssetBundleCreateRequest(bundle);
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new AssetBundleRequest(LoadAsset<T>(name));

        public T LoadAsset<T>(string name) where T : Object
        {
            if (_unloaded) return null;
            string file = Directory.GetFiles(_folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
            if (file == null || Path.GetExtension(file).ToLowerInvariant() != ".png" || !typeof(T).IsAssignableFrom(typeof(Sprite)))
                return null;
            return new Sprite(this.name + "/" + name) as T;
        }

        public void Unload(bool unloadAllLoadedObjects) => _unloaded = true;
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; }
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; isDone = true; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; }
        internal AssetBundleRequest(Object asset) { this.asset = asset; isDone = true; }
    }
}
