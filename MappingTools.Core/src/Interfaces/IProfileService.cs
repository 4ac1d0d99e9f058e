/*
 * Manages colour profiles: creating, loading and saving them as a list, and mapping a measured
 * value to a colour string. Zrm and Zrs lookups take a geo value, with one overload that passes an
 * explicit profile Guid. Zdr lookup takes only the value.
 */
using MappingTools.Core.Models;

namespace MappingTools.Core.Interfaces
{
    public interface IProfileService
    {
        Profile Create(string name);
        Profile GetDefault();

        Task<List<Profile>> GetAsync();
        Task<Profile> GetAsync(Guid profileId);
        Task<bool> SaveAsync(List<Profile> profiles);

        string GetColorForValueZrm(int geoValue, double value);
        string GetColorForValueZrm(int geoValue, double value, Guid profileId);
        string GetColorForValueZrs(int geoValue, double value);
        string GetColorForValueZrs(int geoValue, double value, Guid profileId);
        string GetColorForValueZdr(double value);
    }
}
