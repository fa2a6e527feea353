// The example host: a window with the chart in its pane and an info panel, a vessel that the
// GPS timer moves along its heading, one route and one waypoint.
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.AbstractChart;
using Torrimex.Obdatra.Applications.AbstractChart.Info;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.ChartEngine;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.SharedLocalModules;
using Orientation = Torrimex.Obdatra.SharedLocalModules.Orientation;

namespace ChartDemo
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread for its COM-based
        /// parts, such as the clipboard and drag and drop.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Run shows the form and pumps messages until it closes, so timer ticks and painting
            // all happen on this thread.
            Application.Run(new DemoForm());
        }
    }

    /// <summary>
    /// The form owns the chart, its view handler and the simulated GPS. The constructor wires them
    /// in a fixed order and starts the timer last, so the first tick finds everything registered.
    /// </summary>
    class DemoForm : Form
    {
        readonly PlainChart _Chart = new PlainChart("Chart") { Dock = DockStyle.Fill };
        readonly ChartViewHandler _View;
        /// <summary>
        /// This is a Windows Forms timer, so Tick runs on the UI thread and may change _Position
        /// and call into the chart without locking. Interval is in milliseconds.
        /// </summary>
        readonly Timer _Gps = new Timer { Interval = 1000 };
        /// <summary>
        /// This is the only state the timer changes: it starts as the first fix and is replaced on
        /// each tick.
        /// </summary>
        GlobePoint _Position = GlobePoint.Degrees(-36.845, 174.79);
        readonly Angle _Heading = Angle.Deg(45);
        /// <summary>
        /// Heading and speed never change, so the vessel runs a straight great-circle track at 45
        /// degrees, moving 8 m on each one-second tick.
        /// </summary>
        readonly Speed _Speed = Speed.MetersPerSecond(8);

        public DemoForm()
        {
            Text = "ChartDemo";
            ClientSize = new Size(1000, 650);
            InfoPanel info = new InfoPanel { Dock = DockStyle.Right, Width = 260 };
            PaneBaseControl pane = new PaneBaseControl { Dock = DockStyle.Fill, Controller = new ConsoleController() };
            pane.Controls.Add(_Chart);
            // The pane is added before the info panel, so it has the lower index and is laid out
            // last, filling the width that the 260-pixel right-docked panel leaves.
            Controls.Add(pane);
            Controls.Add(info);

            _View = new ChartViewHandler(_Chart);
            // One InfoPanel implements all four info interfaces, so chart, position, range and
            // bearing, and voyage values all land in the same label.
            _Chart.SetChartInfo(info);
            _Chart.SetPositionInfo(info);
            _Chart.SetRBInfo(info);
            _Chart.SetVoyageInfo(info);
            // Both are unregistered in OnFormClosing, in the reverse order.
            EventMediatorFacade.Register(_Chart);
            EventMediatorFacade.Register(_View);
            SharedModuleManager.ChartHandler.ActiveViewName = _Chart.ViewName;

            // A first fix is sent here, before the view is set, so a position exists a second
            // before the timer's first tick.
            Fix();
            // Centres the first view on the starting position with azimuth zero.
            _Chart.SetView(1500, _Position, Angle.Zero);

            Route route = new Route("Harbour run");
            // Three points run north-east of the start, each with a fresh id and each built with
            // the route it belongs to.
            route.InitRoutePoints(new[]
            {
                new RoutePoint(route, Guid.NewGuid(), GlobePoint.Degrees(-36.840, 174.800)),
                new RoutePoint(route, Guid.NewGuid(), GlobePoint.Degrees(-36.830, 174.815)),
                new RoutePoint(route, Guid.NewGuid(), GlobePoint.Degrees(-36.820, 174.840)),
            });
            SharedModuleManager.RouteHandler.SaveRoute(route);
            // This creates a waypoint named Anchorage just west of the start; the remaining
            // arguments are all empty, null or false.
            SharedModuleManager.UserObjectHandler.Create(GlobePoint.Degrees(-36.835, 174.780), "Anchorage", null,
                SpecialUserObject.None, null, ZoneFlags.None, UserObjectFlags.None, false);
            _Chart.ShowBoat = true;

            _Gps.Tick += delegate
            {
                // The distance per tick is speed times the interval in seconds, here 8 × 1000 /
                // 1000.0 = 8 m, so changing Interval keeps the speed true.
                _Position = GlobeCalc.Instance(Curve.GreatCircle).Travel(_Position, _Heading, Distance.Meters(_Speed.InMetersPerSecond * _Gps.Interval / 1000.0));
                // The fix is sent after the new position is stored, so each fix carries the moved
                // position.
                Fix();
            };
            // The timer is started only after all the wiring above, so no tick runs against a
            // half-built form.
            _Gps.Start();
        }

        void Fix()
        {
            // One vector is passed as both the ground and the water vector, so the two always
            // agree in speed and course.
            Vector v = new Vector(_Speed, _Heading);
            SharedModuleManager.VoyageHandler.SetFix(_Position, _Heading, v, v);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The timer stops first, so no tick sends a fix while the chart is being cleaned up or
            // after it is unregistered.
            _Gps.Stop();
            _Chart.CleanUp();
            EventMediatorFacade.Unregister(_View);
            EventMediatorFacade.Unregister(_Chart);
            base.OnFormClosing(e);
        }
    }

    /// <summary>The host's controller of the chart pane: it writes each call to the console.</summary>
    class ConsoleController : IChartController
    {
        /// <summary>
        /// CallerMemberName supplies the calling interface method's name, so each member passes
        /// only its argument; a missing or null argument prints as empty parentheses.
        /// </summary>
        static void Log(object arg = null, [CallerMemberName] string call = "")
        {
            // A Guid array prints as its count, so three ids give UpdateMultiRouteDialog(3 ids);
            // any other value prints through its ToString.
            Console.WriteLine("{0}({1})", call, arg is Guid[] ? ((Guid[])arg).Length + " ids" : arg);
        }

        public void GoToCreateRouteContextPanel() { Log(); }
        public void GoToEditRouteContextPanel(bool snap) { Log(snap); }
        public void GoToGoToPanel() { Log(); }
        public void GoToWRTPanel() { Log(); }
        public void MOBConfirmedConfirmation(GlobePoint pos) { Log(pos); }
        public void UpdateButtonStates() { Log(); }
        public void RadarOverlayCheck() { Log(); }
        public void Return(int i) { Log(i); }
        /// <summary>
        /// Only the range is logged, not the cumulative flag.
        /// </summary>
        public void SetRange(Distance range, bool cumulative) { Log(range); }
        public void SetBearingTo(Angle bearingTo) { Log(bearingTo); }
        public void SetBearingFrom(Angle bearingFrom) { Log(bearingFrom); }
        public void ReturnAllDialogs() { Log(); }
        public void UpdateRouteDialog(Guid id) { Log(id); }
        public void RemoveRouteDialog(Guid id) { Log(id); }
        public void UpdateMultiRouteDialog(Guid[] ids) { Log(ids); }
        public void UpdateUserObjectDialog(Guid id) { Log(id); }
        public void RemoveUserObjectDialog(Guid id) { Log(id); }
        public void UpdateMultiUserObjectDialog(Guid[] ids) { Log(ids); }
        public void UpdateTrackDialog(Guid id) { Log(id); }
        public void UpdateMultiTrackDialog(Guid[] ids) { Log(ids); }
        public void Disable() { Log(); }
    }

    /// <summary>The info panel: shows the position, range and bearing, and voyage values it is given.</summary>
    class InfoPanel : Label, IChartInfo, IPositionInfo, IRangeBearingInfo, IVoyageInfo
    {
        /// <summary>
        /// The setters store these values and UpdateVoyageInfo reads them; until a value is set,
        /// points show their default and the text fields show a dash.
        /// </summary>
        GlobePoint _Vessel, _Cursor, _Reference;
        bool _CursorVisible, _Underway, _IsActive;
        string _Range = "-", _BearingTo = "-", _BearingFrom = "-";
        Route _Route;
        Speed _Sog;
        Angle _Cog, _Heading;
        ScaleState _ScaleState;

        public InfoPanel()
        {
            // A monospaced font keeps the padded labels built in UpdateVoyageInfo lined up.
            Font = new Font(FontFamily.GenericMonospace, 9);
            BackColor = Color.WhiteSmoke;
        }

        public int MapScale { set { } }
        public ScaleState ScaleState { set { _ScaleState = value; } }
        public bool ShowVesselMode { set { } }
        public Orientation ChartOrientation { set { } }
        public Angle ChartAzimuth { set { } }

        public CoordinateSystemEnum CoordinateSystem { get; set; }
        public IGlobeContext GlobeContext { set { } }
        public GlobePoint VesselPosition { set { _Vessel = value; } }
        public GlobePoint CursorPosition { set { _Cursor = value; } }
        /// <summary>
        /// This decides whether UpdateVoyageInfo shows the cursor position or a dash.
        /// </summary>
        public bool CursorVisible { set { _CursorVisible = value; } }
        public GlobePoint ReferencePosition { set { _Reference = value; } }

        /// <summary>
        /// Range and bearings are turned into text when they arrive, so they show as their ToString
        /// gave them at that moment.
        /// </summary>
        public void SetRange(Distance range, bool cumulative) { _Range = range.ToString(); }
        public Angle BearingTo { set { _BearingTo = value.ToString(); } }
        public Angle BearingFrom { set { _BearingFrom = value.ToString(); } }

        public Route Route { set { _Route = value; } }
        public bool Underway { set { _Underway = value; } }
        public Speed SOG { set { _Sog = value; } }
        public Angle COG { set { _Cog = value; } }
        public Angle Heading { set { _Heading = value; } }
        public bool IsActive { set { _IsActive = value; } }

        /// <summary>
        /// The setters only store values, and nothing on screen changes until this rebuilds the
        /// label from all of them, so values are set first and this is called after.
        /// </summary>
        public void UpdateVoyageInfo()
        {
            // The Route line shows a dash when no route is set; otherwise it shows the route name,
            // with " (active)" appended when IsActive is set.
            Text = String.Join("\n", new[]
            {
                "Vessel  " + _Vessel,
                "Cursor  " + (_CursorVisible ? _Cursor.ToString() : "-"),
                "Ref     " + _Reference,
                "COG " + _Cog + "  HDG " + _Heading,
                "SOG " + _Sog,
                "Route   " + (_Route == null ? "-" : _Route.Name + (_IsActive ? " (active)" : "")),
                "Range   " + _Range,
                "Brg to " + _BearingTo + " from " + _BearingFrom,
                "Scale   " + _ScaleState,
                "Underway " + _Underway,
            });
        }
    }
}
