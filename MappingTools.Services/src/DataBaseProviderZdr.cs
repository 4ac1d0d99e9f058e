/*
 * Loads one measurement-run XML file into memory, lets callers read and edit its header and
 * measurements, and writes it back. OpenAsync deserializes the file into _database and records
 * _fileName and _isOpen. Every other member works on that in-memory object, and reads and edits
 * throw InvalidOperationException until a file has been opened. Edits set _hasChanges, which
 * SaveAsync clears after writing to the opened path and CloseAsync clears when it drops the state.
 * Files below format version 2.0 get their header Direction swapped between 0 and 1 while opening,
 * and the change is written back through a temporary file.
 */
using MappingTools.Core.Interfaces;
using MappingTools.Domain;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System;
using System.Threading.Tasks;

using ZDRMeasurement = MappingTools.Domain.ZMDFMeasurement;

namespace MappingTools.Services
{
    // ------------------------------
    // Syrizo Datenbank
    // ------------------------------
    public class DataBaseProviderZdr : MappingTools.Core.Interfaces.IDataBaseProviderZdr
    {
        // Logger service
        private readonly ILogger<DataBaseProviderZdr> _logger;

        // Datenbank
        private MappingTools.Domain.ZMFD _database;
        /// <summary>
        /// Path the file was opened from. SaveAsync writes here and IsOpen(string) compares against
        /// it. It is null after a failed open or a close.
        /// </summary>
        private string _fileName;
        private bool _isOpen;
        /// <summary>
        /// Set by the update and delete methods and cleared by SaveAsync and CloseAsync. The
        /// Direction migration in OpenAsync does not set it.
        /// </summary>
        private bool _hasChanges;

        // Zugriff
        public DataBaseProviderZdr(ILogger<DataBaseProviderZdr> logger)
        {
            _logger = logger;
        }

        #region Open, close, save

        // -------------
        // OPEN ASYNC
        // -------------
        public async Task<bool> OpenAsync(string filePath)
        {
            _logger.LogInformation("Opening ZDR file. FilePath: {FilePath}", filePath);
            // Stays false unless deserialization completes. It also gates the Direction migration
            // below.
            bool success = false;

            // Validate file path
            if (string.IsNullOrEmpty(filePath))
            {
                _logger.LogWarning("Failed to open ZDR file. FilePath is null or empty");
                throw new ArgumentException("File path cannot be null or empty", nameof(filePath));
            }

            // Bad paths throw rather than return false, while read and parse failures below are
            // caught and turned into a false result.
            if (!File.Exists(filePath))
            {
                _logger.LogWarning("Failed to open ZDR file. File does not exist: {FilePath}", filePath);
                throw new FileNotFoundException("The specified file does not exist", filePath);
            }

            // Serialization setup
            var serializer = new XmlSerializer(typeof(ZMFD));

            // Open as read-only
            try
            {
                // Read access with FileShare.Read lets other readers keep the file open. The
                // stream is closed at the end of this block, before the migration below replaces
                // the file.
                await using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    _database = (ZMFD)serializer.Deserialize(fs);
                    _fileName = filePath;
                    _isOpen = true;
                    success = true;
                    _logger.LogInformation("ZDR file opened successfully. FilePath: {FilePath}, MeasurementCount: {Count}",
                        filePath, _database?.MeasurementRun?.Measurements?.Count ?? 0);
                }
            }
            catch (Exception exception)
            {
                // A failed open also clears any file that was loaded before, so the provider is
                // left with nothing loaded.
                _database = null;
                _fileName = null;
                _isOpen = false;
                success = false;
                _logger.LogError(exception, "Failed to open or deserialize ZDR file. FilePath: {FilePath}", filePath);
            }

