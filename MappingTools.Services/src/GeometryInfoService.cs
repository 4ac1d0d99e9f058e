/*
 * Reads geometry info records through the injected IDatabaseProvider. Provider failures become
 * logged fallback results instead of exceptions: an empty list for the full listing and null for a
 * single lookup.
 */
using MappingTools.Core.Interfaces;
using MappingTools.Domain;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MappingTools.Services
{
    public class GeometryInfoService : IGeometryInfoService
    {
        private readonly IDatabaseProvider _databaseProvider;
        private readonly ILogger<GeometryInfoService> _logger;

        public GeometryInfoService(IDatabaseProvider databaseProvider, ILogger<GeometryInfoService> logger)
        {
            _databaseProvider = databaseProvider;
            _logger = logger;
        }

        public async Task<List<GeometryInfo>> GetAllAsync()
        {
            // Pre-set to an empty list so that a failed provider call still returns a non-null
            // result.
            List<GeometryInfo> geometryInfos = new List<GeometryInfo>();
            try
            {
                geometryInfos = await _databaseProvider.GetGeometryInfosAllAsync();
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Failed to retrieve all geometry infos from database");
            }

            return geometryInfos;
        }

        public async Task<GeometryInfo?> GetAsync(int id)
        {
            try
            {
                return await _databaseProvider.GetGeometryInfoAsync(id);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Failed to retrieve geometry info. GeometryInfoId: {GeometryInfoId}", id);
            }

            // The exception above is logged and swallowed, so null here can mean a failed call as
            // well as whatever the provider returns for a missing id.
            return null;
        }
    }
}
