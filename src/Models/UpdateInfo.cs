namespace RedMLauncher.Models;

/// <summary>
/// The result of one version check.
/// </summary>
public sealed class UpdateInfo
{
    public Version? CurrentVersion { get; init; }
    public Version? LatestVersion { get; init; }
    public bool IsUpdateAvailable { get; init; }
    public string? DownloadUrl { get; init; }
    public string? ReleaseNotes { get; init; }
}
