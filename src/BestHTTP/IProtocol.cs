namespace BestHTTP
{
    /// <summary>
    /// This interface is for the protocol implementations of the connections.
    /// </summary>
    public interface IProtocol
    {
        /// <summary>
        /// Returns true if the protocol is closed.
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// Processes the pending events of the protocol.
        /// </summary>
        void HandleEvents();
    }
}
