/*
 * Declares, as public compile-time string constants named Setting_..., the keys for application
 * and view options, for the fields of three record kinds marked Zrm, Zrs and Zdr, for row heights
 * and profiles, and for copy, USB and report options. Most values are the identifier with the
 * leading Setting_ removed, so a key can be traced from its name or its text. The class holds no
 * state and no methods. Because every member is const, each value is copied into any assembly that
 * compiles against it, and a changed value reaches those assemblies only after they are rebuilt.
 */
namespace MappingTools.Helper
{
    public static class Constants
    {
        #region ApplicationSettings

        /// <summary>
        /// In this region a value usually equals the identifier after Setting_; for example,
        /// Setting_IsPinnedMap holds "IsPinnedMap". The exceptions are marked below, and a search
        /// by value must use the literal string rather than the identifier.
        /// </summary>
        public const string Setting_Culture = "Culture";
        public const string Setting_SelectedStyle = "SelectedStyle";
        public const string Setting_IsPinnedDatabase = "IsPinnedDatabase";
        public const string Setting_IsPinnedMap = "IsPinnedMap";
        public const string Setting_IsPinnedData = "IsPinnedData";
        public const string Setting_IsPinnedDetails = "IsPinnedDetails";
        
        /// <summary>
        /// Set apart from the four IsPinned keys above, this value keeps its View_ prefix
        /// ("View_IsPinnedChart") instead of the plain IsPinned form those keys use.
        /// </summary>
        public const string Setting_View_IsPinnedChart = "View_IsPinnedChart";

        /// <summary>
        /// All four chart keys carry the Chart_ prefix in both identifier and value, for example
        /// "Chart_ShowLegend".
        /// </summary>
        public const string Setting_Chart_UseProfileColors = "Chart_UseProfileColors";
        public const string Setting_Chart_ShowRLPassLine = "Chart_ShowRLPassLine";
        public const string Setting_Chart_ShowLegend = "Chart_ShowLegend";
        public const string Setting_Chart_UserHiddenByChoice = "Chart_UserHiddenByChoice";

        /// <summary>
        /// This is an exception to the naming rule: the identifier reads MapOpenStreetMapOpacity,
        /// while the value "OpenStreetMapOpacity" drops the leading Map.
        /// </summary>
        public const string Setting_MapOpenStreetMapOpacity = "OpenStreetMapOpacity";
        /// <summary>
        /// The numbered keys take their values from the longer stem of the value above, not from
        /// their own identifiers; for example, Setting_MapOpacity2 holds "OpenStreetMapOpacity2",
        /// not "MapOpacity2".
        /// </summary>
        public const string Setting_MapOpacity1 = "OpenStreetMapOpacity1";
        public const string Setting_MapOpacity2 = "OpenStreetMapOpacity2";
        public const string Setting_MapOpacity3 = "OpenStreetMapOpacity3";
        public const string Setting_MapShowZoomBar = "MapShowZoomBar";
        public const string Setting_MapShowMinimap = "MapShowMinimap";
        public const string Setting_MapDefaultZoom = "MapDefaultZoom";
        /// <summary>
        /// There is one default-geometry key per record kind, Zrm here and Zrs next, and no Zdr
        /// counterpart. The value ends with the kind, as in "MapDefaultGeometryZrs".
        /// </summary>
        public const string Setting_MapDefaultGeometryZrm = "MapDefaultGeometryZrm";
        public const string Setting_MapDefaultGeometryZrs = "MapDefaultGeometryZrs";

        public const string Setting_TemperatureUnit = "TemperatureUnit";
        public const string Setting_DistanceUnit = "DistanceUnit";
        public const string Setting_SpeedUnit = "SpeedUnit";
        /// <summary>
        /// This is another exception: the value "DecimalSeparatorUnit" carries a Unit suffix that
        /// the identifier lacks, unlike the three unit keys above, where identifier and value
        /// agree.
        /// </summary>
        public const string Setting_DecimalSeparator = "DecimalSeparatorUnit";

