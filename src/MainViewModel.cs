/*
 * Drives the launcher's main window. It holds the current settings and exposes them, along with
 * derived theme brushes, as bindable properties. Connect, refresh and settings changes run as
 * commands that share the IsBusy flag, and its setter re-evaluates every command's enablement.
 * Server info comes from a remote load when one succeeds, which overwrites non-blank settings
 * fields and replaces the news and info lists. Otherwise it comes from local lines built from the
 * settings. Update checking runs on its own and only fills the update status, download link and
 * release notes.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using RedMLauncher.Models;
using RedMLauncher.Services;

namespace RedMLauncher.ViewModels;

public sealed class MainViewModel : ObservableObject
{
    private readonly SettingsService _settingsService;
    private readonly LauncherService _launcherService;
    private readonly ServerInfoService _serverInfoService;
    private readonly VersionCheckService _versionCheckService;
    /// <summary>
    /// Receives the current settings and returns replacement settings; a null result makes
    /// ChangeSettingsAsync return without changing anything.
    /// </summary>
    private readonly Func<LauncherSettings, LauncherSettings?> _showSettingsDialog;

    /// <summary>
    /// Not readonly because ChangeSettingsAsync swaps in a new object and ApplyRemoteInfo writes
    /// into it; after either, NotifySettingsChanged must re-announce the settings-backed
    /// properties.
    /// </summary>
    private LauncherSettings _settings;
    private string? _updateDownloadUrl;
    private string? _releaseNotes;

    private bool _isBusy;
    private string _status = "Bereit";
    private string _updateStatus = "Versionsprüfung ausstehend";

    public MainViewModel(
        LauncherSettings settings,
        SettingsService settingsService,
        LauncherService launcherService,
        ServerInfoService serverInfoService,
        VersionCheckService versionCheckService,
        Func<LauncherSettings, LauncherSettings?> showSettingsDialog)
    {
        _settings = settings;
        _settingsService = settingsService;
        _launcherService = launcherService;
        _serverInfoService = serverInfoService;
        _versionCheckService = versionCheckService;
        _showSettingsDialog = showSettingsDialog;

        News = new ObservableCollection<string>();
        ServerInfoLines = new ObservableCollection<ServerInfoLineViewModel>();
        AdditionalServerInfoLines = new ObservableCollection<ServerInfoLineViewModel>();
        // Fills the info list from the settings right away, so the window shows content before any
        // remote load; News stays empty until remote data arrives.
        ApplyLocalServerInfoLines();

        // These three share the !IsBusy predicate, so their buttons are disabled while any one of
        // connect, refresh or settings change is running.
        ConnectCommand = new AsyncRelayCommand(ConnectAsync, () => !IsBusy);
        RefreshServerInfoCommand = new AsyncRelayCommand(RefreshServerInfoAsync, () => !IsBusy);
        ChangeSettingsCommand = new AsyncRelayCommand(ChangeSettingsAsync, () => !IsBusy);
        ExitCommand = new RelayCommand(() => System.Windows.Application.Current.Shutdown());
        // Website and Discord can change through the settings dialog or remote info, which is why
        // RaiseCommandStates re-queries these predicates.
        OpenWebsiteCommand = new AsyncRelayCommand(() => OpenLinkAsync(Website), () => !string.IsNullOrWhiteSpace(Website));
        OpenDiscordCommand = new AsyncRelayCommand(() => OpenLinkAsync(Discord), () => !string.IsNullOrWhiteSpace(Discord));
        OpenBugReportCommand = new AsyncRelayCommand(() => OpenLinkAsync("http://evdemex.example/launcher/#bugmeldung"));
        // The returned task is discarded; OpenLinkAsync shows LauncherException failures itself.
        // The predicate enables the command only for a non-blank string parameter, such as a
        // line's Url.
        OpenServerInfoLineCommand = new RelayCommand(parameter =>
        {
            _ = OpenLinkAsync(parameter as string);
        }, parameter => parameter is string url && !string.IsNullOrWhiteSpace(url));
        DownloadUpdateCommand = new AsyncRelayCommand(() => OpenLinkAsync(UpdateDownloadUrl), () => !string.IsNullOrWhiteSpace(UpdateDownloadUrl));
    }

    public string LauncherTitle => _settings.LauncherName;
    public bool IsRedMTheme => _settings.ThemeName == "RedM";
    /// <summary>
    /// Each brush getter calls ThemePalette.For, which builds new brushes on every read; bindings
    /// only pick up a theme change when NotifySettingsChanged re-raises these names.
    /// </summary>
    public System.Windows.Media.Brush PageBackgroundBrush => ThemePalette.For(_settings.ThemeName).PageBackgroundBrush;
    public System.Windows.Media.Brush HeaderBackgroundBrush => ThemePalette.For(_settings.ThemeName).HeaderBackgroundBrush;
    public System.Windows.Media.Brush CardBackgroundBrush => ThemePalette.For(_settings.ThemeName).CardBackgroundBrush;
    public System.Windows.Media.Brush CardBorderBrush => ThemePalette.For(_settings.ThemeName).CardBorderBrush;
    public System.Windows.Media.Brush PanelItemBackgroundBrush => ThemePalette.For(_settings.ThemeName).PanelItemBackgroundBrush;
    public string ServerName => _settings.ServerName;
    public string RedMServerAddress => _settings.RedMServerAddress;
    /// <summary>
    /// With a port set this yields the address and port joined by a colon, otherwise the bare
    /// address; ApplyLocalServerInfoLines reuses it for the TeamSpeak line.
    /// </summary>
    public string TeamSpeakDisplay => _settings.TeamSpeakPort.HasValue
        ? $"{_settings.TeamSpeakServerAddress}:{_settings.TeamSpeakPort}"
        : _settings.TeamSpeakServerAddress;
    public string Description => _settings.Description;
    public string Website => _settings.Website;
    public string Discord => _settings.Discord;
    public ObservableCollection<string> News { get; }
    public ObservableCollection<ServerInfoLineViewModel> ServerInfoLines { get; }
    public ObservableCollection<ServerInfoLineViewModel> AdditionalServerInfoLines { get; }
    public ICommand ConnectCommand { get; }
    public ICommand RefreshServerInfoCommand { get; }
    public ICommand ChangeSettingsCommand { get; }
    public ICommand ExitCommand { get; }
    public ICommand OpenWebsiteCommand { get; }
    public ICommand OpenDiscordCommand { get; }
    public ICommand OpenBugReportCommand { get; }
    public ICommand OpenServerInfoLineCommand { get; }
    public ICommand DownloadUpdateCommand { get; }
    /// <summary>
    /// Computed on every read from the current clock year.
    /// </summary>
    public string CopyrightText => $"Copyright by evdemex - 2008 bis {DateTime.Now.Year}";

    /// <summary>
    /// Raised at the very start of ConnectAsync so the view can minimize the window before any
    /// launch begins.
    /// </summary>
    public event EventHandler? RequestMinimize;

    public string UpdateStatus
    {
        get => _updateStatus;
        private set => SetProperty(ref _updateStatus, value);
    }

    public string? UpdateDownloadUrl
    {
        get => _updateDownloadUrl;
        private set
        {
            // Only an actual change re-evaluates the download command, which stays enabled only
            // while a non-blank URL is set.
            if (SetProperty(ref _updateDownloadUrl, value))
            {
                (DownloadUpdateCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
            }
        }
    }

    public string? ReleaseNotes
    {
        get => _releaseNotes;
        private set => SetProperty(ref _releaseNotes, value);
    }

    public string Status
    {
        get => _status;
        private set => SetProperty(ref _status, value);
    }

    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            // Only an actual change refreshes the command states, enabling or disabling the
            // busy-gated commands.
            if (SetProperty(ref _isBusy, value))
            {
                RaiseCommandStates();
            }
        }
    }

    /// <summary>
    /// Keeps IsBusy set for the whole run and clears it in finally, even if the load throws. A null
    /// result means no remote info, and the lists fall back to the locally built lines.
    /// </summary>
    public async Task RefreshServerInfoAsync()
    {
        IsBusy = true;
        try
        {
            Status = "Lade Server-Infos...";
            var remoteInfo = await _serverInfoService.TryLoadAsync(_settings);
            if (remoteInfo is not null)
            {
                ApplyRemoteInfo(remoteInfo);
                Status = "Server-Infos geladen";
                return;
            }

            ApplyLocalServerInfoLines();
            Status = "Bereit";
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Not gated by IsBusy, so it can overlap the other actions. An unreachable check and an
    /// up-to-date result both clear the URL and notes, disabling the download command; only an
    /// available update fills them.
    /// </summary>
    public async Task CheckForUpdatesAsync()
    {
        UpdateStatus = "Prüfe Launcher-Version...";
        var updateInfo = await _versionCheckService.TryCheckAsync();
        if (updateInfo is null)
        {
            UpdateDownloadUrl = null;
            ReleaseNotes = null;
            UpdateStatus = "Versionsprüfung nicht erreichbar";
            return;
        }

        if (updateInfo.IsUpdateAvailable)
        {
            UpdateDownloadUrl = updateInfo.DownloadUrl;
            ReleaseNotes = updateInfo.ReleaseNotes;
            UpdateStatus = "Update verfügbar: " + FormatVersion(updateInfo.LatestVersion);
            return;
        }

        UpdateDownloadUrl = null;
        ReleaseNotes = null;
        UpdateStatus = "Aktuell: " + FormatVersion(updateInfo.CurrentVersion);
    }

    private async Task ConnectAsync()
    {
        IsBusy = true;
        // Minimizing happens before the try block, so it occurs even when everything is already
        // running and the method returns early.
        RequestMinimize?.Invoke(this, EventArgs.Empty);
        try
        {
            var redMAlreadyRunning = _launcherService.IsRedMRunning();
            var teamSpeakAlreadyRunning = _launcherService.IsTeamSpeakRunning();
            var extraApplicationAlreadyRunning = _launcherService.IsExtraApplicationRunning(_settings);
            var hasExtraBrowserUrl = !string.IsNullOrWhiteSpace(_settings.ExtraBrowserUrl);
            var hasExtraApplication = !string.IsNullOrWhiteSpace(_settings.ExtraExecutablePath);

            // Exits early only when RedM and TeamSpeak both run, the extra application is either
            // unconfigured or already running, and no extra browser URL is set. A configured URL
            // always forces the full pass, so the link opens again.
            if (redMAlreadyRunning && teamSpeakAlreadyRunning
                && (!hasExtraApplication || extraApplicationAlreadyRunning) && !hasExtraBrowserUrl)
            {
                Status = "Alles läuft bereits";
                return;
            }

            if (redMAlreadyRunning)
            {
                Status = "RedM läuft bereits";
            }
            else
            {
                Status = "Starte RedM...";
                await _launcherService.LaunchRedMAsync(_settings);

                // The pause before TeamSpeak is clamped to 0–10000 ms: 15000 waits 10 seconds and
                // a negative value skips waiting. It only applies when RedM was just launched
                // here.
                var delayMilliseconds = Math.Clamp(_settings.LaunchDelayMilliseconds, 0, 10000);
                if (delayMilliseconds > 0)
                {
                    await Task.Delay(delayMilliseconds);
                }
            }

            if (teamSpeakAlreadyRunning)
            {
                Status = "TeamSpeak läuft bereits";
            }
            else
            {
                Status = "Verbinde mit TeamSpeak...";
                await _launcherService.LaunchTeamSpeakAsync(_settings);
            }

            // The extra link opens on every connect that reaches this point, with no check for
            // whether it is already open.
            if (hasExtraBrowserUrl)
            {
                Status = "Öffne Zusatz-Link...";
                await _launcherService.OpenExtraBrowserUrlAsync(_settings);
            }

            if (hasExtraApplication)
            {
                if (extraApplicationAlreadyRunning)
                {
                    Status = "Zusatz-Anwendung läuft bereits";
                }
                else
                {
                    Status = "Starte Zusatz-Anwendung...";
                    await _launcherService.LaunchExtraApplicationAsync(_settings);
                }
            }

            Status = "Bereit";
        }
        catch (LauncherException exception)
        {
            Status = "Fehler";
            System.Windows.MessageBox.Show(exception.Message, "Launcher", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// The order matters. The new settings are stored and saved first, then the local lines are
    /// rebuilt from the new addresses and the bindings are re-raised. The remote refresh runs last,
    /// so its values win wherever it succeeds.
    /// </summary>
    private async Task ChangeSettingsAsync()
    {
        var updatedSettings = _showSettingsDialog(_settings);
        if (updatedSettings is null)
        {
            return;
        }

        _settings = updatedSettings;
        await _settingsService.SaveAsync(_settings);
        ApplyLocalServerInfoLines();
        NotifySettingsChanged();
        await RefreshServerInfoAsync();
    }

    /// <summary>
    /// Blank or null URLs are ignored silently. A LauncherException from opening is shown as a
    /// warning, and any other exception escapes to the caller.
    /// </summary>
    private async Task OpenLinkAsync(string? url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            return;
        }

        try
        {
            await _launcherService.OpenExternalLinkAsync(url);
        }
        catch (LauncherException exception)
        {
            System.Windows.MessageBox.Show(exception.Message, "Launcher", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// Each scalar field is overwritten only when the remote value is non-blank, so missing remote
    /// fields keep their current values. The writes go into _settings itself.
    /// </summary>
    private void ApplyRemoteInfo(RemoteServerInfo remoteInfo)
    {
        if (!string.IsNullOrWhiteSpace(remoteInfo.ServerName))
        {
            _settings.ServerName = remoteInfo.ServerName;
        }

        if (!string.IsNullOrWhiteSpace(remoteInfo.Description))
        {
            _settings.Description = remoteInfo.Description;
        }

        if (!string.IsNullOrWhiteSpace(remoteInfo.Website))
        {
            _settings.Website = remoteInfo.Website;
        }

        if (!string.IsNullOrWhiteSpace(remoteInfo.Discord))
        {
            _settings.Discord = remoteInfo.Discord;
        }

        // News and both info lists are replaced wholesale and blank entries are skipped. If the
        // remote info has no info lines, the locally built lines are gone as well.
        News.Clear();
        foreach (var item in remoteInfo.News.Where(item => !string.IsNullOrWhiteSpace(item)))
        {
            News.Add(item);
        }

        ServerInfoLines.Clear();
        AdditionalServerInfoLines.Clear();
        foreach (var item in remoteInfo.InfoLines.Where(item => !string.IsNullOrWhiteSpace(item)))
        {
            AddServerInfoLine(item);
        }

        foreach (var item in remoteInfo.AdditionalInfoLines.Where(item => !string.IsNullOrWhiteSpace(item)))
        {
            AddAdditionalServerInfoLine(item);
        }

        // The fields above were changed directly on _settings, so the settings-backed properties
        // have to be re-raised by hand.
        NotifySettingsChanged();
    }

    /// <summary>
    /// Rebuilds the primary list from the settings and empties the additional list. Join-code lines
    /// are added only when the formatter extracts a non-blank code from the RedM address. The
    /// profile line's URL is then detected by ServerInfoLineViewModel and becomes a link.
    /// </summary>
    private void ApplyLocalServerInfoLines()
    {
        ServerInfoLines.Clear();
        AdditionalServerInfoLines.Clear();
        AddServerInfoLine("RedM: " + _settings.RedMServerAddress);
        AddServerInfoLine("TeamSpeak: " + TeamSpeakDisplay);

        var joinCode = RedMAddressFormatter.TryExtractJoinCode(_settings.RedMServerAddress);
        if (!string.IsNullOrWhiteSpace(joinCode))
        {
            AddServerInfoLine("Join-Code: " + joinCode);
            AddServerInfoLine("Serverprofil: https://servers.redm.net/servers/detail/" + joinCode);
        }
    }

    private void AddServerInfoLine(string text)
    {
        ServerInfoLines.Add(new ServerInfoLineViewModel(text));
    }

    private void AddAdditionalServerInfoLine(string text)
    {
        AdditionalServerInfoLines.Add(new ServerInfoLineViewModel(text));
    }

    /// <summary>
    /// The display properties read _settings directly and have no setters, so this is how bindings
    /// learn of new or modified settings. Any new settings-backed property must be added here.
    /// </summary>
    private void NotifySettingsChanged()
    {
        OnPropertyChanged(nameof(ServerName));
        OnPropertyChanged(nameof(LauncherTitle));
        OnPropertyChanged(nameof(IsRedMTheme));
        OnPropertyChanged(nameof(PageBackgroundBrush));
        OnPropertyChanged(nameof(HeaderBackgroundBrush));
        OnPropertyChanged(nameof(CardBackgroundBrush));
        OnPropertyChanged(nameof(CardBorderBrush));
        OnPropertyChanged(nameof(PanelItemBackgroundBrush));
        OnPropertyChanged(nameof(RedMServerAddress));
        OnPropertyChanged(nameof(TeamSpeakDisplay));
        OnPropertyChanged(nameof(Description));
        OnPropertyChanged(nameof(Website));
        OnPropertyChanged(nameof(Discord));
        OnPropertyChanged(nameof(AdditionalServerInfoLines));
        RaiseCommandStates();
    }

    /// <summary>
    /// The casts match the concrete command types created in the constructor; each call makes that
    /// command's enablement be re-evaluated.
    /// </summary>
    private void RaiseCommandStates()
    {
        (ConnectCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
        (RefreshServerInfoCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
        (ChangeSettingsCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
        (OpenWebsiteCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
        (OpenDiscordCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
        (OpenBugReportCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
        (OpenServerInfoLineCommand as RelayCommand)?.RaiseCanExecuteChanged();
        (DownloadUpdateCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// A null version shows as the unknown text; otherwise only major, minor and build are shown
    /// and the revision is dropped.
    /// </summary>
    private static string FormatVersion(Version? version)
    {
        return version is null ? "unbekannt" : $"{version.Major}.{version.Minor}.{version.Build}";
    }
}
