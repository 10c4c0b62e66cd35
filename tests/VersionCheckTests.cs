/*
 * Runs CheckForUpdatesAsync several times against one stub handler whose answer changes between
 * calls. A higher served version enables the download command and shows its notes. A lower one
 * reports the current version and disables the command. Both a failed request and a non-numeric
 * version give the unreachable status.
 */
using RedMLauncher.Models;

namespace RedMLauncher.Tests;

public sealed class VersionCheckTests
{
    [Fact]
    public async Task CheckForUpdates_ShowsAnUpdateOnlyForAHigherServedVersion()
    {
        var answer = """{"version":"1.2.0","downloadUrl":"https://version.test/launcher.zip","releaseNotes":"Neue Designs"}""";
        // An empty answer makes the stub throw HttpRequestException, standing for no connection.
        var handler = new StubHandler(_ => answer == "" ? throw new HttpRequestException("offline") : StubHandler.Json(answer));
        var viewModel = TestSupport.CreateViewModel(new LauncherSettings(), handler);

        await viewModel.CheckForUpdatesAsync();
        Assert.Equal(TestSupport.VersionUrl, handler.RequestedUrls[0]);
        Assert.Equal("Update verfügbar: 1.2.0", viewModel.UpdateStatus);
        Assert.Equal("Neue Designs", viewModel.ReleaseNotes);
        Assert.True(viewModel.DownloadUpdateCommand.CanExecute(null));

        answer = """{"version":"1.0.0","downloadUrl":"https://version.test/launcher.zip"}""";
        await viewModel.CheckForUpdatesAsync();
        Assert.Equal("Aktuell: 1.0.0", viewModel.UpdateStatus);
        Assert.False(viewModel.DownloadUpdateCommand.CanExecute(null));

        // The empty answer and the unparsable version must end in the same status.
        foreach (var unusable in new[] { "", """{"version":"neu"}""" })
        {
            answer = unusable;
            await viewModel.CheckForUpdatesAsync();
            Assert.Equal("Versionsprüfung nicht erreichbar", viewModel.UpdateStatus);
        }
    }
}
