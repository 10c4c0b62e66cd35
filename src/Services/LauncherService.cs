using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using RedMLauncher.Models;

namespace RedMLauncher.Services;

/// <summary>
/// Starts RedM, TeamSpeak, links and the extra program through the shell, and sees what already runs.
/// </summary>
public sealed class LauncherService
{
    /// <summary>
    /// Matched exactly but case-insensitively, so either the 64-bit or the 32-bit client counts.
    /// </summary>
    private static readonly string[] TeamSpeakProcessNames = ["ts3client_win64", "ts3client_win32", "TeamSpeak"];

    /// <summary>
    /// Any process whose name merely begins with RedM, in any case, counts as running.
    /// </summary>
    public bool IsRedMRunning() => IsRunning(name => name.StartsWith("RedM", StringComparison.OrdinalIgnoreCase));

    public bool IsTeamSpeakRunning() => IsRunning(name => TeamSpeakProcessNames.Contains(name, StringComparer.OrdinalIgnoreCase));

    public bool IsExtraApplicationRunning(LauncherSettings settings)
    {
        if (string.IsNullOrWhiteSpace(settings.ExtraExecutablePath))
        {
            return false;
        }

        // Process names carry no extension, so a path ending in Zusatz.exe is compared as Zusatz;
        // any other program with that file name also counts.
        var processName = Path.GetFileNameWithoutExtension(settings.ExtraExecutablePath);
        return IsRunning(name => string.Equals(name, processName, StringComparison.OrdinalIgnoreCase));
    }

    public Task LaunchRedMAsync(LauncherSettings settings)
    {
        if (string.IsNullOrWhiteSpace(settings.RedMServerAddress))
        {
            throw new LauncherException("Es ist keine RedM-Serveradresse eingetragen.");
        }

        return StartAsync(new ProcessStartInfo("redm://connect/" + settings.RedMServerAddress.Trim()), "RedM");
    }

    public Task LaunchTeamSpeakAsync(LauncherSettings settings)
    {
        if (string.IsNullOrWhiteSpace(settings.TeamSpeakServerAddress))
        {
            throw new LauncherException("Es ist keine TeamSpeak-Serveradresse eingetragen.");
        }

        var uri = "ts3server://" + settings.TeamSpeakServerAddress.Trim();
        if (settings.TeamSpeakPort.HasValue)
        {
            uri += "?port=" + settings.TeamSpeakPort;
        }

        return StartAsync(new ProcessStartInfo(uri), "TeamSpeak");
    }

    public Task OpenExtraBrowserUrlAsync(LauncherSettings settings) => OpenExternalLinkAsync(settings.ExtraBrowserUrl);

    public Task OpenExternalLinkAsync(string url) => StartAsync(new ProcessStartInfo(url), "Der Link");

    public Task LaunchExtraApplicationAsync(LauncherSettings settings)
    {
        var path = settings.ExtraExecutablePath;
        // File.Exists is false for an empty path or a directory, so those also throw here, with
        // the path in the message.
        if (!File.Exists(path))
        {
            throw new LauncherException($"Die Zusatz-Anwendung wurde nicht gefunden: {path}");
        }

        // The working directory is the executable's own folder, resolved against the current
        // directory when the path is relative.
        return StartAsync(new ProcessStartInfo(path) { WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(path)) }, "Die Zusatz-Anwendung");
    }

    private static bool IsRunning(Func<string, bool> matchesName)
    {
        // Every entry is disposed in finally, even when the predicate throws or Any stops at the
        // first match.
        var processes = Process.GetProcesses();
        try
        {
            return processes.Any(process => matchesName(process.ProcessName));
        }
        finally
        {
            foreach (var process in processes)
            {
                process.Dispose();
            }
        }
    }

    /// <summary>
    /// Hands the target to the shell; a failure to start becomes a LauncherException.
    /// </summary>
    private static Task StartAsync(ProcessStartInfo startInfo, string target)
    {
        // Shell execution lets URIs and URLs open in their registered handler instead of being run
        // as a program file.
        startInfo.UseShellExecute = true;
        return Task.Run(() =>
        {
            try
            {
                // Start may return null when no new process is created; the handle is disposed at
                // once because nothing waits on the started program.
                Process.Start(startInfo)?.Dispose();
            }
            catch (Exception exception) when (exception is Win32Exception or InvalidOperationException)
            {
                // Other exception types pass through unchanged; the original is kept as the inner
                // exception.
                throw new LauncherException($"{target} konnte nicht geöffnet werden: {exception.Message}", exception);
            }
        });
    }
}
