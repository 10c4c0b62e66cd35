/*
 * Reads settings.json from the user's roaming application data folder, or uses defaults when it is
 * missing. It then builds the main view model around one HttpClient with a five-second timeout,
 * shared by the server-info and version services. The window is shown first; only after that are
 * server info and the update check fetched, one after the other.
 */
using System.IO;
using System.Net.Http;
using System.Windows;
using RedMLauncher.Services;
using RedMLauncher.ViewModels;

namespace RedMLauncher;

/// <summary>
/// Loads the settings, joins the services to the main window and loads server info and version.
/// </summary>
public sealed partial class App : Application
{
    private const string VersionUrl = "http://evdemex.example/launcher/version.json";

    private async void OnStartup(object sender, StartupEventArgs e)
    {
        var settingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RedMLauncher", "settings.json");
        var settingsService = new SettingsService(settingsPath);
        var settings = await settingsService.LoadAsync();
        var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        var mainWindow = new MainWindow();
        var viewModel = new MainViewModel(
            settings,
            settingsService,
            new LauncherService(),
            new ServerInfoService(httpClient),
            new VersionCheckService(httpClient, VersionUrl),
            current => SettingsWindow.Edit(current, mainWindow));
        viewModel.RequestMinimize += (_, _) => mainWindow.WindowState = WindowState.Minimized;
        mainWindow.DataContext = viewModel;
        MainWindow = mainWindow;
        mainWindow.Show();
        // The version check starts only after the server-info refresh has finished; the window
        // stays visible during both.
        await viewModel.RefreshServerInfoAsync();
        await viewModel.CheckForUpdatesAsync();
    }
}
