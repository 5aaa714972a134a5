/*
 * Declares an empty marker interface with no members.
 */
namespace FirstUseIndicator
{
    public interface IFirstUseIndicator
    {
    }
}
