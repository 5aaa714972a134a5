/*
 * Gives access to the engine's players by index.
 */
namespace BRAROTIA.Audio
{
    public interface MultiPlayerUnit
    {
        Player GetPlayer(int index);
    }
}
