/*
 * Declares asynchronous retrieval of all jobs, or of one job by its Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MappingTools.Domain;

namespace MappingTools.Core.Interfaces
{
    public interface IJobService
    {
        Task<List<Job>> GetJobsAsync();
        Task<Job> GetJobAsync(Guid jobId);
    }
}
