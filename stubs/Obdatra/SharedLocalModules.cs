// Stand-in for the product's Torrimex.Obdatra.SharedLocalModules: the modules shared by the
// applications of the plotter (voyage, selection, routes, waypoints, tracks, settings, radar) and
// their model. Routes, waypoints and tracks live here, and each change is published as the local
// event the real module sends. The radar is a device: its handlers keep what the chart sets, and a
// range request is answered later by a timer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Torrimex.Obdatra.Configuration;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.PPI;
using Torrimex.Obdatra.UICanvas;
using Torrimex.Obdatra.VoyageControl;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Obdatra.SharedLocalModules
{
    public enum Orientation
    {
        NorthUp,
        BowUp,
        Auto
    }

    public enum VesselOffsetEnum
    {
        Center,
        Binnacle
    }

    [Flags]
    public enum ScaleState
    {
        None = 0,
        NorthUp = 1,
        ShallowWaterFloating = 2,
        SafetyContourFloating = 4
    }

    public enum PositionStatus
    {
        Good,
        WarningPosition,
        Bad,
        NoPosition
    }

    public enum UIMode
    {
        Navigation,
        Full
    }

    [Flags]
    public enum UserObjectFlags
    {
        None = 0,
        Undeletable = 1,
        Home = 2,
        SpecialAttributeMask = Home
    }

    [Flags]
    public enum ZoneFlags
    {
        None = 0
    }

    public enum SpecialUserObject
    {
        None,
        RoutePointUserObject
    }

    public enum TrackPointCause
    {
        Timed,
        MOBStart
    }

    public struct ViewportState
    {
        public readonly uint MapScale;
        public readonly GlobePoint Center;
        public readonly Angle Azimuth;

        public ViewportState(uint mapScale, GlobePoint center, Angle azimuth)
        {
            MapScale = mapScale;
            Center = center;
            Azimuth = azimuth;
        }
    }

    public class RoutePoint : IPosition
    {
        public RoutePoint(Route route, Guid id, GlobePoint position)
        {
            ID = id;
            Position = position;
        }

        public Guid ID { get; private set; }
        public GlobePoint Position { get; set; }
        public Guid WaypointID { get; set; }
    }

    public class Route
    {
        private RoutePoint[] _Points = new RoutePoint[0];

        public Route(string name)
        {
            ID = Guid.NewGuid();
            Name = name;
        }

        public Guid ID { get; private set; }
        public string Name { get; private set; }
        public bool Display { get; set; }
        public bool IsTemporary { get; set; }
        public int Count { get { return _Points.Length; } }

        public RoutePoint Point(int index) { return _Points[index]; }

        public RoutePoint Point(Guid id) { return _Points.FirstOrDefault(p => p.ID == id); }

        public int Index(Guid id) { return Array.FindIndex(_Points, p => p.ID == id); }

        public void InitRoutePoints(RoutePoint[] points) { _Points = points; }
    }

    public class UserObject : IPosition
    {
        public UserObject(GlobePoint position, string name, UserObjectFlags flags, bool warn)
        {
            ID = Guid.NewGuid();
            Position = position;
            Name = name;
            Flags = flags;
            Warn = warn;
        }

        public Guid ID { get; private set; }
        public GlobePoint Position { get; private set; }
        public string Name { get; private set; }
        public UserObjectFlags Flags { get; private set; }
        /// <summary>The vessel is warned when it comes near.</summary>
        public bool Warn { get; private set; }
        public bool Display { get; set; }

        public bool OneOf(UserObjectFlags flags)
        {
            return (Flags & flags) != 0;
        }
    }

    public class Track
    {
        public Track()
        {
            ID = Guid.NewGuid();
            Points = new List<GlobePoint>();
        }

        public Guid ID { get; private set; }
        public List<GlobePoint> Points { get; private set; }
        public int TotalCount { get { return Points.Count; } }
    }

    /// <summary>The vessel's latest fix, set by the host from the GPS, and the voyage on the current route.</summary>
    public class VoyageHandler
    {
        public const int WarningAge = 5;   // seconds without a new fix before the position is in doubt
        public const int BadAge = 30;      // seconds without a new fix before the position is bad

        private bool _HasFix;
        private bool _HasHeading;

        public GlobePoint Position { get; private set; }
        public Angle Heading { get; private set; }
        public Vector Ground { get; private set; }
        public Vector Water { get; private set; }
        public DateTime FixTime { get; set; }
        public string HeadingSource { get; set; }
        public Guid CurrentRouteID { get; set; }
        public Guid CurrentRoutePointID { get; set; }
        public bool NavigatingBeyond { get; set; }
        public DateTime LastExpensiveGUIOperation { get; private set; }

        /// <summary>Takes a new fix; a null heading means no heading sensor answers.</summary>
        public void SetFix(GlobePoint position, Angle? heading, Vector ground, Vector water)
        {
            _HasFix = true;
            _HasHeading = heading.HasValue;
            Position = position;
            Heading = heading.GetValueOrDefault();
            Ground = ground;
            Water = water;
            FixTime = DateTime.Now;
        }

        public PositionStatus GetPositionStatus(out int age)
        {
            if (!_HasFix)
            {
                age = -1;
                return PositionStatus.NoPosition;
            }
            age = (int)(DateTime.Now - FixTime).TotalSeconds;
            return age > BadAge ? PositionStatus.Bad : age > WarningAge ? PositionStatus.WarningPosition : PositionStatus.Good;
        }

        public bool HasReliablePosition()
        {
            int age;
            return GetPositionStatus(out age) == PositionStatus.Good;
        }

        public bool HasReliableHeading()
        {
            return _HasHeading && HasReliablePosition();
        }

        /// <summary>A course over ground needs a good fix and way on.</summary>
        public bool HasReliableGroundVector()
        {
            return Ground.Speed.InMetersPerSecond > 0 && HasReliablePosition();
        }

        private Route CurrentRoute
        {
            get { return SharedModuleManager.RouteHandler.Route(CurrentRouteID); }
        }

        public bool HasActiveRoute
        {
            get { return CurrentRoute != null && CurrentRoute.Index(CurrentRoutePointID) >= 0; }
        }

        public GlobePoint Destination
        {
            get { return CurrentRoute.Point(CurrentRoutePointID).Position; }
        }

        /// <summary>The course of the current leg: from the previous route point, or from the vessel on the first leg.</summary>
        public Angle LegCourse()
        {
            Route route = CurrentRoute;
            int i = route.Index(CurrentRoutePointID);
            GlobePoint from = i > 0 ? route.Point(i - 1).Position : Position;
            return GlobeCalc.Instance(Curve.GreatCircle).Bearing(from, route.Point(i).Position);
        }

        public void NotifyExpensiveGUIOperation()
        {
            LastExpensiveGUIOperation = DateTime.Now;
        }
    }

    public class SelectionHandler
    {
        public Guid SelectedRoute { get; set; }
        public Guid SelectedRoutePoint { get; set; }
        public Guid SelectedUserObject { get; set; }
        public GlobePoint MarkerPosition { get; set; }
        /// <summary>The route being edited and the view that edits it.</summary>
        public Guid Edited { get; set; }
        public object EditedBy { get; set; }

        /// <summary>The flag is accepted and not used here.</summary>
        public void Select(Guid route, Guid routePoint, Guid userObject, bool fromChart)
        {
            SelectedRoute = route;
            SelectedRoutePoint = routePoint;
            SelectedUserObject = userObject;
        }

        public void Deselect()
        {
            Select(Guid.Empty, Guid.Empty, Guid.Empty, false);
        }
    }

    public class RouteHandler
    {
        private readonly Dictionary<Guid, Route> _Routes = new Dictionary<Guid, Route>();

        public Route Route(Guid id)
        {
            Route r;
            _Routes.TryGetValue(id, out r);
            return r;
        }

        public Guid[] GetCachedRouteIDs(bool displayedOnly)
        {
            return _Routes.Values.Where(r => r.Display || !displayedOnly).Select(r => r.ID).ToArray();
        }

        /// <summary>
        /// Stores the route. A new route is added to the charts; a known one ends its edit and has
        /// its shapes rebuilt from the store.
        /// </summary>
        public RouteSaveInfo SaveRoute(Route route)
        {
            bool known = _Routes.ContainsKey(route.ID);
            _Routes[route.ID] = route;
            if (known)
            {
                EndEditRoute(route.ID);
            }
            Publish(route.ID, known ? LocalRouteEventTypeEnum.Delete : LocalRouteEventTypeEnum.Add);
            GlobePoint[] points = new GlobePoint[route.Count];
            for (int i = 0; i < points.Length; i++)
                points[i] = route.Point(i).Position;
            return new RouteSaveInfo(route.ID, route.Name, points);
        }

        public void EndEditRoute(Guid id)
        {
            SelectionHandler sh = SharedModuleManager.SelectionHandler;
            if (sh.Edited == id)
            {
                Publish(id, LocalRouteEventTypeEnum.EndEdit);
                sh.Edited = Guid.Empty;
                sh.EditedBy = null;
            }
        }

        /// <summary>Drops the route; remove also closes its dialogs and hides the waypoints only it used.</summary>
        public void DeleteRoute(Guid id, bool remove)
        {
            _Routes.Remove(id);
            Publish(id, remove ? LocalRouteEventTypeEnum.Remove : LocalRouteEventTypeEnum.Delete);
        }

        public string GenerateIndexedName(string prefix, int index)
        {
            return LT.Get(prefix) + index;
        }

        public void LinkWayPoint(Guid routeID, Guid routePointID, Guid waypointID)
        {
            Route(routeID).Point(routePointID).WaypointID = waypointID;
            Publish(routeID, LocalRouteEventTypeEnum.Delete);
        }

        public void MoveRoutePoint(Guid routeID, Guid routePointID, GlobePoint position)
        {
            Route(routeID).Point(routePointID).Position = position;
            Publish(routeID, LocalRouteEventTypeEnum.Delete);
        }

        private static void Publish(Guid id, LocalRouteEventTypeEnum type)
        {
            EventMediatorFacade.Publish(new LocalRouteEventArgs(id, type, null));
        }
    }

    public class UserObjectHandler
    {
        private readonly Dictionary<Guid, UserObject> _UserObjects = new Dictionary<Guid, UserObject>();

        public UserObject UserObject(Guid id)
        {
            UserObject uo;
            _UserObjects.TryGetValue(id, out uo);
            return uo;
        }

        public Guid[] GetCachedUserObjectIDs()
        {
            return _UserObjects.Values.Where(u => u.Display).Select(u => u.ID).ToArray();
        }

        /// <summary>
        /// Stores a new user object and adds it to the charts. The description, symbol, kind and zone
        /// are for the real module's dialogs and zone checks; nothing here reads them.
        /// </summary>
        public Guid Create(GlobePoint position, string name, string description, SpecialUserObject special,
            string symbol, ZoneFlags zone, UserObjectFlags flags, bool warn)
        {
            UserObject uo = new UserObject(position, name, flags, warn);
            _UserObjects[uo.ID] = uo;
            EventMediatorFacade.Publish(new LocalUserObjectEventArgs(uo.ID, LocalUserObjectEventTypeEnum.Add, null));
            return uo.ID;
        }

        /// <summary>Takes the user object off the charts; it stays stored.</summary>
        public void Hide(Guid id, string settingsID)
        {
            EventMediatorFacade.Publish(new LocalUserObjectEventArgs(id, LocalUserObjectEventTypeEnum.Delete, settingsID));
        }
    }

    public class TrackHandler
    {
        private readonly Dictionary<Guid, Track> _Tracks = new Dictionary<Guid, Track>();

        public TrackHandler()
        {
            MaxTrackPoints = 10000;
        }

        public Track CurrentTrack { get; private set; }
        public int MaxTrackPoints { get; set; }
        public bool ShowTrackPoints { get; set; }

        public Track Track(Guid id)
        {
            Track t;
            _Tracks.TryGetValue(id, out t);
            return t;
        }

        public Guid[] GetCachedTrackIDs()
        {
            return _Tracks.Keys.ToArray();
        }

        /// <summary>Adds the vessel's position to the current track, which starts with the first point.</summary>
        public void CreateTrackPoint(TrackPointCause cause)
        {
            if (CurrentTrack == null)
            {
                CurrentTrack = new Track();
                _Tracks[CurrentTrack.ID] = CurrentTrack;
                EventMediatorFacade.Publish(new LocalTrackEventArgs(CurrentTrack.ID, LocalTrackEventTypeEnum.Add));
            }
            CurrentTrack.Points.Add(SharedModuleManager.VoyageHandler.Position);
            EventMediatorFacade.Publish(new LocalTrackEventArgs(CurrentTrack.ID, LocalTrackEventTypeEnum.Update));
        }
    }

    /// <summary>Navigation settings; a change of the guard zone's shape is published.</summary>
    public class NavSettingsHandler
    {
        private Angle _GuardZoneHalfAngle = Angle.Deg(30);
        private Duration _LookAheadTime = Duration.Seconds(360);

        public NavSettingsHandler()
        {
            ShowGZObjects = true;
        }

        public bool ShowGZObjects { get; set; }

        public Angle GuardZoneHalfAngle
        {
            get { return _GuardZoneHalfAngle; }
            set
            {
                _GuardZoneHalfAngle = value;
                EventMediatorFacade.Publish(new LocalGuardZoneChangedEventArgs());
            }
        }

        public Duration LookAheadTime
        {
            get { return _LookAheadTime; }
            set
            {
                _LookAheadTime = value;
                EventMediatorFacade.Publish(new LocalGuardZoneChangedEventArgs());
            }
        }
    }

    public class ChartHandler
    {
        private readonly Dictionary<string, IChartSettings> _Settings = new Dictionary<string, IChartSettings>();

        public ViewportState LastViewportState { get; set; }
        /// <summary>The view that leads and tells the other applications about the chart.</summary>
        public string ActiveViewName { get; set; }

        /// <summary>The stored chart settings of an ID, made on first use.</summary>
        public IChartSettings Settings(string id)
        {
            IChartSettings s;
            if (!_Settings.TryGetValue(id ?? "", out s))
                _Settings[id ?? ""] = s = new ChartSettings();
            return s;
        }
    }

    /// <summary>The radar device's range and status. A range request is answered later, as the device does.</summary>
    public class RadarHandler : IDisposable
    {
        public const int AnswerDelay = 200; // milliseconds
        private readonly Timer _Answer = new Timer();
        private double _Requested;
        private bool _Up;

        public RadarHandler()
        {
            Range = 1852.0 * 1.5;
            OneSweepTime = 2500;
            _Answer.Interval = AnswerDelay;
            _Answer.Tick += delegate { Answer(); };
        }

        public RadarStatusEnum Status { get; set; }
        public double Range { get; private set; }
        /// <summary>Milliseconds for one turn of the antenna.</summary>
        public double OneSweepTime { get; set; }

        public void ExternalRangeChangeRequest(double range, bool up)
        {
            _Requested = range;
            _Up = up;
            _Answer.Stop();
            _Answer.Start();
        }

        /// <summary>The radar's ranges double from 1/8 nautical mile; it takes the next one up, or down.</summary>
        private void Answer()
        {
            _Answer.Stop();
            double r = 1852.0 / 8;
            while (r < _Requested)
                r *= 2;
            Range = (!_Up && r > _Requested && r > 1852.0 / 8) ? r / 2 : r;
            EventMediatorFacade.Publish(new LocalRangeEventArgs(Range));
        }

        /// <summary>Closes the device: a request not yet answered gets no answer.</summary>
        public void Dispose()
        {
            _Answer.Dispose();
        }
    }

    public class RadarSpokeHandler
    {
        public RadarSpokeHandler()
        {
            OverscanFactor = 1.0;
            Attached = new List<PPIController>();
        }

        public double OverscanFactor { get; set; }
        public bool ProcessSpokes { get; set; }
        public List<PPIController> Attached { get; private set; }

        public void Attach(PPIController ppi) { Attached.Add(ppi); }
        public void Detach(PPIController ppi) { Attached.Remove(ppi); }
    }

    /// <summary>MARPA target processing: an attached canvas gets the CPA display enabled.</summary>
    public class RadarTargetHandler
    {
        private readonly List<Canvas> _Canvases = new List<Canvas>();

        public bool IsCanvasAttached(Canvas canvas)
        {
            return _Canvases.Contains(canvas);
        }

        public void AttachCanvas(Canvas canvas)
        {
            if (IsCanvasAttached(canvas))
                return;
            _Canvases.Add(canvas);
            canvas.CPACheck(true);
        }

        public void DetachCanvas(Canvas canvas)
        {
            if (_Canvases.Remove(canvas))
                canvas.CPACheck(false);
        }
    }

    public class UIModeHandler
    {
        public UIMode Mode { get; set; }

        /// <summary>Tells the applications the current mode.</summary>
        public void NotifyMode()
        {
            EventMediatorFacade.Publish(new LocalUIModeEventArgs(Mode));
        }
    }

    public class RadarTestPatternGenerator
    {
        public bool Enabled { get; set; }
    }

    public static class SharedModuleManager
    {
        static SharedModuleManager()
        {
            Reset();
        }

        public static VoyageHandler VoyageHandler { get; private set; }
        public static SelectionHandler SelectionHandler { get; private set; }
        public static RouteHandler RouteHandler { get; private set; }
        public static UserObjectHandler UserObjectHandler { get; private set; }
        public static TrackHandler TrackHandler { get; private set; }
        public static NavSettingsHandler NavSettingsHandler { get; private set; }
        public static ChartHandler ChartHandler { get; private set; }
        public static RadarHandler RadarHandler { get; private set; }
        public static RadarSpokeHandler RadarSpokeHandler { get; private set; }
        public static RadarTargetHandler RadarTargetHandler { get; private set; }
        public static UIModeHandler UIModeHandler { get; private set; }
        public static RadarTestPatternGenerator RadarTestPatternGenerator { get; private set; }
        /// <summary>The IDs of the raised alarms.</summary>
        public static HashSet<string> Alarms { get; private set; }

        /// <summary>Starts every module afresh, as at power-up.</summary>
        public static void Reset()
        {
            if (RadarHandler != null)
                RadarHandler.Dispose();
            VoyageHandler = new VoyageHandler();
            SelectionHandler = new SelectionHandler();
            RouteHandler = new RouteHandler();
            UserObjectHandler = new UserObjectHandler();
            TrackHandler = new TrackHandler();
            NavSettingsHandler = new NavSettingsHandler();
            ChartHandler = new ChartHandler();
            RadarHandler = new RadarHandler();
            RadarSpokeHandler = new RadarSpokeHandler();
            RadarTargetHandler = new RadarTargetHandler();
            UIModeHandler = new UIModeHandler();
            RadarTestPatternGenerator = new RadarTestPatternGenerator();
            Alarms = new HashSet<string>();
        }

        public static void ClearAlarm(string id)
        {
            Alarms.Remove(id);
        }
    }
}
