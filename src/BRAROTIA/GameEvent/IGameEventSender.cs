/*
 * Declares a sender that reports a typed game event with a string payload.
 */
namespace BRAROTIA.GameEvent
{
    public interface IGameEventSender
    {
        void SendEvent(EventType type, string payload);
    }
}
