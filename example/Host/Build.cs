// The host's part: the helpers the scene builders share.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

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

        /// <summary>A child (a root object when parent is null) saved inactive in the scene: its components wake when it is first shown.</summary>
        public static GameObject Inactive(string name, Transform parent)
        {
            var go = Child(name, parent);
            go.SetActive(false);
            return go;
        }

        /// <summary>A child with an Image and a Button whose onClick calls the given method, as a scene's button event does.</summary>
        public static Button Button(Transform parent, string name, UnityAction onClick)
        {
            var go = Child(name, parent);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
