/*
 * Holds the launcher's settings as plain properties. SettingsService writes them to JSON, and
 * SettingsWindow copies them field by field; every string defaults to empty except the launcher
 * name and theme.
 */
namespace RedMLauncher.Models;

/// <summary>
/// The launcher's settings as saved in settings.json.
/// </summary>
public sealed class LauncherSettings
{
    public string LauncherName { get; set; } = "RedM Launcher";
    public string ThemeName { get; set; } = "RedM";
    public string ServerName { get; set; } = "";
    public string RedMServerAddress { get; set; } = "";
    public string TeamSpeakServerAddress { get; set; } = "";
    /// <summary>
    /// Null means no port, and LaunchTeamSpeakAsync then appends no port query.
    /// </summary>
    public int? TeamSpeakPort { get; set; }
    public string Description { get; set; } = "";
    public string Website { get; set; } = "";
    public string Discord { get; set; } = "";
    public string ExtraBrowserUrl { get; set; } = "";
    public string ExtraExecutablePath { get; set; } = "";
    public int LaunchDelayMilliseconds { get; set; }
    public string ServerInfoUrl { get; set; } = "";
}
