using System.Net;

namespace FaxMaker.Portal.Tests;

/// <summary>
/// Log-on and log-off of the users of the stand-in fax server's data file (stubs/FaxServer/Server/data.json).
/// </summary>
[Collection("Portal")]
public class LogOnTests(PortalFixture portal)
{
    /// <summary>
    /// Only this prefix is compared, because the return URL after it changes with the page that was
    /// asked for.
    /// </summary>
    private const string LogOnPage = "/Home/Index?ReturnUrl=";

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        using HttpClient client = portal.CreateClient();

        // A wrong password still gets an HTTP success. The refusal is carried in the JSON, as
        // success false with a reason string as data.
        var answer = await PortalFixture.LogOnAsync(client, "anna", "wrong");

        Assert.False(answer.GetProperty("success").GetBoolean());
        Assert.Equal("InvalidCredentials", answer.GetProperty("data").GetString());
    }

    [Fact]
    public async Task UserLogsOnReachesTheHomePageAndLogsOff()
    {
        using HttpClient client = portal.CreateClient();
        // Before log-on, the page must redirect. This proves that the later 200 comes from what
        // log-on set on this client.
        await AssertSentToLogOnAsync(client, "Client");

        var answer = await PortalFixture.LogOnAsync(client, "anna", "anna1234");
        Assert.True(answer.GetProperty("success").GetBoolean());
        // The client does not follow redirects, so the test follows defaultUrl itself, as the
        // log-on page's script would.
        string home = answer.GetProperty("data").GetProperty("defaultUrl").GetString()!;
        Assert.Equal("/Client", home);
        await AssertSignedOnAsync(client, home, "anna");

        using HttpResponseMessage logOut = await client.GetAsync("Home/LogOut");
        // Log-off answers with a redirect. Afterwards the same page must send the client to log on
        // again.
        Assert.Equal(HttpStatusCode.Found, logOut.StatusCode);
        await AssertSentToLogOnAsync(client, "Client");
    }

    /// <summary>
    /// The landing page depends on the user's permissions. A user with none gets the error page,
    /// with its message escaped in the query. One row logs on with an email address instead of a
    /// user name.
    /// </summary>
    [Theory]
    [InlineData("rita", "rita1234", "/Reporting")]
    [InlineData("mona@faxserver.test", "mona1234", "/Monitor")]
    [InlineData("nina", "nina1234", "/Home/Error?error=The%20current%20user%20has%20no%20access%20to%20the%20FaxMaker%20portal.")]
    public async Task UserLandsOnThePageTheirPermissionsOpen(string user, string password, string expected)
    {
        using HttpClient client = portal.CreateClient();

        var answer = await PortalFixture.LogOnAsync(client, user, password);

        Assert.Equal(expected, answer.GetProperty("data").GetProperty("defaultUrl").GetString());
    }

    [Fact]
    public async Task UserWithoutPermissionsIsToldWhy()
    {
        using HttpClient client = await portal.SignedOnClientAsync("nina", "nina1234");

        // The message comes from the query string and must appear unescaped on the page.
        string page = await client.GetStringAsync("Home/Error?error=The%20current%20user%20has%20no%20access%20to%20the%20FaxMaker%20portal.");

        Assert.Contains("The current user has no access to the FaxMaker portal.", page);
    }

    /// <summary>
    /// A relative portal path in redirectUrl is kept. An absolute URL to another host is replaced
    /// by the user's home page.
    /// </summary>
    [Theory]
    [InlineData("/Settings", "/Settings")]
    [InlineData("http://elsewhere.test/Settings", "/Client")]
    public async Task LogOnAfterExpiryReturnsOnlyToPortalPages(string redirectUrl, string expected)
    {
        using HttpClient client = portal.CreateClient();

        var answer = await PortalFixture.LogOnAsync(client, "anna", "anna1234", redirectUrl);

        Assert.Equal(expected, answer.GetProperty("data").GetProperty("defaultUrl").GetString());
    }

    [Fact]
    public async Task NewSessionRestoresTheUserFromTheLogOnCookie()
    {
        // The container outlives the first client, so the cookies set at log-on can still be read
        // after that client is disposed.
        var cookies = new CookieContainer();
        using (HttpClient client = portal.CreateClient(cookies))
        {
            await PortalFixture.LogOnAsync(client, "anna", "anna1234");
        }
        var withoutSession = new CookieContainer();
        // Copying every cookie except the session cookie acts as a new browser session that still
        // holds the log-on cookie.
        foreach (Cookie cookie in cookies.GetAllCookies().Where(c => c.Name != "ASP.NET_SessionId"))
        {
            withoutSession.Add(cookie);
        }

        using HttpClient restored = portal.CreateClient(withoutSession);

        await AssertSignedOnAsync(restored, "/Client", "anna");
    }

    private static async Task AssertSignedOnAsync(HttpClient client, string page, string user)
    {
        using HttpResponseMessage response = await client.GetAsync(page.TrimStart('/'));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The name must sit in the user-name element, so a page shown for another user fails the
        // check.
        Assert.Contains($"id=\"user-name\">{user}<", await response.Content.ReadAsStringAsync());
    }

    private static async Task AssertSentToLogOnAsync(HttpClient client, string page)
    {
        using HttpResponseMessage response = await client.GetAsync(page);
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.StartsWith(LogOnPage, response.Headers.Location!.OriginalString);
    }
}
