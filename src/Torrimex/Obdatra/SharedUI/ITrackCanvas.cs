namespace Torrimex.Obdatra.SharedUI
{
    /// <summary>
    /// Defines an interface to set Track Canvas properties.
    /// </summary>
    public interface ITrackCanvas
    {
        /// <summary>
        /// The azimuth of this control.
        /// </summary>
        Torrimex.Obdatra.Geo.Angle Azimuth { get; }

        /// <summary>
        /// Specifies if the track points in the control should be visible.
        /// </summary>
        bool ShowTrackPoints { get; }

        /// <summary>
        /// Specifies if the track should be shown or not
        /// </summary>
        bool ShowTrack { get; }

        /// <summary>
        /// Sets the maximum track points the canvas will support at any time. The more the slower.
        /// </summary>
        int MaxTrackPoints { get; }
    }
}
