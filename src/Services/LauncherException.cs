namespace RedMLauncher.Services;

/// <summary>
/// A launch or link failure whose Message the launcher shows to the user.
/// </summary>
public sealed class LauncherException : Exception
{
    public LauncherException(string message, Exception? innerException = null)
        : base(message, innerException)
    {
    }
}