        #endregion

        #region FieldDefinition

        #region Zrm

        /// <summary>
        /// Zrm keys form three sets: this plain set, a _Detail set and an _Info set. Each value is
        /// "Zrm_" plus the field name plus any suffix; for example, Setting_Zrm_GPSLat_Detail holds
        /// "Zrm_GPSLat_Detail".
        /// </summary>
        public const string Setting_Zrm_GeometryValue1 = "Zrm_GeometryValue1";
        public const string Setting_Zrm_GeometryValue2 = "Zrm_GeometryValue2";
        public const string Setting_Zrm_GeometryValue3 = "Zrm_GeometryValue3";
        /// <summary>
        /// MeasurementCount exists only in the plain set; the _Detail set uses MeasurementNumber in
        /// the same position instead.
        /// </summary>
        public const string Setting_Zrm_MeasurementCount = "Zrm_MeasurementCount";
        /// <summary>
        /// Serial has neither a _Detail nor an _Info key, so it appears only in this plain set.
        /// </summary>
        public const string Setting_Zrm_Serial = "Zrm_Serial";
        public const string Setting_Zrm_DateTime = "Zrm_DateTime";
        public const string Setting_Zrm_IsOnStandard = "Zrm_IsOnStandard";
        public const string Setting_Zrm_UserName = "Zrm_UserName";
        public const string Setting_Zrm_AirHumidity = "Zrm_AirHumidity";
        public const string Setting_Zrm_GPSLong = "Zrm_GPSLong";
        public const string Setting_Zrm_GPSLat = "Zrm_GPSLat";
        public const string Setting_Zrm_GPSAltitude = "Zrm_GPSAltitude";
        public const string Setting_Zrm_GPSHdop = "Zrm_GPSHdop";
        public const string Setting_Zrm_GPSSatCount = "Zrm_GPSSatCount";
        public const string Setting_Zrm_GPSIsValid = "Zrm_GPSIsValid";
        public const string Setting_Zrm_InclinoX = "Zrm_InclinoX";
        public const string Setting_Zrm_InclinoY = "Zrm_InclinoY";
        public const string Setting_Zrm_CompassAzimut = "Zrm_CompassAzimut";
        public const string Setting_Zrm_AirTemperature = "Zrm_AirTemperature";
        /// <summary>
        /// The three Standard keys follow AirTemperature here and in the _Detail set, keeping the
        /// same order in both lists.
        /// </summary>
        public const string Setting_Zrm_GeometryValue1Standard = "Zrm_GeometryValue1Standard";
        public const string Setting_Zrm_GeometryValue2Standard = "Zrm_GeometryValue2Standard";
        public const string Setting_Zrm_GeometryValue3Standard = "Zrm_GeometryValue3Standard";
        /// <summary>
        /// The block from Location through Remarks, twenty keys, is exactly the list repeated with
        /// the _Info suffix below, and none of these twenty has a _Detail key.
        /// </summary>
        public const string Setting_Zrm_Location = "Zrm_Location";
        public const string Setting_Zrm_Street = "Zrm_Street";
        public const string Setting_Zrm_Position = "Zrm_Position";
        public const string Setting_Zrm_Section = "Zrm_Section";
        public const string Setting_Zrm_Direction = "Zrm_Direction";
        public const string Setting_Zrm_Line = "Zrm_Line";
        public const string Setting_Zrm_Type = "Zrm_Type";
        public const string Setting_Zrm_MarkingMaterialManufacturer = "Zrm_MarkingMaterialManufacturer";
        public const string Setting_Zrm_MarkingMaterialProduct = "Zrm_MarkingMaterialProduct";
        public const string Setting_Zrm_MarkingMaterialCertificate = "Zrm_MarkingMaterialCertificate";
        public const string Setting_Zrm_MarkingMaterialNumber = "Zrm_MarkingMaterialNumber";
        public const string Setting_Zrm_GritMaterialBeads = "Zrm_GritMaterialBeads";
        public const string Setting_Zrm_GritMaterialType = "Zrm_GritMaterialType";
        public const string Setting_Zrm_GritMaterialMixture = "Zrm_GritMaterialMixture";
        public const string Setting_Zrm_GritMaterialNumber = "Zrm_GritMaterialNumber";
        public const string Setting_Zrm_GripMaterialManufacturer = "Zrm_GripMaterialManufacturer";
        public const string Setting_Zrm_GripMaterialProduct = "Zrm_GripMaterialProduct";
        public const string Setting_Zrm_GripMaterialType = "Zrm_GripMaterialType";
        public const string Setting_Zrm_GripMaterialNumber = "Zrm_GripMaterialNumber";
        public const string Setting_Zrm_Remarks = "Zrm_Remarks";
        /// <summary>
        /// Although it is listed after Remarks, Picture belongs with the measurement fields: it has
        /// a _Detail key and no _Info key.
        /// </summary>
        public const string Setting_Zrm_Picture = "Zrm_Picture";

