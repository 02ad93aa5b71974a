/*
 * Lists a session's activity and connection states, from Active through Reconnecting.
 */
namespace Portal.UI;

public enum IdleState
{
    Active,
    LocallyIdle,
    ServerAfk,
    Disconnected,
    Reconnecting
}
