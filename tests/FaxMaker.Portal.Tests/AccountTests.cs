/*
 * Integration tests drive the portal's account pages through HTTP clients that sign on through the
 * shared "Portal" collection fixture. Forms are posted with the fixture's PostAsync, and each JSON
 * answer is read from its success and data properties. Tests that change a password or a language
 * set it back at their end, so later sign-ons with the starting password and language still work.
 * ChangePasswordFailureAsync asserts that a change is refused and returns the refusal code.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using static FaxMaker.Portal.Tests.PortalFixture;

namespace FaxMaker.Portal.Tests;

/// <summary>
/// The account jobs of the Home controller: profile, language, passwords and the error page.
/// Tests that change a user of the data file change it back.
/// </summary>
[Collection("Portal")]
public class AccountTests(PortalFixture portal)
{
    [Fact]
    public async Task UserProfileListsTheLanguagesWithTheUsersOwnSelected()
    {
        using HttpClient client = await portal.SignedOnClientAsync("mona", "mona1234");

        string page = await client.GetStringAsync("Home/UserProfile");
        // The whole page is counted for exactly four option tags, so any other option element
        // added to the page would change this count.
        Assert.Equal(4, Regex.Matches(page, "<option ").Count);
        Assert.Contains("<option selected=\"selected\" value=\"it\">Italian</option>", page);
        Assert.Contains("<p>Local</p>", page);

        // The same URL, asked with the X-Requested-With header that marks an AJAX call, must
        // return only the form fragment and no html element.
        using var ajax = new HttpRequestMessage(HttpMethod.Get, "Home/UserProfile") { Headers = { { "X-Requested-With", "XMLHttpRequest" } } };
        using HttpResponseMessage partial = await client.SendAsync(ajax);
        string html = await partial.Content.ReadAsStringAsync();
        Assert.Contains("id=\"formLanguage\"", html);
        Assert.DoesNotContain("<html", html);
    }

    [Fact]
    public async Task SavedLanguageIsTheCultureOfTheNextPage()
    {
        using HttpClient client = await portal.SignedOnClientAsync("anna", "anna1234");

        // An unknown culture name is refused, and the reason comes back as a message in data.
        JsonElement unknown = await PostAsync(client, "Home/SaveLanguage", ("cultureName", "xx-Nowhere"));
        Assert.False(unknown.GetProperty("success").GetBoolean());
        Assert.Equal("Language does not exist.", unknown.GetProperty("data").GetString());

        Assert.True((await PostAsync(client, "Home/SaveLanguage", ("cultureName", "de-DE"))).GetProperty("success").GetBoolean());
        string page = await client.GetStringAsync("Home/UserProfile");
        // After "de-DE" is saved, the next page renders with lang "de", and the neutral code "de"
        // is the selected option.
        Assert.Contains("<html lang=\"de\">", page);
        Assert.Contains("<option selected=\"selected\" value=\"de\">", page);

        // Sets the language back to en, so the stored value is as it was before the test.
        Assert.True((await PostAsync(client, "Home/SaveLanguage", ("cultureName", "en"))).GetProperty("success").GetBoolean());
    }

    [Fact]
    public async Task ChangePasswordAnswersEachCaseAndSignsOut()
    {
        using HttpClient client = await portal.SignedOnClientAsync("nina", "nina1234");
        using HttpClient otherSession = await portal.SignedOnClientAsync("nina", "nina1234");

        // Each refusal leaves the password unchanged, so the old password is still right for the
        // successful change that follows them: an empty old password gives AllRequired, a wrong
        // one OldPasswordInvalid, and a short new one PasswordNotComplexEnough.
        Assert.Equal("AllRequired", await ChangePasswordFailureAsync(client, "", "nina5678"));
        Assert.Equal("OldPasswordInvalid", await ChangePasswordFailureAsync(client, "wrong", "nina5678"));
        Assert.Equal("PasswordNotComplexEnough", await ChangePasswordFailureAsync(client, "nina1234", "short"));
        Assert.True((await PostAsync(client, "Home/ChangePassword", ("oldPassword", "nina1234"), ("newPassword", "nina5678"))).GetProperty("success").GetBoolean());

        using HttpResponseMessage profile = await client.GetAsync("Home/UserProfile");
        // A successful change signs this session out, so the profile request is redirected (302)
        // instead of being served.
        Assert.Equal(HttpStatusCode.Found, profile.StatusCode);
        // The other session still holds the old password, which the fax server no longer takes.
        Assert.Equal("ChangePwdFailed", await ChangePasswordFailureAsync(otherSession, "nina1234", "nina9999"));
        // A fresh client that signs on with the old password must fail, which shows the change
        // reached the server and not only this session.
        using (HttpClient stale = portal.CreateClient())
        {
            Assert.False((await PortalFixture.LogOnAsync(stale, "nina", "nina1234")).GetProperty("success").GetBoolean());
        }

        using HttpClient again = await portal.SignedOnClientAsync("nina", "nina5678");
        // Restores the starting password so that later sign-ons with it still work.
        Assert.True((await PostAsync(again, "Home/ChangePassword", ("oldPassword", "nina5678"), ("newPassword", "nina1234"))).GetProperty("success").GetBoolean());
    }

    [Fact]
    public async Task ForgottenPasswordIsSetFromTheMailedLink()
    {
        using HttpClient client = portal.CreateClient();
        // A reset request for an unknown user name is refused. The next request gives a mail
        // address and must write a mail file into the FaxServer outbox under the temp folder.
        Assert.False((await PostAsync(client, "Home/ForgotPassword", ("uname", "nobody"))).GetProperty("success").GetBoolean());

        Assert.True((await PostAsync(client, "Home/ForgotPassword", ("uname", "rita@faxserver.test"))).GetProperty("success").GetBoolean());
        // The pattern captures the token as group 1 and requires the user name right after it. The
        // last matching file in name order is the one read.
        var linkPattern = new Regex(Regex.Escape(portal.BaseAddress + "Home/SetPassword/") + @"(\w+)/rita\b");
        string mail = Directory.GetFiles(Path.Combine(Path.GetTempPath(), "FaxServer", "outbox")).Order()
            .Select(File.ReadAllText).Last(linkPattern.IsMatch);
        Match link = linkPattern.Match(mail);
        string token = link.Groups[1].Value;

        // Opening the link must put the token and the user name from its path into the form's id
        // and uname fields.
        string page = await client.GetStringAsync(link.Value);
        Assert.Contains($"name=\"id\" value=\"{token}\"", page);
        Assert.Contains("name=\"uname\" value=\"rita\"", page);

        // A wrong token must be refused. The right token then sets the new password, which the
        // sign-on and change-back below confirm.
        Assert.False((await PostAsync(client, "Home/SetPassword", ("id", "wrong"), ("uname", "rita"), ("password", "rita5678"))).GetProperty("success").GetBoolean());
        Assert.True((await PostAsync(client, "Home/SetPassword", ("id", token), ("uname", "rita"), ("password", "rita5678"))).GetProperty("success").GetBoolean());

        using HttpClient signedOn = await portal.SignedOnClientAsync("rita", "rita5678");
        Assert.True((await PostAsync(signedOn, "Home/ChangePassword", ("oldPassword", "rita5678"), ("newPassword", "rita1234"))).GetProperty("success").GetBoolean());
    }

    [Fact]
    public async Task ActionThatThrowsShowsTheErrorPage()
    {
        using HttpClient client = portal.CreateClient();

        // Without rememberMe the action cannot be called: BaseController.OnException answers.
        using HttpResponseMessage response = await client.PostAsync("Home/LoginUser", new FormUrlEncodedContent(new Dictionary<string, string> { ["uname"] = "anna", ["pwd"] = "anna1234" }));

        // The error page is recognised by its text rather than by a status code.
        Assert.Contains("Oops! Something wrong happened", await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Posts a change that must be refused and returns the refusal code held in data, or null if
    /// data is a JSON null.
    /// </summary>
    private static async Task<string?> ChangePasswordFailureAsync(HttpClient client, string oldPassword, string newPassword)
    {
        JsonElement answer = await PostAsync(client, "Home/ChangePassword", ("oldPassword", oldPassword), ("newPassword", newPassword));
        Assert.False(answer.GetProperty("success").GetBoolean());
        return answer.GetProperty("data").GetString();
    }
}
