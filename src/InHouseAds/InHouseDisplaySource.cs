/*
 * Lists where an in-house display is triggered from: the end of a game or the pause menu.
 */
namespace InHouseAds
{
    public enum InHouseDisplaySource
    {
        EndGame,
        PauseMenu
    }
}
