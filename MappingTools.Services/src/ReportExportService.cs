/*
 * Builds a PDF report for the ZDR job that another part of the program returns as selected through
 * a messenger request, and loads and saves which table columns and header fields that report
 * shows. ExportAsync fetches the job, opens its database file, reads the measurements and header
 * through the measurement service, and closes the file again before any drawing starts. It then
 * draws a title block, a list of header fields, an optional map image and an optional data table,
 * adding A4 pages whenever the vertical position runs past the bottom margin. Every settings
 * object the settings methods return has its field display names filled in from the Fields table.
 */
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using Microsoft.Extensions.Logging;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using SixLabors.ImageSharp;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MappingTools.Services
{
    /// <summary>
    /// Writes the PDF report of the ZDR job that DataViewModel holds as selected. The chosen table
    /// columns are kept in reportexport.json in the user's MappingTools folder.
    /// </summary>
    public class ReportExportService(ILogger<ReportExportService> logger, ISettingsService settingsService, IMeasurementService measurementService, IDataBaseProviderZdr dataBaseProviderZdr) : IReportExportService
    {
        private readonly ILogger<ReportExportService> _logger = logger;
        private readonly ISettingsService _settingsService = settingsService;
        private readonly IMeasurementService _measurementService = measurementService;
        private readonly IDataBaseProviderZdr _dataBaseProviderZdr = dataBaseProviderZdr;
        /// <summary>
        /// Both paths sit under the roaming ApplicationData folder; _path is the folder
        /// SaveSettingsAsync creates before writing _filePath.
        /// </summary>
        private readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools");
        private readonly string _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools", "reportexport.json");

        /// <summary>
        /// All drawing sizes are PDF points. Every page keeps a 40 point border, and every text
        /// line and table row is 12 points high.
        /// </summary>
        private const double Margin = 40;
        private const double RowHeight = 12;
        /// <summary>
        /// Static, so the font setup is shared by every instance and runs at most once per process,
        /// even when exports run in parallel.
        /// </summary>
        private static readonly object FontLock = new();
        private static bool _fontsReady;

        /// <summary>
        /// Table columns in their default order; the first eight are selected, as many as a
        /// portrait page takes.
        /// </summary>
        private static readonly (string Key, string Name)[] Fields =
        [
            ("Zdr_Position", "Position"),
            ("Zdr_Date", "Date"),
            ("Zdr_Rl", "RL"),
            ("Zdr_RlMin", "RL Min"),
            ("Zdr_RlMax", "RL Max"),
            ("Zdr_RlStdDev", "RL StdDev"),
            ("Zdr_Temperature", "Temperature"),
            ("Zdr_Speed", "Speed"),
            ("Zdr_RlPass", "RL Pass"),
            ("Zdr_Dc", "DC"),
            ("Zdr_Humidity", "Humidity"),
            ("Zdr_Reference", "Reference"),
            ("Zdr_Marker", "Marker"),
            ("Zdr_NrImages", "Images"),
            ("Zdr_NrSpeech", "Speech files"),
            ("Zdr_StartPosition", "Start position"),
            ("Zdr_EndPosition", "End position")
        ];

        public async Task<ReportExportSettings> GetSettingsAsync()
        {
            // Defaults are built first, so a missing file, an empty file, a file that fails to
            // read or parse, or a file holding JSON null all end with the defaults.
            var settings = await GetSettingsDefaultAsync();

            if (File.Exists(_filePath))
            {
                try
                {
                    var content = await File.ReadAllTextAsync(_filePath);
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        settings = JsonSerializer.Deserialize<ReportExportSettings>(content) ?? settings;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to read report settings. FilePath: {FilePath}", _filePath);
                }
            }

            // Display names are filled in again after loading, so they come from the Fields table
            // and not from whatever the file holds.
            SetFieldNames(settings);
            return settings;
        }

        public Task<ReportExportSettings> GetSettingsDefaultAsync()
        {
            var settings = new ReportExportSettings();

            // The first eight Fields entries (Position through Speed) become selected columns; the
            // other nine are only offered as available.
            foreach (var (key, _) in Fields.Take(8))
            {
                settings.AddFieldToSelected(key);
            }

            foreach (var (key, _) in Fields.Skip(8))
            {
                settings.AddFieldToAvailable(key);
            }

            // Every header field is switched on by default.
            settings.ColumnsMeta = new ColumnsZdrReportMeta
            {
                Region = true,
                Street = true,
                Direction = true,
                StartPosition = true,
                Interval = true,
                Line = true,
                Side = true,
                Driver = true,
                Comment = true,
                OrderDate = true,
                ClientName = true,
                OrderID = true,
                RetroGrabberVersion = true,
                MKFirmware = true,
                TotalLength = true,
                MeasuredDistance = true,
                OverallAverageRl = true
            };

            SetFieldNames(settings);
            return Task.FromResult(settings);
        }

        public async Task<bool> SaveSettingsAsync(ReportExportSettings settings)
        {
            if (settings is null)
            {
                return false;
            }

            try
            {
                // CreateDirectory does nothing when the folder already exists, so this is safe to
                // call on every save.
                Directory.CreateDirectory(_path);
                // Any failure while serializing or writing is logged and reported as false; it is
                // not thrown to the caller.
                var json = JsonSerializer.Serialize(settings);
                await File.WriteAllTextAsync(_filePath, json, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to save report settings. FilePath: {FilePath}", _filePath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Read failures come back in the tuple; a failure writing the target file is thrown, so
        /// the caller can tell a missing access right from other errors.
        /// </summary>
        public async Task<Tuple<bool, string>> ExportAsync(ReportExportSettings exportSettings, bool includeLogo, string logoFileName, bool filterValues, double filterValuesMin, double filterValuesMax, bool pageOrientationPortrait, bool includeDataTable, string mapFileName, string fileName)
        {
            if (exportSettings is null)
            {
                return new Tuple<bool, string>(false, "No report settings were given.");
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                return new Tuple<bool, string>(false, "No target file was given.");
            }

            // Asks whichever recipient is registered for this message for the current job. With no
            // recipient, HasReceivedResponse is false and the job counts as not selected.
            var selectedJobResponse = WeakReferenceMessenger.Default.Send(new ExportReportGetSelectedJobMessage());
            var selectedJob = selectedJobResponse.HasReceivedResponse ? selectedJobResponse.Response : null;

            if (selectedJob == null || selectedJob.DeviceType != "ZDR")
            {
                return new Tuple<bool, string>(false, "No ZDR job is selected.");
            }

            // The distance unit is stored as an int and defaults to metres. It decides both the
            // unit names in headings and the conversions in FormatDistance.
            var distanceUnit = (DistanceUnit)_settingsService.Get("DistanceUnit", (int)DistanceUnit.Meter);
            var databaseFileName = Path.Combine(selectedJob.TempPath, selectedJob.Filename);

            List<MeasurementZdr> measurements;
            MeasurementHeaderZdr header;

            try
            {
                // Measurements and header are read through the measurement service, which works on
                // the database that was opened here. So the file has to be opened before these
                // calls and must not be closed until they finish.
                if (!await _dataBaseProviderZdr.OpenAsync(databaseFileName))
                {
                    return new Tuple<bool, string>(false, $"The ZDR file {selectedJob.Filename} could not be opened.");
                }

                measurements = _measurementService.GetMeasurementsZdr(distanceUnit);
                header = _measurementService.GetMeasurementHeaderZdr();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to read ZDR file for report. FileName: {FileName}", databaseFileName);
                return new Tuple<bool, string>(false, $"The ZDR file {selectedJob.Filename} could not be read: {ex.Message}");
            }
            finally
            {
                // The finally block also runs after an early return when opening fails, so
                // CloseAsync is called on every path out of this block.
                await _dataBaseProviderZdr.CloseAsync();
            }

            // Filtering keeps only the RL values inside the range, bounds included; a measurement
            // without RL is left out too.
            var reported = filterValues
                ? measurements.Where(m => m.RL >= filterValuesMin && m.RL <= filterValuesMax).ToList()
                : measurements;

            // Must run before the first XFont below is created, because PDFsharp resolves fonts
            // through these global settings.
            SetUpFonts();

            var numberFormat = GetNumberFormat();
            // On other platforms, the DejaVu resolver maps any family to DejaVu Sans anyway, so
            // this name matters only on Windows.
            var fontFamily = OperatingSystem.IsWindows() ? "Arial" : "DejaVu Sans";
            var titleFont = new XFont(fontFamily, 16, XFontStyleEx.Bold);
            var boldFont = new XFont(fontFamily, 9, XFontStyleEx.Bold);
            var textFont = new XFont(fontFamily, 9, XFontStyleEx.Regular);
            var tableFont = new XFont(fontFamily, 7, XFontStyleEx.Regular);
            var tableBoldFont = new XFont(fontFamily, 7, XFontStyleEx.Bold);

            using var document = new PdfDocument();
            document.Info.Title = header?.Name ?? selectedJob.Name;

            // page and gfx are replaced each time AddPage runs; all later drawing must use the
            // current pair.
            var (page, gfx) = AddPage(document, pageOrientationPortrait, null);
            var width = page.Width.Point - 2 * Margin;
            var y = Margin;

            if (includeLogo && !string.IsNullOrWhiteSpace(logoFileName))
            {
                var logo = LoadImage(logoFileName);
                if (logo != null)
                {
                    // The logo sits top right in a box of 150 x 50 points, keeping its aspect.
                    var scale = Math.Min(150 / logo.PointWidth, 50 / logo.PointHeight);
                    var logoWidth = logo.PointWidth * scale;
                    gfx.DrawImage(logo, Margin + width - logoWidth, Margin, logoWidth, logo.PointHeight * scale);
                }
            }

            gfx.DrawString("ZDR Report", titleFont, XBrushes.Black, new XRect(Margin, y, width, 20), XStringFormats.TopLeft);
            y += 24;
            // If no header was read, the date part is empty, and the name falls back to the job
            // name.
            gfx.DrawString($"{header?.Name ?? selectedJob.Name}  {header?.DateValue.ToString("G")}", textFont, XBrushes.Black, new XRect(Margin, y, width, RowHeight), XStringFormats.TopLeft);
            y += RowHeight;
            gfx.DrawString($"{header?.DeviceName} {header?.SerialNumber}", textFont, XBrushes.Black, new XRect(Margin, y, width, RowHeight), XStringFormats.TopLeft);
            // Traced from y = 40: title +24 = 64, name line +12 = 76, then 76 + 24 = 100 = Margin
            // + 60. The field list therefore always starts below the 50 point logo box, which ends
            // at 90.
            y = Math.Max(y + RowHeight * 2, Margin + 60);

            // Label column is a fixed 150 points wide; values use the rest of the width and are
            // cut with "..." so each stays on one row.
            foreach (var (label, value) in GetHeaderFields(exportSettings.ColumnsMeta, header, measurements, reported, distanceUnit, numberFormat))
            {
                gfx.DrawString(label, boldFont, XBrushes.Black, new XRect(Margin, y, 150, RowHeight), XStringFormats.TopLeft);
                gfx.DrawString(Fit(gfx, value, textFont, width - 150), textFont, XBrushes.Black, new XRect(Margin + 150, y, width - 150, RowHeight), XStringFormats.TopLeft);
                y += RowHeight;
            }

            y += RowHeight;

            if (!string.IsNullOrWhiteSpace(mapFileName))
            {
                var map = LoadImage(mapFileName);
                if (map != null)
                {
                    // The map is scaled to fit both the full content width and 45 percent of the
                    // page height. If that height does not fit below the header list, it moves to
                    // a new page.
                    var scale = Math.Min(width / map.PointWidth, page.Height.Point * 0.45 / map.PointHeight);
                    if (y + map.PointHeight * scale > page.Height.Point - Margin)
                    {
                        (page, gfx) = AddPage(document, pageOrientationPortrait, gfx);
                        y = Margin;
                    }

                    gfx.DrawImage(map, Margin, y, map.PointWidth * scale, map.PointHeight * scale);
                    y += map.PointHeight * scale + RowHeight;
                }
            }

            // Columns are drawn in their stored Order, not in Fields order.
            var columns = exportSettings.SelectedFields.OrderBy(c => c.Order).ToList();
            if (includeDataTable && columns.Count > 0)
            {
                // Date and coordinates take two shares of the width, every other column one.
                var shares = columns.Select(c => c.Key is "Zdr_Date" or "Zdr_StartPosition" or "Zdr_EndPosition" ? 2d : 1d).ToList();
                // Example with the eight default columns in portrait: shares sum to 9, the content
                // width is about 595 - 80 = 515 points, so most columns get about 57 points and
                // Date gets about 114.
                var columnWidths = shares.Select(share => width * share / shares.Sum()).ToList();
                var headings = columns.Select(c => GetColumnHeading(c.Key, distanceUnit)).ToList();

                // A local function that captures gfx and y, so it draws on whatever page is
                // current and advances the shared y. cells must have one entry per column, since
                // it indexes columnWidths by position.
                void DrawRow(IReadOnlyList<string> cells, XFont font, bool heading)
                {
                    if (heading)
                    {
                        gfx.DrawRectangle(XBrushes.LightGray, Margin, y, width, RowHeight);
                    }

                    var x = Margin;
                    for (var i = 0; i < cells.Count; i++)
                    {
                        // Each cell leaves 2 points of padding on both sides and at the top, and
                        // the text is cut to fit within it.
                        gfx.DrawString(Fit(gfx, cells[i], font, columnWidths[i] - 4), font, XBrushes.Black,
                            new XRect(x + 2, y + 2, columnWidths[i] - 4, RowHeight - 2), XStringFormats.TopLeft);
                        x += columnWidths[i];
                    }

                    gfx.DrawLine(XPens.Gray, Margin, y + RowHeight, Margin + width, y + RowHeight);
                    y += RowHeight;
                }

                // Starts a new page when the heading plus at least one data row would not fit, so
                // a heading is never left alone at the bottom of a page.
                if (y + RowHeight * 2 > page.Height.Point - Margin)
                {
                    (page, gfx) = AddPage(document, pageOrientationPortrait, gfx);
                    y = Margin;
                }

                DrawRow(headings, tableBoldFont, true);

                foreach (var measurement in reported)
                {
                    // Each new page repeats the heading row.
                    if (y + RowHeight > page.Height.Point - Margin)
                    {
                        (page, gfx) = AddPage(document, pageOrientationPortrait, gfx);
                        y = Margin;
                        DrawRow(headings, tableBoldFont, true);
                    }

                    // Cells use the filtered list, so with filtering on, rows outside the RL range
                    // are missing from the table.
                    DrawRow(columns.Select(c => GetCellValue(c.Key, measurement, distanceUnit, numberFormat)).ToList(), tableFont, false);
                }
            }

            // The graphics of the last page are closed before saving, so its drawing is part of
            // the saved document.
            gfx.Dispose();
            document.Save(fileName);

            // The logged count is the number of reported rows, that is, after filtering.
            _logger.LogInformation("Report written. FileName: {FileName}, Measurements: {Count}", fileName, reported.Count);
            return new Tuple<bool, string>(true, string.Empty);
        }

        private static void SetFieldNames(ReportExportSettings settings)
        {
            foreach (var field in settings.AvailableFields.Concat(settings.SelectedFields))
            {
                // FirstOrDefault on the tuple array gives a default tuple with a null Name for an
                // unknown key, so that key is then shown as its own name.
                field.Name = Fields.FirstOrDefault(c => c.Key == field.Key).Name ?? field.Key;
            }
        }

        /// <summary>
        /// Windows uses its own fonts; elsewhere the DejaVu fonts of the fonts-dejavu-core package
        /// are used. PDFsharp takes its font settings once per process.
        /// </summary>
        private static void SetUpFonts()
        {
            lock (FontLock)
            {
                if (_fontsReady) return;

                if (OperatingSystem.IsWindows())
                {
                    // With this set, PDFsharp reads the installed Windows fonts itself, and no
                    // resolver is needed.
                    GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                }
                else
                {
                    // ??= keeps a resolver that was already set elsewhere in the process, and
                    // installs the DejaVu one only if none exists.
                    GlobalFontSettings.FontResolver ??= new DejaVuFontResolver();
                }

                // Set inside the lock, so a second caller waiting on the lock sees the flag and
                // returns without touching the settings again.
                _fontsReady = true;
            }
        }

        /// <summary>
        /// The drawing of the page before is closed first.
        /// </summary>
        private static (PdfPage, XGraphics) AddPage(PdfDocument document, bool portrait, XGraphics? previous)
        {
            previous?.Dispose();
            var page = document.AddPage();
            // Size and orientation are set on each page, since they are per page in PDFsharp;
            // landscape swaps the roughly 595 x 842 point A4 sides.
            page.Size = PageSize.A4;
            page.Orientation = portrait ? PageOrientation.Portrait : PageOrientation.Landscape;
            return (page, XGraphics.FromPdfPage(page));
        }

        /// <summary>
        /// Any picture ImageSharp reads is handed to PDFsharp as PNG. A missing or unreadable file
        /// gives null, and the report is written without it.
        /// </summary>
        private XImage? LoadImage(string fileName)
        {
            if (!File.Exists(fileName))
            {
                _logger.LogWarning("Image for report not found. FileName: {FileName}", fileName);
                return null;
            }

            try
            {
                using var image = Image.Load(fileName);
                var stream = new MemoryStream();
                // Re-encoding as PNG means any format ImageSharp can decode is usable, whatever
                // PDFsharp itself accepts.
                image.SaveAsPng(stream);
                // The stream is rewound so that XImage reads the PNG from its start.
                stream.Position = 0;
                return XImage.FromStream(stream);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Image for report could not be read. FileName: {FileName}", fileName);
                return null;
            }
        }

        private NumberFormatInfo GetNumberFormat()
        {
            // The culture's format is cloned, so that changing the separator below does not alter
            // the shared current culture.
            var numberFormat = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            var decimalSeparator = (DecimalSeparatorUnit)_settingsService.Get("DecimalSeparatorUnit", (int)DecimalSeparatorUnit.Auto);

            // With the Auto setting, neither branch runs and the culture's own decimal separator
            // stays in place. Only the decimal separator changes, which is all the grouping-free
            // "F" formats used here need.
            if (decimalSeparator == DecimalSeparatorUnit.Dot)
            {
                numberFormat.NumberDecimalSeparator = ".";
            }
            else if (decimalSeparator == DecimalSeparatorUnit.Comma)
            {
                numberFormat.NumberDecimalSeparator = ",";
            }

            return numberFormat;
        }

        private IEnumerable<(string Label, string Value)> GetHeaderFields(ColumnsZdrReportMeta meta, MeasurementHeaderZdr? header, List<MeasurementZdr> measurements, List<MeasurementZdr> reported, DistanceUnit distanceUnit, NumberFormatInfo numberFormat)
        {
            // A null meta is replaced with a new one, so the switches below use that type's
            // default values.
            meta ??= new ColumnsZdrReportMeta();
            var unit = GetDistanceUnitName(distanceUnit);

            if (meta.Region) yield return ("Region", header?.Region ?? string.Empty);
            if (meta.Street) yield return ("Street", header?.Street ?? string.Empty);
            // A missing header gives "0".
            if (meta.Direction) yield return ("Direction", header?.Direction == true ? "1" : "0");
            // The header keeps start position and interval in metres.
            if (meta.StartPosition) yield return ($"Start position ({unit})", FormatDistance(header?.PositionOffset ?? 0, distanceUnit, numberFormat));
            if (meta.Interval) yield return ($"Interval ({unit})", FormatDistance(header?.Interval ?? 0, distanceUnit, numberFormat));
            if (meta.Line) yield return ("Line", header?.Line ?? string.Empty);
            if (meta.Side) yield return ("Side", header?.Side ?? string.Empty);
            if (meta.Driver) yield return ("Driver", header?.Driver ?? string.Empty);
            if (meta.Comment) yield return ("Comment", header?.Comment ?? string.Empty);
            if (meta.OrderDate) yield return ("Order date", header?.OrderDate ?? string.Empty);
            if (meta.ClientName) yield return ("Client", header?.ClientName ?? string.Empty);
            if (meta.OrderID) yield return ("Order ID", header?.OrderID ?? string.Empty);
            if (meta.RetroGrabberVersion) yield return ("RetroGrabber version", header?.RetroGrabberVersion ?? string.Empty);
            if (meta.MKFirmware) yield return ("MK firmware", header?.MKFirmware ?? string.Empty);

            // Total length is the distance between the lowest and highest position over all
            // measurements, not only the filtered ones. Example: positions 120 to 2620 m give 2500
            // m, shown in kilometres as "2.500".
            if (meta.TotalLength)
            {
                var positions = measurements.Where(m => m.Position.HasValue).Select(m => m.Position!.Value).ToList();
                var totalLength = positions.Count > 0 ? positions.Max() - positions.Min() : 0;
                yield return ($"Total length ({unit})", FormatDistance(totalLength, distanceUnit, numberFormat));
            }

            if (meta.MeasuredDistance)
            {
                // Measured distance counts the reported rows times the interval. Example: 250 rows
                // at 2 m give 500 m; a missing header gives 0.
                yield return ($"Measured distance ({unit})", FormatDistance(reported.Count * (header?.Interval ?? 0), distanceUnit, numberFormat));
            }

            if (meta.OverallAverageRl)
            {
                var values = reported.Where(m => m.RL.HasValue).Select(m => m.RL!.Value).ToList();
                // The average is taken only over reported rows that have an RL; with none, the
                // value is left blank rather than showing zero.
                yield return ("Overall average RL", values.Count > 0 ? values.Average().ToString("F1", numberFormat) : string.Empty);
            }
        }

        private string GetColumnHeading(string key, DistanceUnit distanceUnit)
        {
            var name = Fields.FirstOrDefault(c => c.Key == key).Name ?? key;

            // Headings add the unit each value is shown in. Temperature and speed read the same
            // settings as GetCellValue, so heading and cells agree.
            return key switch
            {
                "Zdr_Position" or "Zdr_StartPosition" or "Zdr_EndPosition" => $"{name} ({GetDistanceUnitName(distanceUnit)})",
                "Zdr_Temperature" => _settingsService.Get("TemperatureUnit", (int)TemperatureUnit.Celsius) == (int)TemperatureUnit.Fahrenheit ? $"{name} (°F)" : $"{name} (°C)",
                "Zdr_Humidity" => $"{name} (%)",
                "Zdr_Speed" => (SpeedUnit)_settingsService.Get("SpeedUnit", (int)SpeedUnit.KilometerPerHour) switch
                {
                    SpeedUnit.KilometerPerHour => $"{name} (km/h)",
                    SpeedUnit.MeterPerSecond => $"{name} (m/s)",
                    _ => $"{name} (mph)"
                },
                _ => name
            };
        }

        private string GetCellValue(string key, MeasurementZdr measurement, DistanceUnit distanceUnit, NumberFormatInfo numberFormat)
        {
            // A null value gives an empty cell instead of a formatted zero.
            string Number(double? value, string format) => value?.ToString(format, numberFormat) ?? string.Empty;

            switch (key)
            {
                // Position comes in metres; start and end come already in the distance unit.
                case "Zdr_Position": return measurement.Position.HasValue ? FormatDistance(measurement.Position.Value, distanceUnit, numberFormat) : string.Empty;
                // Dates use the current culture's general format; the chosen decimal separator
                // does not apply to them.
                case "Zdr_Date": return measurement.Date?.ToString("G") ?? string.Empty;
                case "Zdr_Rl": return Number(measurement.RL, "F1");
                case "Zdr_RlMin": return Number(measurement.RLMin, "F1");
                case "Zdr_RlMax": return Number(measurement.RLMax, "F1");
                case "Zdr_RlStdDev": return Number(measurement.RLStdDev, "F2");
                case "Zdr_RlPass": return Number(measurement.RLPass, "F1");
                case "Zdr_Dc": return measurement.DC?.ToString() ?? string.Empty;
                case "Zdr_Temperature":
                    var temperature = measurement.Temperature;
                    if (temperature.HasValue && _settingsService.Get("TemperatureUnit", (int)TemperatureUnit.Celsius) == (int)TemperatureUnit.Fahrenheit)
                    {
                        // Example: 20 °C gives 20 * 9 / 5 + 32 = 68.0 °F. A null temperature is
                        // left null and gives an empty cell.
                        temperature = temperature * 9 / 5 + 32;
                    }
                    return Number(temperature, "F1");
                case "Zdr_Humidity": return Number(measurement.Humidity, "F1");
                case "Zdr_Speed":
                    // Speed comes in m/s; miles are 1609 m, as for distances.
                    return Number((SpeedUnit)_settingsService.Get("SpeedUnit", (int)SpeedUnit.KilometerPerHour) switch
                    {
                        SpeedUnit.KilometerPerHour => measurement.Speed * 3.6,
                        SpeedUnit.MeterPerSecond => measurement.Speed,
                        _ => measurement.Speed * 3600 / 1609
                    }, "F1");
                case "Zdr_Reference": return measurement.Reference ?? string.Empty;
                case "Zdr_Marker": return measurement.Marker ?? string.Empty;
                case "Zdr_NrImages": return measurement.NumberOfImages.ToString();
                case "Zdr_NrSpeech": return measurement.NumberOfSpeechFiles.ToString();
                case "Zdr_StartPosition": return measurement.StartPosition ?? string.Empty;
                case "Zdr_EndPosition": return measurement.EndPosition ?? string.Empty;
                // A key that is not in Fields gives an empty cell, and its heading is the raw key.
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Metres get one decimal, kilometres and miles three.
        /// </summary>
        private static string FormatDistance(double meters, DistanceUnit distanceUnit, NumberFormatInfo numberFormat)
        {
            // Example: 2500 m shows as "2500.0" in metres, "2.500" in kilometres and "1.554" in
            // miles. Any unit other than kilometres and miles is treated as metres.
            return distanceUnit switch
            {
                DistanceUnit.Kilometer => (meters / 1000d).ToString("F3", numberFormat),
                DistanceUnit.Miles => (meters / 1609.0).ToString("F3", numberFormat),
                _ => meters.ToString("F1", numberFormat)
            };
        }

        private static string GetDistanceUnitName(DistanceUnit distanceUnit)
        {
            // Falls back to "m" for any unit other than kilometres and miles, matching the
            // fallback in FormatDistance.
            return distanceUnit switch
            {
                DistanceUnit.Kilometer => "km",
                DistanceUnit.Miles => "mi",
                _ => "m"
            };
        }

        /// <summary>
        /// Cuts a text that is wider than its cell, ending it with "...".
        /// </summary>
        private static string Fit(XGraphics gfx, string text, XFont font, double width)
        {
            // Null or empty text, or text that already fits, is returned as is; null comes back as
            // an empty string.
            if (string.IsNullOrEmpty(text) || gfx.MeasureString(text, font).Width <= width)
            {
                return text ?? string.Empty;
            }

            // Drops one character at a time from the end until the text plus the ellipsis fits. If
            // nothing fits, only "..." is returned, which may still be wider than the cell.
            while (text.Length > 0 && gfx.MeasureString(text + "...", font).Width > width)
            {
                text = text[..^1];
            }

            return text + "...";
        }

        /// <summary>
        /// Maps every family to DejaVu Sans in its four styles.
        /// </summary>
        private sealed class DejaVuFontResolver : IFontResolver
        {
            private const string FontFolder = "/usr/share/fonts/truetype/dejavu";

            public FontResolverInfo? ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                // Example: bold and not italic gives "DejaVuSans-Bold"; the family name asked for
                // is ignored.
                var style = isBold && isItalic ? "-BoldOblique" : isBold ? "-Bold" : isItalic ? "-Oblique" : string.Empty;
                return new FontResolverInfo("DejaVuSans" + style);
            }

            public byte[]? GetFont(string faceName)
            {
                // The face name from ResolveTypeface becomes the file name. For example,
                // "DejaVuSans-Bold" is read from DejaVuSans-Bold.ttf in FontFolder.
                return File.ReadAllBytes(Path.Combine(FontFolder, faceName + ".ttf"));
            }
        }
    }
}
