/*
 * Selects the build flavour: Prototype or BRAROTIA.
 */
namespace BRAROTIA.Core.Settings
{
    public enum BuildTarget
    {
        Prototype,
        BRAROTIA
    }
}
