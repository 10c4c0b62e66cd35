/*
 * Maps a theme name to five frozen brushes, which back the main view model's page, header, card,
 * border and panel properties. Nothing is cached, so every call builds a new palette with new
 * brushes.
 */
using System.Windows;
using System.Windows.Media;

namespace RedMLauncher.ViewModels;

public sealed class ThemePalette
{
    private ThemePalette(Brush pageBackgroundBrush, Brush headerBackgroundBrush, Brush cardBackgroundBrush, Brush cardBorderBrush, Brush panelItemBackgroundBrush)
    {
        PageBackgroundBrush = pageBackgroundBrush;
        HeaderBackgroundBrush = headerBackgroundBrush;
        CardBackgroundBrush = cardBackgroundBrush;
        CardBorderBrush = cardBorderBrush;
        PanelItemBackgroundBrush = panelItemBackgroundBrush;
    }

    public Brush PageBackgroundBrush { get; }
    public Brush HeaderBackgroundBrush { get; }
    public Brush CardBackgroundBrush { get; }
    public Brush CardBorderBrush { get; }
    public Brush PanelItemBackgroundBrush { get; }

    /// <summary>
    /// Names are matched exactly and case-sensitively, so RedM, null and any unknown name all get
    /// the last palette.
    /// </summary>
    public static ThemePalette For(string? themeName)
    {
        return themeName switch
        {
            "Dunkel" => new ThemePalette(
                CreateGradient("#090B10", "#171A20", "#0B0D12"),
                CreateGradient("#151821", "#262B35", "#11141A"),
                CreateGradient("#1A1D24", "#11141A", "#0C0E13"),
                Solid("#566174"),
                Solid("#20242D")),
            "Hell" => new ThemePalette(
                CreateGradient("#D8C2A0", "#F1E4CC", "#B99164"),
                CreateGradient("#E9D2A8", "#C68D57", "#F7EBD3"),
                CreateGradient("#2A1A12", "#1B120D", "#110B08"),
                Solid("#B7844F"),
                Solid("#39251A")),
            "Old Windows" => new ThemePalette(
                Solid("#008080"),
                CreateGradient("#000080", "#1C4FA3", "#000080"),
                Solid("#202020"),
                Solid("#FFFFFF"),
                Solid("#303030")),
            _ => new ThemePalette(
                Solid("#080604"),
                CreateGradient("#080604", "#1E0806", "#080604"),
                CreateGradient("#21120E", "#140B09", "#0D0807"),
                Solid("#6A3D2E"),
                Solid("#241411")),
        };
    }

    private static SolidColorBrush Solid(string color)
    {
        // Freezing makes the brush read-only and usable from any thread, and spares WPF from
        // tracking changes on it.
        var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
        brush.Freeze();
        return brush;
    }

    private static LinearGradientBrush CreateGradient(string start, string middle, string end)
    {
        // Points (0,0) and (1,1) run the gradient diagonally from the top-left to the bottom-right
        // of the painted area, in relative coordinates.
        var brush = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 1)
        };

        brush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(start), 0.0));
        // The middle colour sits at 55 percent of the way, slightly past the centre.
        brush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(middle), 0.55));
        brush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(end), 1.0));
        brush.Freeze();
        return brush;
    }
}
