/*
 * Converts between envelopes, payloads and JSON text with one shared set of options, so every
 * message uses the same naming and enum rules. Payloads travel inside an envelope as a
 * JsonElement. SerializePayload builds that element, and DeserializePayload turns it back into a
 * typed record once the envelope has been read. Read failures come back as Result failures with a
 * PROTOCOL_ code instead of exceptions.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Portal.Core.Results;

namespace Portal.Protocol;

/// <summary>JSON (System.Text.Json) for envelopes and their payloads.</summary>
public static class ProtocolSerializer
{
    /// <summary>
    /// Web defaults give camelCase names and case-insensitive reading; enums are written as
    /// camelCase strings, for example MessageCategory.Response becomes "response".
    /// </summary>
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) }
    };

    public static JsonElement SerializePayload<T>(T payload) => JsonSerializer.SerializeToElement(payload, Options);

    public static Result<T> DeserializePayload<T>(MessageEnvelope envelope)
    {
        try
        {
            // For the record payloads here, a missing payload and a JSON null both end as
            // PROTOCOL_EMPTY_PAYLOAD.
            var value = envelope.Payload is { } payload ? payload.Deserialize<T>(Options) : default;
            return value is null
                ? Result<T>.Failure("PROTOCOL_EMPTY_PAYLOAD", envelope.MessageType + " carries no payload.")
                : Result<T>.Success(value);
        }
        catch (JsonException ex)
        {
            return Result<T>.Failure("PROTOCOL_INVALID_PAYLOAD", envelope.MessageType + ": " + ex.Message);
        }
    }

    public static string SerializeEnvelope(MessageEnvelope envelope) => JsonSerializer.Serialize(envelope, Options);

    public static Result<MessageEnvelope> DeserializeEnvelope(string json)
    {
        try
        {
            var envelope = JsonSerializer.Deserialize<MessageEnvelope>(json, Options);
            // JSON text "null" yields a null envelope, and that case fails here too.
            return envelope?.MessageType is null
                ? Result<MessageEnvelope>.Failure("PROTOCOL_INVALID_MESSAGE", "The message has no type.")
                : Result<MessageEnvelope>.Success(envelope);
        }
        catch (JsonException ex)
        {
            return Result<MessageEnvelope>.Failure("PROTOCOL_INVALID_MESSAGE", ex.Message);
        }
    }
}