            if (success && _database?.MeasurementRun?.Header != null)
            {
                // Version.TryParse needs at least a major and a minor part. A missing version, or
                // one written as "2", fails here and the Direction value is left as read.
                if (!Version.TryParse(_database.Version, out var fileVersion))
                {
                    _logger.LogWarning(
                        "Skipping Direction migration because ZMDF version is missing or unparseable. Version: {Version}, FilePath: {FilePath}",
                        _database.Version, filePath);
                }
                else if (fileVersion < new Version(2, 0))
                {
                    // Only pre-2.0 files reach this point, for example version "1.5". Their
                    // Direction 0 and 1 are swapped, so a stored 0 becomes 1 and a stored 1
                    // becomes 0. Any other value is kept and logged.
                    int oldDirection = _database.MeasurementRun.Header.Direction;
                    int newDirection;
                    bool migrate;

                    switch (oldDirection)
                    {
                        case 0: newDirection = 1; migrate = true; break;
                        case 1: newDirection = 0; migrate = true; break;
                        default:
                            _logger.LogWarning(
                                "Skipping Direction migration because value is unexpected. Direction: {Direction}, FilePath: {FilePath}",
                                oldDirection, filePath);
                            migrate = false; newDirection = oldDirection;
                            break;
                    }

                    if (migrate)
                    {
                        _logger.LogInformation(
                            "Migrating Direction field in ZDR file. OldDirection: {OldDirection}, NewDirection: {NewDirection}, FilePath: {FilePath}",
                            oldDirection, newDirection, filePath);

                        _database.MeasurementRun.Header.Direction = newDirection;
                        // Stamping 2.0 means the swap is applied once. Reopening the written file
                        // parses 2.0, which is not below 2.0, so the value is not flipped back.
                        _database.Version = "2.0";

                        // The GUID in "N" form is 32 hex digits without dashes. It gives a fresh
                        // name beside the original, so CreateNew does not collide with a leftover
                        // from an earlier run.
                        string tempPath = filePath + "." + Guid.NewGuid().ToString("N") + ".migration.tmp";
                        try
                        {
                            // Mirror SaveAsync: omit xsi/xsd namespaces.
                            var namespaces = new XmlSerializerNamespaces();
                            namespaces.Add("", "");
                            // The whole document goes to the temp file first, so the original is
                            // replaced only after a complete write succeeds.
                            await using (var fs = new FileStream(tempPath, FileMode.CreateNew))
                            {
                                serializer.Serialize(fs, _database, namespaces);
                            }

                            // 'true' overwrites the destination if it exists.
                            File.Move(tempPath, filePath, true);
                            _logger.LogInformation("ZDR file Direction migration persisted. FilePath: {FilePath}", filePath);
                        }
                        catch (Exception exception)
                        {
                            // On failure the in-memory data stays migrated and OpenAsync still
                            // returns true. The file on disk keeps the old Direction and version,
                            // so the next open migrates it again.
                            _logger.LogWarning(exception,
                                "Could not persist Direction migration to disk. In-memory direction is corrected but disk file remains unflipped. FilePath: {FilePath}",
                                filePath);
                            // Best-effort cleanup of the temp file; the original remains intact.
                            try { if (File.Exists(tempPath)) File.Delete(tempPath); }
                            catch (Exception deleteException)
                            {
                                _logger.LogWarning(deleteException, "Could not delete temporary migration file. TempPath: {TempPath}", tempPath);
                            }
                        }
                    }
                }
            }

            // True only when deserialization succeeded. The outcome of the migration write does
            // not change it.
            return success;
        }

        // -------------
        // CLOSE ASYNC
        // -------------
        public async Task<bool> CloseAsync()
        {
            // Both checks must hold. When nothing is loaded, the call only logs and returns false.
            // Unsaved edits are discarded without being written.
            if (_database != null && _isOpen)
            {
                _logger.LogInformation("Closing ZDR file. FileName: {FileName}, HasUnsavedChanges: {HasChanges}",
                    _fileName, _hasChanges);

                _isOpen = false;
                _hasChanges = false;
                _fileName = null;
                _database = null;
                return true;
            }

            _logger.LogDebug("Close called but no ZDR file was open");
            return false;
        }

        // -------------
        // IS OPEN
        // -------------
        public bool IsOpen()
        {
            return _isOpen;
        }

        public bool IsOpen(string filePath)
        {
            // Uses plain string equality, so the same file given with different case or as a
            // relative path does not count as open.
            return _isOpen && _fileName == filePath;
        }

