/*
 * Drives ChangeSettingsCommand with a stubbed dialog callback and a settings file at a fresh path.
 * A returned settings object must be saved, read back equal and shown at once, with change
 * notifications raised. A null result stands for a cancelled dialog; it must neither write the
 * file nor change what the view model shows.
 */
using RedMLauncher.Models;
using RedMLauncher.Services;
using RedMLauncher.ViewModels;

namespace RedMLauncher.Tests;

public sealed class SettingsTests
{
    [Fact]
    public async Task ChangeSettings_SavesAndShowsTheDialogsSettings()
    {
        var settingsService = new SettingsService(TestSupport.CreateSettingsPath());
        // No file exists yet, so the defaults checked below come back.
        var settings = await settingsService.LoadAsync();
        Assert.Equal("RedM", settings.ThemeName);
        Assert.Equal("", settings.ServerName);

        var changed = new LauncherSettings { ServerName = "Grenzland RP", RedMServerAddress = "cfx.re/join/abc123", TeamSpeakServerAddress = "ts.grenzland.test", TeamSpeakPort = 9987 };
        var viewModel = TestSupport.CreateViewModel(settings, settingsService: settingsService, showSettingsDialog: _ => changed);
        var raised = new List<string?>();
        viewModel.PropertyChanged += (_, e) => raised.Add(e.PropertyName);

        // The cast reaches ExecuteAsync, so the test awaits the save instead of only starting the
        // command.
        await ((AsyncRelayCommand)viewModel.ChangeSettingsCommand).ExecuteAsync();

        var saved = await settingsService.LoadAsync();
        Assert.Equal("Grenzland RP", saved.ServerName);
        Assert.Equal(9987, saved.TeamSpeakPort);
        Assert.Equal("Grenzland RP", viewModel.ServerName);
        // The display joins host and port with a colon, as in the info lines.
        Assert.Equal("ts.grenzland.test:9987", viewModel.TeamSpeakDisplay);
        Assert.Contains(nameof(MainViewModel.ServerName), raised);
        Assert.Contains(viewModel.ServerInfoLines, line => line.Text == "Join-Code: abc123");
    }

    [Fact]
    public async Task ChangeSettings_CancelledDialogSavesAndChangesNothing()
    {
        var path = TestSupport.CreateSettingsPath();
        var settingsService = new SettingsService(path);
        var settings = new LauncherSettings { ServerName = "Grenzland RP", RedMServerAddress = "127.0.0.1:30120" };
        var viewModel = TestSupport.CreateViewModel(settings, settingsService: settingsService, showSettingsDialog: _ => null);

        await ((AsyncRelayCommand)viewModel.ChangeSettingsCommand).ExecuteAsync();

        // The absent file shows that SaveAsync never ran.
        Assert.False(File.Exists(path));
        Assert.Equal("Grenzland RP", viewModel.ServerName);
        Assert.Equal("RedM: 127.0.0.1:30120", viewModel.ServerInfoLines[0].Text);
    }
}
