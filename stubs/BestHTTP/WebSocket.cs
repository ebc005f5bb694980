// Stand-in for Best HTTP's BestHTTP.WebSocket.WebSocket: the game declares a field of this type
// and never creates or uses one, so it carries nothing.
namespace BestHTTP.WebSocket
{
    public sealed class WebSocket
    {
    }
}