        /// <summary>
        /// This set mirrors the measurement fields of the plain set in the same order, from
        /// GeometryValue1 through Picture. It leaves out Serial and the Location to Remarks block.
        /// </summary>
        public const string Setting_Zrm_GeometryValue1_Detail = "Zrm_GeometryValue1_Detail";
        public const string Setting_Zrm_GeometryValue2_Detail = "Zrm_GeometryValue2_Detail";
        public const string Setting_Zrm_GeometryValue3_Detail = "Zrm_GeometryValue3_Detail";
        /// <summary>
        /// This key replaces the plain MeasurementCount at the same position, so plain and detail
        /// lists differ by name here.
        /// </summary>
        public const string Setting_Zrm_MeasurementNumber_Detail = "Zrm_MeasurementNumber_Detail";
        public const string Setting_Zrm_DateTime_Detail = "Zrm_DateTime_Detail";
        public const string Setting_Zrm_IsOnStandard_Detail = "Zrm_IsOnStandard_Detail";
        public const string Setting_Zrm_UserName_Detail = "Zrm_UserName_Detail";
        public const string Setting_Zrm_AirHumidity_Detail = "Zrm_AirHumidity_Detail";
        public const string Setting_Zrm_GPSLong_Detail = "Zrm_GPSLong_Detail";
        public const string Setting_Zrm_GPSLat_Detail = "Zrm_GPSLat_Detail";
        public const string Setting_Zrm_GPSAltitude_Detail = "Zrm_GPSAltitude_Detail";
        public const string Setting_Zrm_GPSHdop_Detail = "Zrm_GPSHdop_Detail";
        public const string Setting_Zrm_GPSSatCount_Detail = "Zrm_GPSSatCount_Detail";
        public const string Setting_Zrm_GPSIsValid_Detail = "Zrm_GPSIsValid_Detail";
        public const string Setting_Zrm_InclinoX_Detail = "Zrm_InclinoX_Detail";
        public const string Setting_Zrm_InclinoY_Detail = "Zrm_InclinoY_Detail";
        public const string Setting_Zrm_CompassAzimut_Detail = "Zrm_CompassAzimut_Detail";
        public const string Setting_Zrm_AirTemperature_Detail = "Zrm_AirTemperature_Detail";
        public const string Setting_Zrm_GeometryValue1Standard_Detail = "Zrm_GeometryValue1Standard_Detail";
        public const string Setting_Zrm_GeometryValue2Standard_Detail = "Zrm_GeometryValue2Standard_Detail";
        public const string Setting_Zrm_GeometryValue3Standard_Detail = "Zrm_GeometryValue3Standard_Detail";
        public const string Setting_Zrm_Picture_Detail = "Zrm_Picture_Detail";

