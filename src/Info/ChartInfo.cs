using System;
using System.Reflection;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.Geo;

namespace Torrimex.Obdatra.Applications.AbstractChart.Info
{
    /// <summary>
    /// Enum to identify which coordinate system is to be used for a position readout
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public enum CoordinateSystemEnum
    {
        /// <summary>
        /// Uses pixel in the X & Y co-ordinates
        /// </summary>
        WindowXY = 0,
        /// <summary>
        /// Uses Degrees (lat/lon)
        /// </summary>
        LatLon,
        /// <summary>
        /// Uses Range and bearing from vessel
        /// </summary>
        VesselRangeBearing,
        /// <summary>
        /// Uses Range and bearing from a selected waypoint
        /// </summary>
        WaypointRangeBearing,
        /// <summary>
        /// uses range and bearing from another selected point
        /// </summary>
        PointRangeBearing
    }

    /// <summary>
    /// Defines an interface for a ChartInfo user interface
    /// </summary>
    public interface IChartInfo
    {
        /// <summary>
        /// Set the Map Scale
        /// </summary>
        int MapScale { set; }

        /// <summary>
        /// Sets the chart scale state
        /// </summary>
        ScaleState ScaleState { set; }

        /// <summary>
        /// Specifies if the ui should show the chart vessel mode
        /// </summary>
        bool ShowVesselMode { set; }

        /// <summary>
        /// Sets the chart orientation
        /// </summary>
        Orientation ChartOrientation { set; }

        /// <summary>
        /// Set the chart azimuth setting
        /// </summary>
        Angle ChartAzimuth { set; }
    }

    /// <summary>
    /// Defines an interface for a RangeBearing user interface
    /// </summary>
    public interface IRangeBearingInfo
    {
        /// <summary>
        /// Sets the range info
        /// </summary>
        /// <param name="range">the range to display</param>
        /// <param name="cumulative">Whether the range is cumulative or not</param>
        void SetRange(Distance range, bool cumulative);

        /// <summary>
        /// Sets the BearingTo info
        /// </summary>
        Angle BearingTo { set; }

        /// <summary>
        /// Sets the bearing from info
        /// </summary>
        Angle BearingFrom { set; }
    }

    /// <summary>
    /// Defines an interface for a position user interface
    /// </summary>
    public interface IPositionInfo
    {
        /// <summary>
        /// Sets the coordinate system to be used to calculate position info
        /// </summary>
        CoordinateSystemEnum CoordinateSystem { get; set; }

        /// <summary>
        /// Set the globe context for position calculation
        /// </summary>
        IGlobeContext GlobeContext { set; }

        /// <summary>
        /// Sets the vessel position
        /// </summary>
        GlobePoint VesselPosition { set; }

        /// <summary>
        /// Sets the position under the cursor
        /// </summary>
        GlobePoint CursorPosition { set; }

        /// <summary>
        /// Specifies if the cursor position should be visible or not
        /// </summary>
        bool CursorVisible { set; }

        /// <summary>
        /// Sets the position for the Waypoint or Point position type fields
        /// </summary>
        GlobePoint ReferencePosition { set; }
    }
    /// <summary>
    /// Defines an interface for a Voyage user interface
    /// </summary>
    public interface IVoyageInfo
    {
        /// <summary>
        /// Set the route to work with
        /// </summary>
        Route Route { set; }

        /// <summary>
        /// Specifies if the vessel is underway or not (fix lost or not)
        /// </summary>
        bool Underway { set; }

        /// <summary>
        /// Sets the Speed over ground
        /// </summary>
        Speed SOG { set; }

        /// <summary>
        /// sets the course over ground
        /// </summary>
        Angle COG { set; }

        /// <summary>
        /// Sets the vessel heading
        /// </summary>
        Angle Heading { set; }

        /// <summary>
        /// Specifies whether the next waypoint is the active waypoint or not
        /// </summary>
        bool IsActive { set; }

        /// <summary>
        /// Update all voyage variables and ui, etc etc
        /// </summary>
        void UpdateVoyageInfo();
    }
}
