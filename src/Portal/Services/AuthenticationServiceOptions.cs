using Portal.Protocol;

namespace Portal.Services;

/// <summary>The server to log in to and what the client tells it about itself in the handshake.</summary>
public sealed record AuthenticationServiceOptions(
    Uri ServerUri,
    string ClientName,
    string ClientVersion,
    IReadOnlyList<CapabilityInfo> Capabilities);