        /// <summary>
        /// These twenty keys match the plain Location to Remarks block one for one and in the same
        /// order, each with the _Info suffix added.
        /// </summary>
        public const string Setting_Zrm_Location_Info = "Zrm_Location_Info";
        public const string Setting_Zrm_Street_Info = "Zrm_Street_Info";
        public const string Setting_Zrm_Position_Info = "Zrm_Position_Info";
        public const string Setting_Zrm_Section_Info = "Zrm_Section_Info";
        public const string Setting_Zrm_Direction_Info = "Zrm_Direction_Info";
        public const string Setting_Zrm_Line_Info = "Zrm_Line_Info";
        public const string Setting_Zrm_Type_Info = "Zrm_Type_Info";
        public const string Setting_Zrm_MarkingMaterialManufacturer_Info = "Zrm_MarkingMaterialManufacturer_Info";
        public const string Setting_Zrm_MarkingMaterialProduct_Info = "Zrm_MarkingMaterialProduct_Info";
        public const string Setting_Zrm_MarkingMaterialCertificate_Info = "Zrm_MarkingMaterialCertificate_Info";
        public const string Setting_Zrm_MarkingMaterialNumber_Info = "Zrm_MarkingMaterialNumber_Info";
        public const string Setting_Zrm_GritMaterialBeads_Info = "Zrm_GritMaterialBeads_Info";
        public const string Setting_Zrm_GritMaterialType_Info = "Zrm_GritMaterialType_Info";
        public const string Setting_Zrm_GritMaterialMixture_Info = "Zrm_GritMaterialMixture_Info";
        public const string Setting_Zrm_GritMaterialNumber_Info = "Zrm_GritMaterialNumber_Info";
        public const string Setting_Zrm_GripMaterialManufacturer_Info = "Zrm_GripMaterialManufacturer_Info";
        public const string Setting_Zrm_GripMaterialProduct_Info = "Zrm_GripMaterialProduct_Info";
        public const string Setting_Zrm_GripMaterialType_Info = "Zrm_GripMaterialType_Info";
        public const string Setting_Zrm_GripMaterialNumber_Info = "Zrm_GripMaterialNumber_Info";
        public const string Setting_Zrm_Remarks_Info = "Zrm_Remarks_Info";

        /// <summary>
        /// Database and Job stand outside the three sets and have no _Detail or _Info form.
        /// </summary>
        public const string Setting_Zrm_Database = "Zrm_Database";
        public const string Setting_Zrm_Job = "Zrm_Job";

        #endregion

        #region Zrs

