using System.Windows;

namespace RedMLauncher;

/// <summary>
/// The launcher's one window; App sets MainViewModel as its DataContext.
/// </summary>
public sealed partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
