/*
 * Reads and writes LauncherSettings as indented JSON at one fixed path, matching property names
 * without regard to case on read. Saving creates the folder first and then overwrites the whole
 * file.
 */
using System.IO;
using System.Text.Json;
using RedMLauncher.Models;

namespace RedMLauncher.Services;

/// <summary>
/// Loads and saves the settings as one JSON file.
/// </summary>
public sealed class SettingsService
{
    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true, WriteIndented = true };
    private readonly string _filePath;

    public SettingsService(string filePath)
    {
        _filePath = filePath;
    }

    /// <summary>
    /// No file means the defaults.
    /// </summary>
    public async Task<LauncherSettings> LoadAsync()
    {
        if (!File.Exists(_filePath))
        {
            return new LauncherSettings();
        }

        await using var stream = File.OpenRead(_filePath);
        // A literal JSON null also yields defaults, while malformed JSON throws to the caller.
        return await JsonSerializer.DeserializeAsync<LauncherSettings>(stream, JsonOptions) ?? new LauncherSettings();
    }

    public async Task SaveAsync(LauncherSettings settings)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_filePath))!);
        await using var stream = File.Create(_filePath);
        await JsonSerializer.SerializeAsync(stream, settings, JsonOptions);
    }
}
