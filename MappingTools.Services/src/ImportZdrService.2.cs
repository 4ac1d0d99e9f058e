/*
 * Converts a tab-separated ZDR6020 export into one ZMDF XML file per measured line. ImportZdrAsync
 * reads the whole file and takes the metadata from fixed header rows 0–16. It picks the decimal
 * separator and the date culture, then finds the column layout from header row 18. GetDataPoints
 * turns each data row from row 19 onward into a point for one line block, and the blocks at
 * columns 2, 2+offset and 2+2·offset give lines L1–L3. Save builds the XML through
 * GetMeasurementRunXElement, which first fills GPS gaps with InterpolatePositions. The overall
 * result depends only on the L1 save; L2 and L3 are reported per entry in result.Lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;
using Microsoft.Extensions.Logging;

namespace MappingTools.Services
{
    /// <summary>
    /// Service for importing ZDR6020 Excel files.
    /// </summary>
    public class ImportZdrService : IImportZdrService
    {
        private readonly ILogger<ImportZdrService> _logger;

        public ImportZdrService(ILogger<ImportZdrService> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Never throws to the caller: a missing file or a bad header returns early with
        /// Success=false, and any exception raised while parsing or saving the header lands in the
        /// outer catch, which puts the exception's message in ErrorMessage. decimalSeparatorUnit
        /// either fixes the separator or asks for it to be detected from the first data row.
        /// </summary>
        public async Task<ImportZdrResult> ImportZdrAsync(string filename, DecimalSeparatorUnit decimalSeparatorUnit)
        {
            _logger.LogInformation("Starting ZDR import. FileName: {FileName}, DecimalSeparator: {DecimalSeparator}", filename, decimalSeparatorUnit);
            
            var result = new ImportZdrResult();

            try
            {
                // Checked up front so that a missing file gives a readable message and a warning
                // instead of going through the exception path.
                if (!File.Exists(filename))
                {
                    result.Success = false;
                    result.ErrorMessage = "Datei existiert nicht";
                    _logger.LogWarning("ZDR import failed. File does not exist: {FileName}", filename);
                    return result;
                }

                _logger.LogDebug("Reading ZDR file lines with ISO-8859-1 encoding");
                // All later indexes are row positions in this array. A file with fewer than 20
                // rows makes the access to dataLines[19] throw, and the outer catch reports that
                // as a failed import.
                var dataLines = await File.ReadAllLinesAsync(filename, Encoding.GetEncoding("iso-8859-1"));
                var metaZdr6020 = new MetaZdr6020();
                // This one instance is used for every numeric parse in the import, for the header
                // values and for each data row, and only its decimal separator is set.
                var numberFormatInfo = new NumberFormatInfo();

                // Decimal Separator
                if (decimalSeparatorUnit != DecimalSeparatorUnit.Automatic)
                {
                    // Any explicit choice other than German is treated as the dot separator.
                    numberFormatInfo.NumberDecimalSeparator = (decimalSeparatorUnit == DecimalSeparatorUnit.German) ? "," : ".";
                }
                else
                {
                    // Automatic detection looks only at the first column of the first data row.
                    // For example, "12.345" selects ".", "12,345" selects ",", and a plain "12"
                    // throws, so ErrorMessage becomes "Couldn't recognize the decimal seperators".
                    if (dataLines[19].Split('\t')[0].IndexOf('.') == -1)
                    {
                        if (dataLines[19].Split('\t')[0].IndexOf(',') == -1)
                        {
                            throw new Exception("Couldn't recognize the decimal seperators");
                        }
                        else
                        {
                            numberFormatInfo.NumberDecimalSeparator = ",";
                        }
                    }
                    else
                    {
                        numberFormatInfo.NumberDecimalSeparator = ".";
                    }
                }

                // Device Name and Serial Number
                var nameSeriesNumbers = dataLines[0].Split('\t')[1].Split(new string[] { "S/N" }, StringSplitOptions.RemoveEmptyEntries);
                // The second cell of row 0 is split at "S/N": the trimmed text before it becomes
                // the device name and the text after it becomes the serial number. Without "S/N"
                // there is no second element, and the import fails in the outer catch.
                metaZdr6020.DeviceName = nameSeriesNumbers[0].Trim();
                metaZdr6020.SerialNumber = nameSeriesNumbers[1].Trim();

                metaZdr6020.Name = dataLines[2].Split('\t')[1];

                // Date and Time
                CultureInfo? currentCulture = null;
                // The header timestamp is tried first with the current culture and then with every
                // installed culture in enumeration order, stopping at the first one that parses.
                // When a string is ambiguous, such as swapped day and month, that order decides
                // the result, and the culture found here is also used to parse the date of each
                // data row.
                if (!DateTime.TryParse(dataLines[1].Split('\t')[1], out var dt))
                {
                    foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
                    {
                        try
                        {
                            if (DateTime.TryParse(dataLines[1].Split('\t')[1], culture, DateTimeStyles.NoCurrentDateDefault, out dt))
                            {
                                currentCulture = culture;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            //ignore
                        }
                    }
                }
                else
                {
                    currentCulture = CultureInfo.CurrentCulture;
                }

                // A null culture means that no culture could parse the header date, so the import
                // is aborted through the outer catch.
                if (currentCulture == null)
                {
                    throw new Exception("Couldn't recognize the date/time format!");
                }

                // dt holds the value from whichever TryParse call succeeded.
                metaZdr6020.Date = dt;

                // DeviceTpye
                metaZdr6020.DeviceType = DeviceType.MDMV;

                // The header values are read by fixed row index, always from the second
                // tab-separated cell. Row 10 is not read.
                metaZdr6020.Region = dataLines[3].Split('\t')[1];
                metaZdr6020.Street = dataLines[4].Split('\t')[1];

                // Messrichtung
                metaZdr6020.Direction = (dataLines[5].Split('\t')[1].Equals("0"));

                // The direction flag is true only when the cell is exactly "0", and any other text
                // gives false.
                metaZdr6020.Line = dataLines[6].Split('\t')[1];
                // The value is scaled by 1000 and converted with Convert.ToInt32, which rounds to
                // the nearest integer. For example, "1,5" with a comma separator gives 1500.
                metaZdr6020.PositionOffset = Convert.ToInt32(double.Parse(dataLines[7].Split('\t')[1], numberFormatInfo) * 1000);
                metaZdr6020.Interval = Convert.ToInt32(double.Parse(dataLines[8].Split('\t')[1], numberFormatInfo) * 1000);
                metaZdr6020.Side = dataLines[9].Split('\t')[1];
                metaZdr6020.Comment = dataLines[11].Split('\t')[1];
                metaZdr6020.Driver = dataLines[12].Split('\t')[1];
                // Note the row order: OrderDate comes from row 15, while ClientName and OrderID
                // come from rows 13 and 14.
                metaZdr6020.OrderDate = dataLines[15].Split('\t')[1];
                metaZdr6020.ClientName = dataLines[13].Split('\t')[1];
                metaZdr6020.OrderID = dataLines[14].Split('\t')[1];
                metaZdr6020.MarkingPreSettings = dataLines[16].Split('\t')[1];

                // Init Line 1
                var rlStartIndex = 2;
                // Anzahl der RL-Spalten (eine je Linie)
                var countRLMarkers = 0;
                // Header row 18 has one "RL" cell per measured line, so this count is the number
                // of line blocks before the marker column.
                foreach (var item in dataLines[18].Split('\t'))
                {
                    if (item.Trim().Equals("RL", StringComparison.OrdinalIgnoreCase))
                    {
                        countRLMarkers++;
                    }
                }

                // Only exactly one RL column counts as a single-line measurement; any other count
                // leads to attempts at L2 and L3.
                var isOneLineMeasurement = countRLMarkers == 1;
                // A DC column anywhere in the header makes each line block one column wider, since
                // the block is RL, RLMin, RLMax, RLStdDev, RLPass and then, if present, DC.
                var hasDcColumn = dataLines[18].Split('\t').Any(h => h.Trim().Equals("DC", StringComparison.OrdinalIgnoreCase));
                // DC-Spalte liegt nach RLPass; ohne DC umfasst ein Linienblock 5 Spalten, mit DC 6.
                var markerOffset = hasDcColumn ? 6 : 5;
                // Columns 0 and 1 hold position and timestamp, and the line blocks follow. For
                // example, two lines without DC give 2 + 2·5 = 12, and three lines with DC give 2
                // + 3·6 = 20.
                var markerIndex = 2 + countRLMarkers * markerOffset;

                // Strukturprüfung: die Markerliste muss an markerIndex starten. Bei unbekanntem
                // Dateiformat (fehlende/verschobene Spalten) klar abbrechen statt still
                // falsche Daten zu erzeugen.
                if (markerIndex >= dataLines[18].Split('\t').Length ||
                    !dataLines[18].Split('\t')[markerIndex].Trim().Equals("Marker", StringComparison.OrdinalIgnoreCase))
                {
                    // The log names both the expected index and the cell actually found, or a
                    // placeholder when the header row is too short.
                    _logger.LogError("ZDR header structure mismatch. Expected 'Marker' at column {MarkerIndex}, found '{Found}'. FileName: {FileName}",
                        markerIndex,
                        markerIndex < dataLines[18].Split('\t').Length ? dataLines[18].Split('\t')[markerIndex] : "<out of range>",
                        filename);
                    // This failure is returned directly rather than thrown, and no ZMDF file is
                    // written.
                    result.Success = false;
                    result.ErrorMessage = $"Unbekanntes Dateiformat: Spalte {markerIndex} enthält nicht 'Marker' (gefunden: '{(markerIndex < dataLines[18].Split('\t').Length ? dataLines[18].Split('\t')[markerIndex] : "außerhalb")}').";
                    return result;
                }

                // L1 always starts at column 2. The marker, environment, GPS and media columns
                // after markerIndex are shared by all lines.
                var dataPointsL1 = GetDataPoints(filename, rlStartIndex, markerIndex, hasDcColumn, dataLines, numberFormatInfo, currentCulture);
                
                _logger.LogDebug("Processed Line 1 data points. Count: {Count}", dataPointsL1.Count);

                // Save Line 1
                var fileNameL1 = filename.ToLowerInvariant().Contains(".xls")
                    ? filename.ToLowerInvariant().Replace(".xls", "_L1.zmdf")
                    : Path.ChangeExtension(filename.ToLowerInvariant(), null) + "_L1.zmdf";
                // The output name is lowercased. Every ".xls" inside it is replaced by "_L1.zmdf",
                // so "C:\Data\Run.xls" becomes "c:\data\run_L1.zmdf". Otherwise only the extension
                // is dropped, so "run.txt" becomes "run_L1.zmdf". L1 is saved even when it has no
                // points.
                var saveSuccess = Save(fileNameL1, metaZdr6020, dataPointsL1);
                
                // The L1 entry is recorded whether or not the save worked, so callers can see
                // which file failed.
                result.Lines.Add(new ImportZdrLine
                {
                    LineType = ImportZdrLineType.L1,
                    Success = saveSuccess,
                    Filename = fileNameL1
                });

                if (saveSuccess)
                {
                    _logger.LogInformation("Line 1 saved successfully. FileName: {FileName}, DataPoints: {Count}", fileNameL1, dataPointsL1.Count);
                }
                else
                {
                    _logger.LogWarning("Failed to save Line 1. FileName: {FileName}", fileNameL1);
                }

                // Both L2 and L3 are attempted whenever the file is not a single-line measurement.
                // Each is written and listed only if GetDataPoints returns at least one point for
                // its block.
                if (!isOneLineMeasurement)
                {
                    // Line 2
                    rlStartIndex = 2 + markerOffset;
                    // L2 starts one block width after L1, at column 7 without DC or column 8 with
                    // DC.
                    var dataPointsL2 = GetDataPoints(filename, rlStartIndex, markerIndex, hasDcColumn, dataLines, numberFormatInfo, currentCulture);

                    // An empty list, for example because every row has "-" in this block, produces
                    // neither a file nor a result entry.
                    if (dataPointsL2.Any())
                    {
                        _logger.LogDebug("Processed Line 2 data points. Count: {Count}", dataPointsL2.Count);
                        
                        var fileNameL2 = filename.ToLowerInvariant().Contains(".xls")
                            ? filename.ToLowerInvariant().Replace(".xls", "_L2.zmdf")
                            : Path.ChangeExtension(filename.ToLowerInvariant(), null) + "_L2.zmdf";
                        var saveSuccessL2 = Save(fileNameL2, metaZdr6020, dataPointsL2);
                        
                        result.Lines.Add(new ImportZdrLine
                        {
                            LineType = ImportZdrLineType.L2,
                            Success = saveSuccessL2,
                            Filename = fileNameL2
                        });

                        if (saveSuccessL2)
                        {
                            _logger.LogInformation("Line 2 saved successfully. FileName: {FileName}, DataPoints: {Count}", fileNameL2, dataPointsL2.Count);
                        }
                        else
                        {
                            _logger.LogWarning("Failed to save Line 2. FileName: {FileName}", fileNameL2);
                        }
                    }

                    // Line 3
                    rlStartIndex = 2 + markerOffset * 2;
                    // L3 starts two block widths after L1. The same metaZdr6020 instance is
                    // written into every line's file.
                    var dataPointsL3 = GetDataPoints(filename, rlStartIndex, markerIndex, hasDcColumn, dataLines, numberFormatInfo, currentCulture);

                    if (dataPointsL3.Any())
                    {
                        _logger.LogDebug("Processed Line 3 data points. Count: {Count}", dataPointsL3.Count);
                        
                        var fileNameL3 = filename.ToLowerInvariant().Contains(".xls")
                            ? filename.ToLowerInvariant().Replace(".xls", "_L3.zmdf")
                            : Path.ChangeExtension(filename.ToLowerInvariant(), null) + "_L3.zmdf";
                        var saveSuccessL3 = Save(fileNameL3, metaZdr6020, dataPointsL3);
                        
                        result.Lines.Add(new ImportZdrLine
                        {
                            LineType = ImportZdrLineType.L3,
                            Success = saveSuccessL3,
                            Filename = fileNameL3
                        });

                        if (saveSuccessL3)
                        {
                            _logger.LogInformation("Line 3 saved successfully. FileName: {FileName}, DataPoints: {Count}", fileNameL3, dataPointsL3.Count);
                        }
                        else
                        {
                            _logger.LogWarning("Failed to save Line 3. FileName: {FileName}", fileNameL3);
                        }
                    }
                }

                // Only the L1 save decides the overall Success. A failed L2 or L3 save shows only
                // in its own entry in result.Lines.
                if (saveSuccess)
                {
                    result.Success = true;
                    _logger.LogInformation("ZDR import completed successfully. SourceFile: {FileName}, TotalLines: {LineCount}", 
                        filename, result.Lines.Count);
                }
                else
                {
                    result.Success = false;
                    result.ErrorMessage = "Fehler beim Speichern der ZMDF-Datei";
                    _logger.LogWarning("ZDR import failed. SourceFile: {FileName}, Error: {Error}", filename, result.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                // Header index or format errors, and the detection exceptions thrown above, end up
                // here with their message passed to the caller.
                result.Success = false;
                result.ErrorMessage = ex.Message;
                _logger.LogError(ex, "ZDR import failed with exception. SourceFile: {FileName}", filename);
            }

            return result;
        }

        /// <summary>
        /// Walks every row from index 19 to the end and builds points for the line block at
        /// rlStartIndex. Each row has its own try, so a malformed row is logged and skipped without
        /// stopping the others. A row whose RL cell is "-" is dropped without counting as parsed or
        /// skipped. filename is stored on each point and is also used to resolve linked media
        /// files.
        /// </summary>
        private List<DataPointZdr6020> GetDataPoints(string filename, int rlStartIndex, int markerIndex, bool hasDcColumn, string[] dataLines, NumberFormatInfo numberFormatInfo, CultureInfo currentCulture)
        {
            var dataPoints = new List<DataPointZdr6020>();
            var parsedCount = 0;
            var skippedCount = 0;

            for (int i = 19; i < dataLines.Length; i++)
            {
                try
                {
                    var dataPointLiteral = dataLines[i].Split('\t');

                    var dataPoint = new DataPointZdr6020
                    {
                        FileName = filename,
                    };

                    // GPS columns follow the marker column: +5 start long, +6 start lat, +7 end
                    // long, +8 end lat.
                    var endLat = double.Parse(dataPointLiteral[markerIndex + 8], numberFormatInfo);
                    // All four GPS cells must parse as numbers, or the whole row is skipped.
                    var endLong = double.Parse(dataPointLiteral[markerIndex + 7], numberFormatInfo);
                    var startLat = double.Parse(dataPointLiteral[markerIndex + 6], numberFormatInfo);
                    var startLong = double.Parse(dataPointLiteral[markerIndex + 5], numberFormatInfo);

                    // Only a pair in which both values are zero counts as missing; a single zero
                    // coordinate is kept and can later be filled by InterpolatePartialLatLng.
                    if (endLat != 0 || endLong != 0)
                    {
                        dataPoint.EndPosition = new LatLng(endLat, endLong);
                    }
                    else
                    {
                        dataPoint.EndPosition = null;
                    }

                    if (startLat != 0 || startLong != 0)
                    {
                        dataPoint.StartPosition = new LatLng(startLat, startLong);
                    }
                    else
                    {
                        dataPoint.StartPosition = null;
                    }

                    // Scaled by 1000 and truncated toward zero by the cast, so "12.3456" gives
                    // 12345.
                    dataPoint.Position = (int)(double.Parse(dataPointLiteral[0], numberFormatInfo) * 1000);

                    // If the header date needed a culture other than the current one, that culture
                    // is used directly. Otherwise the plain TryParse is tried first and the
                    // explicit culture is the fallback.
                    if (currentCulture != CultureInfo.CurrentCulture ||
                        !DateTime.TryParse(dataPointLiteral[1], out var dtTemp))
                    {
                        if (!DateTime.TryParse(dataPointLiteral[1], currentCulture, DateTimeStyles.NoCurrentDateDefault, out dtTemp))
                        {
                            throw new Exception("Couldn't recognize the date/time format!");
                        }
                    }

                    // dtTemp is set by whichever TryParse succeeded; if neither does, the
                    // exception above skips the row.
                    dataPoint.Date = dtTemp;

                    // GPS and date are parsed before this check, so a row with a bad date counts
                    // as skipped even when its RL cell is "-".
                    if (dataPointLiteral[rlStartIndex] == "-")
                    {
                        continue;
                    }

                    dataPoint.RL = double.Parse(dataPointLiteral[rlStartIndex], numberFormatInfo);

                    // A "-" minimum or maximum falls back to RL itself. For example, RL 250 with
                    // RLMin "-" gives RLMin 250.
                    dataPoint.RLMin = dataPointLiteral[rlStartIndex + 1] != "-"
                        ? double.Parse(dataPointLiteral[rlStartIndex + 1], numberFormatInfo)
                        : dataPoint.RL;

                    dataPoint.RLMax = dataPointLiteral[rlStartIndex + 2] != "-"
                        ? double.Parse(dataPointLiteral[rlStartIndex + 2], numberFormatInfo)
                        : dataPoint.RL;

                    // StdDev and Pass have no "-" fallback, so a non-numeric value here skips the
                    // row.
                    dataPoint.RLStdDev = double.Parse(dataPointLiteral[rlStartIndex + 3], numberFormatInfo);
                    dataPoint.RLPass = int.Parse(dataPointLiteral[rlStartIndex + 4], numberFormatInfo);

                    // DC: optionale Spalte direkt nach RLPass.
                    if (hasDcColumn && dataPointLiteral.Length > rlStartIndex + 5)
                    {
                        // An invalid DC value is only logged and leaves DC unset, and the row is
                        // still kept. The logged line number is the zero-based array index.
                        var dcText = dataPointLiteral[rlStartIndex + 5].Trim();
                        if (!string.IsNullOrEmpty(dcText) && dcText != "-")
                        {
                            if (double.TryParse(dcText, NumberStyles.Float, numberFormatInfo, out var dcValue))
                            {
                                // Rounding is away from zero, so 2.5 gives 3 and -2.5 gives -3.
                                dataPoint.DC = (int)Math.Round(dcValue, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                _logger.LogWarning("Invalid DC value. FileName: {FileName}, Line: {LineNumber}, Column: {ColumnIndex}, Value: {Value}", 
                                    filename, i, rlStartIndex + 5, dcText);
                            }
                        }
                    }

                    // Markers are ";"-separated entries of the form "value_label", with the value
                    // scaled by 1000. For example, "1.5_A;2_B" gives (1500, "A") and (2000, "B").
                    // An entry without "_" throws on opts[1] and skips the whole row.
                    var markersString = dataPointLiteral[markerIndex].ToString().Trim();
                    if (markersString.Length > 0)
                    {
                        foreach (var markerString in markersString.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            var opts = markerString.Trim().Split(new char[] { '_' });
                            dataPoint.Markers.Add(new Marker(double.Parse(opts[0], numberFormatInfo) * 1000, opts[1]));
                        }
                    }

                    dataPoint.Temperature = int.Parse(dataPointLiteral[markerIndex + 1], numberFormatInfo);
                    dataPoint.Humidity = int.Parse(dataPointLiteral[markerIndex + 2], numberFormatInfo);
                    // Divided by 3.6 and rounded to 13 decimals, so 36 gives 10.
                    dataPoint.Speed = Math.Round(double.Parse(dataPointLiteral[markerIndex + 3], numberFormatInfo) / 3.6, 13);

                    // References use the same "value_label" format and scaling as the markers.
                    var referencesString = dataPointLiteral[markerIndex + 4].ToString().Trim();
                    if (referencesString.Length > 0)
                    {
                        foreach (var referenceString in referencesString.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            var opts = referenceString.Trim().Split(new char[] { '_' });
                            dataPoint.References.Add(new Reference(double.Parse(opts[0], numberFormatInfo) * 1000, opts[1]));
                        }
                    }

                    // Columns markerIndex+9 to +11 are speech links. A path is added only if the
                    // file exists beside the source file. A missing column throws inside this
                    // inner try, which logs at Debug level and keeps the row.
                    for (var j = markerIndex + 9; j <= markerIndex + 11; j++)
                    {
                        try
                        {
                            var path = ExtractPathFromExcelHyperlink(dataPointLiteral[j]);
                            if (File.Exists(Path.GetDirectoryName(filename) + "\\" + path))
                            {
                                dataPoint.Speeches.Add(path);
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.LogDebug(ex, "Failed to extract speech file. FileName: {FileName}, Line: {LineNumber}, Column: {ColumnIndex}", 
                                filename, i, j);
                        }
                    }

                    // Every column from markerIndex+12 to the end of the row is treated as an
                    // image link, checked in the same way as the speech links.
                    if (dataPointLiteral.Length > markerIndex + 11)
                    {
                        for (var j = markerIndex + 12; j < dataPointLiteral.Length; j++)
                        {
                            try
                            {
                                var path = ExtractPathFromExcelHyperlink(dataPointLiteral[j]);
                                if (File.Exists(Path.GetDirectoryName(filename) + "\\" + path))
                                {
                                    dataPoint.Images.Add(path);
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.LogDebug(ex, "Failed to extract image file. FileName: {FileName}, Line: {LineNumber}, Column: {ColumnIndex}", 
                                    filename, i, j);
                            }
                        }
                    }

                    // This point is reached only after all the mandatory fields have parsed.
                    dataPoints.Add(dataPoint);
                    parsedCount++;
                }
                catch (Exception ex)
                {
                    skippedCount++;
                    _logger.LogWarning(ex, "Failed to parse data point. FileName: {FileName}, Line: {LineNumber}, Parsed: {ParsedCount}, Skipped: {SkippedCount}", 
                        filename, i, parsedCount, skippedCount);
                }
            }

            if (skippedCount > 0)
            {
                // Total counts every row from index 19, including the "-" rows that are neither
                // parsed nor skipped, so Parsed + Skipped can be less than Total.
                _logger.LogWarning("Data point parsing completed with errors. FileName: {FileName}, Total: {Total}, Parsed: {ParsedCount}, Skipped: {SkippedCount}", 
                    filename, dataLines.Length - 19, parsedCount, skippedCount);
            }

            return dataPoints;
        }

        /// <summary>
        /// The interpolation runs here, so points that InterpolatePositions drops never reach the
        /// Measurements element.
        /// </summary>
        private XElement GetMeasurementRunXElement(MetaZdr6020 meta, List<DataPointZdr6020> dataPoints)
        {
            // Interpolate missing GPS positions before generating XML
            var interpolatedDataPoints = InterpolatePositions(dataPoints);
            
            return new XElement("MeasurementRun",
                new XAttribute("device", "ZDR6020"),
                meta.GetXElement(),
                new XElement("Measurements",
                    interpolatedDataPoints.Select(p => p.GetXElement())));
        }

        /// <summary>
        /// A point counts as valid when both its positions are non-null. Points are changed in
        /// place, so a point filled earlier in the loop becomes a valid neighbour for later points.
        /// For two gaps between A (end lat 50.0) and B (start lat 50.4), the first gets 50.2 and
        /// the second then finds it as its previous point and gets 50.3. A point with no valid
        /// neighbour on either side is dropped.
        /// </summary>
        private List<DataPointZdr6020> InterpolatePositions(List<DataPointZdr6020> dataPoints)
        {
            var result = new List<DataPointZdr6020>();
            var interpolatedCount = 0;
            var skippedCount = 0;
            
            for (int i = 0; i < dataPoints.Count; i++)
            {
                var currentPoint = dataPoints[i];
                
                // Skip if both positions are already valid
                if (currentPoint.StartPosition != null && currentPoint.EndPosition != null)
                {
                    result.Add(currentPoint);
                    continue;
                }
                
                // Find previous and next valid points
                var prevPoint = FindPreviousValidPoint(dataPoints, i);
                var nextPoint = FindNextValidPoint(dataPoints, i);
                
                // If we have both prev and next, interpolate at 50%
                if (prevPoint != null && nextPoint != null)
                {
                    if (currentPoint.StartPosition == null)
                    {
                        // Missing start and end both get the same midpoint between the previous
                        // end and the next start. For example, (50.0, 8.0) and (50.2, 8.4) give
                        // (50.1, 8.2).
                        currentPoint.StartPosition = InterpolateLatLng(prevPoint.EndPosition, nextPoint.StartPosition, 0.5);
                        interpolatedCount++;
                    }
                    if (currentPoint.EndPosition == null)
                    {
                        currentPoint.EndPosition = InterpolateLatLng(prevPoint.EndPosition, nextPoint.StartPosition, 0.5);
                        interpolatedCount++;
                    }
                    result.Add(currentPoint);
                }
                else if (prevPoint != null && nextPoint == null)
                {
                    // No next point - interpolate partial positions from previous
                    var anyInterpolated = false;
                    
                    // With only a previous valid point, just positions that already exist are
                    // patched, with zero coordinates taken from the previous end.
                    if (currentPoint.StartPosition != null && prevPoint.EndPosition != null)
                    {
                        currentPoint.StartPosition = InterpolatePartialLatLng(prevPoint.EndPosition, currentPoint.StartPosition);
                        anyInterpolated = true;
                        interpolatedCount++;
                    }
                    if (currentPoint.EndPosition != null && prevPoint.EndPosition != null)
                    {
                        currentPoint.EndPosition = InterpolatePartialLatLng(prevPoint.EndPosition, currentPoint.EndPosition);
                        anyInterpolated = true;
                        interpolatedCount++;
                    }
                    
                    // Add point only if both positions are set afterwards
                    if (anyInterpolated && currentPoint.StartPosition != null && currentPoint.EndPosition != null)
                    {
                        result.Add(currentPoint);
                    }
                    else
                    {
                        skippedCount++;
                    }
                }
                else if (prevPoint == null && nextPoint != null)
                {
                    // No previous point - interpolate partial positions from next
                    var anyInterpolated = false;
                    
                    // With only a next valid point, the next point's start supplies the zero
                    // coordinates.
                    if (currentPoint.StartPosition != null && nextPoint.StartPosition != null)
                    {
                        currentPoint.StartPosition = InterpolatePartialLatLng(nextPoint.StartPosition, currentPoint.StartPosition);
                        anyInterpolated = true;
                        interpolatedCount++;
                    }
                    if (currentPoint.EndPosition != null && nextPoint.StartPosition != null)
                    {
                        currentPoint.EndPosition = InterpolatePartialLatLng(nextPoint.StartPosition, currentPoint.EndPosition);
                        anyInterpolated = true;
                        interpolatedCount++;
                    }
                    
                    // Add point only if both positions are set afterwards
                    if (anyInterpolated && currentPoint.StartPosition != null && currentPoint.EndPosition != null)
                    {
                        result.Add(currentPoint);
                    }
                    else
                    {
                        skippedCount++;
                    }
                }
                else
                {
                    // No reference points available - skip
                    skippedCount++;
                }
            }
            
            if (interpolatedCount > 0 || skippedCount > 0)
            {
                _logger.LogDebug("GPS interpolation completed. Interpolated: {InterpolatedCount}, Skipped: {SkippedCount}, Total: {TotalCount}",
                    interpolatedCount, skippedCount, dataPoints.Count);
            }
            
            return result;
        }

        /// <summary>
        /// Works per coordinate, with an exact zero treated as missing. For example, partial (0,
        /// 8.5) with reference (50.1, 8.4) gives (50.1, 8.5).
        /// </summary>
        private LatLng InterpolatePartialLatLng(LatLng referencePos, LatLng partialPos)
        {
            // Use existing values from partial position, interpolate missing ones from reference
            var interpolatedLat = (partialPos.Lat != 0) ? partialPos.Lat : referencePos.Lat;
            var interpolatedLng = (partialPos.Lng != 0) ? partialPos.Lng : referencePos.Lng;
            
            return new LatLng(interpolatedLat, interpolatedLng);
        }

        private DataPointZdr6020? FindPreviousValidPoint(List<DataPointZdr6020> dataPoints, int currentIndex)
        {
            // Scans backwards from the point just before currentIndex and returns the nearest
            // point that has both positions, or null when there is none.
            for (int i = currentIndex - 1; i >= 0; i--)
            {
                if (dataPoints[i].StartPosition != null && dataPoints[i].EndPosition != null)
                {
                    return dataPoints[i];
                }
            }
            return null;
        }

        private DataPointZdr6020? FindNextValidPoint(List<DataPointZdr6020> dataPoints, int currentIndex)
        {
            // Scans forwards in the same way and returns null when no later point has both
            // positions.
            for (int i = currentIndex + 1; i < dataPoints.Count; i++)
            {
                if (dataPoints[i].StartPosition != null && dataPoints[i].EndPosition != null)
                {
                    return dataPoints[i];
                }
            }
            return null;
        }

        private LatLng InterpolateLatLng(LatLng pos1, LatLng pos2, double factor)
        {
            // Plain linear interpolation on latitude and longitude, where factor 0 returns pos1
            // and factor 1 returns pos2.
            var interpolatedLat = pos1.Lat + (pos2.Lat - pos1.Lat) * factor;
            var interpolatedLng = pos1.Lng + (pos2.Lng - pos1.Lng) * factor;
            return new LatLng(interpolatedLat, interpolatedLng);
        }

        private bool Save(string fileName, MetaZdr6020 meta, List<DataPointZdr6020> dataPoints)
        {
            try
            {
                // The whole document, including the interpolation, is built before any file
                // operation, so an exception here leaves an existing file untouched.
                var document = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), new XElement("ZMDF", new XAttribute("version", "2.0"), GetMeasurementRunXElement(meta, dataPoints)));

                // The old file is deleted only once the document exists. If document.Save then
                // fails, no file of that name remains.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                document.Save(fileName);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as false, and ImportZdrAsync records that in
                // the line's Success.
                _logger.LogError(ex, "Failed to save ZMDF file. FileName: {FileName}, DataPointCount: {Count}", 
                    fileName, dataPoints?.Count ?? 0);
                return false;
            }
        }

        private static string ExtractPathFromExcelHyperlink(string link)
        {
            var path = string.Empty;

            // Takes the text between the first two double quotes and turns "/" into "\", so
            // =HYPERLINK("media/a.wav";"a") gives "media\a.wav". Without a closing quote the
            // result is empty, and File.Exists on the bare directory path then returns false, so
            // nothing is added.
            var indexStart = link.IndexOf('"');
            var indexEnd = link.Substring(indexStart + 1).IndexOf('"');

            if (indexEnd >= 0)
            {
                path = link.Substring(indexStart + 1, indexEnd).Replace("/", "\\");
            }
            return path;
        }
    }
}
