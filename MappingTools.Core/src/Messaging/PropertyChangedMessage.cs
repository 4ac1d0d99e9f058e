/*
 * Groups many small message types. ValueChangedMessage subclasses broadcast a selected database or
 * measurement, a changed unit, a zoom level, a map toggle or a geometry number. Plain classes with
 * no payload signal settings or column changes. None of them does anything beyond storing the
 * constructor arguments.
 */
using MappingTools.Core.Models;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class DatabaseSelectedForMenuMessage : ValueChangedMessage<OpenDatabase>
    {
        /// <summary>
        /// Set from the optional constructor argument, which is false when the caller omits it.
        /// </summary>
        public bool ExecuteRemoveFromlist { get; set; }

        public DatabaseSelectedForMenuMessage(OpenDatabase value, bool executeRemoveFromlist = false) : base(value)
        {
            ExecuteRemoveFromlist = executeRemoveFromlist;
        }
    }

    /// <summary>
    /// The three measurement selection messages share one shape, each wrapping a single measurement
    /// of its own type: Zrm, Zrs or Zdr.
    /// </summary>
    public class MeasurementZrmSelectedMessage : ValueChangedMessage<MeasurementZrm>
    {

        public MeasurementZrmSelectedMessage(MeasurementZrm value) : base(value)
        {
        }
    }

    public class MeasurementZrsSelectedMessage : ValueChangedMessage<MeasurementZrs>
    {

        public MeasurementZrsSelectedMessage(MeasurementZrs value) : base(value)
        {
        }
    }

    public class MeasurementZdrSelectedMessage : ValueChangedMessage<MeasurementZdr>
    {

        public MeasurementZdrSelectedMessage(MeasurementZdr value) : base(value)
        {
        }
    }

    /// <summary>
    /// Carries a TemperatureUnit value; the distance and speed messages that follow use the same
    /// pattern with their own unit types.
    /// </summary>
    public class TemperatureUnitChangedMessage : ValueChangedMessage<TemperatureUnit>
    {

        public TemperatureUnitChangedMessage(TemperatureUnit value) : base(value)
        {
        }
    }

    public class DistanceUnitChangedMessage : ValueChangedMessage<DistanceUnit>
    {

        public DistanceUnitChangedMessage(DistanceUnit value) : base(value)
        {
        }
    }

    public class SpeedUnitChangedMessage : ValueChangedMessage<SpeedUnit>
    {

        public SpeedUnitChangedMessage(SpeedUnit value) : base(value)
        {
        }
    }

    /// <summary>
    /// Carries a double, unlike the two bool map toggles that follow it.
    /// </summary>
    public class DefaultZoomLevelChangedMessage : ValueChangedMessage<double>
    {

        public DefaultZoomLevelChangedMessage(double value) : base(value)
        {
        }
    }

    public class MapShowZoombarChangedMessage : ValueChangedMessage<bool>
    {

        public MapShowZoombarChangedMessage(bool value) : base(value)
        {
        }
    }

    public class MapShowMinimapChangedMessage : ValueChangedMessage<bool>
    {

        public MapShowMinimapChangedMessage(bool value) : base(value)
        {
        }
    }

    /// <summary>
    /// Carries an int for the Zrm geometry; the Zrs message after it has the same shape.
    /// </summary>
    public class MapGeometryZrmChangedMessage : ValueChangedMessage<int>
    {

        public MapGeometryZrmChangedMessage(int value) : base(value)
        {
        }
    }

    public class MapGeometryZrsChangedMessage : ValueChangedMessage<int>
    {

        public MapGeometryZrsChangedMessage(int value) : base(value)
        {
        }
    }

    /// <summary>
    /// This class and every Columns message below have no base type and no payload, so a recipient
    /// reacts to the type alone.
    /// </summary>
    public class SettingsChangedMessage
    {
        public SettingsChangedMessage()
        {
        }
    }

    public class ColumnsZrmChangedMessage
    {
        public ColumnsZrmChangedMessage()
        {
        }
    }

    public class ColumnsDetailZrmChangedMessage
    {
        public ColumnsDetailZrmChangedMessage()
        {
        }
    }

    public class ColumnsInfoZrmChangedMessage
    {
        public ColumnsInfoZrmChangedMessage()
        {
        }
    }

    public class ColumnsZrsChangedMessage
    {

        public ColumnsZrsChangedMessage()
        {
        }
    }

    public class ColumnsDetailZrsChangedMessage
    {

        public ColumnsDetailZrsChangedMessage()
        {
        }
    }

    public class ColumnsInfoZrsChangedMessage
    {

        public ColumnsInfoZrsChangedMessage()
        {
        }
    }

    public class ColumnsZdrChangedMessage
    {
        public ColumnsZdrChangedMessage()
        {
        }
    }
}
