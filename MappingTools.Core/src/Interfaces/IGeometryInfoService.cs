/*
 * Declares asynchronous lookup of GeometryInfo records, either all of them or one by int id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MappingTools.Domain;

namespace MappingTools.Core.Interfaces
{
    public interface IGeometryInfoService
    {
        Task<List<GeometryInfo>> GetAllAsync();
        Task<GeometryInfo> GetAsync(int id);
    }
}
