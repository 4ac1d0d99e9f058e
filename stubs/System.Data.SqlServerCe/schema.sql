-- Tables of a .zsdf database (ZRM/ZRS devices) as DatabaseProvider reads them, taken from the
-- classes in MappingTools.Domain. Written in SQL Server Compact's types; the SqlCeConnection
-- stand-in runs it on SQLite and reads each column back as the CLR type of its declared type.
CREATE TABLE [DataBaseVersionInfo] (
    [Version] nvarchar(40) NOT NULL PRIMARY KEY
);

CREATE TABLE [Info] (
    [InfoID] nvarchar(16) NOT NULL PRIMARY KEY,
    [Date] datetime NULL,
    [Name] nvarchar(4000) NULL,
    [DeviceFriendlyName] nvarchar(40) NULL,
    [DeviceVersion] nvarchar(40) NULL,
    [DeviceType] nvarchar(40) NULL,
    [Manufacturer] nvarchar(40) NULL,
    [Customer] nvarchar(40) NULL,
    [PxaModel] nvarchar(10) NULL,
    [RixVersion] nvarchar(10) NULL,
    [CMUVersion] nvarchar(10) NULL,
    [Standard] nvarchar(40) NULL,
    [SupportedGeometriesBinary] int NOT NULL DEFAULT 0
);

CREATE TABLE [Job] (
    [JobId] uniqueidentifier NOT NULL PRIMARY KEY,
    [Name] nvarchar(40) NULL,
    [PlannedDateTime] datetime NULL,
    [PlannedPositionGpsLong] float NOT NULL DEFAULT 0,
    [PlannedPositionGpsLat] float NOT NULL DEFAULT 0,
    [PlannedIsAverage] bit NOT NULL DEFAULT 0,
    [PlannedAverageCount] int NOT NULL DEFAULT 0
);

CREATE TABLE [MeasurementSet] (
    [MeasurementSetID] uniqueidentifier NOT NULL PRIMARY KEY,
    [SaveToDB] bit NOT NULL DEFAULT 0,
    [IsCalibration] bit NOT NULL DEFAULT 0,
    [LastMeasurementNumber] int NOT NULL DEFAULT 0,
    [JobID] uniqueidentifier NULL,
    [InfoID] nvarchar(16) NULL
);

CREATE TABLE [MeasurementSetInfo] (
    [MeasurementSetInfoID] uniqueidentifier NOT NULL PRIMARY KEY,
    [MeasurementSetID] uniqueidentifier NOT NULL,
    [Location] nvarchar(40) NULL,
    [Street] nvarchar(40) NULL,
    [Position] nvarchar(40) NULL,
    [Section] nvarchar(40) NULL,
    [Direction] nvarchar(40) NULL,
    [Line] nvarchar(40) NULL,
    [Type] nvarchar(40) NULL,
    [MarkingMaterialManufacturer] nvarchar(40) NULL,
    [MarkingMaterialProduct] nvarchar(40) NULL,
    [MarkingMaterialCertificate] nvarchar(40) NULL,
    [MarkingMaterialNumber] nvarchar(40) NULL,
    [GritMaterialBeads] nvarchar(40) NULL,
    [GritMaterialType] nvarchar(40) NULL,
    [GritMaterialMixture] nvarchar(40) NULL,
    [GritMaterialNumber] nvarchar(40) NULL,
    [GripMaterialManufacturer] nvarchar(40) NULL,
    [GripMaterialProduct] nvarchar(40) NULL,
    [GripMaterialType] nvarchar(40) NULL,
    [GripMaterialNumber] nvarchar(40) NULL,
    [Remarks] nvarchar(40) NULL,
    [Barcode] varbinary(40) NULL,
    [Rfid] varbinary(40) NULL,
    [SignName] nvarchar(40) NULL,
    [OrderNumber] nvarchar(40) NULL,
    [Format] nvarchar(40) NULL,
    [Pictures] nvarchar(150) NULL,
    [Condition] nvarchar(40) NULL,
    [SymbolCode] nvarchar(40) NULL,
    [SignCode] nvarchar(40) NULL
);

CREATE TABLE [Measurement] (
    [MeasurementID] uniqueidentifier NOT NULL PRIMARY KEY,
    [MeasurementSetID] uniqueidentifier NULL,
    [MeasurementNumber] int NOT NULL DEFAULT 0,
    [DateTime] datetime NULL,
    [IsOnStandard] bit NOT NULL DEFAULT 0,
    [UserName] nvarchar(100) NULL,
    [Error] nvarchar(100) NULL,
    [CmuTemperature] float NULL,
    [AirHumidity] float NULL,
    [GroundTemp] float NULL,
    [GPSLong] float NULL,
    [GPSLat] float NULL,
    [GPSAltitude] float NULL,
    [GPSHdop] float NULL,
    [GPSSatCount] int NULL,
    [GPSIsValid] bit NOT NULL DEFAULT 0,
    [InclinoX] float NULL,
    [InclinoY] float NULL,
    [CompassAzimut] float NULL,
    [Color] nvarchar(100) NULL,
    [AirTemperature] float NULL,
    [Picture] nvarchar(4000) NULL,
    [EntranceAngle] float NULL,
    [ColorCoordinateX] float NULL,
    [ColorCoordinateY] float NULL,
    [EntranceAngle2] float NULL
);

CREATE TABLE [Geometry] (
    [GeometryID] int NOT NULL,
    [MeasurementID] uniqueidentifier NOT NULL,
    [Value] float NOT NULL DEFAULT 0,
    [Offset] float NOT NULL DEFAULT 0,
    [Overflow] bit NOT NULL DEFAULT 0,
    [Valid] bit NOT NULL DEFAULT 0,
    [CalibSecondStd] bit NOT NULL DEFAULT 0,
    PRIMARY KEY ([MeasurementID], [GeometryID])
);

CREATE TABLE [GeometryInfo] (
    [GeometryID] int NOT NULL PRIMARY KEY,
    [Friendlyname] nvarchar(40) NULL,
    [ValueUpperLimit] float NOT NULL DEFAULT 0,
    [ValueUnit] nvarchar(40) NULL,
    [G] int NOT NULL DEFAULT 0,
    [I] int NOT NULL DEFAULT 0,
    [C] int NOT NULL DEFAULT 0
);
