/*
 * Keeps the list of opened database files, saves it as JSON in the user's roaming application data
 * folder, and copies each opened file and its picture folder into a MappingTools temp folder.
 * GetAsync loads and caches the list once. Every other method starts from that cached list and
 * changes it in place. OpenAsync and the two remove methods then write the whole list back to
 * databases.json. OpenAsync chooses a reader by file extension (.zsdf through the main provider,
 * .zmdf through the ZDR provider), merges the database and its jobs into the list, then calls
 * CopyDatabaseToTempAsync, while change flags are kept only in memory.
 */
using MappingTools.Core.Models;
using System.Text;
using System.Text.Json;
using MappingTools.Core.Helper;
using MappingTools.Core.Interfaces;
using MappingTools.Domain;
using Microsoft.Extensions.Logging;

namespace MappingTools.Services;

public class OpenDatabaseService : IOpenDatabaseService
{
    private readonly IDatabaseProvider _databaseProvider;
    private readonly IDataBaseProviderZdr _dataBaseProviderZdr;
    private readonly IDatabaseInfoService _databaseInfoService;
    private readonly IJobService _jobService;
    private readonly ILogger<OpenDatabaseService> _logger;
    /// <summary>
    /// Shared in-memory list that stays null until GetAsync has loaded a non-empty databases.json.
    /// Every method works on this same instance, so a change made through one method is seen by the
    /// others before anything is saved.
    /// </summary>
    private List<OpenDatabase>? _cachedOpenDatabases;

    public OpenDatabaseService(
        IDatabaseProvider databaseProvider,
        IDataBaseProviderZdr dataBaseProviderZdr,
        IDatabaseInfoService databaseInfoService,
        IJobService jobService,
        ILogger<OpenDatabaseService> logger)
    {
        _databaseProvider = databaseProvider;
        _dataBaseProviderZdr = dataBaseProviderZdr;
        _databaseInfoService = databaseInfoService;
        _jobService = jobService;
        _logger = logger;

        // Clean up the temporary database directory on application startup
        string tempPath = Path.Combine(Path.GetTempPath(), "MappingTools");
        // Runs each time the service is constructed, so temp copies from earlier runs are dropped.
        // If a locked file makes the recursive Delete throw, the error is only logged and the
        // folder may remain partly filled.
        if (Directory.Exists(tempPath))
        {
            try
            {
                Directory.Delete(tempPath, true);
                _logger.LogInformation("Cleaned up temporary database directory on startup: {TempPath}", tempPath);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to delete temporary directory on startup: {TempPath}", tempPath);
            }
        }
    }
    
    /// <summary>
    /// Loads the list at most once per instance. A cached list is returned as the same object, so
    /// callers that add or remove entries change the cache directly.
    /// </summary>
    public async Task<List<OpenDatabase>> GetAsync()
    {
        // Return cached version if available
        if (_cachedOpenDatabases != null)
        {
            return _cachedOpenDatabases;
        }
        
        // Build Roaming application data folder path
        string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools");
        // CreateDirectory has no effect when the folder already exists, so this can run on every
        // load.
        Directory.CreateDirectory(appDataFolder);
        string filePath = Path.Combine(appDataFolder, "databases.json");
        
        // Ensure temp directory exists
        Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MappingTools"));
        
        if (File.Exists(filePath))
        {
            string content = await File.ReadAllTextAsync(filePath);
            // An empty or whitespace-only file falls through to the end and yields an empty list.
            if (!string.IsNullOrWhiteSpace(content))
            {
                List<OpenDatabase>? list = JsonSerializer.Deserialize<List<OpenDatabase>>(content);

                // Reset visual state and wire up parent relationships
                foreach (OpenDatabase openDatabase in list)
                {
                    // Reset visual state
                    openDatabase.IsChecked = false;
                    // Parent links are set again after deserialization so each job can reach its
                    // database object.
                    foreach (OpenJob openJob in openDatabase.OpenJobs)
                    {
                        openJob.IsChecked = false;
                        openJob.SetParent(openDatabase);
                    }
                }

                // Remove databases that no longer exist on disk
                List<OpenDatabase> notExisting = new();
                foreach (OpenDatabase openDatabase in list)
                {
                    // Entries whose source file has been moved or deleted since the last run are
                    // dropped before any caller sees them.
                    if (!File.Exists(openDatabase.FullFilename))
                    {
                        notExisting.Add(openDatabase);
                    }
                }
                
                // The JSON file is rewritten only when something was dropped, so an unchanged list
                // leaves the file untouched.
                if (notExisting.Any())
                {
                    foreach (OpenDatabase openDatabase in notExisting)
                    {
                        list.Remove(openDatabase);
                    }
                    content = JsonSerializer.Serialize(list);
                    await File.WriteAllTextAsync(filePath, content, Encoding.UTF8);
                }

                _cachedOpenDatabases = list;
                return list;
            }
        }
        
        // Nothing is cached here, so the next call reads the file again; OpenAsync later assigns
        // the list it builds to the cache.
        _cachedOpenDatabases = null;
        return new List<OpenDatabase>();
    }

