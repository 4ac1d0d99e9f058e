/*
 * Builds export files from stored measurements. For the ZRM and ZRS job types it asks the data
 * view, through WeakReferenceMessenger requests, which job, jobs or rows to export. It reads each
 * job's measurements through IMeasurementService and turns every job into an in-memory
 * ExportSheet. It writes those sheets either as an xlsx workbook with ClosedXML or as a single
 * tab-separated text file. Field selections are stored as JSON in the user's application data
 * folder, and the defaults are derived by reflection from the column classes. Reading a job
 * switches the shared open database, so ExportAsync reopens the data view's job when it finishes,
 * while the ZDR export reads the header and positions from IDataBaseProviderZdr instead.
 */
using ClosedXML.Excel;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using Microsoft.Extensions.Logging;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MappingTools.Services
{
    /// <summary>
    /// Writes the measurements of ZRM and ZRS jobs by field settings as xlsx or tab-separated text,
    /// and the open ZDR file as the ZDR software's text export. The jobs and measurements to
    /// export are requested from the data view by message. Field keys are the measurement
    /// property names that the data grid columns show.
    /// </summary>
    public class ExcelExportService : IExcelExportService
    {
        /// <summary>
        /// Target height in pixels of every inserted picture. WriteAsync scales each picture to
        /// this height and sets its row to 80 * 0.75 = 60 points, so the picture fits the row.
        /// </summary>
        private const int PictureHeight = 80;

        private readonly ILogger<ExcelExportService> _logger;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// The ZRM/ZRS database connection shared with the data view. Its OpenDatabase switches
        /// which file it reads, so every read here goes to whichever job file was opened last.
        /// </summary>
        private readonly IDatabaseProvider _databaseProvider;
        /// <summary>
        /// The ZDR file provider, which keeps its own open file separate from the ZRM/ZRS one.
        /// </summary>
        private readonly IDataBaseProviderZdr _dataBaseProviderZdr;
        private readonly IMeasurementService _measurementService;
        private readonly IProfileService _profileService;
        /// <summary>
        /// Folder that holds excelExportZrm.json and excelExportZrs.json. SaveSettingsAsync creates
        /// it when needed, and GetSettingsAsync falls back to defaults when a file is not there.
        /// </summary>
        private readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools");

        public ExcelExportService(ILogger<ExcelExportService> logger, ISettingsService settingsService, IDatabaseProvider databaseProvider, IDataBaseProviderZdr dataBaseProviderZdr, IMeasurementService measurementService, IProfileService profileService)
        {
            _logger = logger;
            _settingsService = settingsService;
            _databaseProvider = databaseProvider;
            _dataBaseProviderZdr = dataBaseProviderZdr;
            _measurementService = measurementService;
            _profileService = profileService;
        }

        /// <summary>
        /// Returns the saved ZRM selection or, when the file is missing, empty or unreadable, the
        /// defaults built from the "Zrm_" bool properties of ColumnsZrm.
        /// </summary>
        public Task<ExcelExportSettings> GetSettingsZrmAsync()
        {
            return GetSettingsAsync("excelExportZrm.json", typeof(ColumnsZrm), "Zrm_");
        }

        /// <summary>
        /// Builds the defaults without reading the saved file.
        /// </summary>
        public Task<ExcelExportSettings> GetSettingsZrmDefaultAsync()
        {
            return Task.FromResult(GetDefaultSettings(typeof(ColumnsZrm), "Zrm_"));
        }

        public Task<bool> SaveSettingsZrmAsync(ExcelExportSettings settings)
        {
            return SaveSettingsAsync("excelExportZrm.json", settings);
        }

        /// <summary>
        /// The "ZRM" device type filters the marked jobs in JobsAll mode and picks the ZRM colour
        /// lookup for geometry values.
        /// </summary>
        public Task<Tuple<bool, string>> ExportZrmAsync(ExcelExportMode exportMode, ExcelExportSettings exportSettings, bool generateXlsx, bool insertPictures, bool useColors, string fileName)
        {
            return ExportAsync("ZRM", exportMode, exportSettings, generateXlsx, insertPictures, useColors, fileName);
        }

        public Task<ExcelExportSettings> GetSettingsZrsAsync()
        {
            // Same as the ZRM path, with excelExportZrs.json and the "Zrs_" properties of
            // ColumnsZrs.
            return GetSettingsAsync("excelExportZrs.json", typeof(ColumnsZrs), "Zrs_");
        }

        public Task<ExcelExportSettings> GetSettingsZrsDefaultAsync()
        {
            return Task.FromResult(GetDefaultSettings(typeof(ColumnsZrs), "Zrs_"));
        }

        public Task<bool> SaveSettingsZrsAsync(ExcelExportSettings settings)
        {
            return SaveSettingsAsync("excelExportZrs.json", settings);
        }

        /// <summary>
        /// The "ZRS" device type selects ZRS jobs and the ZRS colour lookup.
        /// </summary>
        public Task<Tuple<bool, string>> ExportZrsAsync(ExcelExportMode exportMode, ExcelExportSettings exportSettings, bool generateXlsx, bool insertPictures, bool useColors, string fileName)
        {
            return ExportAsync("ZRS", exportMode, exportSettings, generateXlsx, insertPictures, useColors, fileName);
        }

        /// <summary>
        /// Writes the header and all measurements of the open ZDR file as the tab-separated text
        /// export of the ZDR software that ImportZdrService reads; if none is open, the selected
        /// ZDR job's temp copy is opened for the export and closed again.
        /// </summary>
        public async Task<Tuple<bool, string>> ExportZdrAsync(string fileName)
        {
            // Records whether this call opened the ZDR file, so the finally block closes only a
            // file it opened itself and leaves a file the user had open.
            var openedHere = false;
            try
            {
                // A file that is already open is exported as it stands, without asking which job
                // is selected.
                if (!_dataBaseProviderZdr.IsOpen())
                {
                    // The response is set only if a recipient answers. With no recipient,
                    // HasReceivedResponse is false, job stays null, and the method returns the
                    // failure below.
                    var request = WeakReferenceMessenger.Default.Send(new ExportExcelGetSelectedJobMessage());
                    var job = request.HasReceivedResponse ? request.Response : null;
                    if (job == null || job.DeviceType != "ZDR")
                    {
                        return Failed("Es ist keine ZDR-Messung ausgewählt.");
                    }

                    // Opens the selected job's temp copy, which is the TempPath and Filename of
                    // that job.
                    if (!await _dataBaseProviderZdr.OpenAsync(Path.Combine(job.TempPath, job.Filename)))
                    {
                        return Failed("Die ZDR-Datei konnte nicht geöffnet werden.");
                    }
                    openedHere = true;
                }

                var header = _dataBaseProviderZdr.GetHeader();
                var measurements = _dataBaseProviderZdr.GetMeasurements();
                // One format serves every number of the export, so the decimal separator setting
                // applies to km values, RL values and coordinates alike.
                var numberFormat = GetNumberFormat();
                // The file keeps metres, °C and m/s; the export has km, °C and km/h, and whole
                // numbers where the import reads integers.
                string Km(double metres) => (metres / 1000).ToString("F3", numberFormat);
                // G15 keeps up to 15 significant digits with no fixed decimals. For example, 1.5
                // is written as "1,5" when the comma setting is active.
                string Number(double value) => value.ToString("G15", numberFormat);
                // Dates use the invariant culture, so the decimal separator setting never changes
                // them.
                string Date(DateTime date) => date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                // Lines 0 to 17 are "label<TAB>value" (10 and 17 empty), line 18 the column heads,
                // then one row per position; the import reads Direction "0" as set.
                var lines = new List<string>
                {
                    $"Device\t{header.DeviceName} S/N {header.SerialNumber}", $"Date\t{Date(header.DateValue)}", $"Name\t{header.Name}",
                    $"Region\t{header.Region}", $"Street\t{header.Street}", $"Direction\t{(header.Direction == 1 ? 0 : 1)}", $"Line\t{header.Line}",
                    $"Start\t{Km(header.PositionOffset)}", $"Interval\t{Km(header.Interval)}", $"Side\t{header.Side}", "", $"Comment\t{header.Comment}",
                    $"Driver\t{header.Driver}", $"Client\t{header.Order?.ClientName}", $"Order\t{header.Order?.OrderID}",
                    $"Order date\t{header.Order?.OrderDate}", $"Presettings\t{header.MarkingPreSettings}", "",
                    "Position (km)\tDate\tRL\tRLMin\tRLMax\tRLStdDev\tRLPass\tDC\tMarker\tTemperature (°C)\tHumidity\tSpeed (km/h)\tReference\tStartLong\tStartLat\tEndLong\tEndLat"
                };
                // One tab-separated row per measurement in the provider's order. For example, with
                // the comma setting, a position of 2500 m is written as "2,500", a speed of 10 m/s
                // as "36", and a marker at 1500 m named "A" as "1,5_A". Several markers or
                // references are joined with ";", and a null DC becomes an empty cell.
                foreach (var m in measurements)
                {
                    var rl = m.RLValues;
                    lines.Add(string.Join("\t", Km(m.Position), Date(m.DateValue), Number(rl.RL), Number(rl.RLMin), Number(rl.RLMax), Number(rl.RLStdDev),
                        rl.RLPass.ToString("F0", numberFormat), rl.DC?.ToString(numberFormat), string.Join(";", m.Markers.Select(c => Number(c.Position / 1000) + "_" + c.Name)),
                        m.Temperature.ToString("F0", numberFormat), m.Humidity.ToString("F0", numberFormat), Number(m.Speed * 3.6),
                        string.Join(";", m.References.Select(c => Number(c.Position / 1000) + "_" + c.Name)),
                        Number(m.StartPosition.Lng), Number(m.StartPosition.Lat), Number(m.EndPosition.Lng), Number(m.EndPosition.Lat)));
                }

                // ImportZdrService reads the file as ISO-8859-1.
                await File.WriteAllLinesAsync(fileName, lines, Encoding.Latin1);
                // Logs the number of measurement rows written; the 19 header lines are not
                // included.
                _logger.LogInformation("ZDR export written. FileName: {FileName}, Measurements: {Count}", fileName, measurements.Count);
                return new Tuple<bool, string>(true, string.Empty);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "ZDR export failed. FileName: {FileName}", fileName);
                // Every exception, including write errors, ends as a (false, message) result
                // instead of being thrown. The finally block still closes a file opened here.
                return Failed($"Der Export nach {fileName} ist fehlgeschlagen: {ex.Message}");
            }
            finally
            {
                // Closes the file only when this call opened it, whether the export succeeded,
                // failed or returned early.
                if (openedHere)
                {
                    await _dataBaseProviderZdr.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Shared by the ZRM and ZRS exports. It checks the fields, collects (job, measurements)
        /// pairs according to the export unit, and turns each pair into a sheet with a header row,
        /// optional colours and pictures. It then writes the sheets and returns (true, "") or
        /// (false, message). It never throws.
        /// </summary>
        private async Task<Tuple<bool, string>> ExportAsync(string deviceType, ExcelExportMode? exportMode, ExcelExportSettings exportSettings, bool generateXlsx, bool insertPictures, bool useColors, string fileName)
        {
            // Sorting by Order fixes the column order: column i of every row holds fields[i]. Null
            // settings give an empty list and the failure below.
            var fields = exportSettings?.SelectedFields.OrderBy(c => c.Order).ToList() ?? [];
            if (fields.Count == 0)
            {
                return Failed("Es sind keine Felder für den Export ausgewählt.");
            }

            // A null exportMode means JobAll. Every unit other than JobSelected and JobsAll takes
            // the default branch, which exports the data view's current job.
            var unit = exportMode?.Unit ?? ExcelExportUnit.JobAll;
            // Requested before the try, so the finally block can reopen this job whichever branch
            // ran or failed.
            var selectedJobRequest = WeakReferenceMessenger.Default.Send(new ExportExcelGetSelectedJobMessage());
            var currentJob = selectedJobRequest.HasReceivedResponse ? selectedJobRequest.Response : null;
            var jobs = new List<Tuple<SelectedJob, List<object>>>();
            try
            {
                switch (unit)
                {
                    case ExcelExportUnit.JobSelected:
                        // Item1 of the response is the job and Item2 is the list of selected grid
                        // rows.
                        var selected = WeakReferenceMessenger.Default.Send(new ExportExcelGetSelectedMeasurementsMessage());
                        if (!selected.HasReceivedResponse || selected.Response?.Item2 == null || selected.Response.Item2.Count == 0)
                        {
                            return Failed("Es sind keine Messungen ausgewählt.");
                        }
                        // The data view's rows show the air temperature in the display unit, so
                        // the selected sets are read again as stored, in the order selected.
                        var rows = new List<object>();
                        // The measurement service reads whatever IDatabaseProvider has open, so
                        // the selected rows' job file must be opened before they are reloaded.
                        _databaseProvider.OpenDatabase(Path.Combine(selected.Response.Item1.TempPath, selected.Response.Item1.Filename));
                        foreach (var row in selected.Response.Item2)
                        {
                            // Each row is reloaded by its MeasurementSetID in the selection order.
                            // A row that is not a MeasurementZrm is cast to MeasurementZrs.
                            rows.Add(row is MeasurementZrm zrm
                                ? await _measurementService.GetMeasurementZrmAsync(zrm.MeasurementSetID!.Value)
                                : await _measurementService.GetMeasurementZrsAsync(((MeasurementZrs)row).MeasurementSetID!.Value));
                        }
                        jobs.Add(new Tuple<SelectedJob, List<object>>(selected.Response.Item1, rows));
                        break;
                    case ExcelExportUnit.JobsAll:
                        var checkedJobs = WeakReferenceMessenger.Default.Send(new ExportExcelGetSelectedJobsMessage());
                        // Only the marked jobs whose DeviceType matches this export are kept. Each
                        // job becomes its own sheet, in the order received.
                        var list = checkedJobs.HasReceivedResponse ? checkedJobs.Response?.Where(c => c.DeviceType == deviceType).ToList() : null;
                        if (list == null || list.Count == 0)
                        {
                            return Failed($"Es sind keine {deviceType}-Aufträge markiert.");
                        }
                        foreach (var job in list)
                        {
                            // GetMeasurementsAsync reopens the database on each job's file, so the
                            // jobs are read one after another and not in parallel.
                            jobs.Add(new Tuple<SelectedJob, List<object>>(job, await GetMeasurementsAsync(job)));
                        }
                        break;
                    default:
                        if (currentJob == null)
                        {
                            return Failed("Es ist kein Auftrag ausgewählt.");
                        }
                        // Exports every measurement row of the data view's current job.
                        jobs.Add(new Tuple<SelectedJob, List<object>>(currentJob, await GetMeasurementsAsync(currentJob)));
                        break;
                }

                if (useColors)
                {
                    // Loads the profiles, writing the default one if none are saved yet, before
                    // the colour lookups read them.
                    await _profileService.GetAsync();
                }

                // The setting is read once per export. Only the AirTemperature field is converted;
                // every other value is written as stored.
                var fahrenheit = _settingsService.Get("TemperatureUnit", (int)TemperatureUnit.Celsius) == (int)TemperatureUnit.Fahrenheit;
                var sheets = new List<ExportSheet>();
                foreach (var (job, measurements) in jobs)
                {
                    // The job name becomes the sheet name; GetSheetName makes it valid for xlsx.
                    var sheet = new ExportSheet(job.Name);
                    // Header row: each field's Name, or its Key when Name is blank. After SetNames
                    // has run, Name equals Key.
                    sheet.Rows.Add(fields.Select(c => (object?)(string.IsNullOrWhiteSpace(c.Name) ? c.Key : c.Name)).ToArray());
                    // Pictures go into the Picture column, or into one after the last field when
                    // that column is not exported.
                    var pictureColumn = fields.FindIndex(c => c.Key == "Picture");
                    // For example, with five fields and no Picture field, pictures go into column
                    // index 5, the sixth column.
                    if (pictureColumn < 0) pictureColumn = fields.Count;
                    // The picture folder is the file name with ".zsdf" removed and upper-cased,
                    // plus "_PICS". The removal works whatever the case, because the name is
                    // lower-cased first. For example, "Job1.zsdf" gives TempPath\JOB1_PICS.
                    var picturesPath = Path.Combine(job.TempPath, job.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS");

                    foreach (var measurement in measurements)
                    {
                        // The index this row will have once it is added below, so colours and
                        // pictures are keyed to its final position; the header is row 0.
                        var row = sheet.Rows.Count;
                        var values = new object?[fields.Count];
                        for (var i = 0; i < fields.Count; i++)
                        {
                            var key = fields[i].Key;
                            // Read by reflection on the runtime type. A key with no matching
                            // property gives null, which is written as a blank cell.
                            values[i] = measurement.GetType().GetProperty(key)?.GetValue(measurement);
                            if (key == "AirTemperature" && fahrenheit && values[i] is double celsius)
                            {
                                // For example, 20 °C becomes 20 * 9 / 5 + 32 = 68 °F.
                                values[i] = celsius * 9 / 5 + 32;
                            }

                            // GeometryValue1..3 are coloured by the profile of geometry 0..2.
                            if (useColors && values[i] is double value && key.Length == 14 && key.StartsWith("GeometryValue"))
                            {
                                // key[13] is the digit after "GeometryValue", so "GeometryValue2"
                                // gives geometry 1. The length check leaves out
                                // "GeometryValue1Min" and similar keys, which are therefore not
                                // coloured.
                                var geometry = key[13] - '1';
                                sheet.Colors[(row, i)] = deviceType == "ZRM"
                                    ? _profileService.GetColorForValueZrm(geometry, value)
                                    : _profileService.GetColorForValueZrs(geometry, value);
                            }
                        }

                        // The Picture property is read even when Picture is not a selected field.
                        // Only its file name part is joined to the job's picture folder.
                        var picture = measurement.GetType().GetProperty("Picture")?.GetValue(measurement) as string;
                        if (insertPictures && !string.IsNullOrWhiteSpace(picture))
                        {
                            var pictureFile = Path.Combine(picturesPath, Path.GetFileName(picture));
                            // A picture file that is not on disk is skipped and leaves the cell as
                            // it is.
                            if (File.Exists(pictureFile))
                            {
                                sheet.Pictures[(row, pictureColumn)] = pictureFile;
                            }
                        }
                        sheet.Rows.Add(values);
                    }
                    sheets.Add(sheet);
                }

                // A write error is thrown from here and becomes a failure message in the catch.
                await WriteAsync(sheets, generateXlsx, fileName);
                _logger.LogInformation("{DeviceType} export written. FileName: {FileName}, Unit: {Unit}, Jobs: {Jobs}", deviceType, fileName, unit, sheets.Count);
                return new Tuple<bool, string>(true, string.Empty);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "{DeviceType} export failed. FileName: {FileName}", deviceType, fileName);
                return Failed($"Der Export nach {fileName} ist fehlgeschlagen: {ex.Message}");
            }
            finally
            {
                // Reading other jobs switches the shared database; the data view's job is
                // reopened so that its later edits go to its own file.
                if (unit != ExcelExportUnit.JobSelected && currentJob != null && currentJob.DeviceType != "ZDR")
                {
                    // Reopens the current job's file after other job files were read, so the data
                    // view works on its own file again.
                    _databaseProvider.OpenDatabase(Path.Combine(currentJob.TempPath, currentJob.Filename));
                }
            }
        }

        /// <summary>
        /// Opens the job's temp copy and reads its measurements as the data view does.
        /// </summary>
        private async Task<List<object>> GetMeasurementsAsync(SelectedJob job)
        {
            // Besides reading, this leaves the job's file open in the shared provider for every
            // later call.
            _databaseProvider.OpenDatabase(Path.Combine(job.TempPath, job.Filename));
            if (job.DeviceType == "ZRM")
            {
                // The result is cast to object, so ZRM and ZRS rows share one list type;
                // ExportAsync reads their properties by reflection.
                return (await _measurementService.GetMeasurementsZrmAsync(job.JobId)).Cast<object>().ToList();
            }
            return (await _measurementService.GetMeasurementsZrsAsync(job.JobId)).Cast<object>().ToList();
        }

        /// <summary>
        /// Writes xlsx with one worksheet per job and 1-based cells, or a single text table.
        /// Colours and pictures are used only in xlsx.
        /// </summary>
        private async Task WriteAsync(List<ExportSheet> sheets, bool generateXlsx, string fileName)
        {
            // The xlsx branch writes the workbook and returns before the text branch.
            if (generateXlsx)
            {
                using var workbook = new XLWorkbook();
                foreach (var sheet in sheets)
                {
                    var worksheet = workbook.Worksheets.Add(GetSheetName(workbook, sheet.Name));
                    for (var row = 0; row < sheet.Rows.Count; row++)
                    {
                        for (var column = 0; column < sheet.Rows[row].Length; column++)
                        {
                            var cell = worksheet.Cell(row + 1, column + 1);
                            // Null becomes a blank cell. Doubles, ints, dates and bools keep their
                            // cell type, and any other value, such as a string or an enum, is
                            // written as its ToString text.
                            cell.Value = sheet.Rows[row][column] switch
                            {
                                null => Blank.Value,
                                double d => d,
                                int i => i,
                                DateTime dt => dt,
                                bool b => b,
                                var other => other.ToString()
                            };
                            if (sheet.Colors.TryGetValue((row, column), out var color))
                            {
                                // Profile colours are #AARRGGBB; a plain #RRGGBB is taken as opaque.
                                var hex = color.TrimStart('#');
                                // For example, "#80FF0000" is parsed as alpha 0x80 with red, and
                                // "#00FF00" becomes "FF00FF00", an opaque green.
                                cell.Style.Fill.BackgroundColor = XLColor.FromArgb(int.Parse(hex.Length == 6 ? "FF" + hex : hex, NumberStyles.HexNumber));
                            }
                        }
                    }
                    // Only the header row is bold.
                    worksheet.Row(1).Style.Font.Bold = true;

                    foreach (var ((row, column), pictureFile) in sheet.Pictures)
                    {
                        // Anchors the picture at its cell and scales it to the target height. For
                        // example, a picture 400 pixels tall is scaled by 80 / 400 = 0.2.
                        var picture = worksheet.AddPicture(pictureFile).MoveTo(worksheet.Cell(row + 1, column + 1));
                        picture.Scale((double)PictureHeight / picture.Height);
                        worksheet.Row(row + 1).Height = PictureHeight * 0.75;
                        // The column is widened to fit the scaled picture, but never narrowed.
                        worksheet.Column(column + 1).Width = Math.Max(worksheet.Column(column + 1).Width, picture.Width / 7.0);
                    }
                }
                workbook.SaveAs(fileName);
                return;
            }

            // The text is tab-separated, as the .xls text files of the ZDR software are, and uses
            // the decimal separator setting.
            var numberFormat = GetNumberFormat();
            var separator = "\t";

            var builder = new StringBuilder();
            // Rows of all the sheets are appended one after another in sheet order.
            for (var index = 0; index < sheets.Count; index++)
            {
                // All jobs go into one table, so the header row is written only once.
                foreach (var row in sheets[index].Rows.Skip(index == 0 ? 0 : 1))
                {
                    // Each value goes through ToCsv, so numbers use the decimal setting and any
                    // text containing a tab, quote or line break is quoted.
                    builder.AppendLine(string.Join(separator, row.Select(value => ToCsv(value, numberFormat, separator))));
                }
            }
            await File.WriteAllTextAsync(fileName, builder.ToString(), Encoding.UTF8);
        }

        private NumberFormatInfo GetNumberFormat()
        {
            // The comma is the default. Dot and comma map directly, and any other value uses the
            // current culture's separator.
            var decimalSeparator = _settingsService.Get<DecimalSeparatorUnit>("DecimalSeparatorUnit", DecimalSeparatorUnit.Comma) switch
            {
                DecimalSeparatorUnit.Dot => ".",
                DecimalSeparatorUnit.Comma => ",",
                _ => CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator
            };
            // Only the decimal separator comes from the setting. The group separator is empty, so
            // no thousands grouping can appear.
            return new NumberFormatInfo { NumberDecimalSeparator = decimalSeparator, NumberGroupSeparator = string.Empty };
        }

        /// <summary>
        /// Formats one text cell. The double case has to come before the IFormattable case, since
        /// double is IFormattable; only doubles use the decimal setting. Ints and other formattable
        /// values use the invariant culture. For example, 1.5 becomes "1,5" under the comma
        /// setting.
        /// </summary>
        private static string ToCsv(object? value, NumberFormatInfo numberFormat, string separator)
        {
            var text = value switch
            {
                null => string.Empty,
                double d => d.ToString("G15", numberFormat),
                DateTime dt => dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                var other => other.ToString() ?? string.Empty
            };
            // A value containing the separator, a quote or a line break is enclosed in quotes, and
            // its inner quotes are doubled. For example, a"b becomes "a""b".
            if (text.Contains(separator) || text.Contains('"') || text.Contains('\n') || text.Contains('\r'))
            {
                text = "\"" + text.Replace("\"", "\"\"") + "\"";
            }
            return text;
        }

        /// <summary>
        /// Worksheet names are at most 31 characters, without []:*?/\ and unique in the workbook.
        /// </summary>
        private static string GetSheetName(XLWorkbook workbook, string name)
        {
            // Removes the characters that are not allowed and trims the result. For example, "A/B:
            // 1" becomes "AB 1". A name that ends up blank becomes "Export".
            var clean = new string((name ?? string.Empty).Where(c => "[]:*?/\\".IndexOf(c) < 0).ToArray()).Trim();
            if (clean.Length == 0) clean = "Export";
            if (clean.Length > 31) clean = clean[..31];
            var result = clean;
            // Duplicate names get " (2)", " (3)" and so on. The base name is shortened when
            // needed, so the name with its suffix stays at 31 characters or fewer.
            for (var i = 2; workbook.Worksheets.Contains(result); i++)
            {
                var suffix = $" ({i})";
                result = (clean.Length + suffix.Length > 31 ? clean[..(31 - suffix.Length)] : clean) + suffix;
            }
            return result;
        }

        /// <summary>
        /// Every column of the data grid, in its order, is selected; the keys are the column names
        /// without the device prefix, which are the measurement's property names.
        /// </summary>
        private static ExcelExportSettings GetDefaultSettings(Type columns, string prefix)
        {
            // For example, a bool property "Zrm_Street" gives the key "Street". Properties of
            // other types, or without the prefix, are skipped.
            var settings = new ExcelExportSettings();
            foreach (var property in columns.GetProperties().Where(c => c.PropertyType == typeof(bool) && c.Name.StartsWith(prefix)))
            {
                settings.AddFieldToSelected(property.Name[prefix.Length..]);
            }
            SetNames(settings);
            return settings;
        }

        /// <summary>
        /// A missing file, a file that deserializes to null, and any read or parse exception all
        /// lead to the defaults. Only the exception is logged.
        /// </summary>
        private async Task<ExcelExportSettings> GetSettingsAsync(string fileName, Type columns, string prefix)
        {
            var filePath = Path.Combine(_path, fileName);
            try
            {
                if (File.Exists(filePath))
                {
                    var settings = JsonSerializer.Deserialize<ExcelExportSettings>(await File.ReadAllTextAsync(filePath));
                    if (settings != null)
                    {
                        // Saved names are replaced by the keys on every load.
                        SetNames(settings);
                        return settings;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Fehler beim Lesen der Excel-Exporteinstellungen. FilePath: {FilePath}", filePath);
            }

            return GetDefaultSettings(columns, prefix);
        }

        private async Task<bool> SaveSettingsAsync(string fileName, ExcelExportSettings settings)
        {
            var filePath = Path.Combine(_path, fileName);
            try
            {
                // CreateDirectory does nothing when the folder already exists, so the first save
                // also works.
                Directory.CreateDirectory(_path);
                // Saves the whole settings object. Any names it holds are replaced by the keys
                // when it is loaded again.
                await File.WriteAllTextAsync(filePath, JsonSerializer.Serialize(settings), Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Fehler beim Speichern der Excel-Exporteinstellungen. FilePath: {FilePath}", filePath);
                // A failed save is only logged and returned as false; the caller decides what to
                // show.
                return false;
            }
        }

        /// <summary>
        /// Names are not saved; the key stands as the field's name.
        /// </summary>
        private static void SetNames(ExcelExportSettings settings)
        {
            // Both lists are updated, so a field shows its key whether or not it is selected.
            foreach (var field in settings.AvailableFields.Concat(settings.SelectedFields))
            {
                field.Name = field.Key;
            }
        }

        /// <summary>
        /// Every user-facing failure goes through here as (false, message).
        /// </summary>
        private static Tuple<bool, string> Failed(string message)
        {
            return new Tuple<bool, string>(false, message);
        }

        /// <summary>
        /// Holds one job's table until WriteAsync. Rows[0] is the header. Colors and Pictures are
        /// keyed by the 0-based (row, column) of Rows, which the xlsx writer turns into 1-based
        /// cells.
        /// </summary>
        private sealed class ExportSheet(string name)
        {
            public string Name { get; } = name;
            public List<object?[]> Rows { get; } = [];
            public Dictionary<(int Row, int Column), string> Colors { get; } = [];
            public Dictionary<(int Row, int Column), string> Pictures { get; } = [];
        }
    }
}
