/*
 * Writes sample measurement files for the service tests. CreateZsdf builds a SQLite database from
 * schema.sql in the test output folder and fills it with Dapper, and AddMeasurementSet appends
 * another set to such a file. CreateZmdf serialises a ZMFD object tree with XmlSerializer. The
 * model objects are written with the ids they carry and are kept in the returned objects, so tests
 * can compare them with what the services read. Every timestamp is offset from JobDate, and values
 * follow fixed formulas so tests can predict them.
 */
using System.Xml.Serialization;
using Dapper;
using MappingTools.Domain;
using Microsoft.Data.Sqlite;

namespace MappingTools.Tests;

/// <summary>
/// Builds sample measurement files: .zsdf databases from the shipped schema, .zmdf files through
/// the Domain's own XML classes.
/// </summary>
public static class SampleData
{
    /// <summary>
    /// This is a fixed value, so job ids that the services derive from the date are predictable in
    /// tests.
    /// </summary>
    public static readonly DateTime JobDate = new(2024, 5, 3, 10, 0, 0);

    /// <summary>
    /// A ZRM (or ZRS) database with the given jobs, each with one measurement set of the given
    /// number of measurements; each measurement has geometries 0 and 1 (the app's first two slots).
    /// </summary>
    public static SampleZsdf CreateZsdf(string fileName, string deviceType, int measurementsPerJob, params string[] jobNames)
    {
        var sample = new SampleZsdf(fileName);
        // With Pooling=False, disposing the connection releases the file, so services can open,
        // copy or delete it and the sandbox can delete its folder.
        using var connection = new SqliteConnection($"Data Source={fileName};Pooling=False");
        connection.Open();
        connection.Execute(System.IO.File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
        connection.Execute("INSERT INTO [DataBaseVersionInfo] (Version) VALUES (@Version)", new { Version = "1.2" });
        // InfoID is "SN" plus the device type, for example "SNZRM", which tests read back as the
        // InfoId and the Serial. The friendly name reuses @Name.
        connection.Execute("INSERT INTO [Info] (InfoID, Date, Name, DeviceType, DeviceFriendlyName) VALUES (@InfoID, @Date, @Name, @DeviceType, @Name)",
            new { InfoID = "SN" + deviceType, Date = JobDate, Name = deviceType + " device", DeviceType = deviceType });
        // Geometry ids 0 and 1 are the only geometries that measurements receive here.
        connection.Execute("INSERT INTO [GeometryInfo] (GeometryID, Friendlyname, ValueUnit) VALUES (0, 'RL', 'mcd'), (1, 'Qd', 'mcd')");

        foreach (string jobName in jobNames)
        {
            var job = new Job { JobId = Guid.NewGuid(), Name = jobName, PlannedDateTime = JobDate };
            connection.Execute("INSERT INTO [Job] (JobId, Name, PlannedDateTime) VALUES (@JobId, @Name, @PlannedDateTime)", job);
            // LastMeasurementNumber equals the number of measurements written below.
            var set = new MeasurementSet { JobID = job.JobId, InfoID = "SN" + deviceType, LastMeasurementNumber = measurementsPerJob };
            connection.Execute("INSERT INTO [MeasurementSet] (MeasurementSetID, JobID, InfoID, LastMeasurementNumber) VALUES (@MeasurementSetID, @JobID, @InfoID, @LastMeasurementNumber)", set);
            // The set info stores "Town" and "Main street", which tests read back through the
            // service.
            var info = new MeasurementSetInfo { MeasurementSetID = set.MeasurementSetID, Location = "Town", Street = "Main street" };
            connection.Execute("INSERT INTO [MeasurementSetInfo] (MeasurementSetInfoID, MeasurementSetID, Location, Street) VALUES (@MeasurementSetInfoID, @MeasurementSetID, @Location, @Street)", info);
            sample.Jobs.Add(job);
            sample.Sets.Add(set);

            // Numbers run from 1 to measurementsPerJob. Number 3, for example, is at minute 3,
            // with latitude 48.103, longitude 11.503, air temperature 23 and picture3.jpg.
            for (int number = 1; number <= measurementsPerJob; number++)
            {
                var measurement = new Measurement
                {
                    MeasurementSetID = set.MeasurementSetID,
                    MeasurementNumber = number,
                    DateTime = JobDate.AddMinutes(number),
                    GPSLat = 48.1 + number / 1000d,
                    GPSLong = 11.5 + number / 1000d,
                    GPSIsValid = true,
                    AirTemperature = 20 + number,
                    Picture = $"picture{number}.jpg",
                    Color = "white"
                };
                connection.Execute("INSERT INTO [Measurement] (MeasurementID, MeasurementSetID, MeasurementNumber, DateTime, GPSLat, GPSLong, GPSIsValid, AirTemperature, Picture, Color) VALUES (@MeasurementID, @MeasurementSetID, @MeasurementNumber, @DateTime, @GPSLat, @GPSLong, @GPSIsValid, @AirTemperature, @Picture, @Color)", measurement);
                for (int geometry = 0; geometry <= 1; geometry++)
                {
                    // Value = 100 * (geometry + 1) + number, so number 2 gets 102 in geometry 0
                    // and 202 in geometry 1.
                    connection.Execute("INSERT INTO [Geometry] (GeometryID, MeasurementID, Value, Valid) VALUES (@GeometryID, @MeasurementID, @Value, 1)",
                        new { GeometryID = geometry, measurement.MeasurementID, Value = 100d * (geometry + 1) + number });
                }

                sample.Measurements.Add(measurement);
            }
        }

        return sample;
    }

    /// <summary>
    /// Adds a measurement set to a job of the sample: one measurement per value of geometry 0,
    /// taken the given minutes after JobDate, with AirTemperature minute + 0.5 and the set's
    /// location "Depot" and picture "set{minute}.jpg".
    /// </summary>
    public static MeasurementSet AddMeasurementSet(SampleZsdf sample, Job job, int minute, params double[] values)
    {
        // The connection is never opened explicitly; Dapper opens and closes it around each
        // Execute.
        using var connection = new SqliteConnection($"Data Source={sample.FileName};Pooling=False");
        // The InfoID is taken from the sample's first set, so the sample needs at least one set,
        // and an empty Sets list throws.
        var set = new MeasurementSet { JobID = job.JobId, InfoID = sample.Sets[0].InfoID, LastMeasurementNumber = values.Length };
        connection.Execute("INSERT INTO [MeasurementSet] (MeasurementSetID, JobID, InfoID, LastMeasurementNumber) VALUES (@MeasurementSetID, @JobID, @InfoID, @LastMeasurementNumber)", set);
        var info = new MeasurementSetInfo { MeasurementSetID = set.MeasurementSetID, Location = "Depot", Pictures = $"set{minute}.jpg" };
        connection.Execute("INSERT INTO [MeasurementSetInfo] (MeasurementSetInfoID, MeasurementSetID, Location, Pictures) VALUES (@MeasurementSetInfoID, @MeasurementSetID, @Location, @Pictures)", info);
        for (int i = 0; i < values.Length; i++)
        {
            // With minute 5 and values 7 and 8, measurements 1 and 2 are at minutes 5 and 6, both
            // with AirTemperature 5.5. Only geometry 0 is written.
            var measurement = new Measurement { MeasurementSetID = set.MeasurementSetID, MeasurementNumber = i + 1, DateTime = JobDate.AddMinutes(minute + i), AirTemperature = minute + 0.5 };
            connection.Execute("INSERT INTO [Measurement] (MeasurementID, MeasurementSetID, MeasurementNumber, DateTime, AirTemperature) VALUES (@MeasurementID, @MeasurementSetID, @MeasurementNumber, @DateTime, @AirTemperature)", measurement);
            connection.Execute("INSERT INTO [Geometry] (GeometryID, MeasurementID, Value, Valid) VALUES (0, @MeasurementID, @Value, 1)", new { measurement.MeasurementID, Value = values[i] });
            sample.Measurements.Add(measurement);
        }

        sample.Sets.Add(set);
        return set;
    }

    /// <summary>
    /// A ZDR file with one run of the given RL values at positions 0, 10, 20 ... metres.
    /// </summary>
    public static ZMFD CreateZmdf(string fileName, params double[] rlValues)
    {
        // The header fields are those the tests assert: the name "Run A", the region, the street
        // "B12" and the interval 10.
        var zmdf = new ZMFD
        {
            Version = "2.0",
            MeasurementRun = new ZMDFMeasurementRun
            {
                Device = "ZDR6020",
                Header = new ZMDFHeader
                {
                    SerialNumber = "ZDR-0042",
                    DeviceName = "ZDR 6020",
                    DateValue = JobDate,
                    Name = "Run A",
                    Region = "North",
                    Street = "B12",
                    Interval = 10
                }
            }
        };
        for (int i = 0; i < rlValues.Length; i++)
        {
            // Measurement i lies at i * 10 m, with a timestamp i seconds after JobDate, speed 50
            // and RL ± 5 as min and max. For i = 2 and RL 50 this gives position 20, 45 to 55, and
            // latitudes 48.102 to 48.103.
            zmdf.MeasurementRun.Measurements.Add(new ZMDFMeasurement
            {
                Position = i * 10,
                DateValue = JobDate.AddSeconds(i),
                Speed = 50,
                RLValues = new ZMDFMeasurementRlValues { RL = rlValues[i], RLMin = rlValues[i] - 5, RLMax = rlValues[i] + 5 },
                StartPosition = new ZMDFMeasurementLatLng { Lat = 48.1 + i / 1000d, Lng = 11.5 },
                EndPosition = new ZMDFMeasurementLatLng { Lat = 48.1 + (i + 1) / 1000d, Lng = 11.5 }
            });
        }

        // File.Create overwrites an existing file of that name.
        using var stream = System.IO.File.Create(fileName);
        new XmlSerializer(typeof(ZMFD)).Serialize(stream, zmdf);
        return zmdf;
    }
}

/// <summary>
/// The lists keep insertion order across all jobs, so Measurements[0] is the first job's
/// measurement 1, and sets added later follow the original ones.
/// </summary>
public class SampleZsdf
{
    public SampleZsdf(string fileName)
    {
        FileName = fileName;
    }

    public string FileName { get; }
    public List<Job> Jobs { get; } = new();
    public List<MeasurementSet> Sets { get; } = new();
    public List<Measurement> Measurements { get; } = new();
}
