/*
 * Integration tests send faxes and SMS through the portal's client pages, manage the address book
 * and upload a printed document, each through an HttpClient signed on with the shared "Portal"
 * fixture. SendFaxAsync builds multipart fax forms, while plain forms go through the fixture's
 * PostAsync, and every answer is read as JSON from its success and data properties. Save and
 * delete answers return the whole address book grouped by letter. FindContact and GroupOf search
 * those answers, so a test can locate a contact it saved without knowing its group or Id in
 * advance.
 */
using System.Net;
using System.Text.Json;
using static FaxMaker.Portal.Tests.PortalFixture;

namespace FaxMaker.Portal.Tests;

/// <summary>
/// The send pages (Client/Index, Client/SmsClient), the address book and the web-printer upload,
/// against the stand-in fax server's users anna (fax and SMS), fred (fax, Exchange) and sam (SMS).
/// </summary>
[Collection("Portal")]
public class ClientTests(PortalFixture portal)
{
    /// <summary>
    /// A second signed-on user's monitor view is used to read the queue. The fresh Guid in the
    /// subject lets the test pick out its own fax among any others already queued.
    /// </summary>
    [Fact]
    public async Task FaxWithRecipientsAndFilesIsQueued()
    {
        using HttpClient client = await portal.SignedOnClientAsync("anna", "anna1234");
        using HttpClient monitor = await portal.SignedOnClientAsync("mona", "mona1234");
        Assert.Contains("id=\"sendForm\"", await client.GetStringAsync("Client"));
        string subject = "Offer " + Guid.NewGuid();

        // Two recipients are given as a JSON array in To, and the queued fax must list them in
        // that same order.
        var answer = await SendFaxAsync(client, "[{\"FaxNumber\":\"+44 20 7946 0000\"},{\"FaxNumber\":\"555-0100\"}]", useCoverPage: true, subject: subject, files: ["b.txt", "a.txt"]);

        Assert.True(answer.GetProperty("success").GetBoolean(), answer.ToString());
        var queued = (await GetJsonAsync(monitor, "Monitor/GetQueuedFaxes?lastSyncIdentifier=")).GetProperty("data").GetProperty("Items").EnumerateArray();
        var fax = queued.Single(f => f.GetProperty("Subject").GetString() == subject);
        Assert.Equal(["+44 20 7946 0000", "555-0100"], fax.GetProperty("Recipients").EnumerateArray().Select(r => r.GetString()));
    }

    /// <summary>
    /// Each row breaks one rule and expects its numeric code in data.Error: no recipients gives 2,
    /// letters in a fax number 3, neither a cover page nor a file 4, and a cover page with an empty
    /// subject 5.
    /// </summary>
    [Theory]
    [InlineData("", true, "Offer", 1, 2)]
    [InlineData("[{\"FaxNumber\":\"call me\"}]", true, "Offer", 1, 3)]
    [InlineData("[{\"FaxNumber\":\"555-0100\"}]", false, "Offer", 0, 4)]
    [InlineData("[{\"FaxNumber\":\"555-0100\"}]", true, "", 0, 5)]
    public async Task FaxIsRefusedWithTheErrorCode(string to, bool useCoverPage, string subject, int files, int errorCode)
    {
        using HttpClient client = await portal.SignedOnClientAsync("anna", "anna1234");

        // A files value of 0 sends no file part and an empty FileOrder; a value of 1 sends a.txt
        // as part file0.
        var answer = await SendFaxAsync(client, to, useCoverPage, subject, files == 0 ? [] : ["a.txt"]);

        Assert.False(answer.GetProperty("success").GetBoolean());
        Assert.Equal(errorCode, answer.GetProperty("data").GetProperty("Error").GetInt32());
    }

    /// <summary>
    /// To mixes a name with its number in angle brackets and a bare number, separated by a comma. A
    /// number containing letters is refused with code 3, and a message that is sent reports Error
    /// 0.
    /// </summary>
    [Theory]
    [InlineData("Ann <+1 555 0100>, 555-0101", "Hello", true, 0)]
    [InlineData("Ann <555 CALL ME>", "Hello", false, 3)]
    public async Task SmsIsSentOrRefused(string to, string message, bool success, int errorCode)
    {
        using HttpClient client = await portal.SignedOnClientAsync("anna", "anna1234");
        Assert.Contains("name=\"Message\"", await client.GetStringAsync("Client/SmsClient"));

        var answer = await PostAsync(client, "Client/SendSms", ("To", to), ("Message", message));

        Assert.Equal(success, answer.GetProperty("success").GetBoolean());
        Assert.Equal(errorCode, answer.GetProperty("data").GetProperty("Error").GetInt32());
    }

