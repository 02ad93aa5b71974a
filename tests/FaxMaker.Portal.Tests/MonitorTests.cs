using System.Net;
using System.Text.Json;
using static FaxMaker.Portal.Tests.PortalFixture;

namespace FaxMaker.Portal.Tests;

/// <summary>
/// The monitor (fax lines, queued faxes, SMS devices) and the notifications log, over the stand-in
/// fax server's monitor.
/// </summary>
[Collection("Portal")]
public class MonitorTests(PortalFixture portal)
{
    [Fact]
    public async Task LineCommandsChangeTheLinesAndARestartLeavesThemIdle()
    {
        using HttpClient client = await portal.SignedOnClientAsync("mona", "mona1234");
        JsonElement lines = await GetAsync(client, "Monitor/GetLines?lastSyncIdentifier=");
        bool debug = Line(lines, "1").GetProperty("Debug").GetBoolean();
        // The sync identifier just received is sent straight back with no change in between, so
        // Items must be null.
        Assert.Equal(JsonValueKind.Null, (await GetAsync(client, "Monitor/GetLines?lastSyncIdentifier=" + lines.GetProperty("SyncIdentifier").GetString())).GetProperty("Items").ValueKind);

        // Each line command answers with the id of the line it acted on as its data.
        Assert.Equal("1", (await PostAsync(client, "Monitor/ToggleDebug", ("lineId", "1"))).GetProperty("data").GetString());
        Assert.Equal("2", (await PostAsync(client, "Monitor/AbortTransmission", ("lineId", "2"))).GetProperty("data").GetString());
        Assert.Equal("3", (await PostAsync(client, "Monitor/InitialiseLine", ("lineId", "3"))).GetProperty("data").GetString());
        // The old identifier is polled again after the commands. Items must now hold the lines,
        // since Line enumerates them.
        lines = await GetAsync(client, "Monitor/GetLines?lastSyncIdentifier=" + lines.GetProperty("SyncIdentifier").GetString());
        Assert.NotEqual(debug, Line(lines, "1").GetProperty("Debug").GetBoolean());
        Assert.Equal(JsonValueKind.Null, Line(lines, "2").GetProperty("Fax").ValueKind);
        JsonElement initialised = Line(lines, "3");
        // A reinitialised line is checked for both state 0 and no fax in one tuple comparison.
        Assert.Equal((0, JsonValueKind.Null), (initialised.GetProperty("State").GetInt32(), initialised.GetProperty("Fax").ValueKind));

        // An empty identifier forces a full list after the restart, and every line must be back in
        // state 0.
        Assert.True((await PostAsync(client, "Monitor/RestartService")).GetProperty("success").GetBoolean());
        lines = await GetAsync(client, "Monitor/GetLines?lastSyncIdentifier=");
        Assert.All(lines.GetProperty("Items").EnumerateArray(), line => Assert.Equal(0, line.GetProperty("State").GetInt32()));
    }

    [Fact]
    public async Task FaxSentFromTheSendPageIsQueuedAndDeleted()
    {
        using HttpClient client = await portal.SignedOnClientAsync("admin", "admin123");
        // A GUID in the subject singles out this fax among faxes left queued by other tests or
        // runs.
        string subject = "Monitor " + Guid.NewGuid();
        // Recipients are sent as a JSON array inside a single form field.
        Assert.True((await PostAsync(client, "Client/SendFax", ("To", "[{\"FaxNumber\":\"555-0100\"}]"), ("Subject", subject), ("UseCoverPage", "true"))).GetProperty("success").GetBoolean());
        JsonElement fax = (await GetAsync(client, "Monitor/GetQueuedFaxes?lastSyncIdentifier=")).GetProperty("Items").EnumerateArray().Single(f => f.GetProperty("Subject").GetString() == subject);
        Assert.Equal("555-0100", fax.GetProperty("Recipients")[0].GetString());
        string id = fax.GetProperty("Id").GetString()!;

        // The fixture's form keeps repeated keys, so faxIds is sent twice: one real id and one
        // unknown id.
        JsonElement deleted = (await PostAsync(client, "Monitor/DeleteFaxes", ("faxIds", id), ("faxIds", "no-such-fax"))).GetProperty("data");

        // The answer holds one result per id, in the order posted. The deleted fax gets 200 and
        // the unknown id gets 404, instead of the whole call failing.
        Assert.Equal(new[] { (id, 200L), ("no-such-fax", 404L) }, deleted.EnumerateArray().Select(r => (r.GetProperty("Id").GetString()!, r.GetProperty("Status").GetInt64())));
        Assert.DoesNotContain((await GetAsync(client, "Monitor/GetQueuedFaxes?lastSyncIdentifier=")).GetProperty("Items").EnumerateArray(), f => f.GetProperty("Id").GetString() == id);
        Assert.True((await PostAsync(client, "Monitor/RestartMtaService")).GetProperty("success").GetBoolean());
    }

