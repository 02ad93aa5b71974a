namespace Portal.Networking;

public sealed class WebSocketConnectionOptions
{
    /// <summary>How long ConnectAsync waits for the socket to open.</summary>
    public TimeSpan ConnectTimeout { get; init; } = TimeSpan.FromSeconds(30);
}
