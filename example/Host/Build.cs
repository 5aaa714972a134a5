// The host's part: the one helper the scene builders share.
using UnityEngine;

namespace GuitarHost
{
    public static class Build
    {
        public static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go;
        }
    }
}
