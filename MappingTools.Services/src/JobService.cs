/*
 * Serves job reads by handing each call to the injected database provider, logging any failure
 * with its exception and rethrowing it.
 */
using MappingTools.Core.Interfaces;
using MappingTools.Domain;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MappingTools.Services
{
    public class JobService : IJobService
    {
        private readonly IDatabaseProvider _databaseProvider;
        private readonly ILogger<JobService> _logger;
        
        public JobService(IDatabaseProvider databaseProvider, ILogger<JobService> logger)
        {
            _databaseProvider = databaseProvider;
            _logger = logger;
        }

        public async Task<List<Job>> GetJobsAsync()
        {
            try
            {
                // Awaiting inside the try means faults from the provider's returned task are
                // caught and logged here.
                return await _databaseProvider.GetJobsAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve jobs from database");
                // A bare throw keeps the original exception and stack trace, so callers still must
                // handle the failure.
                throw;
            }
        }

        public async Task<Job> GetJobAsync(Guid jobId)
        {
            try
            {
                return await _databaseProvider.GetJobAsync(jobId);
            }
            catch (Exception ex)
            {
                // The job ID is logged as a structured property.
                _logger.LogError(ex, "Failed to retrieve job with ID: {JobId}", jobId);
                throw;
            }
        }
    }
}