    [Fact]
    public async Task SmsDevicesAreListed()
    {
        using HttpClient client = await portal.SignedOnClientAsync("mona", "mona1234");

        JsonElement devices = (await GetAsync(client, "Monitor/GetSMSDevices?lastSyncIdentifier=")).GetProperty("Items");

        Assert.Equal(new[] { "GSM modem 1", "GSM modem 2" }, devices.EnumerateArray().Select(d => d.GetProperty("Name").GetString()));
    }

    [Fact]
    public async Task NotificationsLogWhatTheServerDidAndOpenOneEntry()
    {
        using HttpClient client = await portal.SignedOnClientAsync("mona", "mona1234");
        // Restarting the mail transfer service writes a notification, so the message of the newest
        // entry is known.
        await PostAsync(client, "Monitor/RestartMtaService");

        // The test takes the last entry of the log as the newest one.
        JsonElement last = (await GetAsync(client, "Notifications/GetNotifications")).EnumerateArray().Last();
        // The entry's Index is its notificationId. Opening it returns an array holding just that
        // entry, compared as raw JSON text.
        JsonElement opened = await GetAsync(client, "Notifications/GetNotification?notificationId=" + last.GetProperty("Index").GetInt32());
        // An unknown id still answers success, with an empty array.
        JsonElement unknown = await GetAsync(client, "Notifications/GetNotification?notificationId=999999");

        Assert.Equal("The mail transfer service restarted.", last.GetProperty("Message").GetString());
        Assert.Equal(last.ToString(), Assert.Single(opened.EnumerateArray()).ToString());
        Assert.Empty(unknown.EnumerateArray());
    }

    [Fact]
    public async Task FailingCommandsAnswerWhatFailed()
    {
        using HttpClient client = await portal.SignedOnClientAsync("mona", "mona1234");

        JsonElement abort = await PostAsync(client, "Monitor/AbortTransmission", ("lineId", "99"));
        JsonElement delete = await PostAsync(client, "Monitor/DeleteFaxes");

        // The whole answer is compared as text, so property order and the absence of extra fields
        // are part of the check.
        Assert.Equal("{\"success\":false,\"data\":\"AbortFaxFailed\"}", abort.ToString());
        Assert.Equal("{\"success\":false,\"data\":\"DeleteFaxesFailed\"}", delete.ToString());
    }

    [Fact]
    public async Task UserWithoutTheMonitorPermissionsIsSentToLogOn()
    {
        using HttpClient client = await portal.SignedOnClientAsync("anna", "anna1234");

        // Without monitor permissions, both a page and a JSON endpoint redirect to log on.
        foreach (string page in new[] { "Monitor/Lines", "Notifications/GetNotifications" })
        {
            using HttpResponseMessage response = await client.GetAsync(page);
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.StartsWith("/Home/Index?ReturnUrl=", response.Headers.Location!.OriginalString);
        }
    }

    private static JsonElement Line(JsonElement lines, string id)
    {
        // Single fails when the id is missing or appears twice.
        return lines.GetProperty("Items").EnumerateArray().Single(l => l.GetProperty("Id").GetString() == id);
    }

    /// <summary>
    /// The data of a successful JSON answer.
    /// </summary>
    private static async Task<JsonElement> GetAsync(HttpClient client, string url)
    {
        // GetStringAsync throws on a non-success status, so only a 2xx answer reaches the parse.
        JsonElement answer = JsonDocument.Parse(await client.GetStringAsync(url)).RootElement;
        Assert.True(answer.GetProperty("success").GetBoolean(), answer.ToString());
        return answer.GetProperty("data");
    }
}
