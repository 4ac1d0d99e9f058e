using Microsoft.Extensions.Logging;
using MappingTools.Core.Interfaces;
using Info = MappingTools.Domain.Info;

namespace MappingTools.Services;

/// <summary>
/// Service that handles Info object retrieval and database version.
/// </summary>
public class DatabaseInfoService : IDatabaseInfoService
{
    private readonly IDatabaseProvider _databaseProvider;
    private readonly ILogger<DatabaseInfoService> _logger;

    public DatabaseInfoService(IDatabaseProvider databaseProvider, ILogger<DatabaseInfoService> logger)
    {
        _databaseProvider = databaseProvider;
        _logger = logger;
    }

    /// <summary>
    /// Gets the current database version string from the database.
    /// </summary>
    /// <returns>Database version string</returns>
    public async Task<string> GetDatabaseVersionAsync()
    {
        // Failures are logged here and then rethrown, so callers still see the original exception
        // and must handle it.
        try
        {
            var databaseVersion = await _databaseProvider.GetDatabaseVersionAsync();
            // Only the Version text is passed on; the rest of the provider's version object is
            // dropped.
            return databaseVersion.Version;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to retrieve database version");
            // A bare throw keeps the original stack trace, which throw ex would reset.
            throw;
        }
    }

    /// <summary>
    /// Gets database information from the database.
    /// </summary>
    /// <returns>Info object containing database information</returns>
    public async Task<Info> GetAsync()
    {
        try
        {
            return await _databaseProvider.GetInfoAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to retrieve database info");
            // Rethrown like the version lookup, so an unreadable info record surfaces to the
            // caller instead of returning a default Info.
            throw;
        }
    }
}
