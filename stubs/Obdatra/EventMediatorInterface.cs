// Stand-in for the product's Torrimex.Obdatra.EventMediatorInterface: the [EventHandler] attribute
// and the local events with their type enums. An event keeps the values it was built with, in the
// order of its handlers' parameters.
using System;
using System.Collections;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.SharedLocalModules;

namespace Torrimex.Obdatra.EventMediatorInterface
{
    /// <summary>Marks a method that the mediator calls for every published event of the type.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventHandlerAttribute : Attribute
    {
        /// <summary>The flag is accepted and not used: every handler runs on the publishing thread.</summary>
        public EventHandlerAttribute(Type eventType, bool guiThread = false)
        {
            EventType = eventType;
        }

        public Type EventType { get; private set; }
    }

    public abstract class MediatorEventArgs : EventArgs
    {
        protected MediatorEventArgs(params object[] values)
        {
            Values = values;
        }

        public object[] Values { get; private set; }
    }

    public enum LocalRouteEventTypeEnum
    {
        Add,
        Delete,
        ElementUpdated,
        ResetWaypoints,
        BeginEdit,
        EndEdit,
        Suspend,
        Erase,
        Remove,
        Hide,
        Activate
    }

    public enum LocalUserObjectEventTypeEnum
    {
        Add,
        Remove,
        Delete,
        ElementUpdated,
        RoutePointReferenced,
        RoutePointUnreferenced
    }

    public enum LocalTrackEventTypeEnum
    {
        Add,
        Remove,
        Update
    }

    public class LocalRouteEventArgs : MediatorEventArgs
    {
        public LocalRouteEventArgs(Guid id, LocalRouteEventTypeEnum type, string settingsID) : base(id, type, settingsID) { }
    }

    public class LocalUserObjectEventArgs : MediatorEventArgs
    {
        public LocalUserObjectEventArgs(Guid id, LocalUserObjectEventTypeEnum type, string settingsID) : base(id, type, settingsID) { }
    }

    public class LocalMultiUserObjectEventArgs : MediatorEventArgs
    {
        public LocalMultiUserObjectEventArgs(Guid[] ids, LocalUserObjectEventTypeEnum type, string settingsID) : base(ids, type, settingsID) { }
    }

    public class LocalTrackEventArgs : MediatorEventArgs
    {
        public LocalTrackEventArgs(Guid id, LocalTrackEventTypeEnum type) : base(id, type) { }
    }

    public class LocalRefreshRouteShapes : MediatorEventArgs { }

    public class LocalRefreshUserObjectShapes : MediatorEventArgs { }

    public class LocalRefreshTrackShapes : MediatorEventArgs { }

    /// <summary>The route points (keys of the table) whose waypoint links are dropped.</summary>
    public class UnlinkRoutePointShapeEventArgs : MediatorEventArgs
    {
        public UnlinkRoutePointShapeEventArgs(Hashtable routePoints) : base(routePoints) { }
    }

    public class LocalPrepareMOBEventArgs : MediatorEventArgs
    {
        public LocalPrepareMOBEventArgs(GlobePoint position) : base(position) { }
    }

    public class LocalGuardZoneChangedEventArgs : MediatorEventArgs { }

    public class LocalUnderwayEventArgs : MediatorEventArgs
    {
        public LocalUnderwayEventArgs(string id, bool isUnderway) : base(id, isUnderway) { }
    }

    public class LocalRangeEventArgs : MediatorEventArgs
    {
        public LocalRangeEventArgs(double range) : base(range) { }
    }

    public class LocalSyncChartEventArgs : MediatorEventArgs
    {
        public LocalSyncChartEventArgs(GlobePoint center, Angle azimuth, double mapScale) : base(center, azimuth, mapScale) { }
    }

    public class LocalUIModeEventArgs : MediatorEventArgs
    {
        public LocalUIModeEventArgs(UIMode mode) : base(mode) { }
    }
}
