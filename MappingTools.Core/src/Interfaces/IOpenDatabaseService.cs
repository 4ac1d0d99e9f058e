/*
 * Tracks open databases. GetAsync lists them, and OpenAsync opens a file and returns the resulting
 * list. Every other member addresses a database by its temp Guid, for copying, change flags and
 * removal.
 */
using MappingTools.Core.Models;

namespace MappingTools.Core.Interfaces
{
    public interface IOpenDatabaseService
    {
        Task<List<OpenDatabase>> GetAsync();
        /// <summary>
        /// copyFiles defaults to true here and in CopyDatabaseToTempAsync.
        /// </summary>
        Task<List<OpenDatabase>> OpenAsync(string filename, bool copyFiles = true);
        Task CopyDatabaseToTempAsync(Guid tempId, bool copyFiles = true);

        Task<bool> HasChangesAsync();
        Task SetJobHasChangesAsync(Guid tempId, Guid jobId, bool hasChanges);
        Task SetOpenDatabaseHasChangesAsync(Guid tempId, bool hasChanges);

        Task<bool> RemoveJobAsync(Guid tempId, Guid jobId);
        Task<bool> RemoveDatabaseAsync(Guid tempId);
    }
}
