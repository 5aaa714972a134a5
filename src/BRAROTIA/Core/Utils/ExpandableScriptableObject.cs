using UnityEngine;

namespace BRAROTIA.Core.Utils
{
    // This enables the content of scriptables to be editable directly from the inspector window.
    //
    // See here for details: https://forum.unity.com/threads/how-to-really-make-the-most-out-of-a-scriptableobject.522535/
    public class ExpandableScriptableObject : ScriptableObject
    {
    }

}
