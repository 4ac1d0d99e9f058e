using Microsoft.Extensions.Logging;
using MappingTools.Core.Interfaces;

namespace MappingTools.Services;

/// <summary>
/// Service that handles geometry info retrieval from the database.
/// </summary>
public class GeometryInfoService : IGeometryInfoService
{
    private readonly IDatabaseProvider _databaseProvider;
    private readonly ILogger<GeometryInfoService> _logger;

    public GeometryInfoService(IDatabaseProvider databaseProvider, ILogger<GeometryInfoService> logger)
    {
        _databaseProvider = databaseProvider;
        _logger = logger;
    }

    /// <summary>
    /// Gets all geometry infos from the database.
    /// </summary>
    /// <returns>List of geometry infos</returns>
    public async Task<List<Domain.GeometryInfo>> GetAllAsync()
    {
        // Starts as an empty list so that a failed query still returns an empty list rather than
        // null.
        var result = new List<Domain.GeometryInfo>();
        try
        {
            result = await _databaseProvider.GetGeometryInfosAllAsync();
        }
        catch (Exception ex)
        {
            // The error is swallowed after logging, so callers cannot tell a failed query from a
            // table with no rows.
            _logger.LogError(ex, "Failed to retrieve all geometry infos from database");
        }
        return result;
    }

    /// <summary>
    /// Gets a geometry info by id from the database.
    /// </summary>
    /// <param name="id">The id of the geometry info</param>
    /// <returns>Geometry info object</returns>
    public async Task<Domain.GeometryInfo?> GetAsync(int id)
    {
        try
        {
            return await _databaseProvider.GetGeometryInfoAsync(id);
        }
        catch (Exception ex)
        {
            // The id is logged as a structured property so failed lookups can be traced per
            // record.
            _logger.LogError(ex, "Failed to retrieve geometry info. GeometryInfoId: {GeometryInfoId}", id);
        }
        // Null covers both a failed query and whatever the provider returns for an unknown id, so
        // callers cannot tell them apart.
        return null;
    }
}
