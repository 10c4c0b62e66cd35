namespace RedMLauncher.Models;

/// <summary>
/// The server info that the community's web JSON serves.
/// </summary>
public sealed class RemoteServerInfo
{
    public string ServerName { get; set; } = "";
    public string Description { get; set; } = "";
    public string Website { get; set; } = "";
    public string Discord { get; set; } = "";
    public List<string> News { get; set; } = [];
    public List<string> InfoLines { get; set; } = [];
    public List<string> AdditionalInfoLines { get; set; } = [];
}
