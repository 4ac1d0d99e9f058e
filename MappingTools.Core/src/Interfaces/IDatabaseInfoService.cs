/*
 * Declares asynchronous access to the database's Info record and to its version as text.
 */
using System.Threading.Tasks;
using MappingTools.Domain;

namespace MappingTools.Core.Interfaces
{
    public interface IDatabaseInfoService
    {
        Task<Info> GetAsync();
        Task<string> GetDatabaseVersionAsync();
    }
}