        // -------------
        // SAVE ASYNC
        // -------------
        public async Task<bool> SaveAsync()
        {
            // Unlike OpenAsync, save failures throw. Failed preconditions raise ArgumentException,
            // and I/O or serialization errors are logged and rethrown, so the method only ever
            // returns true.
            if (_database == null)
            {
                _logger.LogWarning("Cannot save ZDR file. Database is null");
                throw new ArgumentException("Database cannot be null", nameof(_database));
            }

            if (string.IsNullOrEmpty(_fileName))
            {
                _logger.LogWarning("Cannot save ZDR file. FileName is null or empty");
                throw new ArgumentException("File path cannot be null or empty", nameof(_fileName));
            }

            _logger.LogInformation("Saving ZDR file. FileName: {FileName}", _fileName);

            try
            {
                // Create namespaces without xmlns:xsi/xmlns:xsd
                var namespaces = new XmlSerializerNamespaces();
                // Mapping an empty prefix to an empty namespace keeps XmlSerializer from adding
                // the xmlns:xsi and xmlns:xsd declarations to the root element.
                namespaces.Add("", "");  // Empty prefix, empty namespace

                var serializer = new XmlSerializer(typeof(ZMFD));

                // FileMode.Create truncates the existing file at _fileName and writes directly
                // into it.
                await using (var fs = new FileStream(_fileName, FileMode.Create))
                {
                    serializer.Serialize(fs, _database, namespaces);
                    _hasChanges = false;
                    _logger.LogInformation("ZDR file saved successfully. FileName: {FileName}", _fileName);
                    return true;
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Failed to save ZDR file. FileName: {FileName}", _fileName);
                throw;
            }
        }

        // -------------
        // SAVE AS ASYNC
        // -------------
        public async Task<bool> SaveAsAsync(string filePath)
        {
            if (_database == null)
            {
                _logger.LogWarning("Cannot save ZDR file. Database is null");
                throw new ArgumentException("Database cannot be null", nameof(_database));
            }

            if (string.IsNullOrEmpty(filePath))
            {
                _logger.LogWarning("Cannot save ZDR file. FilePath is null or empty");
                throw new ArgumentException("File path cannot be null or empty", nameof(filePath));
            }

            _logger.LogInformation("Saving ZDR file to new location. OriginalPath: {OriginalPath}, NewPath: {NewPath}",
                _fileName, filePath);

            try
            {
                var serializer = new XmlSerializer(typeof(ZMFD));

                // Writes to the new path with the serializer's default namespaces. _fileName and
                // _hasChanges are left as they were, so later SaveAsync and IsOpen calls still
                // refer to the path that was opened.
                await using (var fs = new FileStream(filePath, FileMode.Create))
                {
                    serializer.Serialize(fs, _database);
                    _logger.LogInformation("ZDR file saved successfully to new location. NewPath: {NewPath}", filePath);
                    return true;
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Failed to save ZDR file to new location. NewPath: {NewPath}", filePath);
                throw;
            }
        }
        #endregion

        #region header, measurement, info, update, delete
        // -------------
        // HEADER
        // -------------
        public ZMDFHeader GetHeader()
        {
            if (_database == null)
            {
                throw new InvalidOperationException("Database is not loaded.");
            }

            // Returns the live header object, so changes made to it alter the loaded data without
            // setting _hasChanges.
            return _database.MeasurementRun.Header;
        }

        // -------------
        // MEASUREMENTS
        // -------------
        public List<ZDRMeasurement> GetMeasurements()
        {
            if (_database == null)
            {
                throw new InvalidOperationException("Database is not loaded.");
            }

            // ToList gives a new list that holds the same measurement objects. Adding or removing
            // items in it leaves the loaded data unchanged, but editing an item changes the loaded
            // data directly and does not set _hasChanges.
            return _database.MeasurementRun.Measurements.ToList();
        }

        public ZDRMeasurement GetMeasurement(int position)
        {
            if (_database == null)
            {
                throw new InvalidOperationException("Database is not loaded.");
            }

            // Position is cast to int before comparing, which truncates toward zero, so any stored
            // position from 12.0 up to just below 13.0 matches 12. The first match is returned, or
            // null when none matches.
            return _database.MeasurementRun.Measurements.FirstOrDefault(c => (int)c.Position == position);
        }

        // -------------
        // UPDATE
        // -------------
        public bool UpdateMeasurement(ZDRMeasurement measurement)
        {
            if (_database == null)
            {
                _logger.LogWarning("Cannot update measurement. Database is not loaded");
                throw new InvalidOperationException("Database is not loaded.");
            }

            if (measurement == null)
            {
                _logger.LogWarning("Cannot update measurement. Measurement is null");
                throw new ArgumentNullException(nameof(measurement));
            }

            // Both sides are truncated to int before matching, so a measurement at 12.7 updates
            // the first entry whose position truncates to 12.
            var existing = _database.MeasurementRun.Measurements.Find(m => (int)m.Position == (int)measurement.Position);
            if (existing != null)
            {
                // Fields are copied onto the existing object rather than replacing it, so
                // references held elsewhere see the new values. Position itself is not copied.
                existing.Date = measurement.Date;
                existing.RLValues = measurement.RLValues;
                existing.Temperature = measurement.Temperature;
                existing.Humidity = measurement.Humidity;
                existing.Speed = measurement.Speed;
                existing.Markers = measurement.Markers;
                existing.References = measurement.References;
                existing.StartPosition = measurement.StartPosition;
                existing.EndPosition = measurement.EndPosition;
                existing.Files = measurement.Files;
                _hasChanges = true;
                _logger.LogDebug("Measurement updated. Position: {Position}", measurement.Position);
                return true;
            }
            _logger.LogDebug("Measurement not found for update. Position: {Position}", measurement.Position);
            return false;
        }

        public bool UpdateHeader(ZMDFHeader header)
        {
            if (_database == null)
            {
                _logger.LogWarning("Cannot update header. Database is not loaded");
                throw new InvalidOperationException("Database is not loaded.");
            }

            if (header == null)
            {
                _logger.LogWarning("Cannot update header. Header is null");
                throw new ArgumentNullException(nameof(header));
            }

            // Only the fields assigned below are copied, and others on the existing header, such
            // as DeviceName, keep their loaded values. When the run has no header, the method
            // returns false without changing anything.
            var existing = _database.MeasurementRun.Header;
            if (existing != null)
            {
                existing.SerialNumber = header.SerialNumber;
                existing.DateValue = header.DateValue;
                existing.Name = header.Name;
                existing.Region = header.Region;
                existing.Street = header.Street;
                existing.Direction = header.Direction;
                existing.Interval = header.Interval;
                existing.PositionOffset = header.PositionOffset;
                existing.Line = header.Line;
                existing.Side = header.Side;
                existing.Comment = header.Comment;
                existing.Driver = header.Driver;
                existing.Order = header.Order;
                existing.MarkingPreSettings = header.MarkingPreSettings;
                existing.TechnicalInfo = header.TechnicalInfo;
                _hasChanges = true;
                _logger.LogDebug("ZDR header updated. Name: {Name}, SerialNumber: {SerialNumber}",
                    header.Name, header.SerialNumber);
                return true;
            }
            _logger.LogWarning("Failed to update header. Existing header is null");
            return false;
        }

        // -------------
        // DELETE
        // -------------
        public int DeleteMeasurement(double position)
        {
            if (_database == null)
            {
                _logger.LogWarning("Cannot delete measurement. Database is not loaded");
                throw new InvalidOperationException("Database is not loaded.");
            }

            // The double is truncated to int before comparing, so deleting 3.9 removes the first
            // measurement whose position truncates to 3. Only that one entry is removed even if
            // several match, and the return value is that count, 1 or 0.
            var existing = _database.MeasurementRun.Measurements.Find(m => (int)m.Position == (int)position);

            if (existing != null)
            {
                _database.MeasurementRun.Measurements.Remove(existing);
                _hasChanges = true;
                _logger.LogInformation("Measurement deleted. Position: {Position}, RemainingCount: {Count}",
                    position, _database.MeasurementRun.Measurements.Count);
                return 1;
            }
            _logger.LogDebug("Measurement not found for deletion. Position: {Position}", position);
            return 0;
        }
        #endregion

        // -------------
        // INFO
        // -------------
        public Info GetInfo()
        {
            if (_database == null)
            {
                throw new InvalidOperationException("Database is not loaded.");
            }

            // Builds a summary from the loaded header. DeviceType and Manufacturer are fixed
            // strings and are not read from the file.
            return new Info
            {
                InfoID = _database.MeasurementRun.Header.SerialNumber,
                Date = _database.MeasurementRun.Header.DateValue,
                Name = _database.MeasurementRun.Header.Name,
                DeviceFriendlyName = _database.MeasurementRun.Header.DeviceName,
                DeviceVersion = _database.MeasurementRun.Header.TechnicalInfo.DeviceVersion,

                DeviceType = "ZDR",
                Manufacturer = "Syrizo",
                Customer = _database.MeasurementRun.Header.Order.ClientName
            };

        }
    }
}