        /// <summary>
        /// The Zrs region follows the Zrm pattern with "Zrs_" values, but its fields differ. It
        /// adds Color, SignName, OrderNumber, Format, Condition and SignCode, and it has no Line,
        /// InclinoX, InclinoY, CompassAzimut, or grit or grip material keys.
        /// </summary>
        public const string Setting_Zrs_GeometryValue1 = "Zrs_GeometryValue1";
        public const string Setting_Zrs_GeometryValue2 = "Zrs_GeometryValue2";
        public const string Setting_Zrs_GeometryValue3 = "Zrs_GeometryValue3";
        /// <summary>
        /// Color sits among the geometry values and, like them, has a _Detail key but no _Info key.
        /// </summary>
        public const string Setting_Zrs_Color = "Zrs_Color";
        public const string Setting_Zrs_MeasurementCount = "Zrs_MeasurementCount";
        public const string Setting_Zrs_Serial = "Zrs_Serial";
        public const string Setting_Zrs_DateTime = "Zrs_DateTime";
        public const string Setting_Zrs_IsOnStandard = "Zrs_IsOnStandard";
        public const string Setting_Zrs_UserName = "Zrs_UserName";
        public const string Setting_Zrs_AirHumidity = "Zrs_AirHumidity";
        public const string Setting_Zrs_GPSLong = "Zrs_GPSLong";
        public const string Setting_Zrs_GPSLat = "Zrs_GPSLat";
        public const string Setting_Zrs_GPSAltitude = "Zrs_GPSAltitude";
        public const string Setting_Zrs_GPSHdop = "Zrs_GPSHdop";
        public const string Setting_Zrs_GPSSatCount = "Zrs_GPSSatCount";
        public const string Setting_Zrs_GPSIsValid = "Zrs_GPSIsValid";
        public const string Setting_Zrs_AirTemperature = "Zrs_AirTemperature";
        public const string Setting_Zrs_GeometryValue1Standard = "Zrs_GeometryValue1Standard";
        public const string Setting_Zrs_GeometryValue2Standard = "Zrs_GeometryValue2Standard";
        public const string Setting_Zrs_GeometryValue3Standard = "Zrs_GeometryValue3Standard";
        public const string Setting_Zrs_Location = "Zrs_Location";
        public const string Setting_Zrs_Street = "Zrs_Street";
        public const string Setting_Zrs_Position = "Zrs_Position";
        public const string Setting_Zrs_Section = "Zrs_Section";
        public const string Setting_Zrs_Direction = "Zrs_Direction";
        public const string Setting_Zrs_Type = "Zrs_Type";
        public const string Setting_Zrs_MarkingMaterialManufacturer = "Zrs_MarkingMaterialManufacturer";
        public const string Setting_Zrs_MarkingMaterialProduct = "Zrs_MarkingMaterialProduct";
        public const string Setting_Zrs_MarkingMaterialCertificate = "Zrs_MarkingMaterialCertificate";
        public const string Setting_Zrs_MarkingMaterialNumber = "Zrs_MarkingMaterialNumber";
        public const string Setting_Zrs_Remarks = "Zrs_Remarks";
        /// <summary>
        /// SignName, OrderNumber and Format follow Remarks and each has an _Info key, so they
        /// belong with the descriptive block.
        /// </summary>
        public const string Setting_Zrs_SignName = "Zrs_SignName";
        public const string Setting_Zrs_OrderNumber = "Zrs_OrderNumber";
        public const string Setting_Zrs_Format = "Zrs_Format";
        public const string Setting_Zrs_Picture = "Zrs_Picture";

        /// <summary>
        /// Condition and SignCode are listed apart from the plain block, yet each has an _Info key
        /// below like the other descriptive fields.
        /// </summary>
        public const string Setting_Zrs_Condition = "Zrs_Condition";
        public const string Setting_Zrs_SignCode = "Zrs_SignCode";

        /// <summary>
        /// This set mirrors the plain measurement fields, from GeometryValue1 through Picture in
        /// the same order, with MeasurementNumber in place of MeasurementCount and no Serial.
        /// </summary>
        public const string Setting_Zrs_GeometryValue1_Detail = "Zrs_GeometryValue1_Detail";
        public const string Setting_Zrs_GeometryValue2_Detail = "Zrs_GeometryValue2_Detail";
        public const string Setting_Zrs_GeometryValue3_Detail = "Zrs_GeometryValue3_Detail";
        public const string Setting_Zrs_Color_Detail = "Zrs_Color_Detail";
        public const string Setting_Zrs_MeasurementNumber_Detail = "Zrs_MeasurementNumber_Detail";
        public const string Setting_Zrs_DateTime_Detail = "Zrs_DateTime_Detail";
        public const string Setting_Zrs_IsOnStandard_Detail = "Zrs_IsOnStandard_Detail";
        public const string Setting_Zrs_UserName_Detail = "Zrs_UserName_Detail";
        public const string Setting_Zrs_AirHumidity_Detail = "Zrs_AirHumidity_Detail";
        public const string Setting_Zrs_GPSLong_Detail = "Zrs_GPSLong_Detail";
        public const string Setting_Zrs_GPSLat_Detail = "Zrs_GPSLat_Detail";
        public const string Setting_Zrs_GPSAltitude_Detail = "Zrs_GPSAltitude_Detail";
        public const string Setting_Zrs_GPSHdop_Detail = "Zrs_GPSHdop_Detail";
        public const string Setting_Zrs_GPSSatCount_Detail = "Zrs_GPSSatCount_Detail";
        public const string Setting_Zrs_GPSIsValid_Detail = "Zrs_GPSIsValid_Detail";
        public const string Setting_Zrs_AirTemperature_Detail = "Zrs_AirTemperature_Detail";
        public const string Setting_Zrs_GeometryValue1Standard_Detail = "Zrs_GeometryValue1Standard_Detail";
        public const string Setting_Zrs_GeometryValue2Standard_Detail = "Zrs_GeometryValue2Standard_Detail";
        public const string Setting_Zrs_GeometryValue3Standard_Detail = "Zrs_GeometryValue3Standard_Detail";
        public const string Setting_Zrs_Picture_Detail = "Zrs_Picture_Detail";

