/*
 * Builds the same wiring the host application sets up around a chart, so each test can drive it
 * through the event mediator and read back what it did. The Host constructor resets the shared
 * modules and cursor, shows an 800×600 form holding a pane and a docked ProbeChart, attaches one
 * Info object as every info panel, and registers the chart, its ChartViewHandler and an Events
 * recorder with the mediator; Dispose undoes this. Recorder, Info and Events keep what the chart
 * hands to its controller, info panels and subscribers. The static helpers write positions, routes
 * and waypoints into the shared modules, which then notify the chart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Torrimex.Obdatra.Applications.AbstractChart;
using Torrimex.Obdatra.Applications.AbstractChart.Info;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.ChartEngine;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.UICanvas;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AbstractChart.Tests
{
    /// <summary>
    /// Joins the chart as the host does: a chart in a shown pane with a recording controller and
    /// info panel, its view handler, both registered with the mediator, the modules started afresh.
    /// </summary>
    sealed class Host : IDisposable
    {
        /// <summary>
        /// The chart starts centred here, and tests compare Chart.Center with it to show that the
        /// view has not moved yet.
        /// </summary>
        public static readonly GlobePoint Home = GlobePoint.Degrees(-36.84, 174.80);
        /// <summary>
        /// The 800×600 client area gives the docked chart its size, so its centre pixel is (400,
        /// 300), which the view tests expect.
        /// </summary>
        public readonly Form Form = new Form { ClientSize = new Size(800, 600), StartPosition = FormStartPosition.Manual };
        public readonly Recorder Controller = new Recorder();
        public readonly Info Info = new Info();
        public readonly Events Events = new Events();
        public readonly PaneBaseControl Pane;
        public readonly ProbeChart Chart = new ProbeChart { Dock = DockStyle.Fill };
        public readonly ChartViewHandler View;

        public Host()
        {
            // Resets the shared modules before anything registers, so routes or waypoints saved by
            // an earlier test never reach this chart.
            SharedModuleManager.Reset();
            // Baseline of a visible normal cursor with no features; the menu-mode tests depend on
            // it and change Features themselves.
            CursorManager.Instance.CursorShowing(true);
            CursorManager.Instance.Features = CursorFeature.None;
            CursorManager.Instance.CursorType = CursorType.Normal;
            // Clears any global position shift, so pixel-to-position conversions agree from test
            // to test.
            GlobePoint.ShiftLat = GlobePoint.ShiftLon = 0;
            // The Recorder sits on the pane that contains the chart; tests read Controller.Calls
            // to see what the chart asked of its controller.
            Pane = new PaneBaseControl { Dock = DockStyle.Fill, Controller = Controller };
            Pane.Controls.Add(Chart);
            Form.Controls.Add(Pane);
            // Showing the form creates the handles and lays out the docked pane and chart, so the
            // chart has its full size before the view handler is built and SetView runs.
            Form.Show();
            View = new ChartViewHandler(Chart);
            // One Info object serves as all four info panels, so every value the chart reports
            // lands in its fields.
            Chart.SetChartInfo(Info);
            Chart.SetPositionInfo(Info);
            Chart.SetRBInfo(Info);
            Chart.SetVoyageInfo(Info);
            // Tests publish events and assert right after, so they rely on these registered
            // receivers reacting during Publish.
            EventMediatorFacade.Register(Chart);
            EventMediatorFacade.Register(View);
            EventMediatorFacade.Register(Events);
            Chart.UpdateInterval = 0;
            // Centres the view on Home with azimuth zero, so Home sits at pixel (400, 300) until
            // something moves the view.
            Chart.SetView(1000, Home, Angle.Zero);
        }

        /// <summary>
        /// Unregisters in the reverse order of registration, so a later test's publishes reach no
        /// chart from this one; disposing the form also disposes the pane and chart it contains.
        /// </summary>
        public void Dispose()
        {
            EventMediatorFacade.Unregister(Events);
            EventMediatorFacade.Unregister(View);
            EventMediatorFacade.Unregister(Chart);
            Chart.UpdateInterval = 0;
            Form.Dispose();
        }

        /// <summary>The position under a pixel of the chart as it stands.</summary>
        public GlobePoint At(int x, int y)
        {
            // Uses the chart's current context, so the same pixel gives another position once the
            // view has moved. Tests therefore take positions before they change the view.
            return Chart.GetContext().ToGlobe(new Point(x, y));
        }

        public Point Pixel(GlobePoint pos)
        {
            // Inverse of At; the orientation test uses it to find where the vessel ended up on
            // screen.
            return Chart.GetContext().ToDev(pos);
        }

        /// <summary>A fix at the position with heading and ground course 90 at 5 m/s, or no heading.</summary>
        public static void Fix(GlobePoint pos, bool heading = true, double speed = 5)
        {
            // The same vector is passed for both vector arguments. With heading false the heading
            // is null, which the orientation tests use to show the fall-back to north up.
            Vector v = new Vector(Speed.MetersPerSecond(speed), Angle.Deg(90));
            SharedModuleManager.VoyageHandler.SetFix(pos, heading ? Angle.Deg(90) : (Angle?)null, v, v);
        }

        /// <summary>
        /// Static, and SharedModuleManager.Reset does not clear it, so route names stay unique
        /// across the whole run; the pre-increment makes the first name "R1".
        /// </summary>
        static int _Routes;

        /// <summary>Stores a route through the positions, as the route module saves one.</summary>
        public static Route SaveRoute(params GlobePoint[] points)
        {
            Route r = new Route("R" + ++_Routes);
            // Each point gets a fresh id, so two saves of the same positions give different route
            // points.
            r.InitRoutePoints(points.Select(p => new RoutePoint(r, Guid.NewGuid(), p)).ToArray());
            // Saving through the shared route handler is what notifies the chart; tests then find
            // the route's shapes on the "Route" layer.
            SharedModuleManager.RouteHandler.SaveRoute(r);
            return r;
        }

        public static Guid Waypoint(GlobePoint pos, UserObjectFlags flags = UserObjectFlags.None, bool warn = false)
        {
            // Always names the waypoint "W", with no zone or special kind. warn is passed through,
            // and the waypoint test shows that a warned waypoint recentres the chart.
            return SharedModuleManager.UserObjectHandler.Create(pos, "W", null, SpecialUserObject.None, null, ZoneFlags.None, flags, warn);
        }

        public IList<T> On<T>(string layer)
        {
            // Filters the layer by type and copies the result, so the list stays as it is when
            // shapes are later added or removed.
            return Chart.GetLayer(layer).FindAll().OfType<T>().ToList();
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        public static bool Pump(Func<bool> done, int milliseconds = 3000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done() && DateTime.Now < end)
            {
                // DoEvents lets timers and posted messages run on this thread; a delayed viewport
                // update can only happen this way during a test.
                Application.DoEvents();
                Thread.Sleep(5);
            }
            // Checked once more after the loop, so a condition that became true right at the
            // deadline still counts.
            return done();
        }
    }

    /// <summary>The chart renderer stand-in with what the tests look into.</summary>
    class ProbeChart : PlainChart
    {
        /// <summary>
        /// Entries in call order: "Activate &lt;halfWidth&gt;", "Deactivate" or "Layer &lt;id&gt;
        /// &lt;enable&gt;".
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// When set, FindObjectInfo returns this document for every position; when null, it falls
        /// back to the chart's own lookup.
        /// </summary>
        public XmlDocument ObjectsFound;

        public ProbeChart() : base("Chart") { }

        /// <summary>
        /// Gives tests the protected pen set.
        /// </summary>
        public PenSet Pens { get { return _PenSet; } }

        public override XmlDocument FindObjectInfo(GlobePoint pos, bool quickInfo)
        {
            return ObjectsFound ?? base.FindObjectInfo(pos, quickInfo);
        }

        protected override void ActivateGuardZone(Angle halfWidth, Duration lookAhead)
        {
            Calls.Add("Activate " + halfWidth);
            base.ActivateGuardZone(halfWidth, lookAhead);
        }

        protected override void DeactivateGuardZone()
        {
            Calls.Add("Deactivate");
            base.DeactivateGuardZone();
        }

        /// <summary>
        /// Only records the call and does not call the base method, so layer visibility on the
        /// chart stays as it was.
        /// </summary>
        protected override void SetLayerVisibility(int layerID, bool enable)
        {
            Calls.Add("Layer " + layerID + " " + enable);
        }

        public void MoveMouse()
        {
            // A move to pixel (10, 10) with no button pressed; ReturnMouseExitAndMouseMove expects
            // exactly one voyage info update from it.
            OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, 10, 10, 0));
        }
    }

    /// <summary>A chart controller that records each call.</summary>
    class Recorder : IChartController
    {
        /// <summary>
        /// One entry per call, named after the method; the arguments are dropped, except in Return.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        void Log(string call) { Calls.Add(call); }

        public void GoToCreateRouteContextPanel() { Log("GoToCreateRouteContextPanel"); }
        public void GoToEditRouteContextPanel(bool snap) { Log("GoToEditRouteContextPanel"); }
        public void GoToGoToPanel() { Log("GoToGoToPanel"); }
        public void GoToWRTPanel() { Log("GoToWRTPanel"); }
        public void MOBConfirmedConfirmation(GlobePoint pos) { Log("MOBConfirmedConfirmation"); }
        public void UpdateButtonStates() { Log("UpdateButtonStates"); }
        public void RadarOverlayCheck() { Log("RadarOverlayCheck"); }
        /// <summary>
        /// Appends the index, so Return(-1) is logged as "Return-1", the string the tests compare
        /// with.
        /// </summary>
        public void Return(int i) { Log("Return" + i); }
        public void SetRange(Distance range, bool cumulative) { Log("SetRange"); }
        public void SetBearingTo(Angle bearingTo) { Log("SetBearingTo"); }
        public void SetBearingFrom(Angle bearingFrom) { Log("SetBearingFrom"); }
        public void ReturnAllDialogs() { Log("ReturnAllDialogs"); }
        public void UpdateRouteDialog(Guid id) { Log("UpdateRouteDialog"); }
        public void RemoveRouteDialog(Guid id) { Log("RemoveRouteDialog"); }
        public void UpdateMultiRouteDialog(Guid[] ids) { Log("UpdateMultiRouteDialog"); }
        public void UpdateUserObjectDialog(Guid id) { Log("UpdateUserObjectDialog"); }
        public void RemoveUserObjectDialog(Guid id) { Log("RemoveUserObjectDialog"); }
        public void UpdateMultiUserObjectDialog(Guid[] ids) { Log("UpdateMultiUserObjectDialog"); }
        public void UpdateTrackDialog(Guid id) { Log("UpdateTrackDialog"); }
        public void UpdateMultiTrackDialog(Guid[] ids) { Log("UpdateMultiTrackDialog"); }
        public void Disable() { Log("Disable"); }
    }

    /// <summary>An info panel that keeps what it is given.</summary>
    class Info : IChartInfo, IPositionInfo, IRangeBearingInfo, IVoyageInfo
    {
        /// <summary>
        /// The interface setters below store into these public fields; setters for values no test
        /// reads discard them.
        /// </summary>
        public ScaleState Scale;
        public GlobePoint Vessel, Cursor, Reference;
        public bool CursorShown, Cumulative, Underway, Active;
        public Distance Range;
        public Angle To, From, Cog, Hdg;
        public Speed Sog;
        public Route Route;
        public int Updates;

        int IChartInfo.MapScale { set { } }
        ScaleState IChartInfo.ScaleState { set { Scale = value; } }
        bool IChartInfo.ShowVesselMode { set { } }
        Torrimex.Obdatra.SharedLocalModules.Orientation IChartInfo.ChartOrientation { set { } }
        Angle IChartInfo.ChartAzimuth { set { } }

        public CoordinateSystemEnum CoordinateSystem { get; set; }
        IGlobeContext IPositionInfo.GlobeContext { set { } }
        GlobePoint IPositionInfo.VesselPosition { set { Vessel = value; } }
        GlobePoint IPositionInfo.CursorPosition { set { Cursor = value; } }
        bool IPositionInfo.CursorVisible { set { CursorShown = value; } }
        GlobePoint IPositionInfo.ReferencePosition { set { Reference = value; } }

        public void SetRange(Distance range, bool cumulative) { Range = range; Cumulative = cumulative; }
        Angle IRangeBearingInfo.BearingTo { set { To = value; } }
        Angle IRangeBearingInfo.BearingFrom { set { From = value; } }

        Route IVoyageInfo.Route { set { Route = value; } }
        bool IVoyageInfo.Underway { set { Underway = value; } }
        Speed IVoyageInfo.SOG { set { Sog = value; } }
        Angle IVoyageInfo.COG { set { Cog = value; } }
        Angle IVoyageInfo.Heading { set { Hdg = value; } }
        bool IVoyageInfo.IsActive { set { Active = value; } }
        /// <summary>
        /// Counts calls, so a test can see exactly one update per mouse move.
        /// </summary>
        public void UpdateVoyageInfo() { Updates++; }
    }

    /// <summary>Keeps the events the chart publishes to the other applications.</summary>
    class Events
    {
        /// <summary>
        /// Each entry holds the handler's arguments in order: centre, azimuth and scale for Sync,
        /// and the show flag and settings id for ShowBoat.
        /// </summary>
        public readonly List<object[]> Sync = new List<object[]>();
        public readonly List<object[]> ShowBoat = new List<object[]>();
        public readonly List<UIMode> Modes = new List<UIMode>();

        /// <summary>
        /// The attribute names the event args type the mediator routes to this method once Host has
        /// registered the object.
        /// </summary>
        [EventHandler(typeof(LocalSyncChartEventArgs))]
        public void OnSync(GlobePoint center, Angle azimuth, double scale) { Sync.Add(new object[] { center, azimuth, scale }); }

        [EventHandler(typeof(ShowBoatEventArgs))]
        public void OnShowBoat(bool show, string settingsID) { ShowBoat.Add(new object[] { show, settingsID }); }

        [EventHandler(typeof(LocalUIModeEventArgs))]
        public void OnMode(UIMode mode) { Modes.Add(mode); }
    }
}
