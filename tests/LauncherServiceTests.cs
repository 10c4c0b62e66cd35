/*
 * Tests LauncherService against a stub shell handler. The static constructor puts a stubs folder
 * first on PATH and points the stub at a per-process log, so every URI the shell opens becomes one
 * line there. The log is read back sorted, because Process.Start returns before the stub has
 * written and the lines may arrive in any order. Further tests cover the validation failures, a
 * shell start that fails once PATH is emptied, and the info lines the view model builds from local
 * settings.
 */
using RedMLauncher.Models;
using RedMLauncher.Services;

namespace RedMLauncher.Tests;

/// <summary>
/// The shell hands URIs to stubs/xdg-open, which writes them to OpenedLog.
/// </summary>
public sealed class LauncherServiceTests
{
    /// <summary>
    /// The process id in the name keeps test processes running at the same time from sharing one
    /// log.
    /// </summary>
    private static readonly string OpenedLog = Path.Combine(Path.GetTempPath(), $"xdg-open-{Environment.ProcessId}.log");

    static LauncherServiceTests()
    {
        // The stubs folder is taken to sit four directory levels above the test output folder.
        var stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));
        Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG", OpenedLog);
    }

    private static async Task<string[]> ReadOpenedAsync(int count)
    {
        // Polls up to 100 times at 50 ms, about five seconds, until the log holds count lines. It
        // then returns whatever is there, so a missing line fails the assertion instead of
        // hanging.
        for (var attempt = 0; attempt < 100 && (!File.Exists(OpenedLog) || File.ReadAllLines(OpenedLog).Length < count); attempt++)
        {
            await Task.Delay(50);
        }

        // The lines are sorted, so expected arrays are written in sorted order, not in call order.
        return File.Exists(OpenedLog) ? File.ReadAllLines(OpenedLog).Order().ToArray() : [];
    }

    [Fact]
    public async Task LaunchesAndLinks_HandTheirUrisToTheShell()
    {
        // Removes lines from earlier runs so that exactly four are expected.
        File.Delete(OpenedLog);
        var service = new LauncherService();

        await service.LaunchRedMAsync(new LauncherSettings { RedMServerAddress = "cfx.re/join/abc123" });
        await service.LaunchTeamSpeakAsync(new LauncherSettings { TeamSpeakServerAddress = "ts.grenzland.test", TeamSpeakPort = 9987 });
        // The same host without a port checks that no query is appended.
        await service.LaunchTeamSpeakAsync(new LauncherSettings { TeamSpeakServerAddress = "ts.grenzland.test" });
        await service.OpenExternalLinkAsync("https://grenzland.test/regeln");

        Assert.Equal(
            ["https://grenzland.test/regeln", "redm://connect/cfx.re/join/abc123", "ts3server://ts.grenzland.test", "ts3server://ts.grenzland.test?port=9987"],
            await ReadOpenedAsync(4));
    }

    [Fact]
    public async Task FailedLaunches_ThrowLauncherException()
    {
        var service = new LauncherService();
        // Default settings have an empty RedM address, so this fails before any shell start.
        await Assert.ThrowsAsync<LauncherException>(() => service.LaunchRedMAsync(new LauncherSettings()));
        await Assert.ThrowsAsync<LauncherException>(() => service.LaunchExtraApplicationAsync(new LauncherSettings { ExtraExecutablePath = "/nicht/da/zusatz.exe" }));

        var path = Environment.GetEnvironmentVariable("PATH");
        // With an empty temporary folder as the only PATH entry, the shell finds no handler; the
        // start is expected to fail and surface as LauncherException.
        Environment.SetEnvironmentVariable("PATH", Directory.CreateTempSubdirectory().FullName);
        try
        {
            await Assert.ThrowsAsync<LauncherException>(() => service.OpenExternalLinkAsync("https://grenzland.test"));
        }
        finally
        {
            // PATH is process-wide, so it is restored in finally for the tests that need the
            // stubs.
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public void LocalInfoLines_ShowTheJoinCodeAndTeamSpeakPortWhereSet()
    {
        Assert.Equal("abc123", RedMAddressFormatter.TryExtractJoinCode("https://cfx.re/join/abc123"));
        // A plain IP and port carries no join code, so the result is null.
        Assert.Null(RedMAddressFormatter.TryExtractJoinCode("127.0.0.1:30120"));

        var withJoinCode = TestSupport.CreateViewModel(new LauncherSettings { RedMServerAddress = "cfx.re/join/abc123", TeamSpeakServerAddress = "ts.grenzland.test", TeamSpeakPort = 9987 });
        var withoutJoinCode = TestSupport.CreateViewModel(new LauncherSettings { RedMServerAddress = "127.0.0.1:30120", TeamSpeakServerAddress = "ts.grenzland.test" });

        // The Join-Code and Serverprofil lines appear only when a join code exists; the TeamSpeak
        // port is appended after a colon.
        Assert.Equal(
            ["RedM: cfx.re/join/abc123", "TeamSpeak: ts.grenzland.test:9987", "Join-Code: abc123", "Serverprofil: https://servers.redm.net/servers/detail/abc123"],
            withJoinCode.ServerInfoLines.Select(line => line.Text));
        Assert.Equal("https://servers.redm.net/servers/detail/abc123", withJoinCode.ServerInfoLines[3].Url);
        Assert.Equal(["RedM: 127.0.0.1:30120", "TeamSpeak: ts.grenzland.test"], withoutJoinCode.ServerInfoLines.Select(line => line.Text));
    }
}
