/*
 * Declares the contract for a Zdr file store. Open, close, save and save-as are asynchronous and
 * report success as a bool. Header and measurement access is synchronous, and measurements are
 * addressed by position.
 */
using MappingTools.Domain;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MappingTools.Core.Interfaces;

public interface IDataBaseProviderZdr
{
    Task<bool> OpenAsync(string filePath);
    Task<bool> CloseAsync();
    bool IsOpen();
    bool IsOpen(string filePath);
    Task<bool> SaveAsync();
    Task<bool> SaveAsAsync(string filePath);
    ZMDFHeader GetHeader();
    List<ZMDFMeasurement> GetMeasurements();
    ZMDFMeasurement GetMeasurement(int position);
    bool UpdateMeasurement(ZMDFMeasurement measurement);
    bool UpdateHeader(ZMDFHeader header);
    int DeleteMeasurement(double position);

    Info GetInfo();
}
