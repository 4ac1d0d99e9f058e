using System.Configuration;
using System.Globalization;
using MappingTools.Core.Interfaces;
using MappingTools.Properties;
using Microsoft.Extensions.Logging;

namespace MappingTools.Services;

/// <summary>
/// The user settings by key, kept in Settings.Default, whose properties carry the keys and their
/// defaults. Enums are stored as their int value.
/// </summary>
public class SettingsService : ISettingsService
{
    private readonly ILogger<SettingsService> _logger;

    public SettingsService(ILogger<SettingsService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// The stored value, or defaultValue when the key is no setting or its value does not convert
    /// to T.
    /// </summary>
    public T Get<T>(string key, T defaultValue)
    {
        try
        {
            var value = Settings.Default[key];
            if (value is T typed)
            {
                return typed;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }
        catch (Exception ex) when (ex is SettingsPropertyNotFoundException or InvalidCastException or FormatException
                                       or OverflowException or ArgumentException)
        {
            _logger.LogWarning(ex, "Setting {Key} not read, default {DefaultValue} used", key, defaultValue);
            return defaultValue;
        }
    }

    /// <summary>
    /// Stages the value in the setting's own type; Save writes it.
    /// </summary>
    public void Set<T>(string key, T value)
    {
        object? stored = value;
        var type = Settings.Default.Properties[key]?.PropertyType;
        if (stored != null && type != null && !type.IsInstanceOfType(stored))
        {
            stored = type.IsEnum ? Enum.ToObject(type, stored) : Convert.ChangeType(stored, type, CultureInfo.InvariantCulture);
        }

        Settings.Default[key] = stored;
    }

    public void SetAndSave<T>(string key, T value)
    {
        Set(key, value);
        Save();
    }

    public void Save()
    {
        Settings.Default.Save();
    }
}
