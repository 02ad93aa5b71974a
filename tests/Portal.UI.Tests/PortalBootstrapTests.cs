/*
 * Drives PortalBootstrap with no server connection to show which requests are refused before any
 * network traffic. These include blank, unreadable or over-long commands, routes without a
 * session, blank movement and an empty password.
 */
namespace Portal.UI.Tests;

public class PortalBootstrapTests
{
    [Fact]
    public async Task CommandsAreRefusedBlankOrTooLongAfterSanitisingAndGameRequestsNeedASession()
    {
        var vm = new MainViewModel();
        var bootstrap = new PortalBootstrap(vm);

        Assert.Equal("COMMAND_EMPTY", (await bootstrap.SendCommandAsync("  \t ")).Errors[0].Code);
        Assert.Equal("Command contains no valid characters.", (await bootstrap.SendCommandAsync("\u0001\u0007")).Errors[0].Message);
        // 501 characters is one over the limit.
        Assert.Equal("COMMAND_TOO_LONG", (await bootstrap.SendCommandAsync(new string('x', 501))).Errors[0].Code);

        // 500 characters once control characters and runs of spaces are gone: not too long, so it
        // reaches the (unconnected) socket.
        var sanitisedTo500 = new string('x', 250) + "\u0001     " + new string('y', 249);
        // Raw length is 505: the control character is removed and the five spaces collapse to one,
        // giving 250 + 1 + 249 = 500.
        var sent = await bootstrap.SendCommandAsync(sanitisedTo500);
        Assert.True(sent.IsFailure);
        Assert.NotEqual("COMMAND_TOO_LONG", sent.Errors[0].Code);
        // The failed send is not counted toward the command rate.
        Assert.Equal(0, bootstrap.CommandsPerSecond);

        Assert.Equal("NO_SESSION", (await bootstrap.RequestMapRouteAsync("a", "b")).Errors[0].Code);
        Assert.Equal("MOVEMENT_NO_DIRECTION", (await bootstrap.SendMovementAsync(" ")).Errors[0].Code);
        // The empty password is refused before any connection is tried.
        Assert.Equal("AUTH_INVALID_PASSWORD", (await bootstrap.StartAsync("ann", "")).Errors[0].Code);
    }
}
