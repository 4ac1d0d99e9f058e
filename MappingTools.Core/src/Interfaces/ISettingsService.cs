/*
 * Typed key-value settings, where every Get call supplies its own default value.
 */
namespace MappingTools.Core.Interfaces
{
    public interface ISettingsService
    {
        T Get<T>(string key, T defaultValue);
        void Set<T>(string key, T value);
        void SetAndSave<T>(string key, T value);
        void Save();
    }
}
