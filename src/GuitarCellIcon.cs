/// <summary>
/// Lists the icon a guitar cell shows: unlocked, premium, or watch a reward ad.
/// </summary>
public enum GuitarCellIcon
{
    Unlocked,
    Premium,
    WatchRewardAd
}
