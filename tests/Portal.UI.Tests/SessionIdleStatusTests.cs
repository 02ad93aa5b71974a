namespace Portal.UI.Tests;

public class SessionIdleStatusTests
{
    [Fact]
    public void TheConnectionStatusesOfASessionMoveTheIdleStateAndErrorsLeaveIt()
    {
        Assert.Equal(IdleState.Disconnected, SessionIdleStatus.For(new MainViewModel().ConnectionStatus));
        Assert.Equal(IdleState.Active, SessionIdleStatus.For("Connected"));
        Assert.Equal(IdleState.Reconnecting, SessionIdleStatus.For("Reconnecting..."));
        Assert.Equal(IdleState.Reconnecting, SessionIdleStatus.For("Reconnecting (attempt 3)..."));
        Assert.Equal(IdleState.Disconnected, SessionIdleStatus.For("Disconnected"));
        // The reconnect loop retries after a failed attempt; a restored session comes through
        // SessionRestored; an error from the server says nothing of the link.
        Assert.Null(SessionIdleStatus.For("Reconnect failed: connection refused"));
        Assert.Null(SessionIdleStatus.For("Re-auth failed: wrong password"));
        Assert.Null(SessionIdleStatus.For("Reconnected"));
        Assert.Null(SessionIdleStatus.For("PROTOCOL_ERROR: bad envelope"));
    }
}