    /// <summary>
    /// A user allowed only SMS is redirected from the fax page to the SMS page, and a user allowed
    /// only fax is redirected the other way. The Location header is compared as its original
    /// relative string.
    /// </summary>
    [Theory]
    [InlineData("sam", "sam12345", "Client", "/Client/SmsClient")]
    [InlineData("fred", "fred1234", "Client/SmsClient", "/Client")]
    public async Task UserWithoutThePermissionIsSentToTheOtherPage(string user, string password, string page, string target)
    {
        using HttpClient client = await portal.SignedOnClientAsync(user, password);

        using HttpResponseMessage response = await client.GetAsync(page);

        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.Equal(target, response.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task PersonalContactIsAddedEditedAndDeleted()
    {
        using HttpClient client = await portal.SignedOnClientAsync("anna", "anna1234");

        // The save answer already holds the address book, so the new contact and its Id are read
        // from it. The contact is filed under "P", the first letter of its first name.
        var contact = FindContact(await SaveContactAsync(client, "Petra", "555-0200", "FmPrivate"), "Petra")!.Value;
        string id = contact.GetProperty("Id").GetString()!;
        Assert.Equal("P", GroupOf(await GetContactsAsync(client), "Petra"));

        // Saving again with the Id edits that same contact, so its fax number must change.
        var edited = await SaveContactAsync(client, "Petra", "555-0201", "FmPrivate", id);
        Assert.Equal("555-0201", FindContact(edited, "Petra")!.Value.GetProperty("FaxNumber").GetString());

        // The delete answer also returns the address book, and the contact must be gone from it.
        var deleted = await PostAsync(client, "Client/DeleteRecipient", ("Id", id), ("ContactType", "FmPrivate"));
        Assert.Null(FindContact(deleted, "Petra"));
    }

    [Fact]
    public async Task SharedContactIsSeenByOthersAndChangedOnlyByItsOwnerOrAnEditor()
    {
        using HttpClient anna = await portal.SignedOnClientAsync("anna", "anna1234");
        using HttpClient fred = await portal.SignedOnClientAsync("fred", "fred1234");
        var added = FindContact(await SaveContactAsync(anna, "Quentin", "555-0300", "FmShared"), "Quentin")!.Value;
        string id = added.GetProperty("Id").GetString()!;

        // Another user sees the shared contact but with CanEdit false, and that user's delete
        // attempt is refused with DeleteFailed.
        var seenByFred = FindContact(await GetContactsAsync(fred), "Quentin")!.Value;
        Assert.False(seenByFred.GetProperty("CanEdit").GetBoolean());
        var refused = await PostAsync(fred, "Client/DeleteRecipient", ("Id", id), ("ContactType", "FmShared"));
        Assert.Equal("DeleteFailed", refused.GetProperty("data").GetString());

        // The owner deletes through the bulk action. It takes a JSON list in which ContactType is
        // the number 1, whereas the single-contact actions take the name.
        var deleted = await PostAsync(anna, "Client/DeleteRecipients", ("contacts", $"[{{\"Id\":\"{id}\",\"ContactType\":1}}]"));
        Assert.Null(FindContact(deleted, "Quentin"));
    }

    [Fact]
    public async Task ExchangeContactsAreListedForTheUserWithAMailbox()
    {
        using HttpClient fred = await portal.SignedOnClientAsync("fred", "fred1234");
        using HttpClient anna = await portal.SignedOnClientAsync("anna", "anna1234");

        // UserHasExchange reports through success alone whether the user has a mailbox. Only the
        // user with a mailbox sees its contact in the address book.
        Assert.True((await GetJsonAsync(fred, "Client/UserHasExchange")).GetProperty("success").GetBoolean());
        Assert.False((await GetJsonAsync(anna, "Client/UserHasExchange")).GetProperty("success").GetBoolean());
        var hugo = FindContact(await GetContactsAsync(fred), "Hugo")!.Value;
        Assert.Equal("+44 20 7946 0101", hugo.GetProperty("FaxNumber").GetString());
        Assert.Null(FindContact(await GetContactsAsync(anna), "Hugo"));
    }

    /// <summary>
    /// Each row leaves out or garbles one field and expects the refusal as the data string. No
    /// first name gives ContactIdentification, neither fax nor mobile gives MobFaxNeeded, and
    /// letters in fax, mobile or phone give the matching Invalid code.
    /// </summary>
    [Theory]
    [InlineData("", "555-0400", "", "", "ContactIdentification")]
    [InlineData("Rolf", "", "", "", "MobFaxNeeded")]
    [InlineData("Rolf", "fax", "", "", "FaxInvalid")]
    [InlineData("Rolf", "", "mobile", "", "MobInvalid")]
    [InlineData("Rolf", "555-0400", "", "phone", "PhoneInvalid")]
    public async Task ContactIsRefused(string firstName, string fax, string mobile, string phone, string refusal)
    {
        using HttpClient client = await portal.SignedOnClientAsync("anna", "anna1234");

        var answer = await PostAsync(client, "Client/SaveRecipient", ("FirstName", firstName), ("FaxNumber", fax), ("MobileNumber", mobile), ("PhoneNumber", phone));

        Assert.False(answer.GetProperty("success").GetBoolean());
        Assert.Equal(refusal, answer.GetProperty("data").GetString());
    }

    [Fact]
    public async Task PrintedTiffOpensTheSendPageAndIsGoneOnceSent()
    {
        using (HttpClient anonymous = portal.CreateClient())
        {
            using HttpResponseMessage refused = await anonymous.PostAsync("ClientPrinter/UploadFax", new ByteArrayContent([0x49, 0x49, 0x2A, 0x00]));
            // Without a sign-on, the upload is answered with a redirect (302) and not with an id.
            Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
        }
        using HttpClient client = await portal.SignedOnClientAsync("anna", "anna1234");
        // CheckServer must answer with the plain text True for a signed-on user.
        Assert.Equal("True", await client.GetStringAsync("ClientPrinter/CheckServer"));

        using HttpResponseMessage upload = await client.PostAsync("ClientPrinter/UploadFax", new ByteArrayContent([0x49, 0x49, 0x2A, 0x00]));
        // The upload answers with the new document's id in data, and the send page for that id
        // shows the file as that id with .tif added.
        string id = JsonDocument.Parse(await upload.Content.ReadAsStringAsync()).RootElement.GetProperty("data").GetString()!;
        Assert.Contains($"Uploaded document: {id}.tif", await client.GetStringAsync($"Client/Index/{id}"));

        // The uploaded document is sent by passing its id as FileOrder with no file parts
        // attached. Once sent, it no longer appears on its send page.
        var answer = await SendFaxAsync(client, "[{\"FaxNumber\":\"555-0100\"}]", useCoverPage: false, subject: "", files: [], fileOrder: id);

        Assert.True(answer.GetProperty("success").GetBoolean(), answer.ToString());
        Assert.DoesNotContain("Uploaded document", await client.GetStringAsync($"Client/Index/{id}"));
    }

    /// <summary>
    /// Builds the form the send page posts, with fixed resolution, priority, schedule and billing
    /// code. Unless fileOrder is given, FileOrder names the parts in the order of files. For
    /// example, files ["b.txt","a.txt"] give "file0,file1", with b.txt in part file0. Each part
    /// holds "text of " followed by the file's name as UTF-8 bytes.
    /// </summary>
    private static async Task<JsonElement> SendFaxAsync(HttpClient client, string to, bool useCoverPage, string subject, string[] files, string? fileOrder = null)
    {
        using var form = new MultipartFormDataContent
        {
            { new StringContent(to), "To" },
            { new StringContent(subject), "Subject" },
            { new StringContent(useCoverPage ? "true" : "false"), "UseCoverPage" },
            { new StringContent("2"), "Resolution" },
            { new StringContent("3"), "Priority" },
            { new StringContent("2"), "Schedule" },
            { new StringContent("B-7"), "BillingCode" },
            { new StringContent(fileOrder ?? string.Join(",", files.Select((_, i) => "file" + i))), "FileOrder" },
        };
        for (int i = 0; i < files.Length; i++)
        {
            form.Add(new ByteArrayContent("text of "u8.ToArray().Concat(System.Text.Encoding.UTF8.GetBytes(files[i])).ToArray()), "file" + i, files[i]);
        }
        using HttpResponseMessage response = await client.PostAsync("Client/SendFax", form);
        // PostAsync does not throw on an error status, so a refused send is still read from its
        // JSON body.
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    private static Task<JsonElement> SaveContactAsync(HttpClient client, string firstName, string fax, string type, string id = "")
    {
        // An empty id adds a new contact, and every contact saved here gets the last name Test.
        return PostAsync(client, "Client/SaveRecipient", ("Id", id), ("FirstName", firstName), ("LastName", "Test"), ("FaxNumber", fax), ("ContactType", type));
    }

    private static Task<JsonElement> GetContactsAsync(HttpClient client)
    {
        return GetJsonAsync(client, "Client/GetRecipients");
    }

    private static async Task<JsonElement> GetJsonAsync(HttpClient client, string url)
    {
        // GetStringAsync throws on a non-success status, which fails the calling test at this
        // point.
        return JsonDocument.Parse(await client.GetStringAsync(url)).RootElement;
    }

    /// <summary>
    /// The contact of that first name in an answer that lists the address book by letter, or null.
    /// </summary>
    private static JsonElement? FindContact(JsonElement answer, string firstName)
    {
        // Asserting success first makes a failed save or delete fail the test here, instead of
        // looking like a missing contact. The first contact with that first name is returned,
        // searching across all groups.
        Assert.True(answer.GetProperty("success").GetBoolean(), answer.ToString());
        return answer.GetProperty("data").EnumerateArray().SelectMany(g => g.GetProperty("Contacts").EnumerateArray())
            .Cast<JsonElement?>().FirstOrDefault(c => c!.Value.GetProperty("FirstName").GetString() == firstName);
    }

    private static string? GroupOf(JsonElement answer, string firstName)
    {
        // The contact must be present: if no group holds it, FirstOrDefault gives a default
        // JsonElement, and GetProperty on that throws.
        return answer.GetProperty("data").EnumerateArray()
            .FirstOrDefault(g => g.GetProperty("Contacts").EnumerateArray().Any(c => c.GetProperty("FirstName").GetString() == firstName))
            .GetProperty("GroupName").GetString();
    }
}
