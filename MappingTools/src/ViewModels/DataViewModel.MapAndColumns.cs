/*
 * Builds map marker lists for two kinds of measurement and publishes them over the weak-reference
 * messenger. It also loads column visibility flags and column headers for three grid column sets,
 * and removes jobs from the selection. Both map builders wait briefly and read a colour profile
 * whose id is stored in settings. Each measurement with usable coordinates becomes a map object
 * coloured by that profile and the light/dark style. The selected entry is lifted to the top
 * z-index, and the list is sent with the zoom flag. Job removal keeps SelectedJob on a remaining
 * entry where possible, and RemoveDatabase holds _ignoreSelectedJobChanged true during bulk
 * removal.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Services;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace MappingTools.ViewModels {

    /// <summary>
    /// ViewModel für die Datenansicht.
    /// </summary>
    public partial class DataViewModel : BaseViewModel {

        /// <summary>
        /// Generiert die Liste der MeasurementZrs für die Karte. Für jeden Job den Job und Datensätze laden 
        /// und entsprechende Karten-geeignete Datenstruktur erzeugen.
        /// </summary>
        private async Task GenerateMapListZrsAsync(bool zoomToRect) {
            // Notwendige Verzögerung um nicht von ItemsSource des Grids überholt zu werden!!!
            await Task.Delay(200);

            // Gets one entry per measurement that has coordinates and a loaded profile. Entries
            // whose chosen geometry value is null are dropped only after all indices have been
            // assigned.
            List<MapMeasurement> mapList = new List<MapMeasurement>();
            // Any SelectedStyle value other than Light counts as dark mode, so unknown or default
            // style values get dark-theme colors.
            bool isDarkMode = Properties.Settings.Default.SelectedStyle != (int)SelectedStyle.Light;

            // Jobbezogenes Einstellungenprofil laden
            var profileId = _settingsService.Get<Guid>($"Profile_Zrs_{SelectedMapGeometryZrs}", Guid.Empty);

            // zIndex and order start at 0 and both advance once per added marker, so ordinary
            // markers stack in recording order. For example, the third marker by DateTime gets
            // ZIndex 2 and Order 2.
            var zIndex = 0;
            var order = 0;
            // Only measurements with both latitude and longitude take part. They are sorted
            // ascending by DateTime, so Order follows recording time. A measurement with a null
            // coordinate gets no marker and uses up no index.
            foreach (var measurement in MeasurementsZrs.Where(c => c.GPSLat != null && c.GPSLong != null).OrderBy(c => c.DateTime)) {
                // The same profile id is looked up on every pass. If the lookup yields null, the
                // measurement is skipped before zIndex or order advance, so skipped entries leave
                // no gap.
                var profile = await _profileService.GetAsync(profileId);
                if (profile == null) continue;

                // SelectedMapGeometryZrs chooses the geometry value for the marker and both its
                // colours: 0 picks GeometryValue1, 1 picks GeometryValue2, and any other value
                // picks GeometryValue3. The profile turns that same value into colours using the
                // dark-mode flag, so colour always matches the displayed geometry.
                var mapMeasurement = new MapMeasurement {
                    MeasurementID = measurement.MeasurementID,
                    GPSLat = measurement.GPSLat,
                    GPSLong = measurement.GPSLong,
                    ZIndex = zIndex,
                    Order = order,
                    GeometryValue = SelectedMapGeometryZrs switch {
                        0 => measurement.GeometryValue1,
                        1 => measurement.GeometryValue2,
                        _ => measurement.GeometryValue3
                    },
                    BackgroundColor = SelectedMapGeometryZrs switch {
                        0 => profile.GetBackgroundColor(measurement.GeometryValue1, isDarkMode),
                        1 => profile.GetBackgroundColor(measurement.GeometryValue2, isDarkMode),
                        _ => profile.GetBackgroundColor(measurement.GeometryValue3, isDarkMode)
                    },
                    ForegroundColor = SelectedMapGeometryZrs switch {
                        0 => profile.GetForegroundColor(measurement.GeometryValue1, isDarkMode),
                        1 => profile.GetForegroundColor(measurement.GeometryValue2, isDarkMode),
                        _ => profile.GetForegroundColor(measurement.GeometryValue3, isDarkMode)
                    }
                };

                // The selected measurement is matched by MeasurementID. It gets ZIndex 1000000 so
                // it draws above the sequential indices of the other markers. The counter still
                // advances, so the next marker continues the sequence.
                if (SelectedMeasurementZrs != null && SelectedMeasurementZrs.MeasurementID == mapMeasurement.MeasurementID) {
                    mapMeasurement.IsSelected = true;
                    mapMeasurement.ZIndex = 1000000;
                }
                mapList.Add(mapMeasurement);
                // Both counters advance only for added markers, so skipped or filtered
                // measurements do not shift later indices.
                zIndex++;
                order++;
            }

            // Removal happens after indexing, so the remaining markers can have gaps in ZIndex and
            // Order (for example 0, 2, 3), but their relative order is kept.
            mapList.RemoveAll(c => c.GeometryValue is null);

            // The finished list goes to registered recipients of MapMeasurementsChangedMessage,
            // and zoomToRect is passed on unchanged.
            WeakReferenceMessenger.Default.Send(new MapMeasurementsChangedMessage(mapList, zoomToRect));
        }

        /// <summary>
        /// Generiert die Liste der MeasurementZdr für die Karte. Für jeden Job den Job und Datensätze laden 
        /// und entsprechende Karten-geeignete Datenstruktur erzeugen.
        /// </summary>
        private async Task GenerateMapListZdrAsync(bool zoomToRect) {
            // Notwendige Verzögerung um nicht von ItemsSource des Grids überholt zu werden!!!
            await Task.Delay(200);

            // Holds segment objects for the ZDR map, each with a start and end coordinate instead
            // of a single point.
            var mapList = new List<MapMeasurementZdr>();
            bool isDarkMode = Properties.Settings.Default.SelectedStyle != (int)SelectedStyle.Light;

            // ZDR: fester Profil-Key
            var profileId = _settingsService.Get<Guid>("Profile_Zdr", Guid.Empty);

            // zIndex advances once per added segment, so segments stack in the order in which
            // MeasurementsZdr yields them.
            int zIndex = 0;
            int order = 0;

            // A segment needs a start GPS point, an end GPS point and an RL value. RL must be
            // non-null because its Value is read below. Unlike the ZRS list, nothing is sorted
            // here, so the collection order decides stacking.
            foreach (var measurement in MeasurementsZdr.Where(c => c.StartGps != null && c.EndGps != null && c.RL != null)) {
                // Same skip rule as the ZRS builder: with no profile, the measurement is passed
                // over before any counter advances.
                var profile = await _profileService.GetAsync(profileId);
                if (profile == null) continue;

                // Position is cast to int and serves as the segment identity, and the cast
                // truncates toward zero, so a position of 12.7 becomes 12. Line colour comes from
                // the profile service's ZDR colour mapping of RL. Text colour comes from the
                // profile's foreground colour for RL in the current style.
                var mapMeasurement = new MapMeasurementZdr {
                    // ID – für ZDR ist Position eine sinnvolle eindeutige Zahl
                    Position = (int)measurement.Position,
                    GeometryValue = measurement.RL,

                    // Farbe des gezeichneten Streckensegments
                    Color = _profileService.GetColorForValueZdr(measurement.RL.Value),
                    // Farbe der Textinfos
                    InfoColor = profile.GetForegroundColor(measurement.RL.Value, isDarkMode),

                    ZIndex = zIndex,

                    // Koordinaten: nimm Start als Polylinien-Start, Ende als Polylinien-Ende
                    StartLat = measurement.StartGps.Lat,
                    StartLong = measurement.StartGps.Lng,
                    EndLat = measurement.EndGps.Lat,
                    EndLong = measurement.EndGps.Lng
                };

                // Selection is matched on the same truncated integer position. The matching
                // segment is marked selected and raised to ZIndex 1000000 so it draws on top.
                if (SelectedMeasurementZdr != null) {
                    if ((int)SelectedMeasurementZdr.Position == mapMeasurement.Position) {
                        mapMeasurement.IsSelected = true;
                        mapMeasurement.ZIndex = 1000000;
                    }
                }

                mapList.Add(mapMeasurement);
                zIndex++;
                order++;
            }

            // Segments without a geometry value are left out of the published list.
            mapList.RemoveAll(c => c.GeometryValue is null);

            // Uses its own message type, so receivers can tell ZDR segment lists apart from ZRS
            // marker lists.
            WeakReferenceMessenger.Default.Send(new MapMeasurementsZdrChangedMessage(mapList, zoomToRect));
        }

        /// <summary>
        /// Spaltensichtbarkeiten für ZRM aus Settings laden und auf ColumnsZrm anwenden.
        /// Muss aufgerufen werden, bevor ColumnsZrm per XAML gebunden wird (Init in Ctor nach dem Experimentieren hat nicht funktioniert).
        /// </summary>
        private void LoadColumnSettingsZrm() {
            // Einstellunen aus Registry für ZRM lesen
            ColumnsZrm.Zrm_GeometryValue1 = _settingsService.Get<bool>("Zrm_GeometryValue1", true);
            // Each flag is read with a default that applies when no stored value exists. Headers
            // for the three geometry columns come from the helper by index 0, 1 and 2, matching
            // the GeometryValue1 to GeometryValue3 flags.
            ColumnZrm1 = _columnHelperService.GetGeometryColumnNameZrm(0);
            ColumnsZrm.Zrm_GeometryValue2 = _settingsService.Get<bool>("Zrm_GeometryValue2", true);
            ColumnZrm2 = _columnHelperService.GetGeometryColumnNameZrm(1);
            // Unlike the first two geometry columns, the third defaults to hidden in this set.
            ColumnsZrm.Zrm_GeometryValue3 = _settingsService.Get<bool>("Zrm_GeometryValue3", false);
            ColumnZrm3 = _columnHelperService.GetGeometryColumnNameZrm(2);
            ColumnsZrm.Zrm_MeasurementCount = _settingsService.Get<bool>("Zrm_MeasurementCount", true);
            ColumnsZrm.Zrm_Serial = _settingsService.Get<bool>("Zrm_Serial", true);
            ColumnsZrm.Zrm_DateTime = _settingsService.Get<bool>("Zrm_DateTime", true);
            // IsOnStandard defaults to hidden here, while the ZRS set defaults it to visible.
            ColumnsZrm.Zrm_IsOnStandard = _settingsService.Get<bool>("Zrm_IsOnStandard", false);
            ColumnsZrm.Zrm_UserName = _settingsService.Get<bool>("Zrm_UserName", true);
            ColumnsZrm.Zrm_AirHumidity = _settingsService.Get<bool>("Zrm_AirHumidity", true);
            ColumnsZrm.Zrm_GPSLong = _settingsService.Get<bool>("Zrm_GPSLong", true);
            ColumnsZrm.Zrm_GPSLat = _settingsService.Get<bool>("Zrm_GPSLat", true);
            ColumnsZrm.Zrm_GPSAltitude = _settingsService.Get<bool>("Zrm_GPSAltitude", true);
            // The GPS quality columns (Hdop, satellite count, validity) default to hidden in this
            // set.
            ColumnsZrm.Zrm_GPSHdop = _settingsService.Get<bool>("Zrm_GPSHdop", false);
            ColumnsZrm.Zrm_GPSSatCount = _settingsService.Get<bool>("Zrm_GPSSatCount", false);
            ColumnsZrm.Zrm_GPSIsValid = _settingsService.Get<bool>("Zrm_GPSIsValid", false);
            ColumnsZrm.Zrm_InclinoX = _settingsService.Get<bool>("Zrm_InclinoX", true);
            ColumnsZrm.Zrm_InclinoY = _settingsService.Get<bool>("Zrm_InclinoY", true);
            ColumnsZrm.Zrm_CompassAzimut = _settingsService.Get<bool>("Zrm_CompassAzimut", true);
            ColumnsZrm.Zrm_AirTemperature = _settingsService.Get<bool>("Zrm_AirTemperature", true);
            // ColumnAirTemperature is shared with the ZRS loader, which sets it through the same
            // argument-less helper call. Calling either loader leaves the same header.
            ColumnAirTemperature = _columnHelperService.GetAirTemperatureColumnName();
            ColumnSpeed = _columnHelperService.GetSpeedColumnName();
            // The distance header is built by the helper from the Zdr_Position text resource.
            ColumnDistance = _columnHelperService.GetDistanceColumnName(Properties.Text.Zdr_Position);

            // The standard-value columns are read in the same interleaved pattern, each visibility
            // flag followed by its header from the helper at index 0, 1 or 2.
            ColumnsZrm.Zrm_GeometryValue1Standard = _settingsService.Get<bool>("Zrm_GeometryValue1Standard", true);
            ColumnStandardZrm1 = _columnHelperService.GetGeometryColumnNameStandardZrm(0);
            ColumnsZrm.Zrm_GeometryValue2Standard = _settingsService.Get<bool>("Zrm_GeometryValue2Standard", true);
            ColumnStandardZrm2 = _columnHelperService.GetGeometryColumnNameStandardZrm(1);
            ColumnsZrm.Zrm_GeometryValue3Standard = _settingsService.Get<bool>("Zrm_GeometryValue3Standard", true);
            ColumnStandardZrm3 = _columnHelperService.GetGeometryColumnNameStandardZrm(2);
            ColumnsZrm.Zrm_Location = _settingsService.Get<bool>("Zrm_Location", true);
            ColumnsZrm.Zrm_Street = _settingsService.Get<bool>("Zrm_Street", true);
            ColumnsZrm.Zrm_Position = _settingsService.Get<bool>("Zrm_Position", true);
            ColumnsZrm.Zrm_Section = _settingsService.Get<bool>("Zrm_Section", true);
            ColumnsZrm.Zrm_Direction = _settingsService.Get<bool>("Zrm_Direction", true);
            ColumnsZrm.Zrm_Line = _settingsService.Get<bool>("Zrm_Line", true);
            ColumnsZrm.Zrm_Type = _settingsService.Get<bool>("Zrm_Type", true);
            ColumnsZrm.Zrm_MarkingMaterialManufacturer = _settingsService.Get<bool>("Zrm_MarkingMaterialManufacturer", true);
            ColumnsZrm.Zrm_MarkingMaterialProduct = _settingsService.Get<bool>("Zrm_MarkingMaterialProduct", true);
            ColumnsZrm.Zrm_MarkingMaterialCertificate = _settingsService.Get<bool>("Zrm_MarkingMaterialCertificate", true);
            ColumnsZrm.Zrm_MarkingMaterialNumber = _settingsService.Get<bool>("Zrm_MarkingMaterialNumber", true);
            // The grit and grip material columns appear only in this set, not in the ZRS set.
            ColumnsZrm.Zrm_GritMaterialBeads = _settingsService.Get<bool>("Zrm_GritMaterialBeads", true);
            ColumnsZrm.Zrm_GritMaterialType = _settingsService.Get<bool>("Zrm_GritMaterialType", true);
            ColumnsZrm.Zrm_GritMaterialMixture = _settingsService.Get<bool>("Zrm_GritMaterialMixture", true);
            ColumnsZrm.Zrm_GritMaterialNumber = _settingsService.Get<bool>("Zrm_GritMaterialNumber", true);
            ColumnsZrm.Zrm_GripMaterialManufacturer = _settingsService.Get<bool>("Zrm_GripMaterialManufacturer", true);
            ColumnsZrm.Zrm_GripMaterialProduct = _settingsService.Get<bool>("Zrm_GripMaterialProduct", true);
            ColumnsZrm.Zrm_GripMaterialType = _settingsService.Get<bool>("Zrm_GripMaterialType", true);
            ColumnsZrm.Zrm_GripMaterialNumber = _settingsService.Get<bool>("Zrm_GripMaterialNumber", true);
            ColumnsZrm.Zrm_Remarks = _settingsService.Get<bool>("Zrm_Remarks", true);
            // The picture column is hidden by default here, while the ZRS set shows it by default.
            ColumnsZrm.Zrm_Picture = _settingsService.Get<bool>("Zrm_Picture", false);
        }

        /// <summary>
        /// Spaltensichtbarkeiten für ZRS aus Settings laden und auf ColumnsZrs anwenden.
        /// Muss aufgerufen werden, bevor ColumnsZrs per XAML gebunden wird (Init in Ctor nach dem Experimentieren hat nicht funktioniert).
        /// </summary>
        private void LoadColumnSettingsZrs() {
            // Einstellunen aus Registry für ZRS lesen
            ColumnsZrs.Zrs_GeometryValue1 = _settingsService.Get<bool>("Zrs_GeometryValue1", true);
            // Every flag in this set defaults to visible when no stored value exists. Geometry
            // headers come from the helper's ZRS variant at index 0, 1 and 2.
            ColumnZrs1 = _columnHelperService.GetGeometryColumnNameZrs(0);
            ColumnsZrs.Zrs_GeometryValue2 = _settingsService.Get<bool>("Zrs_GeometryValue2", true);
            ColumnZrs2 = _columnHelperService.GetGeometryColumnNameZrs(1);
            ColumnsZrs.Zrs_GeometryValue3 = _settingsService.Get<bool>("Zrs_GeometryValue3", true);
            ColumnZrs3 = _columnHelperService.GetGeometryColumnNameZrs(2);
            // The colour column is part of this set and of the ZDR set, but not of the ZRM set.
            ColumnsZrs.Zrs_Color = _settingsService.Get<bool>("Zrs_Color", true);
            ColumnsZrs.Zrs_MeasurementCount = _settingsService.Get<bool>("Zrs_MeasurementCount", true);
            ColumnsZrs.Zrs_Serial = _settingsService.Get<bool>("Zrs_Serial", true);
            ColumnsZrs.Zrs_DateTime = _settingsService.Get<bool>("Zrs_DateTime", true);
            ColumnsZrs.Zrs_IsOnStandard = _settingsService.Get<bool>("Zrs_IsOnStandard", true);
            ColumnsZrs.Zrs_UserName = _settingsService.Get<bool>("Zrs_UserName", true);
            ColumnsZrs.Zrs_AirHumidity = _settingsService.Get<bool>("Zrs_AirHumidity", true);
            ColumnsZrs.Zrs_GPSLong = _settingsService.Get<bool>("Zrs_GPSLong", true);
            ColumnsZrs.Zrs_GPSLat = _settingsService.Get<bool>("Zrs_GPSLat", true);
            ColumnsZrs.Zrs_GPSAltitude = _settingsService.Get<bool>("Zrs_GPSAltitude", true);
            ColumnsZrs.Zrs_GPSHdop = _settingsService.Get<bool>("Zrs_GPSHdop", true);
            ColumnsZrs.Zrs_GPSSatCount = _settingsService.Get<bool>("Zrs_GPSSatCount", true);
            ColumnsZrs.Zrs_GPSIsValid = _settingsService.Get<bool>("Zrs_GPSIsValid", true);
            ColumnsZrs.Zrs_AirTemperature = _settingsService.Get<bool>("Zrs_AirTemperature", true);
            // Sets the same shared ColumnAirTemperature property as the ZRM loader.
            ColumnAirTemperature = _columnHelperService.GetAirTemperatureColumnName();
            // Headers for the standard-value columns come from the helper's ZRS standard variant,
            // using the same three indices as the plain geometry columns.
            ColumnsZrs.Zrs_GeometryValue1Standard = _settingsService.Get<bool>("Zrs_GeometryValue1Standard", true);
            ColumnStandardZrs1 = _columnHelperService.GetGeometryColumnNameStandardZrs(0);
            ColumnsZrs.Zrs_GeometryValue2Standard = _settingsService.Get<bool>("Zrs_GeometryValue2Standard", true);
            ColumnStandardZrs2 = _columnHelperService.GetGeometryColumnNameStandardZrs(1);
            ColumnsZrs.Zrs_GeometryValue3Standard = _settingsService.Get<bool>("Zrs_GeometryValue3Standard", true);
            ColumnStandardZrs3 = _columnHelperService.GetGeometryColumnNameStandardZrs(2);
            ColumnsZrs.Zrs_Location = _settingsService.Get<bool>("Zrs_Location", true);
            ColumnsZrs.Zrs_Street = _settingsService.Get<bool>("Zrs_Street", true);
            ColumnsZrs.Zrs_Position = _settingsService.Get<bool>("Zrs_Position", true);
            ColumnsZrs.Zrs_Section = _settingsService.Get<bool>("Zrs_Section", true);
            ColumnsZrs.Zrs_Direction = _settingsService.Get<bool>("Zrs_Direction", true);
            ColumnsZrs.Zrs_Type = _settingsService.Get<bool>("Zrs_Type", true);
            ColumnsZrs.Zrs_MarkingMaterialManufacturer = _settingsService.Get<bool>("Zrs_MarkingMaterialManufacturer", true);
            ColumnsZrs.Zrs_MarkingMaterialProduct = _settingsService.Get<bool>("Zrs_MarkingMaterialProduct", true);
            ColumnsZrs.Zrs_MarkingMaterialCertificate = _settingsService.Get<bool>("Zrs_MarkingMaterialCertificate", true);
            ColumnsZrs.Zrs_MarkingMaterialNumber = _settingsService.Get<bool>("Zrs_MarkingMaterialNumber", true);
            ColumnsZrs.Zrs_Remarks = _settingsService.Get<bool>("Zrs_Remarks", true);
            // The sign-specific columns (name, order number, format, condition, code) exist only
            // in this set.
            ColumnsZrs.Zrs_SignName = _settingsService.Get<bool>("Zrs_SignName", true);
            ColumnsZrs.Zrs_OrderNumber = _settingsService.Get<bool>("Zrs_OrderNumber", true);
            ColumnsZrs.Zrs_Format = _settingsService.Get<bool>("Zrs_Format", true);
            ColumnsZrs.Zrs_Picture = _settingsService.Get<bool>("Zrs_Picture", true);
            ColumnsZrs.Zrs_Condition = _settingsService.Get<bool>("Zrs_Condition", true);
            ColumnsZrs.Zrs_SignCode = _settingsService.Get<bool>("Zrs_SignCode", true);
        }

        /// <summary>
        /// Spaltensichtbarkeiten für ZDR aus Settings laden und auf ColumnsZdr anwenden.
        /// Muss aufgerufen werden, bevor ColumnsZdr per XAML gebunden wird (Init in Ctor nach dem Experimentieren hat nicht funktioniert).
        /// </summary>
        private void LoadColumnSettingsZdr() {
            // Einstellunen aus Registry für ZDR lesen
            ColumnsZdr.Zdr_Color = _settingsService.Get<bool>("Zdr_Color", true);
            // The other ZDR flags are plain stored booleans that default to visible. Only the DC
            // column also depends on the loaded data.
            ColumnsZdr.Zdr_Position = _settingsService.Get<bool>("Zdr_Position", true);
            ColumnsZdr.Zdr_Date = _settingsService.Get<bool>("Zdr_Date", true);
            ColumnsZdr.Zdr_Rl = _settingsService.Get<bool>("Zdr_Rl", true);
            ColumnsZdr.Zdr_RlMax = _settingsService.Get<bool>("Zdr_RlMax", true);
            ColumnsZdr.Zdr_RlMin = _settingsService.Get<bool>("Zdr_RlMin", true);
            ColumnsZdr.Zdr_RlStdDev = _settingsService.Get<bool>("Zdr_RlStdDev", true);
            ColumnsZdr.Zdr_RlPass = _settingsService.Get<bool>("Zdr_RlPass", true);
            // The DC column shows only when at least one loaded measurement has a DC value and the
            // stored flag allows it. A null MeasurementsZdr counts as false through the "is true"
            // pattern. Because of the && short-circuit, the setting is not read when no DC data
            // exists. The result reflects MeasurementsZdr at call time, so it is only meaningful
            // after the measurements are loaded.
            ColumnsZdr.Zdr_Dc = MeasurementsZdr?.Any(m => m.DC != null) is true && _settingsService.Get<bool>("Zdr_Dc", true);
            ColumnsZdr.Zdr_Temperature = _settingsService.Get<bool>("Zdr_Temperature", true);
            ColumnsZdr.Zdr_Humidity = _settingsService.Get<bool>("Zdr_Humidity", true);
            ColumnsZdr.Zdr_Speed = _settingsService.Get<bool>("Zdr_Speed", true);
            ColumnsZdr.Zdr_Reference = _settingsService.Get<bool>("Zdr_Reference", true);
            ColumnsZdr.Zdr_Marker = _settingsService.Get<bool>("Zdr_Marker", true);
            ColumnsZdr.Zdr_NrImages = _settingsService.Get<bool>("Zdr_NrImages", true);
            ColumnsZdr.Zdr_NrSpeech = _settingsService.Get<bool>("Zdr_NrSpeech", true);
            ColumnsZdr.Zdr_StartPosition = _settingsService.Get<bool>("Zdr_StartPosition", true);
            ColumnsZdr.Zdr_EndPosition = _settingsService.Get<bool>("Zdr_EndPosition", true);
        }



        /// <summary>
        /// Entfernt einen Job aus der Auswahl.
        /// </summary>
        public void RemoveJob(Guid tempId, Guid jobId) {
            // A job is identified by the pair of TempId and JobId. If no entry matches both, the
            // method does nothing.
            var selectedJob = SelectedJobs.FirstOrDefault(c => c.TempId == tempId && c.JobId == jobId);
            if (selectedJob != null) {
                // When the removed job is the current selection, the selection is moved before the
                // removal, so SelectedJob never points at a job that has already left the list.
                if (SelectedJob != null && SelectedJob.TempId == tempId && SelectedJob.JobId == jobId) {

                    // Auswahl verschieben um Fokus zu behalten
                    int index = SelectedJobs.IndexOf(selectedJob);
                    // Selection moves to the previous entry. For example, with jobs [A, B, C],
                    // removing the selected B selects A. Removing the selected A gives null here,
                    // and the step after removal picks B.
                    SelectedJob = index > 0 ? SelectedJobs[index - 1] : null;

                    // Removal happens after SelectedJob is reassigned, so the previous neighbour
                    // is still at index - 1 when it is read.
                    SelectedJobs.Remove(selectedJob);

                    // Covers removal of the first entry: if any jobs remain, the new first one
                    // becomes selected, and SelectedJob stays null only when the list is empty.
                    if (SelectedJob == null && SelectedJobs.Any()) {
                        SelectedJob = SelectedJobs.First();
                    }
                } else {
                    // A job other than the current selection is removed, and SelectedJob is left
                    // unchanged.
                    SelectedJobs.Remove(selectedJob);
                }
            }
        }

        /// <summary>
        /// Entfernt alle Jobs, die zur angegebenen Datenbank (TempId) gehören, aus der Liste der ausgewählten Jobs.
        /// </summary>
        /// <param name="tempId">Die ID der zu entfernenden Datenbank.</param>
        public void RemoveDatabase(Guid tempId) {
            // The flag stays true for the whole bulk removal and is reset afterwards. The
            // selection is then settled once below rather than after each removal.
            _ignoreSelectedJobChanged = true;

            // Alle Jobs mit der angegebenen TempId aus der Liste entfernen
            foreach (var job in SelectedJobs.Where(c => c.TempId == tempId).ToList()) {
                // The loop runs over a ToList snapshot, because the standard collections throw if
                // modified while being enumerated with foreach. Each pass removes the first entry
                // that matches the TempId and JobId pair.
                var existingJob = SelectedJobs.FirstOrDefault(c => c.TempId == tempId && c.JobId == job.JobId);
                if (existingJob != null) {
                    SelectedJobs.Remove(existingJob);
                }
            }
            // Reset before the selection is settled, so the assignments below are not suppressed
            // by the flag.
            _ignoreSelectedJobChanged = false;

            // Falls kein Job mehr ausgewählt ist, enstprechendes Verhalten insitieren
            if (SelectedJob == null) {
                // Wenn noch Jobs vorhanden sind, nimm den ersten als ausgewählt
                if (SelectedJobs.Count > 0) {
                    // Used only when SelectedJob is already null; the first remaining job becomes
                    // the selection.
                    SelectedJob = SelectedJobs.First();
                } else {
                    // Keine Jobs mehr, SelectedJob auf null setzen und Event auslösen
                    SelectedJob = null;
                    // Assigning null to a property that is already null may not raise a change, so
                    // the handler is called directly to make sure the empty state is processed.
                    OnSelectedJobChanged(null);
                }
            }
        }

        /// <summary>
        /// Gibt den Positionswert formatiert als String für das angegebene Einheitensystem zurück.
        /// </summary>
        /// <param name="positionInMeters">Die Position in Metern.</param>
        /// <param name="unit">Die gewünschte Einheit für die Anzeige (ohne Einheitenangabe im String).</param>
        /// <returns>Der formatierte Positionswert als String.</returns>
        private string FormatPositionLabel(double positionInMeters, DistanceUnit unit) {
            // Kilometers divide by 1000 and round to 3 decimals, miles divide by 1609 and round to
            // 3 decimals, and any other unit is treated as meters and rounded to 1 decimal. For
            // example, 12345.678 m becomes 12.346 for kilometers and 12345.7 for meters.
            double value = unit switch {
                DistanceUnit.Kilometer => Math.Round(positionInMeters / 1000.0, 3),
                DistanceUnit.Miles => Math.Round(positionInMeters / 1609.0, 3),
                _ => Math.Round(positionInMeters, 1) // Meter
            };
            string unitStr = unit switch {
                DistanceUnit.Kilometer => "km",
                DistanceUnit.Miles => "mi",
                _ => "m"
            };
            // The result always has exactly two decimals in the current culture and no unit
            // suffix. For example, 12.346 becomes "12.35" and 12345.7 becomes "12345.70".
            return $"{value:F2}";
        }


    }
}
