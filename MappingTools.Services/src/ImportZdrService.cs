/*
 * Imports a tab-separated ZDR6020 measurement export and writes one ZMDF XML file for each
 * measured lane beside the source file. ImportZdrAsync reads the fixed metadata rows and detects
 * the decimal separator and the date cultures. It then finds the RL columns in the header row and
 * lets TryResolveLayout score candidate column layouts against sampled data rows to locate the
 * marker block. GetDataPoints turns each parsable data row into a DataPointZdr6020 for one lane.
 * Save runs that list through InterpolatePositions, which fills in or drops points with missing
 * GPS positions, and then writes the XML. Failures are reported through the returned
 * ImportZdrResult, and the service keeps no state between calls apart from its logger.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using MappingTools.Core;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;

namespace MappingTools.Services
{
    public class ImportZdrService : IImportZdrService
    {
        /// <summary>
        /// Zero-based index of the column header row. The metadata rows above it hold their value
        /// in the second tab-separated field, which GetMetaValue reads.
        /// </summary>
        private const int HeaderLineIndex = 18;
        /// <summary>
        /// Zero-based index of the first data row. A file needs at least 20 lines to have one.
        /// </summary>
        private const int FirstDataLineIndex = 19;
        /// <summary>
        /// Column count of one lane's RL block: RL, minimum, maximum, standard deviation and pass
        /// count.
        /// </summary>
        private const int LaneWidthWithoutDc = 5;
        /// <summary>
        /// Width that makes GetDataPoints also read a sixth, DC column for each lane. Any other
        /// resolved width leaves DC unread.
        /// </summary>
        private const int LaneWidthWithDc = 6;
        /// <summary>
        /// Target sample size for layout scoring and date sampling. The step between probed rows is
        /// the data row count divided by this, at least 1, so files with fewer than 100 data rows
        /// are probed row by row.
        /// </summary>
        private const int LayoutProbeRowCount = 50;

        /// <summary>
        /// Cultures tried by ResolveDataCulture, in this order, once the metadata, current and
        /// invariant cultures all fail to read every sampled data-row date. The first that reads
        /// them all wins.
        /// </summary>
        private static readonly string[] FallbackDateCultureNames =
        {
            "en-US", "en-GB", "de-DE", "fr-FR", "it-IT", "es-ES", "pt-PT",
            "nl-NL", "pl-PL", "el-GR", "bg-BG", "sv-SE", "ko-KR", "cs-CZ"
        };

        private readonly ILogger<ImportZdrService> _logger;

        public ImportZdrService(ILogger<ImportZdrService> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns a result instead of throwing. A missing file, too few rows, an unreadable start
        /// position or interval, no RL column, an unresolved layout or no data points each set an
        /// error message. Any exception from the steps in between becomes the message through the
        /// catch at the end.
        /// </summary>
        public async Task<ImportZdrResult> ImportZdrAsync(string filename, DecimalSeparatorUnit decimalSeparatorUnit)
        {
            _logger.LogInformation("Starting ZDR import. FileName: {FileName}, DecimalSeparator: {DecimalSeparator}",
                filename, decimalSeparatorUnit);

            var result = new ImportZdrResult();

            try
            {
                // The existence check and the read are separate steps; a file removed or locked in
                // between throws and is caught at the end.
                if (File.Exists(filename))
                {
                    _logger.LogDebug("Reading ZDR file lines with ISO-8859-1 encoding");
                    // Latin-1 maps every byte to one character, so decoding cannot fail. The whole
                    // file is held in memory as lines.
                    string[] dataLines = await File.ReadAllLinesAsync(filename, Encoding.GetEncoding("iso-8859-1"));
                    if (dataLines.Length <= FirstDataLineIndex)
                    {
                        _logger.LogError("ZDR file does not contain any data rows. FileName: {FileName}, LineCount: {LineCount}",
                            filename, dataLines.Length);
                        result.Success = false;
                        result.ErrorMessage = "Die Datei enthält keine Datenzeilen.";
                        return result;
                    }
                    // Meta Daten auslesen
                    MetaZdr6020 metaData = new MetaZdr6020();
                    // Only the decimal separator is set. The rest of this NumberFormatInfo keeps
                    // its defaults, and it is used for every number in the file, metadata
                    // included.
                    var numberFormatInfo = new NumberFormatInfo();
                    if (decimalSeparatorUnit != DecimalSeparatorUnit.Auto)
                    {
                        numberFormatInfo.NumberDecimalSeparator = decimalSeparatorUnit == DecimalSeparatorUnit.Comma ? "," : ".";
                    }
                    else
                    {
                        // Auto detection looks only at column 0 of the first data row, the
                        // position. "16.150" gives "." and "16,150" gives ",", while a whole
                        // number such as "16" or a blank row throws and ends the import through
                        // the outer catch.
                        if (dataLines[FirstDataLineIndex].Split('\t')[0].IndexOf('.') != -1)
                            numberFormatInfo.NumberDecimalSeparator = ".";
                        else if (dataLines[FirstDataLineIndex].Split('\t')[0].IndexOf(',') != -1)
                            numberFormatInfo.NumberDecimalSeparator = ",";
                        else
                            throw new Exception("Couldn't recognize the decimal seperators");
                    }

                    // Metadata rows by index: 0 is the device info, 1 the date and 2 the name.
                    // Rows 10 and 17 are never read.
                    ParseDeviceInfo(GetMetaValue(dataLines, 0), metaData, filename);
                    metaData.Name = GetMetaValue(dataLines, 2);
                    CultureInfo? cultureInfo = null;
                    DateTime dateTimeBuffer;
                    string dateString = GetMetaValue(dataLines, 1);
                    // The metadata date is first tried with the current culture. Only when that
                    // fails is every installed culture tried, and the first that parses it wins.
                    if (!DateTime.TryParse(dateString, out dateTimeBuffer))
                    {
                        // Exceptions from individual cultures are swallowed so one failing culture
                        // does not stop the search. If none matches, cultureInfo stays null and
                        // the import fails below.
                        foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
                        {
                            try
                            {
                                // NoCurrentDateDefault gives a time-only string the minimum date
                                // instead of today's date.
                                if (DateTime.TryParse(dateString, culture, DateTimeStyles.NoCurrentDateDefault, out dateTimeBuffer))
                                {
                                    cultureInfo = culture;
                                    break;
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                    else
                    {
                        cultureInfo = CultureInfo.CurrentCulture;
                    }

                    if (cultureInfo == null)
                        throw new Exception("Couldn't recognize the date/time format!");

                    // Data rows may use a different date format from the metadata row, so their
                    // culture is resolved separately, starting from the metadata culture. It is
                    // only used for the per-row timestamps.
                    var dataCultureInfo = ResolveDataCulture(dataLines, cultureInfo, filename);

                    // Holds the value from whichever parse above succeeded.
                    metaData.Date = dateTimeBuffer;
                    metaData.DeviceType = DeviceType.Zdr6020;
                    metaData.Region = GetMetaValue(dataLines, 3);
                    metaData.Street = GetMetaValue(dataLines, 4);
                    // True only when the trimmed value is exactly "0"; anything else, including an
                    // empty value, gives false.
                    metaData.Direction = GetMetaValue(dataLines, 5).Trim().Equals("0");
                    metaData.Line = GetMetaValue(dataLines, 6);
                    string positionOffset = GetMetaValue(dataLines, 7);
                    // An unreadable start position ends the import with the raw value quoted in
                    // the message.
                    if (!TryParseDouble(positionOffset, numberFormatInfo, out double positionOffsetD))
                    {
                        _logger.LogError("Invalid start position in ZDR metadata. FileName: {FileName}, Value: {Value}",
                            filename, positionOffset);
                        result.Success = false;
                        result.ErrorMessage = "Die Startposition konnte nicht gelesen werden (Wert: '" + positionOffset + "').";
                        return result;
                    }

                    // Scaled by 1000 and rounded to the nearest integer, with ties going to even,
                    // so "16.150" gives 16150. A value beyond the Int32 range throws and is caught
                    // at the end.
                    metaData.PositionOffset = Convert.ToInt32(positionOffsetD * 1000d);
                    string interval = GetMetaValue(dataLines, 8);
                    if (!TryParseDouble(interval, numberFormatInfo, out double intervalD))
                    {
                        _logger.LogError("Invalid interval in ZDR metadata. FileName: {FileName}, Value: {Value}",
                            filename, interval);
                        result.Success = false;
                        result.ErrorMessage = "Das Messintervall konnte nicht gelesen werden (Wert: '" + interval + "').";
                        return result;
                    }

                    // Same scaling as the start position: an interval of "0.1" gives 100.
                    metaData.Interval = Convert.ToInt32(intervalD * 1000d);
                    metaData.Side = GetMetaValue(dataLines, 9);
                    metaData.Comment = GetMetaValue(dataLines, 11);
                    metaData.Driver = GetMetaValue(dataLines, 12);
                    // These fields do not follow row order: row 13 is the client, row 14 the order
                    // ID and row 15 the order date.
                    metaData.OrderDate = GetMetaValue(dataLines, 15);
                    metaData.ClientName = GetMetaValue(dataLines, 13);
                    metaData.OrderID = GetMetaValue(dataLines, 14);
                    metaData.MarkingPreSettings = GetMetaValue(dataLines, 16);

                    // Datalayout mit Hilfe der Kopfzeile erkennen (robust gegen lokalisierte Kopfzeilen
                    // wie z.B. das USA-Layout, in dem der Marker-Block statt "Marker" eine abweichend
                    // benannte Spalte besitzt)
                    var headerArray = dataLines[HeaderLineIndex].Split('\t');
                    // Every header column that reads RL, trimmed and compared case-insensitively,
                    // marks the start of one lane's block. Their count is the lane count.
                    var rlIndices = new List<int>();
                    for (int i = 0; i < headerArray.Length; i++)
                    {
                        if (headerArray[i].Trim().Equals("RL", StringComparison.OrdinalIgnoreCase))
                            rlIndices.Add(i);
                    }

                    if (rlIndices.Count == 0)
                    {
                        _logger.LogError("ZDR header does not contain an RL column. FileName: {FileName}, Header: {Header}",
                            filename, dataLines[HeaderLineIndex]);
                        result.Success = false;
                        result.ErrorMessage = "Unbekanntes Dateiformat: In der Kopfzeile wurde keine RL-Spalte gefunden.";
                        return result;
                    }

                    int lineCount = rlIndices.Count;
                    bool singleLine = lineCount == 1;
                    // The first RL column anchors lane 1. Lanes 2 and 3 are found at multiples of
                    // the resolved lane width from it, not at the other RL positions.
                    int rlStartIndex = rlIndices[0];

                    int laneWidth, markerIndex;
                    // The marker block is located from the data itself rather than from the header
                    // text, so the header only supplies the RL positions.
                    if (!TryResolveLayout(dataLines, headerArray, rlIndices, numberFormatInfo, out laneWidth, out markerIndex))
                    {
                        _logger.LogError("ZDR column layout could not be determined. FileName: {FileName}, RlColumns: {RlColumns}, Header: {Header}",
                            filename, string.Join(",", rlIndices), dataLines[HeaderLineIndex]);
                        result.Success = false;
                        result.ErrorMessage = "Unbekanntes Dateiformat: Die Spaltenstruktur der Datei konnte nicht erkannt werden.";
                        return result;
                    }

                    // Only a resolved width of exactly 6 turns on DC parsing. A measured RL
                    // spacing of 7, for example, still reads just five RL columns per lane.
                    bool hasDcColumn = laneWidth == LaneWidthWithDc;

                    // The header name of the marker column is checked only for logging;
                    // markerIndex is used as resolved whatever the column is called.
                    if (!headerArray[markerIndex].Trim().Equals("Marker", StringComparison.OrdinalIgnoreCase))
                    {
                        _logger.LogInformation("Localized ZDR header detected. Marker column {MarkerIndex} is named '{Found}'. FileName: {FileName}",
                            markerIndex, headerArray[markerIndex].Trim(), filename);
                    }

                    _logger.LogDebug("ZDR column layout resolved. RlColumns: {CountRl}, LaneWidth: {LaneWidth}, MarkerIndex: {MarkerIndex}, HasDc: {HasDc}",
                        lineCount, laneWidth, markerIndex, hasDcColumn);

                    // All lanes share markerIndex, so markers, references, weather, speed, GPS and
                    // media come from the same columns for every lane; only the RL block differs.
                    var datalinePoints = GetDataPoints(filename, rlStartIndex, markerIndex, hasDcColumn, dataLines, numberFormatInfo, dataCultureInfo);
                    _logger.LogDebug("Processed Line 1 data points. Count: {Count}", datalinePoints.Count);

                    // Left empty for a single lane, so the checks and saves below treat lanes 2
                    // and 3 as having no points.
                    var datalinePoints2 = new List<DataPointZdr6020>();
                    var datalinePoints3 = new List<DataPointZdr6020>();
                    // With more than one RL column, lane 2 and lane 3 are both read, whatever the
                    // RL count is.
                    if (!singleLine)
                    {
                        datalinePoints2 = GetDataPoints(filename, rlStartIndex + laneWidth, markerIndex, hasDcColumn, dataLines, numberFormatInfo, dataCultureInfo);
                        _logger.LogDebug("Processed Line 2 data points. Count: {Count}", datalinePoints2.Count);

                        datalinePoints3 = GetDataPoints(filename, rlStartIndex + laneWidth * 2, markerIndex, hasDcColumn, dataLines, numberFormatInfo, dataCultureInfo);
                        _logger.LogDebug("Processed Line 3 data points. Count: {Count}", datalinePoints3.Count);
                    }

                    // The import fails here only when no lane yielded a point. An empty lane 1 is
                    // still saved below when another lane has points.
                    if (datalinePoints.Count == 0 && datalinePoints2.Count == 0 && datalinePoints3.Count == 0)
                    {
                        _logger.LogError("ZDR import did not produce any data points. FileName: {FileName}, DataRows: {DataRows}",
                            filename, dataLines.Length - FirstDataLineIndex);
                        result.Success = false;
                        result.ErrorMessage = "Aus der Datei konnten keine Messpunkte gelesen werden.";
                        return result;
                    }

                    // The whole path is lowercased before ".xls" is replaced, e.g.
                    // "D:\Runs\A1.XLS" gives "d:\runs\a1_L1.zmdf".
                    // A name without ".xls" gets ".xls" in place of its extension first, so the source is
                    // never overwritten.
                    string xlsFileName = filename.ToLowerInvariant().Contains(".xls")
                        ? filename.ToLowerInvariant()
                        : Path.ChangeExtension(filename.ToLowerInvariant(), null) + ".xls";
                    string outputFileName = xlsFileName.Replace(".xls", "_L1.zmdf");
                    // Save interpolates GPS positions before writing, so the file can hold fewer
                    // measurements than datalinePoints.Count, which is the figure the log reports.
                    bool saveResult = Save(outputFileName, metaData, datalinePoints);
                    
                    result.Lines.Add(new ImportZdrLine
                    {
                        LineType = ImportZdrLineType.Line1,
                        Success = saveResult,
                        Filename = outputFileName
                    });

                    if (saveResult)
                    {
                        _logger.LogInformation("Line 1 saved successfully. FileName: {FileName}, DataPoints: {Count}",
                            outputFileName, datalinePoints.Count);
                    }
                    else
                    {
                        _logger.LogWarning("Failed to save Line 1. FileName: {FileName}", outputFileName);
                    }

                    if (!singleLine)
                    {
                        // An empty lane 2 or 3 writes no file and adds no entry to result.Lines.
                        if (datalinePoints2.Any())
                        {
                            // Lane files differ only in their suffix, and all of them carry the
                            // same metadata element.
                            string outputFileName2 = xlsFileName.Replace(".xls", "_L2.zmdf");
                            bool saveResult2 = Save(outputFileName2, metaData, datalinePoints2);
                            
                            result.Lines.Add(new ImportZdrLine
                            {
                                LineType = ImportZdrLineType.Line2,
                                Success = saveResult2,
                                Filename = outputFileName2
                            });

                            if (saveResult2)
                            {
                                _logger.LogInformation("Line 2 saved successfully. FileName: {FileName}, DataPoints: {Count}",
                                    outputFileName2, datalinePoints2.Count);
                            }
                            else
                            {
                                _logger.LogWarning("Failed to save Line 2. FileName: {FileName}", outputFileName2);
                            }
                        }

                        if (datalinePoints3.Any())
                        {
                            string outputFileName3 = xlsFileName.Replace(".xls", "_L3.zmdf");
                            bool saveResult3 = Save(outputFileName3, metaData, datalinePoints3);
                            
                            result.Lines.Add(new ImportZdrLine
                            {
                                LineType = ImportZdrLineType.Line3,
                                Success = saveResult3,
                                Filename = outputFileName3
                            });

                            if (saveResult3)
                            {
                                _logger.LogInformation("Line 3 saved successfully. FileName: {FileName}, DataPoints: {Count}",
                                    outputFileName3, datalinePoints3.Count);
                            }
                            else
                            {
                                _logger.LogWarning("Failed to save Line 3. FileName: {FileName}", outputFileName3);
                            }
                        }
                    }

                    // Overall success depends on the lane 1 save alone. A failed lane 2 or 3 save
                    // shows only in that lane's own ImportZdrLine.
                    if (saveResult)
                    {
                        result.Success = true;
                        _logger.LogInformation("ZDR import completed successfully. SourceFile: {FileName}, TotalLines: {LineCount}",
                            filename, result.Lines.Count);
                    }
                    else
                    {
                        result.Success = false;
                        result.ErrorMessage = "Fehler beim Speichern der ZMDF-Datei";
                        _logger.LogWarning("ZDR import failed. SourceFile: {FileName}, Error: {Error}",
                            filename, result.ErrorMessage);
                    }
                }
                else
                {
                    result.Success = false;
                    result.ErrorMessage = "Datei existiert nicht";
                    _logger.LogWarning("ZDR import failed. File does not exist: {FileName}", filename);
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                // Any exception, such as unrecognised decimal separators or dates, becomes the
                // error message as it stands.
                result.ErrorMessage = ex.Message;
                _logger.LogError(ex, "ZDR import failed with exception. SourceFile: {FileName}", filename);
            }

            return result;
        }

        /// <summary>
        /// Reads one lane from every data row. Column 0 is the position, column 1 the timestamp and
        /// rlStartIndex the start of the lane's RL block. Offsets from markerIndex hold markers
        /// (+0), temperature (+1), humidity (+2), speed (+3), references (+4), start longitude and
        /// latitude (+5, +6), end longitude and latitude (+7, +8), speech links (+9 to +11) and
        /// image links (+12 onwards). A row that fails to parse is logged and skipped, and the rest
        /// keep file order.
        /// </summary>
        private List<DataPointZdr6020> GetDataPoints(string filename, int rlStartIndex, int markerIndex, bool hasDcColumn, string[] dataLines, NumberFormatInfo numberFormatInfo, CultureInfo dataCulture)
        {
            var dataPoints = new List<DataPointZdr6020>();
            int parsedCount = 0;
            int skippedCount = 0;
            for (int i = FirstDataLineIndex; i < dataLines.Length; i++)
            {
                // Blank rows are passed over without being counted as skipped.
                if (string.IsNullOrWhiteSpace(dataLines[i]))
                {
                    continue;
                }

                try
                {
                    var splitDataline = dataLines[i].Split('\t');
                    var datapoint = new DataPointZdr6020();
                    datapoint.FileName = filename;
                    // Longitude sits before latitude in each pair of coordinate columns.
                    var ze_Lat_e = double.Parse(splitDataline[markerIndex + 8], numberFormatInfo);
                    var ze_Long_e = double.Parse(splitDataline[markerIndex + 7], numberFormatInfo);
                    var ze_Lat_a_St = double.Parse(splitDataline[markerIndex + 6], numberFormatInfo);
                    var ze_Long_a_St = double.Parse(splitDataline[markerIndex + 5], numberFormatInfo);
                    // Only a pair of two zeros means no position. A pair with one zero is kept,
                    // and InterpolatePositions may later fill in the zero.
                    if (ze_Lat_e != 0 || ze_Long_e != 0)
                        datapoint.EndPosition = new LatLng(ze_Lat_e, ze_Long_e);
                    else
                        datapoint.EndPosition = null;

                    if (ze_Lat_a_St != 0 || ze_Long_a_St != 0)
                        datapoint.StartPosition = new LatLng(ze_Lat_a_St, ze_Long_a_St);
                    else
                        datapoint.StartPosition = null;

                    // Rounded as the metadata start position is: 16.150 becomes 16150, where a cast
                    // would truncate 16149.999... to 16149.
                    datapoint.Position = Convert.ToInt32(double.Parse(splitDataline[0], numberFormatInfo) * 1000);
                    // Parsed with the culture from ResolveDataCulture. A failure throws, so the
                    // catch below skips the whole row.
                    if (!DateTime.TryParse(splitDataline[1], dataCulture, DateTimeStyles.NoCurrentDateDefault, out DateTime datapointDatetime))
                        throw new Exception("Couldn't recognize the date/time format!");
                    datapoint.Date = datapointDatetime;

                    // A "-" RL value drops the row for this lane without counting it as skipped.
                    // The coordinates, position and date above must still have parsed, or the row
                    // counts as skipped instead.
                    if (splitDataline[rlStartIndex] == "-")
                        continue;
                    datapoint.RL = double.Parse(splitDataline[rlStartIndex], numberFormatInfo);
                    // A "-" minimum or maximum falls back to the RL value. Standard deviation and
                    // pass count must be numeric, or the row is skipped.
                    datapoint.RLMin = (splitDataline[rlStartIndex + 1] != "-") ? double.Parse(splitDataline[rlStartIndex + 1], numberFormatInfo) : datapoint.RL;
                    datapoint.RLMax = (splitDataline[rlStartIndex + 2] != "-") ? double.Parse(splitDataline[rlStartIndex + 2], numberFormatInfo) : datapoint.RL;
                    datapoint.RLStdDev = double.Parse(splitDataline[rlStartIndex + 3], numberFormatInfo);
                    datapoint.RLPass = int.Parse(splitDataline[rlStartIndex + 4], numberFormatInfo);
                    // DC is read only in the six-column layout and only when the row reaches that
                    // column. Rounding goes away from zero, so 2.5 gives 3 and -2.5 gives -3. An
                    // unparsable value only logs a warning, and the row is kept.
                    if (hasDcColumn && splitDataline.Length > rlStartIndex + 5)
                    {
                        string dcText = splitDataline[rlStartIndex + 5].Trim();
                        if (!string.IsNullOrEmpty(dcText) && dcText != "-")
                        {
                            if (double.TryParse(dcText, NumberStyles.Float, numberFormatInfo, out var dcVal))
                            {
                                datapoint.DC = (int)Math.Round(dcVal, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                _logger.LogWarning("Invalid DC value. FileName: {FileName}, Line: {LineNumber}, Column: {ColumnIndex}, Value: {Value}", filename, i, rlStartIndex + 5, dcText);
                            }
                        }
                    }
                    var markerText = splitDataline[markerIndex].Trim();
                    if (markerText.Length > 0)
                    {
                        // Markers are ";"-separated entries made of a number and a label joined by
                        // "_". For example, "0.25_A;1.5_B" gives markers at 250 and 1500 labelled
                        // A and B. An entry without "_" throws and skips the row, and only the
                        // text up to a second "_" becomes the label.
                        var markers = markerText.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var marker in markers)
                        {
                            var markerArray = marker.Trim().Split('_');
                            datapoint.Markers.Add(new Marker(double.Parse(markerArray[0], numberFormatInfo) * 1000, markerArray[1]));
                        }
                    }
                    // Temperature and humidity are parsed as integers, so a decimal value in
                    // either column throws and skips the row.
                    datapoint.Temperature = int.Parse(splitDataline[markerIndex + 1], numberFormatInfo);
                    datapoint.Humidity = int.Parse(splitDataline[markerIndex + 2], numberFormatInfo);
                    // The speed column is divided by 3.6, so 36 gives 10. Rounding to 13 decimals
                    // trims floating-point noise from the division.
                    datapoint.Speed = double.Round((double.Parse(splitDataline[markerIndex + 3], numberFormatInfo) / 3.6), 13);
                    var referenceText = splitDataline[markerIndex + 4].Trim();
                    if (referenceText.Length > 0)
                    {
                        // References use the same number_label format as markers, with the number
                        // scaled by 1000.
                        var references = referenceText.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var reference in references)
                        {
                            var refArray = reference.Trim().Split('_');
                            datapoint.References.Add(new Reference(double.Parse(refArray[0], numberFormatInfo) * 1000, refArray[1]));
                        }
                    }

                    // Sprachansage
                    for (int j = markerIndex + 9; j <= markerIndex + 11; j++)
                    {
                        try
                        {
                            var soundFile = ExtractPathFromExcelHyperlink(splitDataline[j]);
                            // An empty extracted path yields the directory followed by a
                            // backslash, which File.Exists reports as false.
                            if (File.Exists(Path.GetDirectoryName(filename) + "\\" + soundFile))
                            {
                                datapoint.Speeches.Add(soundFile);
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.LogDebug(ex, "Failed to extract speech file. FileName: {FileName}, Line: {LineNumber}, Column: {ColumnIndex}", filename, i, j);
                        }
                    }

                    // Bilder
                    if (splitDataline.Length > markerIndex + 11)
                    {
                        for (int j = markerIndex + 12; j < splitDataline.Length; j++)
                        {
                            try
                            {
                                var imageFile = ExtractPathFromExcelHyperlink(splitDataline[j]);
                                if (File.Exists(Path.GetDirectoryName(filename) + "\\" + imageFile))
                                {
                                    datapoint.Images.Add(imageFile);
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.LogDebug(ex, "Failed to extract image file. FileName: {FileName}, Line: {LineNumber}, Column: {ColumnIndex}", filename, i, j);
                            }
                        }
                    }
                    dataPoints.Add(datapoint);
                    parsedCount++;
                }
                catch (Exception ex)
                {
                    // A row that fails anywhere above, including an index past the end of the row,
                    // counts as skipped and is left out of this lane.
                    skippedCount++;
                    _logger.LogWarning(ex, "Failed to parse data point. FileName: {FileName}, Line: {LineNumber}, Parsed: {ParsedCount}, Skipped: {SkippedCount}",
                        filename, i, parsedCount, skippedCount);
                }
            }

            // Total counts every line after the header, including blank rows and "-" RL rows, so
            // Parsed plus Skipped can be lower.
            if (skippedCount > 0)
            {
                _logger.LogWarning("Data point parsing completed with errors. FileName: {FileName}, Total: {Total}, Parsed: {ParsedCount}, Skipped: {SkippedCount}",
                    filename, dataLines.Length - FirstDataLineIndex, parsedCount, skippedCount);
            }

            return dataPoints;
        }

        /// <summary>
        /// Picks the culture for the data-row timestamps by how many sampled dates it reads. It
        /// tries the metadata culture, then the current culture, then the invariant culture, and
        /// returns the first that reads every sample. Failing that, it takes the first fallback
        /// culture with a Gregorian calendar that reads every sample. Failing that, it takes the
        /// primary candidate with the most hits, ties going to the earlier one, or the metadata
        /// culture when none reads any.
        /// </summary>
        private CultureInfo ResolveDataCulture(string[] dataLines, CultureInfo metaDataCulture, string filename)
        {
            var dateSamples = GetDateSamples(dataLines);
            // Without samples there is nothing to compare, so the metadata culture is used.
            if (dateSamples.Count == 0)
            {
                return metaDataCulture;
            }

            var candidates = new List<CultureInfo> { metaDataCulture };
            // Duplicates are left out so the same culture is not scored twice.
            if (!candidates.Contains(CultureInfo.CurrentCulture))
            {
                candidates.Add(CultureInfo.CurrentCulture);
            }
            if (!candidates.Contains(CultureInfo.InvariantCulture))
            {
                candidates.Add(CultureInfo.InvariantCulture);
            }

            CultureInfo? bestCulture = null;
            int bestScore = 0;
            foreach (var candidate in candidates)
            {
                int score = CountParsableDates(dateSamples, candidate);
                if (score == dateSamples.Count)
                {
                    LogResolvedDataCulture(candidate, metaDataCulture, filename);
                    return candidate;
                }
                // Only the three primary candidates feed the best partial match. Fallback cultures
                // count only when they read every sample.
                if (score > bestScore)
                {
                    bestScore = score;
                    bestCulture = candidate;
                }
            }

            // The data rows may use a regional format that differs from the system culture.
            // Check common date formats and pick the one that reads all sampled dates.
            foreach (var cultureName in FallbackDateCultureNames)
            {
                CultureInfo candidate;
                try
                {
                    // GetCultureInfo throws CultureNotFoundException for a name the runtime does
                    // not know, and such names are passed over.
                    candidate = CultureInfo.GetCultureInfo(cultureName);
                }
                catch (CultureNotFoundException)
                {
                    continue;
                }

                // A culture whose default calendar is not Gregorian would read the dates in that
                // calendar, so it is skipped.
                if (candidate.Calendar is not GregorianCalendar)
                {
                    continue;
                }

                if (CountParsableDates(dateSamples, candidate) == dateSamples.Count)
                {
                    LogResolvedDataCulture(candidate, metaDataCulture, filename);
                    return candidate;
                }
            }

            // The warning names the culture that will be used, falling back to the metadata
            // culture's name when no candidate read a single date.
            _logger.LogWarning("No culture could read all date values of the data rows. FileName: {FileName}, BestCulture: {Culture}, Matches: {Score}/{Total}",
                filename, bestCulture?.Name ?? metaDataCulture.Name, bestScore, dateSamples.Count);
            return bestCulture ?? metaDataCulture;
        }

        private void LogResolvedDataCulture(CultureInfo dataCulture, CultureInfo metaDataCulture, string filename)
        {
            // Logs only when the culture chosen for the data rows differs from the metadata
            // culture.
            if (Equals(dataCulture, metaDataCulture))
            {
                return;
            }

            _logger.LogInformation("Data rows use a different date format than the metadata. FileName: {FileName}, MetaCulture: {MetaCulture}, DataCulture: {DataCulture}",
                filename, metaDataCulture.Name, dataCulture.Name);
        }

        /// <summary>
        /// Takes the trimmed column 1 text of evenly spaced data rows, using the same step as
        /// ScoreLayout. For example, 230 data rows give a step of 4 and 58 probed rows. Blank rows
        /// and rows without date text add nothing.
        /// </summary>
        private static List<string> GetDateSamples(string[] dataLines)
        {
            var samples = new List<string>();
            int availableRows = dataLines.Length - FirstDataLineIndex;
            if (availableRows <= 0)
            {
                return samples;
            }

            int step = Math.Max(1, availableRows / LayoutProbeRowCount);
            for (int i = FirstDataLineIndex; i < dataLines.Length; i += step)
            {
                if (string.IsNullOrWhiteSpace(dataLines[i]))
                {
                    continue;
                }

                var columns = dataLines[i].Split('\t');
                if (columns.Length > 1 && columns[1].Trim().Length > 0)
                {
                    samples.Add(columns[1].Trim());
                }
            }

            return samples;
        }

        /// <summary>
        /// Counts the samples the culture parses, using NoCurrentDateDefault as the per-row parse
        /// does, so the score matches what GetDataPoints will accept.
        /// </summary>
        private static int CountParsableDates(List<string> samples, CultureInfo culture)
        {
            int count = 0;
            foreach (var sample in samples)
            {
                if (DateTime.TryParse(sample, culture, DateTimeStyles.NoCurrentDateDefault, out _))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the second tab-separated field of a metadata row, or an empty string when the
        /// row is missing or has no tab. Later fields are ignored.
        /// </summary>
        private static string GetMetaValue(string[] dataLines, int lineIndex)
        {
            if (lineIndex < 0 || lineIndex >= dataLines.Length)
            {
                return string.Empty;
            }

            var splitData = dataLines[lineIndex].Split('\t');
            if (splitData.Length <= 1)
            {
                return string.Empty;
            }

            return splitData[1];
        }

        private static bool TryParseDouble(string value, NumberFormatInfo numberFormatInfo, out double parsed)
        {
            // Trims the value first, then allows a sign, an exponent and group separators. Bad
            // input gives false rather than an exception, so the caller can report the offending
            // value.
            return double.TryParse(value.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, numberFormatInfo, out parsed);
        }

        /// <summary>
        /// Splits the device info row into a name and a serial number. Text before "S/N", or
        /// failing that "N/S", is the name and text after it the serial, so "Unit S/N 123" gives
        /// "Unit" and "123". Without a marker, a final all-digit word is taken as the serial ("Unit
        /// 123"); otherwise the whole value is the name and the serial is empty. Both of these
        /// marker-less cases log a warning.
        /// </summary>
        private void ParseDeviceInfo(string infoValue, MetaZdr6020 metaData, string filename)
        {
            int serialMarkerIndex = infoValue.IndexOf("S/N", StringComparison.OrdinalIgnoreCase);
            if (serialMarkerIndex < 0)
            {
                serialMarkerIndex = infoValue.IndexOf("N/S", StringComparison.OrdinalIgnoreCase);
            }

            if (serialMarkerIndex >= 0)
            {
                metaData.DeviceName = infoValue.Substring(0, serialMarkerIndex).Trim();
                metaData.SerialNumber = infoValue.Substring(serialMarkerIndex + 3).Trim();
                return;
            }

            string[] infoParts = infoValue.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (infoParts.Length > 1 && infoParts[infoParts.Length - 1].All(char.IsDigit))
            {
                metaData.SerialNumber = infoParts[infoParts.Length - 1];
                metaData.DeviceName = string.Join(" ", infoParts, 0, infoParts.Length - 1);
            }
            else
            {
                metaData.DeviceName = infoValue.Trim();
                metaData.SerialNumber = string.Empty;
            }

            _logger.LogWarning("Serial number marker not found in ZDR info line. FileName: {FileName}, Value: {Value}, DeviceName: {DeviceName}, SerialNumber: {SerialNumber}",
                filename, infoValue, metaData.DeviceName, metaData.SerialNumber);
        }

        /// <summary>
        /// Resolves the per-line block width and the start index of the marker block from the
        /// actual column structure. This keeps the import independent of the header wording, so
        /// a localized header (e.g. the US layout, where the Marker block is not named "Marker")
        /// does not shift the resolved columns by one.
        /// </summary>
        private bool TryResolveLayout(string[] dataLines, string[] headerArray, List<int> rlIndices, NumberFormatInfo numberFormatInfo, out int laneWidth, out int markerIndex)
        {
            laneWidth = 0;
            markerIndex = 0;

            int rlStartIndex = rlIndices[0];
            int lineCount = rlIndices.Count;

            // Candidates in priority order: the measured spacing between the first two RL columns,
            // then 6, then 5, without duplicates. Since only a higher score replaces the best,
            // ties go to the earlier candidate.
            var widthCandidates = new List<int>();
            if (lineCount > 1)
            {
                widthCandidates.Add(rlIndices[1] - rlIndices[0]);
            }
            if (!widthCandidates.Contains(LaneWidthWithDc))
            {
                widthCandidates.Add(LaneWidthWithDc);
            }
            if (!widthCandidates.Contains(LaneWidthWithoutDc))
            {
                widthCandidates.Add(LaneWidthWithoutDc);
            }

            int bestScore = 0;

            foreach (var width in widthCandidates)
            {
                // A spacing under 5 cannot hold an RL block and is skipped.
                if (width < LaneWidthWithoutDc)
                {
                    continue;
                }

                // The marker block follows the last lane's RL block. RL columns at 3, 9 and 15
                // with width 6 put it at 3 + 3 × 6 = 21. A single RL column at 3 tries 9 for width
                // 6 and 8 for width 5.
                int candidateMarkerIndex = rlStartIndex + lineCount * width;
                // A marker index outside the header row rules the candidate out.
                if (candidateMarkerIndex >= headerArray.Length)
                {
                    continue;
                }

                int score = ScoreLayout(dataLines, candidateMarkerIndex, numberFormatInfo);
                _logger.LogDebug("ZDR layout candidate evaluated. LaneWidth: {LaneWidth}, MarkerIndex: {MarkerIndex}, Score: {Score}",
                    width, candidateMarkerIndex, score);

                if (score > bestScore)
                {
                    bestScore = score;
                    laneWidth = width;
                    markerIndex = candidateMarkerIndex;
                }
            }

            // Returns false when no candidate scored a single row, which leaves both outputs at 0.
            return bestScore > 0;
        }

        /// <summary>
        /// Scores a layout candidate by checking whether the presumed marker block actually
        /// holds the marker fields: track temperature, humidity, speed, reference marker and
        /// the GPS coordinates. A misaligned layout reads other columns there and scores
        /// low even though the column positions line up.
        /// </summary>
        private static int ScoreLayout(string[] dataLines, int markerIndex, NumberFormatInfo numberFormatInfo)
        {
            // Offsets in the marker block expected to hold numbers: temperature, humidity, speed
            // and the four coordinates. Offsets 0 and 4 are checked as marker lists instead.
            int[] numericFieldOffsets = { 1, 2, 3, 5, 6, 7, 8 };

            int score = 0;
            int availableRows = dataLines.Length - FirstDataLineIndex;
            int step = Math.Max(1, availableRows / LayoutProbeRowCount);

            for (int i = FirstDataLineIndex; i < dataLines.Length; i += step)
            {
                if (string.IsNullOrWhiteSpace(dataLines[i]))
                {
                    continue;
                }

                var splitDataline = dataLines[i].Split('\t');
                // Rows too short to reach the last coordinate do not count.
                if (splitDataline.Length <= markerIndex + 8)
                {
                    continue;
                }

                if (!IsMarkerLike(splitDataline[markerIndex], numberFormatInfo) ||
                    !IsMarkerLike(splitDataline[markerIndex + 4], numberFormatInfo))
                {
                    continue;
                }

                int numericHits = 0;
                bool allNumeric = true;
                foreach (var offset in numericFieldOffsets)
                {
                    var field = splitDataline[markerIndex + offset].Trim();
                    // Empty and "-" fields neither help nor hurt, but a single non-numeric field
                    // disqualifies the row.
                    if (field.Length == 0 || field == "-")
                    {
                        continue;
                    }

                    if (!double.TryParse(field, NumberStyles.Float | NumberStyles.AllowThousands, numberFormatInfo, out _))
                    {
                        allNumeric = false;
                        break;
                    }

                    numericHits++;
                }

                // A row counts when it has at least 3 numeric fields and none that fail to parse.
                // The score is the number of such rows among those probed.
                if (allNumeric && numericHits >= 3)
                {
                    score++;
                }
            }

            return score;
        }

        /// <summary>
        /// Accepts an empty or "-" cell, or ";"-separated entries each made of a number, "_" and a
        /// non-empty label, matching what GetDataPoints parses. "1.5_A" passes, while "1.5_" and
        /// "A" fail.
        /// </summary>
        private static bool IsMarkerLike(string value, NumberFormatInfo numberFormatInfo)
        {
            var trimmed = value.Trim();
            if (trimmed.Length == 0 || trimmed == "-")
            {
                return true;
            }

            var entries = trimmed.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var entry in entries)
            {
                var parts = entry.Trim().Split('_');
                if (parts.Length < 2 || parts[1].Length == 0)
                {
                    return false;
                }

                if (!double.TryParse(parts[0], NumberStyles.Float | NumberStyles.AllowThousands, numberFormatInfo, out _))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Wraps the metadata element and one element per point after interpolation, so points that
        /// InterpolatePositions drops never reach the file.
        /// </summary>
        private XElement GetMeasurementRunXElement(MetaZdr6020 meta, List<DataPointZdr6020> dataPoints)
        {
            var dataPointsOut = InterpolatePositions(dataPoints);

            return new XElement("MeasurementRun", 
                new XAttribute("device", "ZDR6020"),
                meta.GetXElement(), 
                new XElement("Measurements", 
                    dataPointsOut.Select(rp => rp.GetXElement())));
        }

        /// <summary>
        /// Builds the list that is written to file. Points with both positions pass unchanged.
        /// Others are completed from the nearest complete points before and after them in list
        /// order, or dropped. A lane without any complete point yields an empty list.
        /// </summary>
        private List<DataPointZdr6020> InterpolatePositions(List<DataPointZdr6020> dataPoints)
        {
            var result = new List<DataPointZdr6020>();
            int interpolatedCount = 0;
            int skippedCount = 0;

            for (int i = 0; i < dataPoints.Count; i++)
            {
                var current = dataPoints[i];

                // Fall 1: StartPosition UND EndPosition sind vorhanden
                if (current.StartPosition != null && current.EndPosition != null)
                {
                    result.Add(current);
                    continue;
                }

                // Suche vorherigen und nächsten Punkte mit vorhandener Position
                var prevPoint = FindPreviousValidPoint(dataPoints, i);
                var nextPoint = FindNextValidPoint(dataPoints, i);

                // Fall 2: Punkt liegt dazwischen (beide Referenzpunkte vorhanden)
                if (prevPoint != null && nextPoint != null)
                {
                    var enhanced = current;
                    if (enhanced.StartPosition == null)
                    {
                        // A missing position takes the midpoint between the previous complete
                        // point's end and the next complete point's start. An end at (48.0, 11.0)
                        // and a start at (48.2, 11.4) give (48.1, 11.2). A point missing both
                        // positions gets that same value for start and end.
                        enhanced.StartPosition = InterpolateLatLng(prevPoint.EndPosition!, nextPoint.StartPosition!, 0.5);
                        interpolatedCount++;
                    }
                    if (enhanced.EndPosition == null)
                    {
                        enhanced.EndPosition = InterpolateLatLng(prevPoint.EndPosition!, nextPoint.StartPosition!, 0.5);
                        interpolatedCount++;
                    }
                    result.Add(enhanced);
                }
                // Fall 3: Punkt liegt am Ende (nur vorheriger Referenzpunkt vorhanden)
                else if (prevPoint != null && nextPoint == null)
                {
                    var enhanced = current;
                    bool hasPositionData = false;
                    
                    // Any present position has a zero latitude or longitude filled in from the
                    // previous complete point's end.
                    if (enhanced.StartPosition != null && prevPoint.EndPosition != null)
                    {
                        enhanced.StartPosition = InterpolatePartialLatLng(prevPoint.EndPosition, enhanced.StartPosition);
                        hasPositionData = true;
                        interpolatedCount++;
                    }
                    if (enhanced.EndPosition != null && prevPoint.EndPosition != null)
                    {
                        enhanced.EndPosition = InterpolatePartialLatLng(prevPoint.EndPosition, enhanced.EndPosition);
                        hasPositionData = true;
                        interpolatedCount++;
                    }
                    
                    // Fallback: Wenn Position nicht vorhanden, überspringe
                    if (!hasPositionData || enhanced.StartPosition == null || enhanced.EndPosition == null)
                    {
                        skippedCount++;
                    }
                    else
                    {
                        result.Add(enhanced);
                    }
                }
                // Fall 4: Punkt liegt am Anfang (nur nächster Referenzpunkt vorhanden)
                else if (prevPoint == null && nextPoint != null)
                {
                    var enhanced = current;
                    bool hasPositionData = false;
                    
                    // Mirrors the case above, filling zeros from the next complete point's start.
                    if (enhanced.StartPosition != null && nextPoint.StartPosition != null)
                    {
                        enhanced.StartPosition = InterpolatePartialLatLng(nextPoint.StartPosition, enhanced.StartPosition);
                        hasPositionData = true;
                        interpolatedCount++;
                    }
                    if (enhanced.EndPosition != null && nextPoint.StartPosition != null)
                    {
                        enhanced.EndPosition = InterpolatePartialLatLng(nextPoint.StartPosition, enhanced.EndPosition);
                        hasPositionData = true;
                        interpolatedCount++;
                    }
                    
                    // Fallback: Wenn Position nicht vorhanden, überspringe
                    if (!hasPositionData || enhanced.StartPosition == null || enhanced.EndPosition == null)
                    {
                        skippedCount++;
                    }
                    else
                    {
                        result.Add(enhanced);
                    }
                }
                // Fall 5: Punkt liegt isoliert (keine Referenzpunkte vorhanden)
                else
                {
                    skippedCount++;
                }
            }

            // Interpolated counts positions, not points, so one point can add two.
            if (interpolatedCount > 0 || skippedCount > 0)
            {
                _logger.LogDebug("GPS interpolation completed. Interpolated: {InterpolatedCount}, Skipped: {SkippedCount}, Total: {TotalCount}",
                    interpolatedCount, skippedCount, dataPoints.Count);
            }

            return result;
        }

        /// <summary>
        /// Keeps each non-zero coordinate of partialPos and takes the reference's value where it is
        /// zero. For example, (0, 11.5) against (48.1, 11.4) gives (48.1, 11.5).
        /// </summary>
        private LatLng InterpolatePartialLatLng(LatLng referencePos, LatLng partialPos)
        {
            // partialPos hat entweder Lat oder Long auf 0
            double lat = (partialPos.Lat != 0) ? partialPos.Lat : referencePos.Lat;
            double lng = (partialPos.Lng != 0) ? partialPos.Lng : referencePos.Lng;
            return new LatLng(lat, lng);
        }

        /// <summary>
        /// Scans backward from the index for the nearest point that has both positions. The current
        /// point itself is never returned.
        /// </summary>
        private DataPointZdr6020? FindPreviousValidPoint(List<DataPointZdr6020> dataPoints, int currentIndex)
        {
            for (int i = currentIndex - 1; i >= 0; i--)
            {
                if (dataPoints[i].StartPosition != null && dataPoints[i].EndPosition != null)
                    return dataPoints[i];
            }
            return null;
        }

        /// <summary>
        /// Scans forward from the index for the nearest point that has both positions, excluding
        /// the current point.
        /// </summary>
        private DataPointZdr6020? FindNextValidPoint(List<DataPointZdr6020> dataPoints, int currentIndex)
        {
            for (int i = currentIndex + 1; i < dataPoints.Count; i++)
            {
                if (dataPoints[i].StartPosition != null && dataPoints[i].EndPosition != null)
                    return dataPoints[i];
            }
            return null;
        }

        /// <summary>
        /// Interpolates each coordinate linearly: factor 0 gives pos1, 1 gives pos2 and 0.5 the
        /// midpoint. No great-circle correction is applied.
        /// </summary>
        private LatLng InterpolateLatLng(LatLng pos1, LatLng pos2, double factor)
        {
            double lat = pos1.Lat + (pos2.Lat - pos1.Lat) * factor;
            double lng = pos1.Lng + (pos2.Lng - pos1.Lng) * factor;
            return new LatLng(lat, lng);
        }

        /// <summary>
        /// Writes the ZMDF document and reports success as a bool, logging any exception instead of
        /// throwing. The XML tree, interpolation included, is built before any existing file is
        /// deleted, so a failure while building leaves that file untouched.
        /// </summary>
        private bool Save(string fileName, MetaZdr6020 meta, List<DataPointZdr6020> dataPoints)
        {
            try
            {
                var root = new XElement("ZMDF",
                    new XAttribute("version", "2.0"),
                    GetMeasurementRunXElement(meta, dataPoints));

                var document = new XDocument(
                    new XDeclaration("1.0", "UTF-8", "yes"),
                    root);

                // An existing output is deleted before saving. A failing delete is caught like any
                // other error, and the old file stays.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                document.Save(fileName);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to save ZMDF file. FileName: {FileName}, DataPointCount: {Count}", fileName, dataPoints?.Count ?? 0);
                return false;
            }
        }

        /// <summary>
        /// Returns the text between the first two double quotes, with "/" turned into "\". For
        /// example, x"a/b.wav"y gives a\b.wav. With fewer than two quotes the result is empty.
        /// </summary>
        private static string ExtractPathFromExcelHyperlink(string link)
        {
            string path = String.Empty;
            int startIndex = link.IndexOf('"');
            int endIndex = link.Substring(startIndex + 1).IndexOf('"');
            if (endIndex >= 0)
            {
                path = link.Substring(startIndex + 1, endIndex).Replace("/", @"\");
            }
            return path;
        }
    }
}
