namespace RedMLauncher.Services;

/// <summary>
/// Reads the join code out of a cfx.re join address.
/// </summary>
public static class RedMAddressFormatter
{
    private const string JoinMarker = "cfx.re/join/";

    /// <summary>
    /// The code after "cfx.re/join/", or null when the address has none.
    /// </summary>
    public static string? TryExtractJoinCode(string? address)
    {
        var index = address?.IndexOf(JoinMarker, StringComparison.OrdinalIgnoreCase) ?? -1;
        if (index < 0)
        {
            return null;
        }

        var joinCode = address![(index + JoinMarker.Length)..].Trim().TrimEnd('/');
        return joinCode.Length == 0 ? null : joinCode;
    }
}
