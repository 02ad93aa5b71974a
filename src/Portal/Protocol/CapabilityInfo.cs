namespace Portal.Protocol;

/// <summary>A protocol feature and the version of it that one side supports.</summary>
public sealed record CapabilityInfo(string Feature, string Version);
