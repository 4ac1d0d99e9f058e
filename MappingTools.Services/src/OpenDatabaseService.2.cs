/*
 * Tracks which .zsdf and .zmdf database files are open, storing the list as JSON in a MappingTools
 * folder under the application data path and keeping it in memory after the first successful read.
 * GetAsync loads that list and drops entries whose files are gone. OpenAsync reads database info
 * and jobs through the two providers and the job service, then adds or refreshes an entry. It then
 * copies the file, and optionally its pictures folder, through CopyDatabaseToTempAsync and
 * rewrites the JSON. The change-flag setters act only on the in-memory objects, while the remove
 * methods also rewrite the file. Every public method starts from GetAsync, so all of them work on
 * the same cached list instance once it exists.
 */
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;
using System.Text;
using System.Text.Json;
using MappingTools.Core.Helper;
using Microsoft.Extensions.Logging;
using Info = MappingTools.Domain.Info;

namespace MappingTools.Services;

public class OpenDatabaseService : IOpenDatabaseService
{
    private readonly IDatabaseProvider _databaseProvider;
    private readonly IDataBaseProviderZdr _dataBaseProviderZdr;
    private readonly IDatabaseInfoService _databaseInfoService;
    private readonly IJobService _jobService;
    private readonly ILogger<OpenDatabaseService> _logger;
    /// <summary>
    /// The list instance that GetAsync hands out and that the other methods change in place. Null
    /// means the next GetAsync call reads databases.json again. OpenAsync stores even an empty list
    /// here, which stops later reads of the file.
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
        
