/*
 * Shows a modal dialog whose boxes are filled from the given settings. On OK it parses the two
 * numeric fields and builds a new LauncherSettings from every box. Edit returns that object only
 * when the dialog closed with a true result.
 */
using System.Windows;
using RedMLauncher.Models;

namespace RedMLauncher;

/// <summary>
/// Edits a copy of the settings; the passed settings stay untouched.
/// </summary>
public sealed partial class SettingsWindow : Window
{
    /// <summary>
    /// Stays null until OnOk passes validation; Edit reads it only after a true dialog result.
    /// </summary>
    private LauncherSettings? _result;

    private SettingsWindow(LauncherSettings settings)
    {
        InitializeComponent();
        LauncherNameBox.Text = settings.LauncherName;
        ThemeNameBox.ItemsSource = new[] { "RedM", "Dunkel", "Hell", "Old Windows" };
        // A theme name that is not in the list leaves nothing selected, and OnOk then stores RedM.
        ThemeNameBox.SelectedItem = settings.ThemeName;
        ServerNameBox.Text = settings.ServerName;
        RedMServerAddressBox.Text = settings.RedMServerAddress;
        TeamSpeakServerAddressBox.Text = settings.TeamSpeakServerAddress;
        // A null port shows as an empty box, which OnOk turns back into null.
        TeamSpeakPortBox.Text = settings.TeamSpeakPort?.ToString();
        DescriptionBox.Text = settings.Description;
        WebsiteBox.Text = settings.Website;
        DiscordBox.Text = settings.Discord;
        ServerInfoUrlBox.Text = settings.ServerInfoUrl;
        ExtraBrowserUrlBox.Text = settings.ExtraBrowserUrl;
        ExtraExecutablePathBox.Text = settings.ExtraExecutablePath;
        LaunchDelayMillisecondsBox.Text = settings.LaunchDelayMilliseconds.ToString();
    }

    /// <summary>
    /// The new settings on OK; null on Abbrechen or when the dialog is closed.
    /// </summary>
    public static LauncherSettings? Edit(LauncherSettings settings, Window owner)
    {
        var dialog = new SettingsWindow(settings) { Owner = owner };
        // ShowDialog blocks until the window closes; setting DialogResult in OnOk is what closes
        // it with true.
        return dialog.ShowDialog() == true ? dialog._result : null;
    }

    private void OnOk(object sender, RoutedEventArgs e)
    {
        int? teamSpeakPort = null;
        // An empty or whitespace port means no port. Anything else must parse as an int: 9987
        // passes, while 9987a shows a warning and keeps the dialog open.
        if (!string.IsNullOrWhiteSpace(TeamSpeakPortBox.Text))
        {
            if (!int.TryParse(TeamSpeakPortBox.Text, out var port))
            {
                MessageBox.Show("Der TeamSpeak-Port muss eine ganze Zahl sein.", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            teamSpeakPort = port;
        }

        // The delay has no empty case: a blank box fails to parse and blocks OK as well.
        if (!int.TryParse(LaunchDelayMillisecondsBox.Text, out var launchDelayMilliseconds))
        {
            MessageBox.Show("Die Verzögerung muss eine ganze Zahl sein.", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Text is copied untrimmed; addresses are trimmed only when LauncherService builds the
        // URIs.
        _result = new LauncherSettings
        {
            LauncherName = LauncherNameBox.Text,
            ThemeName = ThemeNameBox.SelectedItem as string ?? "RedM",
            ServerName = ServerNameBox.Text,
            RedMServerAddress = RedMServerAddressBox.Text,
            TeamSpeakServerAddress = TeamSpeakServerAddressBox.Text,
            TeamSpeakPort = teamSpeakPort,
            Description = DescriptionBox.Text,
            Website = WebsiteBox.Text,
            Discord = DiscordBox.Text,
            ServerInfoUrl = ServerInfoUrlBox.Text,
            ExtraBrowserUrl = ExtraBrowserUrlBox.Text,
            ExtraExecutablePath = ExtraExecutablePathBox.Text,
            LaunchDelayMilliseconds = launchDelayMilliseconds
        };
        DialogResult = true;
    }
}
