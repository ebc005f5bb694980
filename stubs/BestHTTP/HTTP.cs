// Stand-in for Best HTTP's HTTP client types (BestHTTP.HTTPRequest, HTTPResponse, ConnectionBase).
// The game names them only in the delegate signatures of its copy of src/BestHTTP/Delegates.cs
// and sends no request through them, so they carry nothing.
namespace BestHTTP
{
    public class HTTPRequest
    {
    }

    public class HTTPResponse
    {
    }

    public abstract class ConnectionBase
    {
    }
}