        // Clean up any orphaned temp build folder from previous runs
        var mappingToolsTempPath = Path.Combine(Path.GetTempPath(), "MappingTools");
        // The whole temp MappingTools tree is deleted recursively at construction. A failure is
        // only logged, so building the service still succeeds.
        if (Directory.Exists(mappingToolsTempPath))
        {
            try
            {
                Directory.Delete(mappingToolsTempPath, true);
                logger.LogInformation("Cleaned up temporary database directory on startup: {TempPath}", mappingToolsTempPath);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to delete temporary directory on startup: {TempPath}", mappingToolsTempPath);
            }
        }
    }
    
    /// <summary>
    /// Returns the cached list when there is one, so the checked-flag reset, parent linking and
    /// pruning below run only on the first successful load. Callers get the same instance, and
    /// anything they change in it is seen by every later call. When the file is missing or blank, a
    /// new empty list is returned and the cache stays null.
    /// </summary>
    public async Task<List<OpenDatabase>> GetAsync()
    {
        // Return cached results if available (for performance during multiple checks)
        if (_cachedOpenDatabases != null)
        {
            return _cachedOpenDatabases;
        }
        
        // The same folder and file name are rebuilt in OpenAsync and in both remove methods. All
        // four must agree so that reads and writes reach one file.
        var databaseFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools");
        Directory.CreateDirectory(databaseFolderPath);
        var filePath = Path.Combine(databaseFolderPath, "databases.json");
        
        // Recreates the temp MappingTools folder that the constructor removed.
        Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MappingTools"));

        // if file does not exist return empty list
        if (File.Exists(filePath))
        {
            var json = await File.ReadAllTextAsync(filePath);
            if (!string.IsNullOrWhiteSpace(json))
            {
                var result = JsonSerializer.Deserialize<List<OpenDatabase>>(json)!;
                
                // Set IsChecked to false and populate navigation properties
                foreach (var openDatabase in result)
                {
                    openDatabase.IsChecked = false;
                    
                    // Set database reference and populate parent relationships for jobs
                    foreach (var job in openDatabase.OpenJobs)
                    {
                        job.IsChecked = false;
                        job.SetParent(openDatabase);
                    }
                }
                
                // check if databases in list do not exist and remove them
                var nonExistingDatabases = new List<OpenDatabase>();
                // Missing files are collected first and removed in a second loop, because removing
                // from result while a foreach is walking it would throw.
                foreach (var f in result)
                {
                    if (!File.Exists(f.FullFilename))
                    {
                        nonExistingDatabases.Add(f);
                    }
                }
                
                if (nonExistingDatabases.Any())
                {
                    foreach (var nonExisting in nonExistingDatabases)
                    {
                        result.Remove(nonExisting);
                    }
                    
                    // The pruned list is written back only when something was removed, so the file
                    // then matches what gets cached. For example, three entries with one source
                    // file deleted leave two entries both on disk and in memory.
                    json = JsonSerializer.Serialize(result);
                    await File.WriteAllTextAsync(filePath, json, Encoding.UTF8);
                }

                _cachedOpenDatabases = result;
                return result;
            }
        }
        // Nothing valid was loaded, so the cache stays null and the next call checks the file
        // again.
        _cachedOpenDatabases = null;
        return [];
    }

    /// <summary>
    /// Chooses a branch by the lower-cased file extension, and any other extension leaves the list
    /// unchanged. In both branches an entry counts as already open only when InfoId and the
    /// case-insensitive full path both match, so the same file reporting a different InfoId becomes
    /// a second entry. Exceptions inside a branch are logged and swallowed, which skips the JSON
    /// write but still returns the current list. The copyFiles argument only affects reopened
    /// entries; new entries always copy pictures.
    /// </summary>
    public async Task<List<OpenDatabase>> OpenAsync(string filename, bool copyFiles = true)
    {
        var databaseFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools");
        Directory.CreateDirectory(databaseFolderPath);
        var filePath = Path.Combine(databaseFolderPath, "databases.json");

        var currentList = await GetAsync();

        if (filename.ToLowerInvariant().EndsWith(".zsdf"))
        {
            _logger.LogInformation("Opening ZSDF database. FileName: {FileName}", filename);
            
            // This call sits before the try, so an exception while opening reaches the caller
            // instead of being logged below.
            _databaseProvider.OpenDatabase(filename);
            try
            {
                var info = await _databaseProvider.GetInfoAsync();

                // Check if info if already in list
                var existingInfo = currentList.FirstOrDefault(c => c.InfoId == info.InfoID && c.FullFilename.ToLowerInvariant() == filename.ToLowerInvariant());
                if (existingInfo != null)
                {
                    _logger.LogDebug("Database already in list, refreshing jobs. InfoId: {InfoId}", info.InfoID);
                    
                    // Info already in list, update existing informaiton and copy file
                    var jobs = await _jobService.GetJobsAsync();
                    // Jobs reported now are merged by JobId. Unknown ones are appended, known ones
                    // keep their stored name and flags, and jobs no longer reported stay in the
                    // list.
                    foreach (var job in jobs)
                    {
                        var existingJob = existingInfo.OpenJobs.FirstOrDefault(c => c.JobId == job.JobId);
                        if (existingJob == null)
                        {
                            existingJob = new OpenJob()
                            {
                                JobId = job.JobId,
                                InfoId = info.InfoID,
                                Name = job.Name,
                                IsChecked = false,
                                IsSelected =  false
                            };
                            existingInfo.OpenJobs.Add(existingJob);
                        }
                        
                        // Set parent reference after job is added to collection
                        existingJob.SetParent(existingInfo);
                    }
                    
                    // CopyDatabaseToTempAsync skips all copying when this cached entry already has
                    // HasBeenCopied set.
                    await CopyDatabaseToTempAsync(existingInfo.TempId, copyFiles);
                    _logger.LogInformation("ZSDF database reopened successfully. FileName: {FileName}, JobCount: {JobCount}", filename, jobs.Count);
                }
                else
                {
                    _logger.LogDebug("New database, adding to list. InfoId: {InfoId}", info.InfoID);
                    
                    // Open new database
                    var newInfo = new OpenDatabase()
                    {
                        InfoId = info.InfoID,
                        Path = Path.GetDirectoryName(filename),
                        Filename = Path.GetFileName(filename),
                        DeviceType = info.DeviceType,
                        IsChecked = false,
                        IsExpanded = false
                    };
                    var jobs = await _jobService.GetJobsAsync();
                    foreach (var job in jobs)
                    {
                        var newJob = new OpenJob()
                        {
                            JobId = job.JobId,
                            InfoId = info.InfoID,
                            Name = job.Name,
                            IsChecked = false,
                            IsSelected = false
                        };
                        
                        // Set parent reference to newInfo before adding to collection
                        newJob.SetParent(newInfo);
                        
                        newInfo.OpenJobs.Add(newJob);
                    }
                    
                    // newInfo is added to the cached list first so the lookup by TempId finds it.
                    currentList.Add(newInfo);
                    _cachedOpenDatabases = currentList;
                    await CopyDatabaseToTempAsync(newInfo.TempId, true);
                    
                    _logger.LogInformation("ZSDF database opened successfully. FileName: {FileName}, JobCount: {JobCount}", filename, jobs.Count);
                }
                
                // The list is written only after the copy succeeded. A copy failure is rethrown by
                // CopyDatabaseToTempAsync and lands in the catch below. The file is then left as
                // it was, even though the in-memory list may already hold the new entry.
                var json = JsonSerializer.Serialize(currentList);
                await File.WriteAllTextAsync(filePath, json, Encoding.UTF8);
                
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to open ZSDF database. FileName: {FileName}", filename);
            }
        }
        else if (filename.ToLowerInvariant().EndsWith(".zmdf"))
        {
            _logger.LogInformation("Opening ZMDF database (ZDR). FileName: {FileName}", filename);
            
            try
            {
                // A false result from the ZDR provider is logged as a warning and changes nothing.
                if (await _dataBaseProviderZdr.OpenAsync(filename))
                {
                    var info = _dataBaseProviderZdr.GetInfo();

                    // The ZDR provider is closed right after the info is read; only the returned
                    // info object is used from here on.
                    await _dataBaseProviderZdr.CloseAsync();

                    // Check if info if already in list
                    var existingInfo = currentList.FirstOrDefault(c => c.InfoId == info.InfoID && c.FullFilename.ToLowerInvariant() == filename.ToLowerInvariant());
                    if (existingInfo != null)
                    {
                        _logger.LogDebug("ZMDF database already in list, refreshing jobs. InfoId: {InfoId}", info.InfoID);
                        
                        // Info already in list, update existing informaiton and copy file
                        var jobId = Guid.NewGuid();
                        // Calculate job ID based on date and file type
                        if (info.Date.HasValue)
                        {
                            // Job ids come from the info date, shifted by one minute per layer
                            // suffix so that layer files sharing a date get different ids.
                            // Site.zmdf and Site_L1.zmdf use Date, Site_L2.zmdf uses Date plus 1
                            // minute and Site_L3.zmdf uses Date plus 2 minutes, each passed to
                            // ToGuid. When Date is null this block is skipped and a reopened entry
                            // gains no job.
                            jobId = info.Date.Value.ToGuid();
                            if (filename.ToLowerInvariant().EndsWith("_l2.zmdf"))
                            {
                                jobId = info.Date.Value.AddMinutes(1).ToGuid();
                            }

                            if (filename.ToLowerInvariant().EndsWith("_l3.zmdf"))
                            {
                                jobId = info.Date.Value.AddMinutes(2).ToGuid();
                            }

                            var existingJob = existingInfo.OpenJobs.FirstOrDefault(c => c.JobId == jobId);
                            if (existingJob == null)
                            {
                                existingJob = new OpenJob()
                                {
                                    JobId = jobId,
                                    InfoId = info.InfoID,
                                    Name = info.Name,
                                    IsChecked = false,
                                    IsSelected =  false
                                };
                                // The name suffix uses the same lower-cased ending test. For
                                // example, area_l3.ZMDF gives info.Name + "_L3", and a file
                                // without a layer suffix keeps info.Name unchanged.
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
                            
                        await CopyDatabaseToTempAsync(existingInfo.TempId, copyFiles);
                        _logger.LogInformation("ZMDF database reopened successfully. FileName: {FileName}, InfoId: {InfoId}", filename, info.InfoID);
                    }
                    else
                    {
                        _logger.LogDebug("New ZMDF database, adding to list. InfoId: {InfoId}", info.InfoID);
                        
                        // Open new database
                        var newInfo = new OpenDatabase()
                        {
                            InfoId = info.InfoID,
                            Path = Path.GetDirectoryName(filename),
                            Filename = Path.GetFileName(filename),
                            DeviceType = info.DeviceType,
                            IsChecked = false,
                            IsExpanded = false
                        };
                        
                        // A new entry needs info.Date. If Date is null, .Value throws
                        // InvalidOperationException, which the catch below logs, and nothing has
                        // been added to the list or written yet.
                        var jobId = info.Date!.Value.ToGuid();
                        if (filename.ToLowerInvariant().EndsWith("_l2.zmdf"))
                        {
                            jobId = info.Date.Value.AddMinutes(1).ToGuid();
                        }
                        if (filename.ToLowerInvariant().EndsWith("_l3.zmdf"))
                        {
                            jobId = info.Date.Value.AddMinutes(2).ToGuid();
                        }

                        var newJob = new OpenJob()
                        {
                            JobId = jobId,
                            InfoId = info.InfoID,
                            Name = info.Name,
                            IsChecked = false,
                            IsSelected = false
                        };
                        
                        if (filename.ToLowerInvariant().EndsWith("_l1.zmdf"))
                        {
                            newJob.Name = info.Name + "_L1";
                        }
                        if (filename.ToLowerInvariant().EndsWith("_l2.zmdf"))
                        {
                            newJob.Name = info.Name + "_L2";
                        }
                        if (filename.ToLowerInvariant().EndsWith("_l3.zmdf"))
                        {
                            newJob.Name = info.Name + "_L3";
                        }
                        
                        // Set parent reference to newInfo before adding to collection
                        newJob.SetParent(newInfo);
                        
                        newInfo.OpenJobs.Add(newJob);
                        
                        currentList.Add(newInfo);
                        _cachedOpenDatabases = currentList;
                        await CopyDatabaseToTempAsync(newInfo.TempId, true);
                        
                        _logger.LogInformation("ZMDF database opened successfully. FileName: {FileName}, InfoId: {InfoId}", filename, info.InfoID);
                    }
                    
                    var json = JsonSerializer.Serialize(currentList);
                    await File.WriteAllTextAsync(filePath, json, Encoding.UTF8);
                }
                else
                {
                    _logger.LogWarning("Failed to open ZMDF database. Success flag was false. FileName: {FileName}", filename);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to open ZMDF database. FileName: {FileName}", filename);
            }
        }
        
        // This runs after every outcome, including failed opens and other extensions, so every
        // cached job points to the database object that holds it before the list is returned.
        foreach (var database in currentList)
        {
            foreach (var job in database.OpenJobs)
            {
                job.SetParent(database);
            }
        }
        
        // Even a freshly created empty list is cached here, so after this call GetAsync no longer
        // reads databases.json again.
        _cachedOpenDatabases = currentList;
        return currentList;
    }

    /// <summary>
    /// Finds the entry by TempId in the list GetAsync returns, so the entry must already be in the
    /// cache; an unknown TempId only logs a warning. The database file copy does not overwrite, so
    /// an existing target throws. That failure, and any other outside the per-image loop, is logged
    /// and rethrown with HasBeenCopied left false. With copyFiles set to false the database file is
    /// still copied and marked as copied; only the pictures are skipped.
    /// </summary>
    public async Task CopyDatabaseToTempAsync(Guid tempId, bool copyFiles = true)
    {
        var currentList = await GetAsync();

        var database = currentList.FirstOrDefault(c => c.TempId == tempId);

        if (database != null)
        {
            // check if file has not yet been copied
            if (!database.HasBeenCopied)
            {
                _logger.LogInformation("Copying database to temp folder. TempId: {TempId}, FileName: {FileName}", tempId, database.Filename);
                
                try
                {
                    Directory.CreateDirectory(database.TempPath);
                    File.Copy(database.FullFilename, database.FullTempFilename);
                    
                    // A .zsdf keeps its pictures in an upper-cased folder named after the path
                    // with the extension removed and _PICS appended. For example,
                    // C:\Data\Site.zsdf becomes C:\DATA\SITE_PICS. Replace removes every .zsdf
                    // occurrence in the lower-cased path, not only the ending.
                    var picturesPath = database.FullFilename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    var tempPicturesPath = database.FullTempFilename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    // A .zmdf uses the path with its layer suffix and extension removed and no
                    // _PICS. C:\Data\Site_L2.zmdf passes the _l1 step as C:\DATA\SITE_L2.ZMDF, and
                    // the _l2 step then yields C:\DATA\SITE. A .zmdf with no layer suffix keeps
                    // its upper-cased full file name as the folder path.
                    if (database.FullFilename.ToLowerInvariant().EndsWith(".zmdf"))
                    {
                        picturesPath = database.FullFilename.ToLowerInvariant().Replace("_l1.zmdf", "").ToUpperInvariant();
                        tempPicturesPath = database.FullTempFilename.ToLowerInvariant().Replace("_l1.zmdf", "").ToUpperInvariant();

                        picturesPath = picturesPath.ToLowerInvariant().Replace("_l2.zmdf", "").ToUpperInvariant();
                        tempPicturesPath = tempPicturesPath.ToLowerInvariant().Replace("_l2.zmdf", "").ToUpperInvariant();
                        
                        picturesPath = picturesPath.ToLowerInvariant().Replace("_l3.zmdf", "").ToUpperInvariant();
                        tempPicturesPath = tempPicturesPath.ToLowerInvariant().Replace("_l3.zmdf", "").ToUpperInvariant();
                    }
                    
                    if (copyFiles)
                    {
                        // Only the top-level files of the pictures folder are copied; subfolders
                        // are not walked.
                        if (Directory.Exists(picturesPath))
                        {
                            Directory.CreateDirectory(tempPicturesPath);
                            var files = Directory.GetFiles(picturesPath);
                            int copiedCount = 0;
                            int failedCount = 0;
                            foreach (var file in files)
                            {
                                try
                                {
                                    // Directory.GetFiles returns paths that begin with
                                    // picturesPath exactly as passed, so Replace swaps that prefix
                                    // for the temp folder, and existing targets are overwritten. A
                                    // failing image is counted and logged without stopping the
                                    // rest or failing the database copy.
                                    File.Copy(file, file.Replace(picturesPath, tempPicturesPath), true);
                                    copiedCount++;
                                }
                                catch (Exception ex)
                                {
                                    failedCount++;
                                    _logger.LogWarning(ex, "Failed to copy image file. SourcePath: {SourcePath}", file);
                                }
                            }
                            
                            _logger.LogInformation("Images copied to temp folder. Copied: {CopiedCount}, Failed: {FailedCount}", copiedCount, failedCount);
                        }
                        else
                        {
                            _logger.LogDebug("Pictures folder does not exist, skipping image copy. Path: {PicturesPath}", picturesPath);
                        }
                    }

                    // This flag is set only after the database file copy has succeeded. Later
                    // calls for the same TempId then skip all copying, pictures included.
                    database.HasBeenCopied = true;
                    _logger.LogInformation("Database copied to temp folder successfully. TempId: {TempId}", tempId);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to copy database to temp folder. TempId: {TempId}, FileName: {FileName}", tempId, database.Filename);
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
    /// Returns true when any loaded database reports HasChanges. With no databases file the list is
    /// empty and the result is false.
    /// </summary>
    public async Task<bool> HasChangesAsync()
    {
        var openDatabases = await GetAsync();
        if (openDatabases != null)
        {
            return openDatabases.Any(openDatabase => openDatabase.HasChanges);
        }

        return false;
    }
    
    /// <summary>
    /// Sets the flag on the in-memory job only; nothing is written to databases.json. An unknown
    /// tempId or jobId is ignored without a log entry.
    /// </summary>
    public async Task SetJobHasChangesAsync(Guid tempId, Guid jobId, bool hasChanges)
    {
        var databases = await GetAsync();
        var openDatabase = databases.FirstOrDefault(x => x.TempId == tempId);
        if (openDatabase != null)
        {
            var openJob = openDatabase.OpenJobs.FirstOrDefault(x => x.JobId == jobId);
            if (openJob != null)
            {
                openJob.HasChanges = hasChanges;
                // Update cache to keep in-memory objects in sync
                _cachedOpenDatabases = databases;
            }
        }
    }
    
    /// <summary>
    /// Applies the flag to every job of one database, in memory only. An unknown tempId is ignored,
    /// and a database with no jobs is left as it is.
    /// </summary>
    public async Task SetOpenDatabaseHasChangesAsync(Guid tempId, bool hasChanges)
    {
        var databases = await GetAsync();
        var openDatabase = databases.FirstOrDefault(x => x.TempId == tempId);
        if (openDatabase != null)
        {
            foreach (var openJob in openDatabase.OpenJobs)
            {
                openJob.HasChanges = hasChanges;
            }
            // Update cache to keep in-memory objects in sync
            _cachedOpenDatabases = databases;
        }
    }
    
    /// <summary>
    /// Removes one job and, when it was the last one, its database entry too, then rewrites
    /// databases.json from the cached list. Returns false without writing when either id is not
    /// found. For example, a database with jobs A and B keeps its entry after A is removed, and
    /// removing B as well drops the entry.
    /// </summary>
    public async Task<bool> RemoveJobAsync(Guid tempId, Guid jobId)
    {
        _logger.LogInformation("Removing job from open databases. TempId: {TempId}, JobId: {JobId}", tempId, jobId);
        
        var databaseFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools");
        Directory.CreateDirectory(databaseFolderPath);
        var filePath = Path.Combine(databaseFolderPath, "databases.json");

        var currentList = await GetAsync();
        var database = currentList.FirstOrDefault(x => x.TempId == tempId);
        if (database != null)
        {
            var job = database.OpenJobs.FirstOrDefault(x => x.JobId == jobId);
            if (job != null)
            {
                database.OpenJobs.Remove(job);
                
                // If no jobs left, remove the whole database
                if (database.OpenJobs.Count == 0)
                {
                    currentList.Remove(database);
                    _logger.LogInformation("Last job removed, database also removed. TempId: {TempId}", tempId);
                }
                
                _cachedOpenDatabases = currentList;
                var json2 = JsonSerializer.Serialize(currentList);
                await File.WriteAllTextAsync(filePath, json2, Encoding.UTF8);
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
    /// Drops the entry and all its jobs from the cache and the JSON file; this method does not
    /// touch the temp copy or the source file. The JobCount in the log is read from the removed
    /// object, which still holds its jobs.
    /// </summary>
    public async Task<bool> RemoveDatabaseAsync(Guid tempId)
    {
        _logger.LogInformation("Removing database from open databases. TempId: {TempId}", tempId);
        
        var databaseFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools");
        Directory.CreateDirectory(databaseFolderPath);
        var filePath = Path.Combine(databaseFolderPath, "databases.json");

        var currentList = await GetAsync();
        var database = currentList.FirstOrDefault(x => x.TempId == tempId);
        if (database != null)
        {
            currentList.Remove(database);
            _cachedOpenDatabases = currentList;
            var json2 = JsonSerializer.Serialize(currentList);
            await File.WriteAllTextAsync(filePath, json2, Encoding.UTF8);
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