        /// <summary>
        /// These two _Detail keys have no plain or _Info counterpart; they are the only Zrs detail
        /// keys that do not mirror a plain field.
        /// </summary>
        public const string Setting_Zrs_EntranceAngle_Detail = "Zrs_EntranceAngle_Detail";
        public const string Setting_Zrs_EntranceAngle2_Detail = "Zrs_EntranceAngle2_Detail";

        /// <summary>
        /// This set has sixteen _Info keys: the fourteen plain fields from Location to Format, plus
        /// Condition and SignCode.
        /// </summary>
        public const string Setting_Zrs_Location_Info = "Zrs_Location_Info";
        public const string Setting_Zrs_Street_Info = "Zrs_Street_Info";
        public const string Setting_Zrs_Position_Info = "Zrs_Position_Info";
        public const string Setting_Zrs_Section_Info = "Zrs_Section_Info";
        public const string Setting_Zrs_Direction_Info = "Zrs_Direction_Info";
        public const string Setting_Zrs_Type_Info = "Zrs_Type_Info";
        public const string Setting_Zrs_MarkingMaterialManufacturer_Info = "Zrs_MarkingMaterialManufacturer_Info";
        public const string Setting_Zrs_MarkingMaterialProduct_Info = "Zrs_MarkingMaterialProduct_Info";
        public const string Setting_Zrs_MarkingMaterialCertificate_Info = "Zrs_MarkingMaterialCertificate_Info";
        public const string Setting_Zrs_MarkingMaterialNumber_Info = "Zrs_MarkingMaterialNumber_Info";
        public const string Setting_Zrs_Remarks_Info = "Zrs_Remarks_Info";
        public const string Setting_Zrs_SignName_Info = "Zrs_SignName_Info";
        public const string Setting_Zrs_OrderNumber_Info = "Zrs_OrderNumber_Info";
        public const string Setting_Zrs_Format_Info = "Zrs_Format_Info";
        public const string Setting_Zrs_Condition_Info = "Zrs_Condition_Info";
        public const string Setting_Zrs_SignCode_Info = "Zrs_SignCode_Info";

        /// <summary>
        /// As in the Zrm region, Database and Job have no suffixed forms.
        /// </summary>
        public const string Setting_Zrs_Database = "Zrs_Database";
        public const string Setting_Zrs_Job = "Zrs_Job";

        #endregion Zrs

        #region Zdr

