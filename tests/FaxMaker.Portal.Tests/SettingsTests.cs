/*
 * Drives the settings controller over HTTP with a signed-on client from the shared fixture,
 * posting form fields the way the pages' scripts do. Each test then reads back either the JSON
 * answer, with its success flag and data property, or the rendered HTML. Saves are checked twice:
 * once in the success flag and again on a page that shows the stored value where it is used.
 * Permission checks expect a redirect to the sign-on page. Validation checks compare the exact
 * message the controller puts in data.
 */
using System.Net;
using System.Text.Json;
using static FaxMaker.Portal.Tests.PortalFixture;

namespace FaxMaker.Portal.Tests;

/// <summary>
/// The settings pages (Controllers/SettingsController.cs) over HTTP, as their forms and scripts use them.
/// </summary>
[Collection("Portal")]
public class SettingsTests(PortalFixture portal)
{
    /// <summary>
    /// The index action picks a target page from the user and the Referer header. For the admin, no
    /// referrer gives client settings and a reporting referrer gives report settings. The third
    /// user lands on report settings even with no referrer.
    /// </summary>
    [Theory]
    [InlineData("admin", "admin123", null, "/Settings/Client")]
    [InlineData("admin", "admin123", "Reporting", "/Settings/Reports")]
    [InlineData("rita", "rita1234", null, "/Settings/Reports")]
    public async Task IndexSendsToClientOrReportSettings(string user, string password, string? referrer, string expected)
    {
        using HttpClient client = await portal.SignedOnClientAsync(user, password);
        using var request = new HttpRequestMessage(HttpMethod.Get, "Settings");
        // A null row leaves the header off, which tests the default choice of page.
        if (referrer != null)
        {
            // Referrer takes a Uri, so the relative path is made absolute against the fixture's
            // base address.
            request.Headers.Referrer = new Uri(portal.BaseAddress, referrer);
        }

        using HttpResponseMessage response = await client.SendAsync(request);

        // Seeing 302 here means the fixture's client hands back the redirect rather than following
        // it.
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        // OriginalString keeps the relative Location exactly as the server sent it, so the path is
        // compared without resolving it.
        Assert.Equal(expected, response.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task ClientDefaultsComeBackOnTheSendFaxPage()
    {
        using HttpClient client = await portal.SignedOnClientAsync("admin", "admin123");

        // PostAsync comes from the statically imported PortalFixture; it posts the pairs as form
        // fields and returns the parsed JSON root.
        var answer = await PostAsync(client, "Settings/SaveClientSettings", ("Signature", "Kind regards, the admin"),
            ("Coverpage", "Business"), ("ResolutionId", "2"), ("BillingCode", "ACME-7"));

        // The JSON text is passed as the failure message, so a refused save shows the server's
        // answer.
        Assert.True(answer.GetProperty("success").GetBoolean(), answer.ToString());
        string settings = await client.GetStringAsync("Settings/Client");
        Assert.Contains("<option value=\"2\" selected=\"selected\">", settings);
        // UseCoverpage is not posted, so it binds as false and the settings checkbox must render
        // unchecked.
        Assert.DoesNotContain("name=\"UseCoverpage\" value=\"true\" checked", settings);
        string sendFax = await client.GetStringAsync("Client");
        Assert.Contains(">Kind regards, the admin</textarea>", sendFax);
        Assert.Contains("value=\"Business\"", sendFax);
        Assert.Contains("value=\"ACME-7\"", sendFax);
        Assert.Contains("<option selected=\"selected\" value=\"2\">", sendFax);
        // This page spells the field UseCoverPage. The pattern requires the tag to close straight
        // after the value, so a checked attribute would fail it.
        Assert.Matches("name=\"UseCoverPage\" value=\"true\"\\s*/>", sendFax);
    }

    [Fact]
    public async Task MonitorRefreshIsSaved()
    {
        using HttpClient client = await portal.SignedOnClientAsync("nina", "nina1234");

        var answer = await PostAsync(client, "Settings/SaveMonitorSettings", ("MonitorPollingInSeconds", "15"));

        Assert.True(answer.GetProperty("success").GetBoolean(), answer.ToString());
        // The stored value must come back in the monitor page's input.
        Assert.Contains("name=\"MonitorPollingInSeconds\" value=\"15\"", await client.GetStringAsync("Settings/Monitor"));
    }

    [Fact]
    public async Task UpdatesAreListedTheirOptionsSavedAndInstalled()
    {
        using HttpClient client = await portal.SignedOnClientAsync("admin", "admin123");
        // The update is listed before anything is saved, which lets the end of the test prove that
        // installing removed it.
        Assert.Contains("Web API Service, next major version", await client.GetStringAsync("Settings/Updates"));

        // A dotted name such as Occurrence.Frequency binds into a nested object. The repeated
        // NotificationRecipients key binds as a list whose order is checked later.
        var saved = await PostAsync(client, "Settings/SaveUpdateSettings", ("AutoUpdates", "true"), ("Occurrence.Frequency", "4"),
            ("Occurrence.StartDate", "2026-02-01 04:30"), ("UpdatesInstalledNotifications", "true"),
            ("NotificationRecipients", "ops@faxserver.test"), ("NotificationRecipients", "it@faxserver.test"));
        var installed = await PostAsync(client, "Settings/InstallAvailableUpdates");

        Assert.True(saved.GetProperty("success").GetBoolean(), saved.ToString());
        Assert.True(installed.GetProperty("success").GetBoolean(), installed.ToString());
        // The JSON endpoint wraps the stored settings under data.
        var settings = JsonDocument.Parse(await client.GetStringAsync("Settings/GetUpdateSettingsJson")).RootElement.GetProperty("data");
        Assert.True(settings.GetProperty("AutoUpdates").GetBoolean());
        Assert.Equal(4, settings.GetProperty("Occurrence").GetProperty("Frequency").GetInt32());
        Assert.Equal(["ops@faxserver.test", "it@faxserver.test"], settings.GetProperty("NotificationRecipients").EnumerateArray().Select(r => r.GetString()));
        // After the install, the update list comes back empty.
        Assert.Empty(settings.GetProperty("Updates").EnumerateArray());
        Assert.DoesNotContain("Web API Service, next major version", await client.GetStringAsync("Settings/Updates"));
    }

    [Fact]
    public async Task UpdatesAreChangedAndInstalledOnlyByAUserWhoManagesSettingsAndOnlyByPost()
    {
        using HttpClient client = await portal.SignedOnClientAsync("anna", "anna1234");
        using HttpClient admin = await portal.SignedOnClientAsync("admin", "admin123");

        // The same refusal is expected from both actions for a user without settings rights.
        foreach (string action in new[] { "Settings/SaveUpdateSettings", "Settings/InstallAvailableUpdates" })
        {
            using HttpResponseMessage refused = await client.PostAsync(action, new FormUrlEncodedContent([KeyValuePair.Create("AutoUpdates", "true")]));
            Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
            // The refusal is a redirect to the sign-on page carrying a return URL, not an error
            // status.
            Assert.StartsWith("/Home/Index?ReturnUrl=", refused.Headers.Location!.OriginalString);
        }
        using HttpResponseMessage get = await admin.GetAsync("Settings/InstallAvailableUpdates");
        // Even the admin gets 404 on GET, so the install action answers only POST.
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }

    /// <summary>
    /// Forms are sent as raw strings, so values the typed helper could not express, such as a
    /// non-number, reach model binding unchanged. Messages are matched verbatim, spelling included.
    /// </summary>
    [Theory]
    [InlineData("Settings/SaveClientSettings", "ResolutionId=0", "The Resolution value is required and must be a valid value.")]
    [InlineData("Settings/SaveMonitorSettings", "MonitorPollingInSeconds=ten", "Value shoud be a number greater than zero")]
    [InlineData("Settings/SaveReportSettings", "ScopeTypeId=12&ScopeDateFrom=2025-04-20&ScopeDateTo=2025-03-15&GroupById=1&ExportFormatId=1", "is not a valid Date range.")]
    public async Task SavesRefuseWhatTheCodeRefuses(string action, string form, string message)
    {
        using HttpClient client = await portal.SignedOnClientAsync("admin", "admin123");

        using HttpResponseMessage response = await client.PostAsync(action, new StringContent(form, null, "application/x-www-form-urlencoded"));
        // The body is parsed whatever the status code, because a refusal still carries JSON.
        var answer = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;

        Assert.False(answer.GetProperty("success").GetBoolean());
        Assert.Equal(message, answer.GetProperty("data").GetString());
    }
}
