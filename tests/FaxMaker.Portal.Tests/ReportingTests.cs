/*
 * Runs the Reporting pages and actions as a signed-on user. It posts forms built by Report and
 * Form, then reads the JSON answers or the HTML. A generated report comes back as JSON naming a
 * display filename and a stored filename. DownloadAsync fetches the file by both names, and Lines
 * splits CSV output for exact comparison. The HTML pages are read with regular expressions that
 * find report ids, select options and selected values by name. Tests that create reports give them
 * GUID names, so they can be found among reports that other runs left behind.
 */
using System.Globalization;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace FaxMaker.Portal.Tests;

/// <summary>
/// The reports (Reporting pages) over the stand-in fax server's records of faxes and SMS, seeded in
/// stubs/FaxServer/Server/data.json: seven faxes and three SMS from 16 to 26 November 2026.
/// </summary>
[Collection("Portal")]
public class ReportingTests(PortalFixture portal)
{
    /// <summary>
    /// Ids of two default reports. The first is opened for its grouping options. The second is run
    /// as an external report and shows the saved report defaults.
    /// </summary>
    private const string DetailedLineReport = "38100064-2646-42A3-83DE-DE455CCF837D";
    private const string FaxUsageReport = "821721b5-7d01-4765-bff9-51f5a0b68484";

