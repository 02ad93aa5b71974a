using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace FaxMaker.Portal.Tests;

/// <summary>
/// Starts the built web portal with the README's start script on a free loopback port, and stops
/// it when the tests of the collection are done. Test classes join with [Collection("Portal")].
/// </summary>
public sealed class PortalFixture : IDisposable
{
    private static readonly TimeSpan StartTimeout = TimeSpan.FromMinutes(3);

    private readonly Process process;
    private readonly StringBuilder output = new();

    public PortalFixture()
    {
        string root = FindRepositoryRoot();
        int port = FreePort();
        BaseAddress = new Uri($"http://127.0.0.1:{port}/");

        var start = new ProcessStartInfo("bash")
        {
            ArgumentList = { Path.Combine(root, "src/LANDETRO/FaxMaker/Portal/start.sh"), port.ToString() },
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        process = Process.Start(start)!;
        process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        WaitUntilAnswering();
    }

    public Uri BaseAddress { get; }

    /// <summary>
    /// A client of its own that keeps its cookies and does not follow redirects.
    /// </summary>
    public HttpClient CreateClient(CookieContainer? cookies = null)
    {
        var handler = new HttpClientHandler { CookieContainer = cookies ?? new CookieContainer(), AllowAutoRedirect = false };
        return new HttpClient(handler) { BaseAddress = BaseAddress };
    }

    /// <summary>
    /// Posts the log-on form as the log-on page does; returns the JSON answer.
    /// </summary>
    public static Task<JsonElement> LogOnAsync(HttpClient client, string user, string password, string redirectUrl = "")
    {
        return PostAsync(client, "Home/LoginUser", ("uname", user), ("pwd", password), ("rememberMe", "false"), ("redirectUrl", redirectUrl));
    }

    /// <summary>
    /// Posts the fields as a form, as the portal's scripts do; returns the JSON answer.
    /// </summary>
    public static async Task<JsonElement> PostAsync(HttpClient client, string path, params (string Name, string Value)[] fields)
    {
        using var form = new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Name, f.Value)));
        using HttpResponseMessage response = await client.PostAsync(path, form);
        response.EnsureSuccessStatusCode();
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    /// <summary>
    /// A client signed on as the user; fails the test when the log-on fails.
    /// </summary>
    public async Task<HttpClient> SignedOnClientAsync(string user, string password)
    {
        HttpClient client = CreateClient();
        JsonElement answer = await LogOnAsync(client, user, password);
        Assert.True(answer.GetProperty("success").GetBoolean(), answer.ToString());
        return client;
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            // SIGTERM lets the script stop nginx and the FastCGI server it started.
            Process.Start("kill", ["-TERM", process.Id.ToString()])!.WaitForExit();
            if (!process.WaitForExit(15000))
            {
                process.Kill(entireProcessTree: true);
            }
        }
        process.Dispose();
    }

    private void WaitUntilAnswering()
    {
        using HttpClient client = CreateClient();
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed < StartTimeout && !process.HasExited)
        {
            try
            {
                using HttpResponseMessage response = client.GetAsync("").GetAwaiter().GetResult();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return;
                }
            }
            catch (HttpRequestException)
            {
            }
            Thread.Sleep(500);
        }
        string log;
        lock (output) log = output.ToString();
        Dispose();
        throw new InvalidOperationException($"The web portal did not answer at {BaseAddress}:\n{log}");
    }

    private static string FindRepositoryRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Portal.slnx")))
        {
            dir = dir.Parent;
        }
        return dir?.FullName ?? throw new DirectoryNotFoundException("Portal.slnx not found above " + AppContext.BaseDirectory);
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

[CollectionDefinition("Portal")]
public sealed class PortalCollection : ICollectionFixture<PortalFixture>
{
}
