using System.Net;
using RedMLauncher.Models;
using RedMLauncher.Services;
using RedMLauncher.ViewModels;

namespace RedMLauncher.Tests;

/// <summary>
/// Answers each request as the web server would and counts the requests.
/// </summary>
internal sealed class StubHandler : HttpMessageHandler
{
    private readonly Func<HttpRequestMessage, HttpResponseMessage> _respond;

    public StubHandler(Func<HttpRequestMessage, HttpResponseMessage> respond)
    {
        _respond = respond;
    }

    public List<string> RequestedUrls { get; } = [];

    public static HttpResponseMessage Json(string json) => new(HttpStatusCode.OK) { Content = new StringContent(json) };

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        RequestedUrls.Add(request.RequestUri!.ToString());
        return Task.FromResult(_respond(request));
    }
}

internal static class TestSupport
{
    public const string VersionUrl = "http://version.test/launcher/version.json";

    /// <summary>
    /// A settings file path in a new, not yet created temporary folder.
    /// </summary>
    public static string CreateSettingsPath() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "settings.json");

    /// <summary>
    /// Builds MainViewModel with the real services, as App does.
    /// </summary>
    public static MainViewModel CreateViewModel(
        LauncherSettings settings,
        StubHandler? handler = null,
        SettingsService? settingsService = null,
        Func<LauncherSettings, LauncherSettings?>? showSettingsDialog = null)
    {
        var httpClient = new HttpClient(handler ?? new StubHandler(_ => throw new HttpRequestException("offline")));
        return new MainViewModel(
            settings,
            settingsService ?? new SettingsService(CreateSettingsPath()),
            new LauncherService(),
            new ServerInfoService(httpClient),
            new VersionCheckService(httpClient, VersionUrl),
            showSettingsDialog ?? (_ => null));
    }
}
