/*
 * Declares a launch counter that can be read and incremented.
 */
namespace GuitarApplication
{
    public interface IStatistics
    {
        int GetNumberAppLaunches();
        void IncrementNumAppLaunches();
    }
}