    [Fact]
    public async Task DefaultReportsAreListedAndOpen()
    {
        using HttpClient client = await portal.SignedOnClientAsync("rita", "rita1234");

        // The full list holds both fax and SMS reports, while the SMS page must hold only SMS
        // ones.
        string all = await client.GetStringAsync("Reporting");
        string sms = await client.GetStringAsync("Reporting/DefaultSmsReports");
        string detailedLine = await client.GetStringAsync("Reporting/DefaultReportInfo?reportId=" + DetailedLineReport);

        Assert.Contains("Fax Archive", all);
        Assert.Contains("SMS usage", all);
        Assert.Contains("SMS usage", sms);
        Assert.DoesNotContain("Fax Archive", sms);
        Assert.Contains("Line Usage Detail", detailedLine);
        // Options returns the value attributes of the GroupById select, in page order.
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Options(detailedLine, "GroupById"));
    }

    [Fact]
    public async Task ReportRunsWithItsScopeFiltersAndGroupingAndDownloads()
    {
        using HttpClient client = await portal.SignedOnClientAsync("rita", "rita1234");

        // The fax usage report is filtered on filter key 5, the key the custom report test reads
        // back as Status. Four CSV lines must remain, none of them holding the reporting user's
        // own address.
        string[] successfulFaxes = Lines(await DownloadAsync(client, await PostAsync(client, "GenerateReport",
            Report("Fax usage", reportType: 1, groupBy: 1, format: 3, ("SelectedFilters[0].FilterKey", "5"), ("SelectedFilters[0].FilterValue", "1")))));
        // Report type 8 grouped by 5 gives a header and one row per fax line with totals, and all
        // of it is compared exactly.
        string[] byLine = Lines(await DownloadAsync(client, await PostAsync(client, "GenerateReport", Report("Lines", reportType: 8, groupBy: 5, format: 3))));
        // A default external report runs in its default format, PDF, so the download must start
        // with the PDF signature.
        string pdf = await DownloadAsync(client, await PostAsync(client, "GenerateDefaultExternalReport", ("reportId", FaxUsageReport)));

        Assert.Equal(4, successfulFaxes.Length);
        Assert.DoesNotContain(successfulFaxes, line => line.Contains("rita@"));
        Assert.Equal(new[] { "Line,Total,Successful,Failed", "1,2,2,0", "2,2,1,1" }, byLine);
        Assert.StartsWith("%PDF-", pdf);
    }

    [Fact]
    public async Task ArchiveIsExportedAsCsvOfItsRange()
    {
        using HttpClient client = await portal.SignedOnClientAsync("rita", "rita1234");

        // The three requests are an archive export over 16 to 30 November, one with no To date,
        // and one whose range starts two years earlier. The last two are refused with the messages
        // checked below.
        JsonElement export = await PostAsync(client, "GenerateCSV", ("DateFrom", "2026-11-16"), ("DateTo", "2026-11-30"), ("Category", "FaxReport"));
        JsonElement noEnd = await PostAsync(client, "GenerateCSV", ("DateFrom", "2026-11-16"), ("Category", "FaxReport"));
        JsonElement tooLong = await PostAsync(client, "GenerateCSV", ("DateFrom", "2024-11-16"), ("DateTo", "2026-11-30"), ("Category", "FaxReport"));

        // The display name is built from the category and both dates.
        Assert.Equal("FaxMakerOnline-Archive-FaxReport-DateRange-2026-11-16-To-2026-11-30.csv", export.GetProperty("data").GetProperty("displayFilename").GetString());
        Assert.Equal(8, Lines(await DownloadAsync(client, export)).Length);
        AssertRefused("is not a valid To date.", noEnd);
        AssertRefused("is not a valid Date range: must have To date greater than or equal From date.", tooLong);
    }

    [Fact]
    public async Task ReportIsMailedNow()
    {
        using HttpClient client = await portal.SignedOnClientAsync("rita", "rita1234");
        // A unique recipient lets the test find its own mail among the .eml files other runs left
        // in the outbox.
        string recipient = $"boss-{Guid.NewGuid():N}@example.test";

        JsonElement answer = await PostAsync(client, "SendNowReport", Report("Usage mail", reportType: 1, groupBy: 2, format: 3, ("SendNowRecipients", recipient)));

        Assert.True(answer.GetProperty("success").GetBoolean(), answer.ToString());
        // Single fails when no mail, or more than one mail, is addressed to the recipient.
        string mail = Directory.GetFiles(Path.Combine(Path.GetTempPath(), "FaxServer", "outbox"), "*.eml")
            .Select(File.ReadAllText).Single(m => m.Contains("To: " + recipient));
        // The attachment is named after the report, with .csv for format 3.
        Assert.Contains("filename=\"Usage mail.csv\"", mail);
    }

    [Fact]
    public async Task CustomReportsAreSavedEditedListedAndDeleted()
    {
        using HttpClient client = await portal.SignedOnClientAsync("rita", "rita1234");
        string name = "Custom " + Guid.NewGuid().ToString("N");

        // Arguments are positional: report type 8, grouping 5, format 3, with filter key 5 set to
        // value 2.
        Assert.True((await PostAsync(client, "SaveCustomReport", Report(name, 8, 5, 3, ("SelectedFilters[0].FilterKey", "5"), ("SelectedFilters[0].FilterValue", "2")))).GetProperty("success").GetBoolean());
        // Saving again under the same name without an Id is refused.
        AssertRefused("Report name must be unique.", await PostAsync(client, "SaveCustomReport", Report(name, 1, 1, 3)));
        // ReportId reads the 36-character id from the link whose text is the report name.
        string id = ReportId(await client.GetStringAsync("Reporting/CustomReports"), name);
        string info = await client.GetStringAsync("Reporting/CustomReportInfo?reportId=" + id);
        JsonElement filters = (await GetAsync(client, "GetCustomReportFilters?reportId=" + id)).GetProperty("data")[0];
        string[] run = Lines(await DownloadAsync(client, await PostAsync(client, "GenerateCustomExternalReport", ("reportId", id))));
        // Id makes this an edit, so the duplicate-name rule does not refuse it. The second
        // ReportDescription wins because Form keeps the last value for each key.
        JsonElement edited = await PostAsync(client, "SaveCustomReport", [.. Report(name, 8, 5, 3), ("Id", id), ("ReportDescription", "edited")]);
        string list = await client.GetStringAsync("Reporting/CustomReports");
        JsonElement deleted = await PostAsync(client, "DeleteCustomReports", ("reportIds", id));

        Assert.Equal("5", Selected(info, "GroupById"));
        Assert.Equal("Status", filters.GetProperty("FilterText").GetString());
        Assert.Equal("Failed", filters.GetProperty("FilterValue").GetString());
        Assert.Equal(new[] { "Line,Total,Successful,Failed", "2,1,0,1" }, run);
        Assert.True(edited.GetProperty("success").GetBoolean());
        Assert.Contains("edited", list);
        Assert.True(deleted.GetProperty("success").GetBoolean());
        Assert.DoesNotContain(name, await client.GetStringAsync("Reporting/CustomReports"));
    }

    [Fact]
    public async Task ScheduledReportsAreSavedListedWithTheirNextRunAndDeleted()
    {
        using HttpClient client = await portal.SignedOnClientAsync("rita", "rita1234");
        string name = "Scheduled " + Guid.NewGuid().ToString("N");
        // DateTime.Today is local time, so the expected next run is tomorrow at 08:30 local.
        DateTime tomorrow = DateTime.Today.AddDays(1);
        (string, string)[] schedule = [("Recipients", "a@example.test,b@example.test"), ("ScheduledDate", tomorrow.ToString("yyyy-MM-dd")), ("ScheduledTime", "08:30")];

        // ScheduledDate appears twice here, and Form keeps the later 2026-11-01. That date is in
        // the past, so the save is refused.
        JsonElement past = await PostAsync(client, "SaveScheduledReport", [.. Report(name, 1, 1, 1), .. schedule, ("FrequencyId", "1"), ("ScheduledDate", "2026-11-01")]);
        // Frequency 3 is listed as Weekly further down.
        JsonElement saved = await PostAsync(client, "SaveScheduledReport", [.. Report(name, 1, 2, 1), .. schedule, ("FrequencyId", "3")]);
        string list = await client.GetStringAsync("Reporting/ScheduledReports");
        string id = ReportId(list, name);
        string info = await client.GetStringAsync("Reporting/ScheduledReportInfo?reportId=" + id);
        JsonElement filters = await GetAsync(client, "GetScheduledReportFilters?reportId=" + id);
        // The edit switches to the by-line CSV report, so its run must match the earlier by-line
        // output.
        JsonElement edited = await PostAsync(client, "SaveScheduledReport", [.. Report(name, 8, 5, 3), .. schedule, ("FrequencyId", "3"), ("Id", id)]);
        string[] run = Lines(await DownloadAsync(client, await PostAsync(client, "GenerateScheduledExternalReport", ("reportId", id))));
        JsonElement deleted = await PostAsync(client, "DeleteScheduledReports", ("reportIds", id));

        AssertRefused("A scheduled report must have Schedule On and Time.", past);
        Assert.True(saved.GetProperty("success").GetBoolean(), saved.ToString());
        // The lazy match takes the text from the report name up to the first closing row tag,
        // which is that report's row.
        string row = Regex.Match(list, $"{name}.*?</tr>", RegexOptions.Singleline).Value;
        // The scheduled cell is parsed with the invariant culture and must equal tomorrow plus 8.5
        // hours, which is 08:30.
        string scheduled = Regex.Match(row, "class=\"scheduled\">([^<]*)<").Groups[1].Value;
        Assert.Equal(tomorrow.AddHours(8.5), DateTime.Parse(scheduled, CultureInfo.InvariantCulture));
        Assert.Contains("Weekly", row);
        Assert.Contains("<td>2</td>", row);
        Assert.Equal("3", Selected(info, "FrequencyId"));
        Assert.Equal(0, filters.GetProperty("data").GetArrayLength());
        Assert.True(edited.GetProperty("success").GetBoolean(), edited.ToString());
        Assert.Equal(new[] { "Line,Total,Successful,Failed", "1,2,2,0", "2,2,1,1" }, run);
        Assert.True(deleted.GetProperty("success").GetBoolean());
    }

    [Fact]
    public async Task ReportCountsFollowTheSavedReports()
    {
        using HttpClient client = await portal.SignedOnClientAsync("admin", "admin123");

        // A custom report is saved between the two reads. Default, fax and SMS counts stay fixed,
        // and the custom count must grow by exactly one.
        JsonElement before = (await GetAsync(client, "GetReportsCount")).GetProperty("data");
        await PostAsync(client, "SaveCustomReport", Report("Count " + Guid.NewGuid().ToString("N"), 1, 1, 1));
        JsonElement after = (await GetAsync(client, "GetReportsCount")).GetProperty("data");

        // The fixed counts are checked as a tuple. Default reports total 7, split as 6 fax and 1
        // SMS.
        Assert.Equal((7, 6, 1), (after.GetProperty("Default").GetInt32(), after.GetProperty("Faxes").GetInt32(), after.GetProperty("Sms").GetInt32()));
        Assert.Equal(before.GetProperty("Custom").GetInt32() + 1, after.GetProperty("Custom").GetInt32());
    }

    [Fact]
    public async Task ReportDefaultsSavedInTheSettingsAreWhatTheReportsStartWith()
    {
        using HttpClient client = await portal.SignedOnClientAsync("rita", "rita1234");
        (string, string)[] defaults = [("ScopeTypeId", "12"), ("ScopeDateFrom", "2026-11-02"), ("ScopeDateTo", "2026-11-20"), ("GroupById", "3"), ("ExportFormatId", "2")];

        using HttpResponseMessage saved = await client.PostAsync("Settings/SaveReportSettings", Form(defaults));
        string settings = await client.GetStringAsync("Settings/Reports");
        string item = await client.GetStringAsync("Reporting/DefaultReportInfo?reportId=" + FaxUsageReport);
        string index = await client.GetStringAsync("Reporting");
        // rita's other tests run a default report as PDF, the default format.
        using HttpResponseMessage restored = await client.PostAsync("Settings/SaveReportSettings", Form([.. defaults, ("ExportFormatId", "1")]));

        // The first save's answer is read only after the restore, but its content was already
        // received.
        Assert.Contains("\"success\":true", await saved.Content.ReadAsStringAsync());
        Assert.Equal(("12", "3", "2"), (Selected(settings, "ScopeTypeId"), Selected(settings, "GroupById"), Selected(settings, "ExportFormatId")));
        // Dates posted as yyyy-MM-dd are shown back as MM/dd/yyyy.
        Assert.Contains("name=\"ScopeDateFrom\" value=\"11/02/2026\"", settings);
        Assert.Contains("name=\"ScopeDateTo\" value=\"11/20/2026\"", settings);
        Assert.Equal(("12", "3", "2"), (Selected(item, "ScopeTypeId"), Selected(item, "GroupById"), Selected(item, "ExportFormatId")));
        // The Reporting page's DateFrom starts at the saved ScopeDateFrom.
        Assert.Equal(new DateTime(2026, 11, 2), DateTime.Parse(Regex.Match(index, "name=\"DateFrom\" value=\"([^\"]*)\"").Groups[1].Value, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Every report gets scope type 12 with the range 16 to 20 November. Extra fields are appended
    /// last, so through Form they can override these.
    /// </summary>
    private static (string, string)[] Report(string name, int reportType, int groupBy, int format, params (string, string)[] more) =>
    [
        ("ReportName", name), ("ReportDescription", "test"), ("ScopeTypeId", "12"), ("ScopeDateFrom", "2026-11-16"), ("ScopeDateTo", "2026-11-20"),
        ("ReportTypeId", reportType.ToString()), ("GroupById", groupBy.ToString()), ("ExportFormatId", format.ToString()), .. more
    ];

    /// <summary>
    /// Fields are grouped by name and only the last value of each is sent. For example, defaults
    /// followed by ExportFormatId 1 sends ExportFormatId=1 once.
    /// </summary>
    private static FormUrlEncodedContent Form(params (string, string)[] fields) =>
        new(fields.GroupBy(f => f.Item1).Select(g => new KeyValuePair<string, string>(g.Key, g.Last().Item2)));

    /// <summary>
    /// The action is relative to Reporting/. Only HTTP 200 is asserted, and the JSON is returned
    /// without checking its success flag.
    /// </summary>
    private static async Task<JsonElement> PostAsync(HttpClient client, string action, params (string, string)[] fields)
    {
        using HttpResponseMessage response = await client.PostAsync("Reporting/" + action, Form(fields));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    private static async Task<JsonElement> GetAsync(HttpClient client, string action) =>
        JsonDocument.Parse(await client.GetStringAsync("Reporting/" + action)).RootElement;

    /// <summary>
    /// The answer must be successful before either filename is read. Both names are escaped for the
    /// query string.
    /// </summary>
    private static async Task<string> DownloadAsync(HttpClient client, JsonElement answer)
    {
        Assert.True(answer.GetProperty("success").GetBoolean(), answer.ToString());
        JsonElement file = answer.GetProperty("data");
        return await client.GetStringAsync("Reporting/DownloadReport?displayFilename=" + Uri.EscapeDataString(file.GetProperty("displayFilename").GetString()!)
            + "&filename=" + Uri.EscapeDataString(file.GetProperty("filename").GetString()!));
    }

    private static void AssertRefused(string message, JsonElement answer)
    {
        Assert.False(answer.GetProperty("success").GetBoolean());
        Assert.Equal(message, answer.GetProperty("data").GetString());
    }

    /// <summary>
    /// Splitting on CRLF while dropping empty entries keeps a trailing line break from adding an
    /// extra line.
    /// </summary>
    private static string[] Lines(string text) => text.Split("\r\n", StringSplitOptions.RemoveEmptyEntries);

    /// <summary>
    /// The doubled braces produce {36} in the pattern. The name is used as pattern text, and the
    /// result is empty when no link matches.
    /// </summary>
    private static string ReportId(string page, string name) =>
        Regex.Match(page, $"reportId=([0-9a-f-]{{36}})\">{name}<").Groups[1].Value;

    /// <summary>
    /// Singleline lets the lazy match run across line breaks up to the first closing select tag.
    /// </summary>
    private static string Select(string page, string name) =>
        Regex.Match(page, $"<select name=\"{name}\">(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;

    private static string[] Options(string page, string name) =>
        Regex.Matches(Select(page, name), "value=\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// Finds the option whose value is followed by "selected". The result is empty when no option
    /// is selected.
    /// </summary>
    private static string Selected(string page, string name) =>
        Regex.Match(Select(page, name), "value=\"([^\"]*)\" selected").Groups[1].Value;
}
