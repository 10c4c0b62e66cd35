/*
 * Wraps one server info line as display text plus an optional link, taken from an explicit URL or
 * else from the first web address in the text.
 */
using System.Text.RegularExpressions;

namespace RedMLauncher.ViewModels;

public sealed class ServerInfoLineViewModel
{
    private static readonly Regex UrlRegex = new(@"https?://[^\s<>()]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public ServerInfoLineViewModel(string text, string? url = null)
    {
        Text = text;
        Url = string.IsNullOrWhiteSpace(url) ? TryExtractUrl(text) : url;
    }

    public string Text { get; }
    public string? Url { get; }
    public bool IsLink => !string.IsNullOrWhiteSpace(Url);
    public bool IsPlainText => !IsLink;

    private static string? TryExtractUrl(string text)
    {
        var match = UrlRegex.Match(text);
        // A trailing period, comma, semicolon or closing bracket is trimmed, so a URL that ends a
        // sentence loses its final period.
        return match.Success ? match.Value.TrimEnd('.', ',', ';', ')') : null;
    }
}
