/*
 * Covers the diagnostics log, which keeps a bounded newest-first list, masks token-like text and
 * exports a sanitised JSON report. It also covers the help view model's search and topic
 * filtering.
 */
using System.Text.Json;

namespace Portal.UI.Tests;

public class DiagnosticsAndHelpTests
{
    [Fact]
    public void DiagnosticsRecordsNewestFirstRedactsTokensAndExportsJson()
    {
        // A cap of 2 means only the two newest of the four records survive, whatever happens to
        // the blank one.
        var diagnostics = new DiagnosticsService(maxEntries: 2);
        // Built from two halves into one long token-like string. Detail text containing it must
        // come back masked.
        var token = "QWxhZGRpbjpvcGVuIHNlc2FtZQ" + "0123456789abcdefghijKLMNOP";
        diagnostics.RecordConnectionFailure("first");
        diagnostics.RecordAuthenticationError("   ");
        diagnostics.RecordAuthenticationError("login refused", "token " + token);
        // The short sleep gives the UI exception a later timestamp than the authentication error,
        // so newest-first order does not hang on a tie.
        Thread.Sleep(5);
        diagnostics.RecordUIException("window failed", new InvalidOperationException("secret text"));

        var entries = diagnostics.Entries;
        Assert.Equal(new[] { "window failed", "login refused" }, entries.Select(e => e.Message));
        // Exception details keep only the type name, so the message "secret text" never enters the
        // log.
        Assert.Equal("InvalidOperationException", entries[0].Details);
        Assert.Equal("token [REDACTED]", entries[1].Details);
        Assert.Equal(DiagnosticCategory.Authentication, entries[1].Category);

        var file = Path.Combine(TestHome.Root, "export", "report.json");
        diagnostics.ExportSanitizedReportToFile(file);
        using var report = JsonDocument.Parse(File.ReadAllText(file));
        Assert.Equal(2, report.RootElement.GetProperty("EntryCount").GetInt32());
        // Both the token and the exception message are checked against the raw file text, not just
        // the parsed fields.
        Assert.DoesNotContain(token, File.ReadAllText(file));
        Assert.DoesNotContain("secret text", File.ReadAllText(file));
    }

    [Fact]
    public void HelpSearchFiltersByTextAndTopic()
    {
        var help = new HelpViewModel();
        Assert.Equal(HelpViewModel.AllTopics, help.Topics[0]);

        // The padding and capitals still match lower-case "password", so the search is trimmed and
        // ignores case.
        help.SearchText = "  PASSWORD ";
        var found = help.FilteredEntries.ToList();
        Assert.NotEmpty(found);
        Assert.All(found, e => Assert.Contains("password", e.SearchText));
        Assert.True(found.Count < help.Entries.Count);

        help.SearchText = "";
        // Clearing the search first means the topic alone does the filtering.
        help.SelectedTopic = "Combat and targeting";
        Assert.NotEmpty(help.FilteredEntries);
        Assert.All(help.FilteredEntries, e => Assert.Equal("Combat and targeting", e.Topic));

        help.SearchText = "zzqqxx";
        Assert.Equal("No article matches the search.", help.ResultSummary);
    }
}
