/*
 * A ScriptableObject asset, created through the editor's asset menu, that stores the build target
 * chosen in the inspector for other code to read.
 */
using UnityEngine;
using BuildTarget = BRAROTIA.Core.Settings.BuildTarget;

namespace BRAROTIA.Core.Settings
{
    // See: https://docs.unity3d.com/ScriptReference/ScriptableObject-class.html
    [CreateAssetMenu(menuName = "BRAROTIA/Core/CoreSettings", fileName = "CoreSettings.asset")]
    public class CoreSettings : ScriptableObject
    {
        [Header("Build Settings")]
        [Tooltip("the current build target to compile with. This is a convenient way to define the identifier that " +
                 "will be used to fetch the right assets (eg: the name of the sub-folder in release/ tells what " +
                 "target was used during the export process.")]
        public BuildTarget CurrentBuildTarget;
    }
}
