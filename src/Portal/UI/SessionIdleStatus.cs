namespace Portal.UI;

/// <summary>
/// The idle state that a connection status of <see cref="PortalBootstrap"/> means: "Connected" once
/// a session starts or resumes, "Reconnecting..." and "Reconnecting (attempt n)..." after a drop,
/// "Disconnected" once the session has ended. Other statuses (errors, a failed attempt that the
/// reconnect loop retries) leave the state as it is, and give null.
/// </summary>
internal static class SessionIdleStatus
{
    public static IdleState? For(string connectionStatus) => connectionStatus switch
    {
        "Connected" => IdleState.Active,
        "Disconnected" => IdleState.Disconnected,
        _ when connectionStatus.StartsWith("Reconnecting", StringComparison.Ordinal) => IdleState.Reconnecting,
        _ => null
    };
}
