using System.Net.Http;
using System.Net.Http.Json;
using RedMLauncher.Models;

namespace RedMLauncher.Services;

/// <summary>
/// Compares the launcher's own version with the one in the version file.
/// </summary>
public sealed class VersionCheckService
{
    private readonly HttpClient _httpClient;
    private readonly string _versionUrl;

    public VersionCheckService(HttpClient httpClient, string versionUrl)
    {
        _httpClient = httpClient;
        _versionUrl = versionUrl;
    }

    /// <summary>
    /// Null when the request fails or the JSON or its version does not parse.
    /// </summary>
    public async Task<UpdateInfo?> TryCheckAsync()
    {
        VersionFile? versionFile;
        try
        {
            versionFile = await _httpClient.GetFromJsonAsync<VersionFile>(_versionUrl);
        }
        catch (Exception)
        {
            return null;
        }

        if (!Version.TryParse(versionFile?.Version, out var latestVersion))
        {
            return null;
        }

        var currentVersion = typeof(VersionCheckService).Assembly.GetName().Version;
        return new UpdateInfo
        {
            CurrentVersion = currentVersion,
            LatestVersion = latestVersion,
            IsUpdateAvailable = latestVersion > currentVersion,
            DownloadUrl = versionFile!.DownloadUrl,
            ReleaseNotes = versionFile.ReleaseNotes
        };
    }

    private sealed record VersionFile(string? Version, string? DownloadUrl, string? ReleaseNotes);
}
