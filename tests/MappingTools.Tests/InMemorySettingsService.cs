using MappingTools.Core.Interfaces;

namespace MappingTools.Tests;

/// <summary>
/// TEMPORARY: holds settings in memory until the app's SettingsService compiles; then the
/// Sandbox registers the real one and this file is deleted.
/// </summary>
public class InMemorySettingsService : ISettingsService
{
    private readonly Dictionary<string, object?> _values = new();

    public T Get<T>(string key, T defaultValue) => _values.TryGetValue(key, out var value) ? (T)value! : defaultValue;
    public void Set<T>(string key, T value) => _values[key] = value;
    public void SetAndSave<T>(string key, T value) => _values[key] = value;
    public void Save() { }
}
