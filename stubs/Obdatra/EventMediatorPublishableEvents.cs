// Stand-in for the product's Torrimex.Obdatra.EventMediatorPublishableEvents: the events that
// other applications publish about the boat, the charting and navigation settings and the units.
using Torrimex.Obdatra.Common.UnitConversion;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.Geo;

namespace Torrimex.Obdatra.EventMediatorPublishableEvents
{
    public enum RadarStatusEnum
    {
        Off,
        Standby,
        Operate
    }

    public class ShowBoatEventArgs : MediatorEventArgs
    {
        public ShowBoatEventArgs(bool showBoat, string settingsID) : base(showBoat, settingsID) { }
    }

    public class NavigationLookAheadDistanceChangedEventArgs : MediatorEventArgs
    {
        public NavigationLookAheadDistanceChangedEventArgs(int percent) : base(percent) { }
    }

    public class NavigationCenterCircleToUpdateChangedEventArgs : MediatorEventArgs
    {
        public NavigationCenterCircleToUpdateChangedEventArgs(int percent) : base(percent) { }
    }

    public class NavigationAngleDelayChangedEventArgs : MediatorEventArgs
    {
        public NavigationAngleDelayChangedEventArgs(Angle angleDelay) : base(angleDelay) { }
    }

    public class UnitsDepthChangedEventArgs : MediatorEventArgs
    {
        public UnitsDepthChangedEventArgs(DepthUnits units) : base(units) { }
    }

    public class VesselStatisticsDraftChangedEventArgs : MediatorEventArgs
    {
        public VesselStatisticsDraftChangedEventArgs(Depth draft) : base(draft) { }
    }

    public class ChartingSafetyContourChangedEventArgs : MediatorEventArgs
    {
        public ChartingSafetyContourChangedEventArgs(Depth depth) : base(depth) { }
    }

    public class ChartingDeepContourChangedEventArgs : MediatorEventArgs
    {
        public ChartingDeepContourChangedEventArgs(Depth depth) : base(depth) { }
    }

    public class ChartingHighlightDangerChangedEventArgs : MediatorEventArgs
    {
        public ChartingHighlightDangerChangedEventArgs(bool highlight) : base(highlight) { }
    }
}
