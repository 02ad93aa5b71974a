namespace Portal.Protocol;

/// <summary>Payload of "handshake.request".</summary>
public sealed record HandshakeRequest(
    string ClientName,
    string ClientVersion,
    ProtocolVersion ProtocolVersion,
    IReadOnlyList<CapabilityInfo> Capabilities);

/// <summary>Payload of "handshake.response": what the server supports and the settings it manages.</summary>
public sealed record HandshakeResponse(
    IReadOnlyList<CapabilityInfo>? Capabilities,
    IReadOnlyList<string>? ManagedSettings);
