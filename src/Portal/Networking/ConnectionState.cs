namespace Portal.Networking;

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    /// <summary>The socket failed to open or broke without a close handshake.</summary>
    Faulted
}

public sealed class ConnectionStateChangedEventArgs : EventArgs
{
    public ConnectionStateChangedEventArgs(ConnectionState newState)
    {
        NewState = newState;
    }

    public ConnectionState NewState { get; }
}
