/*
 * Lists where the app runs: the editor, Android or iOS.
 */
namespace Devices
{
    public enum RuntimeType
    {
        Editor,
        Android,
        Ios
    }
}