        /// <summary>
        /// Zdr keys form a single flat set, with no _Detail or _Info variants and no Database or
        /// Job keys. Each value is "Zdr_" plus the field name; for example, Setting_Zdr_RlStdDev
        /// holds "Zdr_RlStdDev".
        /// </summary>
        public const string Setting_Zdr_Color = "Zdr_Color";
        public const string Setting_Zdr_Position = "Zdr_Position";
        public const string Setting_Zdr_Date = "Zdr_Date";
        /// <summary>
        /// The four Rl keys and the Rl pass key share the Rl stem and differ only by suffix: none,
        /// Max, Min, StdDev and Pass.
        /// </summary>
        public const string Setting_Zdr_Rl = "Zdr_Rl";
        public const string Setting_Zdr_RlMax = "Zdr_RlMax";
        public const string Setting_Zdr_RlMin = "Zdr_RlMin";
        public const string Setting_Zdr_RlStdDev = "Zdr_RlStdDev";
        public const string Setting_Zdr_RlPass = "Zdr_RlPass";
        public const string Setting_Zdr_Temperature = "Zdr_Temperature";
        public const string Setting_Zdr_Humidity = "Zdr_Humidity";
        public const string Setting_Zdr_Speed = "Zdr_Speed";
        public const string Setting_Zdr_Reference = "Zdr_Reference";
        public const string Setting_Zdr_Marker = "Zdr_Marker";
        public const string Setting_Zdr_NrImages = "Zdr_NrImages";
        public const string Setting_Zdr_NrSpeech = "Zdr_NrSpeech";
        /// <summary>
        /// StartPosition and EndPosition are separate keys from the single Position key above.
        /// </summary>
        public const string Setting_Zdr_StartPosition = "Zdr_StartPosition";
        public const string Setting_Zdr_EndPosition = "Zdr_EndPosition";
        public const string Setting_Zdr_Dc = "Zdr_Dc";

        #endregion

        /// <summary>
        /// Row-height keys follow the three sets: Data, Detail and Info for Zrm and Zrs. The value
        /// puts the set first and the kind last, as in "Detail_RowHeight_Zrs".
        /// </summary>
        public const string Setting_Data_RowHeight_Zrm = "Data_RowHeight_Zrm";
        public const string Setting_Detail_RowHeight_Zrm = "Detail_RowHeight_Zrm";
        public const string Setting_Info_RowHeight_Zrm = "Info_RowHeight_Zrm";

        public const string Setting_Data_RowHeight_Zrs = "Data_RowHeight_Zrs";
        public const string Setting_Detail_RowHeight_Zrs = "Detail_RowHeight_Zrs";
        public const string Setting_Info_RowHeight_Zrs = "Info_RowHeight_Zrs";

        /// <summary>
        /// Zdr has only a Data row height, which matches its lack of _Detail and _Info keys.
        /// </summary>
        public const string Setting_Data_RowHeight_Zdr = "Data_RowHeight_Zdr";

        /// <summary>
        /// Profile keys are numbered 0 to 2 for Zrm and Zrs, three each, and an index outside 0 to
        /// 2 has no key here.
        /// </summary>
        public const string Setting_Profile_Zrm_0 = "Profile_Zrm_0";
        public const string Setting_Profile_Zrm_1 = "Profile_Zrm_1";
        public const string Setting_Profile_Zrm_2 = "Profile_Zrm_2";
        public const string Setting_Profile_Zrs_0 = "Profile_Zrs_0";
        public const string Setting_Profile_Zrs_1 = "Profile_Zrs_1";
        public const string Setting_Profile_Zrs_2 = "Profile_Zrs_2";
        /// <summary>
        /// Zdr has a single profile key with no number, unlike the numbered Zrm and Zrs keys above.
        /// </summary>
        public const string Setting_Profile_Zdr = "Profile_Zdr";

        #endregion FieldDefinition

        #region Copy

        /// <summary>
        /// This is the only key in the Copy region, and its value keeps the Copy_ prefix.
        /// </summary>
        public const string Setting_Copy_LastFolder = "Copy_LastFolder";

        #endregion Copy

        #region USB Settings

        /// <summary>
        /// Both USB keys carry the USB_ prefix in identifier and value alike.
        /// </summary>
        public const string Setting_USB_AutoOpen = "USB_AutoOpen";
        public const string Setting_USB_AllowDirectAccess = "USB_AllowDirectAccess";

        #endregion USB Settings

        #region Report Settings

        /// <summary>
        /// Report_AddLogo and Report_Logo are separate keys whose values differ only by the word
        /// Add.
        /// </summary>
        public const string Setting_Report_AddLogo = "Report_AddLogo";
        public const string Setting_Report_Logo = "Report_Logo";

        #endregion Report Settings
    }
}
