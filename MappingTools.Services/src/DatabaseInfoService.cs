/*
 * Passes database version and info requests through to the injected IDatabaseProvider. Any failure
 * is logged and then rethrown, so callers still see the original exception. The version request
 * returns only the Version string from the provider's result.
 */
using MappingTools.Core.Interfaces;
using MappingTools.Domain;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace MappingTools.Services
{
    public class DatabaseInfoService : IDatabaseInfoService
    {
        private readonly IDatabaseProvider _databaseProvider;
        private readonly ILogger<DatabaseInfoService> _logger;

        public DatabaseInfoService(IDatabaseProvider databaseProvider, ILogger<DatabaseInfoService> logger)
        {
            _databaseProvider = databaseProvider;
            _logger = logger;
        }

        public async Task<string> GetDatabaseVersionAsync()
        {
            try
            {
                var version = await _databaseProvider.GetDatabaseVersionAsync();
                // Only the Version property of the provider result is returned, and the rest of
                // that object is dropped.
                return version.Version;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve database version");
                throw;
            }
        }

        public async Task<Info> GetAsync()
        {
            try
            {
                return await _databaseProvider.GetInfoAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve database info");
                throw;
            }
        }
    }
}
