using System.Text.Json;

namespace Portal.Protocol;

/// <summary>
/// One message on the wire. <see cref="MessageType"/> names the payload ("handshake.request",
/// "command.request", ...); a response carries the correlation id of the command it answers.
/// </summary>
public sealed record MessageEnvelope(
    ProtocolVersion Version,
    MessageCategory Category,
    string MessageType,
    string? CorrelationId,
    DateTimeOffset? Timestamp,
    JsonElement? Payload);