    /// <summary>
    /// Adds a database file to the list, or refreshes its jobs when an entry with the same InfoId
    /// and the same path (compared case-insensitively) is already listed, then saves the list and
    /// makes the temp copy. A file with neither extension is not opened and the current list is
    /// returned. copyFiles is passed on only for reopened entries; new entries always copy
    /// pictures.
    /// </summary>
    public async Task<List<OpenDatabase>> OpenAsync(string filename, bool copyFiles = true)
    {
        // Build Roaming application data folder path for the database config file
        string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools");
        Directory.CreateDirectory(appDataFolder);
        string filePath = Path.Combine(appDataFolder, "databases.json");

        // Taken before opening, so a new entry is appended to the list GetAsync returned, which is
        // the cache whenever one exists.
        List<OpenDatabase> currentList = await GetAsync();

        if (filename.ToLowerInvariant().EndsWith(".zsdf"))
        {
            _logger.LogInformation("Opening ZSDF database. FileName: {FileName}", filename);
            // This call sits outside the try, so an exception from it reaches the caller instead
            // of being logged below.
            _databaseProvider.OpenDatabase(filename);

            try
            {
                Info info = await _databaseProvider.GetInfoAsync();
                // A match needs both the same InfoID and the same full path, so the same database
                // opened from another path becomes a separate entry.
                OpenDatabase? existingInfo = currentList.FirstOrDefault(c => c.InfoId == info.InfoID
                                                                             && c.FullFilename.ToLowerInvariant() == filename.ToLowerInvariant());
                if (existingInfo != null)
                {
                    _logger.LogDebug("Database already in list, refreshing jobs. InfoId: {InfoId}", info.InfoID);
                    List<Job> jobs = await _jobService.GetJobsAsync();
                    // Jobs already in the entry are kept, and jobs reported by the job service but
                    // missing from the entry are added. Jobs that are no longer reported are not
                    // removed.
                    foreach (Job job in jobs)
                    {
                        OpenJob? existingJob = existingInfo.OpenJobs.FirstOrDefault(c => c.JobId == job.JobId);
                        if (existingJob == null)
                        {
                            existingJob = new OpenJob
                            {
                                JobId = job.JobId,
                                InfoId = info.InfoID,
                                Name = job.Name,
                                IsChecked = false,
                                IsSelected = false
                            };
                            existingInfo.OpenJobs.Add(existingJob);
                        }
                        existingJob.SetParent(existingInfo);
                    }
                    // For a reopened entry the copy is skipped when HasBeenCopied is already set;
                    // see CopyDatabaseToTempAsync.
                    await CopyDatabaseToTempAsync(existingInfo.TempId, copyFiles);
                    _logger.LogInformation("ZSDF database reopened successfully. FileName: {FileName}, JobCount: {JobCount}", filename, jobs.Count);
                }
                else
                {
                    _logger.LogDebug("New database, adding to list. InfoId: {InfoId}", info.InfoID);
                    // Add to current list
                    OpenDatabase newInfo = new()
                    {
                        InfoId = info.InfoID,
                        Path = Path.GetDirectoryName(filename)!,
                        Filename = Path.GetFileName(filename),
                        DeviceType = info.DeviceType,
                        IsChecked = false,
                        IsExpanded = false
                    };

                    List<Job> jobs = await _jobService.GetJobsAsync();

                    foreach (Job job in jobs)
                    {
                        OpenJob openJob = new()
                        {
                            JobId = job.JobId,
                            InfoId = info.InfoID,
                            Name = job.Name,
                            IsChecked = false,
                            IsSelected = false
                        };
                        openJob.SetParent(newInfo);
                        newInfo.OpenJobs.Add(openJob);
                    }
                    currentList.Add(newInfo);
                    // The cache is set before copying because CopyDatabaseToTempAsync finds the
                    // entry by TempId through GetAsync. On a first run with no databases.json,
                    // GetAsync would otherwise read the file again and not find the new entry.
                    _cachedOpenDatabases = currentList;
                    await CopyDatabaseToTempAsync(newInfo.TempId);
                    _logger.LogInformation("ZSDF database opened successfully. FileName: {FileName}, JobCount: {JobCount}", filename, jobs.Count);
                }

                // Save list to file
                string content = JsonSerializer.Serialize(currentList);
                await File.WriteAllTextAsync(filePath, content, Encoding.UTF8);
            }
            catch (Exception e)
            {
                // Errors from reading info, loading jobs, copying or saving are logged and not
                // rethrown, and the list is still returned. An entry added before the failure
                // stays in memory but may not be in the JSON file.
                _logger.LogError(e, "Failed to open ZSDF database. FileName: {FileName}", filename);
            }
        }
        else if (filename.ToLowerInvariant().EndsWith(".zmdf"))
        {
            _logger.LogInformation("Opening ZMDF database (ZDR). FileName: {FileName}", filename);
            try
            {
                // The ZDR provider is open only long enough to read Info and is closed before the
                // list and temp copy are updated.
                bool success = await _dataBaseProviderZdr.OpenAsync(filename);
                if (success)
                {
                    Info info = _dataBaseProviderZdr.GetInfo();
                    await _dataBaseProviderZdr.CloseAsync();

                    OpenDatabase? existingInfo = currentList.FirstOrDefault(c => c.InfoId == info.InfoID
                                                                                 && c.FullFilename.ToLowerInvariant() == filename.ToLowerInvariant());
                    if (existingInfo != null)
                    {
                        _logger.LogDebug("ZMDF database already in list, refreshing jobs. InfoId: {InfoId}", info.InfoID);
                        // Update the jobs
                        // There is only one job in the ZMDF file
                        Guid jobId = Guid.NewGuid();
                        // A ZMDF file holds a single job whose id is derived from info.Date, so
                        // reopening the same file finds the same job. A job is looked up or added
                        // only when Date has a value.
                        if (info.Date.HasValue)
                        {
                            jobId = info.Date.Value.ToGuid();
                            // Layer files that share a Date get distinct ids by shifting the time:
                            // with Date T, a _l1 or unsuffixed file uses T, _l2 uses T plus one
                            // minute and _l3 uses T plus two minutes. The check runs on the
                            // lowercased name, so _L2.ZMDF also matches.
                            if (filename.ToLowerInvariant().EndsWith("_l2.zmdf"))
                            {
                                jobId = info.Date.Value.AddMinutes(1).ToGuid();
                            }

                            if (filename.ToLowerInvariant().EndsWith("_l3.zmdf"))
                            {
                                jobId = info.Date.Value.AddMinutes(2).ToGuid();
                            }

                            OpenJob? existingJob = existingInfo.OpenJobs.FirstOrDefault(c => c.JobId == jobId);
                            if (existingJob == null)
                            {
                                existingJob = new OpenJob
                                {
                                    JobId = jobId,
                                    InfoId = info.InfoID,
                                    Name = info.Name,
                                    IsChecked = false,
                                    IsSelected = false
                                };

                                // The layer suffix is appended to the Info name, so an Info name
                                // of X read from a file ending _L3.zmdf gives the job name X_L3.
                                if (filename.ToLowerInvariant().EndsWith("_l1.zmdf"))
                                {
                                    existingJob.Name = info.Name + "_L1";
                                }
                                if (filename.ToLowerInvariant().EndsWith("_l2.zmdf"))
                                {
                                    existingJob.Name = info.Name + "_L2";
                                }
                                if (filename.ToLowerInvariant().EndsWith("_l3.zmdf"))
                                {
                                    existingJob.Name = info.Name + "_L3";
                                }

                                existingInfo.OpenJobs.Add(existingJob);
                            }
                            existingJob.SetParent(existingInfo);
                        }
                        // Reached even when no job was looked up because Date had no value.
                        await CopyDatabaseToTempAsync(existingInfo.TempId, copyFiles);
                        _logger.LogInformation("ZMDF database reopened successfully. FileName: {FileName}, InfoId: {InfoId}", filename, info.InfoID);
                    }
                    else
                    {
                        _logger.LogDebug("New ZMDF database, adding to list. InfoId: {InfoId}", info.InfoID);
                        // Add to current list
                        OpenDatabase newInfo = new()
                        {
                            InfoId = info.InfoID,
                            Path = Path.GetDirectoryName(filename)!,
                            Filename = Path.GetFileName(filename),
                            DeviceType = info.DeviceType,
                            IsChecked = false,
                            IsExpanded = false
                        };

                        // There is only one job in the ZMDF file
                        Guid jobId = info.Date!.Value.ToGuid();
                        // Uses the same minute offsets as the reopen path, so a new entry and a
                        // later reopen of the same layer file produce the same job id.
                        if (filename.ToLowerInvariant().EndsWith("_l2.zmdf"))
                        {
                            jobId = info.Date.Value.AddMinutes(1).ToGuid();
                        }

                        if (filename.ToLowerInvariant().EndsWith("_l3.zmdf"))
                        {
                            jobId = info.Date.Value.AddMinutes(2).ToGuid();
                        }

                        OpenJob openJob = new()
                        {
                            JobId = jobId,
                            InfoId = info.InfoID,
                            Name = info.Name,
                            IsChecked = false,
                            IsSelected = false
                        };
                        // Name suffixes mirror the reopen path, so both paths produce the same job
                        // name for a given layer file.
                        if (filename.ToLowerInvariant().EndsWith("_l1.zmdf"))
                        {
                            openJob.Name = info.Name + "_L1";
                        }
                        if (filename.ToLowerInvariant().EndsWith("_l2.zmdf"))
                        {
                            openJob.Name = info.Name + "_L2";
                        }
                        if (filename.ToLowerInvariant().EndsWith("_l3.zmdf"))
                        {
                            openJob.Name = info.Name + "_L3";
                        }
                        openJob.SetParent(newInfo);
                        newInfo.OpenJobs.Add(openJob);
                        currentList.Add(newInfo);
                        // Cached before copying for the same reason as in the ZSDF branch.
                        _cachedOpenDatabases = currentList;
                        await CopyDatabaseToTempAsync(newInfo.TempId);
                        _logger.LogInformation("ZMDF database opened successfully. FileName: {FileName}, InfoId: {InfoId}", filename, info.InfoID);
                    }

                    // Save list to file
                    string content = JsonSerializer.Serialize(currentList);
                    // Saved only when the provider reported success; a false flag leaves the file
                    // and the list unchanged.
                    await File.WriteAllTextAsync(filePath, content, Encoding.UTF8);
                }
                else
                {
                    _logger.LogWarning("Failed to open ZMDF database. Success flag was false. FileName: {FileName}", filename);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to open ZMDF database. FileName: {FileName}", filename);
            }
        }

        // Wire up parent references for all open databases and jobs
        foreach (OpenDatabase openDatabase in currentList)
        {
            // Runs for every extension, including unrecognized files and failed opens, so every
            // entry ends with its parent links set.
            foreach (OpenJob job in openDatabase.OpenJobs)
            {
                job.SetParent(openDatabase);
            }
        }

        // This also caches an empty list when nothing was loaded or added, so later calls stop
        // reading databases.json again.
        _cachedOpenDatabases = currentList;
        return currentList;
    }

    /// <summary>
    /// Copies a listed database into its TempPath once per entry, using HasBeenCopied as the guard.
    /// An unknown tempId is only logged. Any failure outside the per-picture loop is logged and
    /// rethrown, and HasBeenCopied then stays false, so a later call tries the copy again.
    /// </summary>
    public async Task CopyDatabaseToTempAsync(Guid tempId, bool copyFiles = true)
    {
        OpenDatabase? openDatabase = (await GetAsync()).FirstOrDefault(c => c.TempId == tempId);
        
        if (openDatabase != null)
        {
            // Only copy the database if it has not been copied before
            if (!openDatabase.HasBeenCopied)
            {
                _logger.LogInformation("Copying database to temp folder. TempId: {TempId}, FileName: {FileName}", tempId, openDatabase.Filename);
                
                try
                {
                    Directory.CreateDirectory(openDatabase.TempPath);

                    // Copy the database
                    File.Copy(openDatabase.FullFilename, openDatabase.FullTempFilename);

                    // Copy the pictures
                    string picturesPath = openDatabase.FullFilename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    string tempPicturesPath = openDatabase.FullTempFilename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    // Special case for ZMDF files
                    if (openDatabase.FullFilename.ToLowerInvariant().EndsWith(".zmdf"))
                    {
                        // ZMDF files replace that result: the layer suffix and extension are
                        // stripped and no _PICS is added. For example, C:\Data\run_L2.zmdf gives
                        // C:\DATA\RUN, one folder shared by all layers of that run. Lowercasing
                        // before each Replace lets mixed-case suffixes match.
                        picturesPath = openDatabase.FullFilename.ToLowerInvariant().Replace("_l1.zmdf", "").ToUpperInvariant();
                        tempPicturesPath = openDatabase.FullTempFilename.ToLowerInvariant().Replace("_l1.zmdf", "").ToUpperInvariant();

                        picturesPath = picturesPath.ToLowerInvariant().Replace("_l2.zmdf", "").ToUpperInvariant();
                        tempPicturesPath = tempPicturesPath.ToLowerInvariant().Replace("_l2.zmdf", "").ToUpperInvariant();

                        picturesPath = picturesPath.ToLowerInvariant().Replace("_l3.zmdf", "").ToUpperInvariant();
                        tempPicturesPath = tempPicturesPath.ToLowerInvariant().Replace("_l3.zmdf", "").ToUpperInvariant();
                    }
                    // With copyFiles false only the database file is copied, yet HasBeenCopied is
                    // still set below, so a later call with copyFiles true does not copy the
                    // pictures.
                    if (copyFiles)
                    {
                        if (Directory.Exists(picturesPath))
                        {
                            Directory.CreateDirectory(tempPicturesPath);

                            int copiedFiles = 0;
                            int failedFiles = 0;
                            foreach (string file in Directory.GetFiles(picturesPath))
                            {
                                try
                                {
                                    // GetFiles returns paths that start with picturesPath as
                                    // passed, so Replace swaps that prefix for the temp folder.
                                    // Only files directly in the folder are copied, not
                                    // subfolders, and existing targets are overwritten. A file
                                    // that fails is counted and logged without stopping the loop
                                    // or the method.
                                    File.Copy(file, file.Replace(picturesPath, tempPicturesPath), true);
                                    copiedFiles++;
                                }
                                catch (Exception e)
                                {
                                    failedFiles++;
                                    _logger.LogWarning(e, "Failed to copy image file. SourcePath: {SourcePath}", file);
                                }
                            }
                            _logger.LogInformation("Images copied to temp folder. Copied: {CopiedCount}, Failed: {FailedCount}", copiedFiles, failedFiles);
                        }
                        else
                        {
                            _logger.LogDebug("Pictures folder does not exist, skipping image copy. Path: {PicturesPath}", picturesPath);
                        }
                    }
                    // Set only after the database file and the picture loop finish. The flag lives
                    // on the cached object, so reopening the same entry does not reset it.
                    openDatabase.HasBeenCopied = true;
                    _logger.LogInformation("Database copied to temp folder successfully. TempId: {TempId}", tempId);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Failed to copy database to temp folder. TempId: {TempId}, FileName: {FileName}", tempId, openDatabase.Filename);
                    throw;
                }
            }
            else
            {
                _logger.LogDebug("Database already copied to temp, skipping. TempId: {TempId}", tempId);
            }
        }
        else
        {
            _logger.LogWarning("Database not found for temp copy. TempId: {TempId}", tempId);
        }
    }

    /// <summary>
    /// Returns true when any listed database reports HasChanges; with no databases it returns
    /// false.
    /// </summary>
    public async Task<bool> HasChangesAsync()
    {
        List<OpenDatabase> list = await GetAsync();

        return list != null && list.Any(openDatabase => openDatabase.HasChanges);
    }

    /// <summary>
    /// Finds one job by the database TempId and the JobId and sets its flag. The change is held
    /// only in the cached list and is not written to databases.json, and unknown ids are ignored
    /// without a log entry.
    /// </summary>
    public async Task SetJobHasChangesAsync(Guid tempId, Guid jobId, bool hasChanges)
    {
        List<OpenDatabase> list = await GetAsync();

        OpenDatabase? database = list.FirstOrDefault(x => x.TempId == tempId);
        if (database is not null)
        {
            OpenJob? job = database.OpenJobs.FirstOrDefault(x => x.JobId == jobId);
            if (job is not null)
            {
                job.HasChanges = hasChanges;
                _cachedOpenDatabases = list;
            }
        }
    }

    /// <summary>
    /// Applies the same flag to every job of one database; an unknown tempId is ignored.
    /// </summary>
    public async Task SetOpenDatabaseHasChangesAsync(Guid tempId, bool hasChanges)
    {
        List<OpenDatabase> list = await GetAsync();

        OpenDatabase? database = list.FirstOrDefault(x => x.TempId == tempId);
        if (database is not null)
        {
            foreach (OpenJob job in database.OpenJobs)
            {
                job.HasChanges = hasChanges;
            }
            _cachedOpenDatabases = list;
        }
    }

    /// <summary>
    /// Removes one job and then rewrites databases.json, and if that job was the last one the whole
    /// database entry goes too. Returns true only when the job was found, and the temp copy on disk
    /// is left in place.
    /// </summary>
    public async Task<bool> RemoveJobAsync(Guid tempId, Guid jobId)
    {
        _logger.LogInformation("Removing job from open databases. TempId: {TempId}, JobId: {JobId}", tempId, jobId);
        
        string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools");
        Directory.CreateDirectory(appDataFolder);
        string filePath = Path.Combine(appDataFolder, "databases.json");

        List<OpenDatabase> list = await GetAsync();

        OpenDatabase? database = list.FirstOrDefault(x => x.TempId == tempId);
        if (database is not null)
        {
            OpenJob? jobToRemove = database.OpenJobs.FirstOrDefault(x => x.JobId == jobId);
            if (jobToRemove is not null)
            {
                database.OpenJobs.Remove(jobToRemove);
                
                if (database.OpenJobs.Count == 0)
                {
                    // A database entry with no jobs is not kept, so removing its only job drops
                    // the entry from the list.
                    list.Remove(database);
                    _logger.LogInformation("Last job removed, database also removed. TempId: {TempId}", tempId);
                }

                _cachedOpenDatabases = list;
                string content = JsonSerializer.Serialize(list);
                await File.WriteAllTextAsync(filePath, content, Encoding.UTF8);
                _logger.LogInformation("Job removed successfully. TempId: {TempId}, JobId: {JobId}", tempId, jobId);
                return true;
            }
            else
            {
                _logger.LogWarning("Job not found for removal. TempId: {TempId}, JobId: {JobId}", tempId, jobId);
            }
        }
        else
        {
            _logger.LogWarning("Database not found for job removal. TempId: {TempId}", tempId);
        }
        return false;
    }

    /// <summary>
    /// Drops the entry and all its jobs from the list and the JSON file, and returns false when the
    /// tempId is not listed. Files in the temp folder are not deleted here.
    /// </summary>
    public async Task<bool> RemoveDatabaseAsync(Guid tempId)
    {
        _logger.LogInformation("Removing database from open databases. TempId: {TempId}", tempId);
        
        string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools");
        Directory.CreateDirectory(appDataFolder);
        string filePath = Path.Combine(appDataFolder, "databases.json");

        List<OpenDatabase> list = await GetAsync();

        OpenDatabase? database = list.FirstOrDefault(x => x.TempId == tempId);
        if (database is not null)
        {
            list.Remove(database);
            _cachedOpenDatabases = list;
            string content = JsonSerializer.Serialize(list);
            await File.WriteAllTextAsync(filePath, content, Encoding.UTF8);
            _logger.LogInformation("Database removed successfully. TempId: {TempId}, JobCount: {JobCount}", tempId, database.OpenJobs.Count);
            return true;
        }
        else
        {
            _logger.LogWarning("Database not found for removal. TempId: {TempId}", tempId);
        }
        return false;
    }
}
