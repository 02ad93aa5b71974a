namespace Portal.Protocol;

/// <summary>The version of the client-server protocol, sent in every envelope and in the handshake.</summary>
public readonly record struct ProtocolVersion(int Major, int Minor)
{
    public static ProtocolVersion Current { get; } = new(1, 0);

    public override string ToString() => $"{Major}.{Minor}";
}
