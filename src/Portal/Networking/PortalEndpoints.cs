namespace Portal.Networking;

public enum PortalEndpointTarget
{
    Live
}

/// <summary>Where each server target lives. The address is configuration, never fixed in code.</summary>
public static class PortalEndpoints
{
    /// <summary>The environment variable that holds the Live server's websocket address.</summary>
    public const string LiveAddressVariable = "PORTAL_SERVER_URL";

    /// <summary>The stand-in game server's default address, used when the variable is unset.</summary>
    private const string DefaultLiveAddress = "ws://127.0.0.1:7400/";

    public static Uri Resolve(PortalEndpointTarget target) => target switch
    {
        PortalEndpointTarget.Live => new Uri(
            Environment.GetEnvironmentVariable(LiveAddressVariable) is { Length: > 0 } address
                ? address
                : DefaultLiveAddress),
        _ => throw new ArgumentOutOfRangeException(nameof(target))
    };

    /// <summary>A label for the user, such as "Live (ws://127.0.0.1:7400/)".</summary>
    public static string Describe(PortalEndpointTarget target) => $"{target} ({Resolve(target)})";
}
