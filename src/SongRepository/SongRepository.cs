/*
 * Declares the SongRepository interface, which has no members to implement.
 */
namespace SongRepository
{
    public interface SongRepository
    {
    }
}
