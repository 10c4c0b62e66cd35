using System.Net.Http;
using System.Net.Http.Json;
using RedMLauncher.Models;

namespace RedMLauncher.Services;

/// <summary>
/// Loads the server info JSON from the settings' ServerInfoUrl.
/// </summary>
public sealed class ServerInfoService
{
    private readonly HttpClient _httpClient;

    public ServerInfoService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>
    /// Null without a request when the URL is blank, and null when the request or the JSON fails.
    /// </summary>
    public async Task<RemoteServerInfo?> TryLoadAsync(LauncherSettings settings)
    {
        if (string.IsNullOrWhiteSpace(settings.ServerInfoUrl))
        {
            return null;
        }

        try
        {
            return await _httpClient.GetFromJsonAsync<RemoteServerInfo>(settings.ServerInfoUrl);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
