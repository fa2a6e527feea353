/*
 * A chart canvas that stacks named drawing layers, keeps a radar PPI overlay aligned with the
 * chart's scale, center and rotation, and pushes vessel, cursor, range-bearing and route data into
 * attached info panels. A base-class timer calls UpdateCanvas, which runs the viewport, vessel
 * symbol, guard zone state, info bar, overlay activation and MARPA attachment in turn, then
 * publishes chart state through a sampler. Pan and rotate requests reach overridable hooks that
 * return empty results here, while ZoomChart calls SetView; the same pixel deltas are applied to
 * the PPI so its image moves with the chart. User pans and zooms ask the radar for a matching
 * range and set _UserPanZoom, so the radar's next range event is skipped instead of zooming the
 * chart again. Many chart options are plain fields or empty virtual methods that derived charts
 * fill in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

using Torrimex.Toolkit.SettingsPanel;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Toolkit.Calculations;

using Torrimex.Obdatra.Common;
using Torrimex.Obdatra.Common.UnitConversion;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.PPI;
using Torrimex.Obdatra.UICanvas;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Logging;
using Torrimex.Obdatra.Configuration;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.SharedUI;
using Torrimex.Obdatra.SharedUI.RangeBearing;
using Torrimex.Obdatra.Applications.AbstractChart.Info;
using Cursor = System.Windows.Forms.Cursor;

namespace Torrimex.Obdatra.Applications.AbstractChart
{
    public class ChartCanvas : UICanvas.Canvas, IMapCanvas, ISharedTargetUISettings
    {
        /// <summary>
        /// Read by ShowTrackPoints, which compares the smaller of the track's point cap and its
        /// point count against this; a track with 1500 points and a cap of 2000 gives 1500, which
        /// exceeds it and hides track points.
        /// </summary>
        const int SlowTrackDraw = 1000; // maximum number of track points to redraw during screen repaint

        /// <summary>
        /// Static and writable, taken from settings when the class is first used; LimitZoom keeps
        /// MapScale from dropping below it, and AlreadyMaxZoomIn treats anything within one unit of
        /// it as fully zoomed in.
        /// </summary>
        public static double MaxZoomIn = AppSettingsHelper.LargestChartScale; // meters per inch

        #region ChartLayerNames
        /// <summary>
        /// Alarm identifier cleared when GuardZone is switched off and the "+CGZ" feature flag is
        /// set.
        /// </summary>
        protected const string GuardZoneAlarmID = "Vessel.DangerInGuardZone";
        /// <summary>
        /// Upper MapScale bound enforced by LimitZoom; unlike MaxZoomIn this is a compile-time
        /// constant.
        /// </summary>
        public const double MaxZoomOut = 100000000.0;  // 100,000 Km per inch, Max Zoom Out roughly a Full World Map
        public const string WindowLayer = "Window";            // room for window manager non-chart artifacts
        /// <summary>
        /// The constructor does not add this layer; it exists only while DebugSymbols is true, and
        /// its presence is what DebugSymbols reports.
        /// </summary>
        public const string DebugLayer = "Debug";           // diagnostics
        public const string ZoneLayer = "Zone";            // navigation boundary artifacts
        public const string TrackLayer = "Tracks";	         // track
        public const string PassiveRouteLayer = "Route";   // highlight drawing of general routes
        public const string ActiveRouteLayer = "ActiveRoute";  // highlight drawing of the active route
        public const string WaypointLayer = "WayPoint";          // targets of the active route
        public const string ChartInfoLayer = "Info";          // highlighted position
        public const string RouteEditLayer = "EditRoute";    // highlight drawing of route editing
        public const string VesselLayer = "Vessel";        // current position
        public const string InteractionLayer = "Interaction";  // objects to interact with the cursor
        #endregion
        //
        // pointers to port specific view hierarchy 
        //
        protected IPositionInfo _PositionInfo;
        /// <summary>
        /// Receives ScaleState in UpdateInfoBar without a null check, so SetChartInfo must run
        /// before the first update; the same holds for _PositionInfo and _VoyageInfo, while _RBInfo
        /// is checked.
        /// </summary>
        protected IChartInfo _ChartInfo;
        protected IRangeBearingInfo _RBInfo;
        protected IVoyageInfo _VoyageInfo;
        /// <summary>
        /// Created in the constructor with this canvas and disposed and set to null in Dispose.
        /// </summary>
        protected Viewport _Viewport;
        /// <summary>
        /// Its RedrawEnabled flag is the backing state of RadarOverlayActive, so the overlay is on
        /// exactly when the PPI redraws.
        /// </summary>
        protected PPIController _PPI;
        /// <summary>
        /// Only read through DepthUnitLabel; nothing here assigns it.
        /// </summary>
        protected string _DepthUnitLabel;
        protected int _QueryAreaSizeInPixels;	// define a square search zone twice this size

        private string _ViewName;
        private string _SettingsID;
        /// <summary>
        /// Picks the water vector and heading reliability when true, or the ground vector and
        /// ground reliability when false, both for the guard zone check and for the vector passed
        /// to SetVessel.
        /// </summary>
        private bool _GuardZoneOnHeading;
        private bool _RangeSyncEnabled;
        /// <summary>
        /// Reused by HasMarker to find a PositionMarker shape in ChartInfoLayer without building a
        /// new search each time.
        /// </summary>
        private UICanvas.Layer.ISearch _SearchPositionMarker;  // search object for finding marker positions
        private GeoDatum _Datum;
        private ChartShiftEnum _ChartShift;
        /// <summary>
        /// Wraps PublishChartState; UpdateCanvas asks it to run on every tick, and it was built
        /// with a three-second interval.
        /// </summary>
        private ActionSampler _UpdateOtherApps;
        private bool _ShowBoat;
        /// <summary>
        /// The user's guard zone switch; _GuardZoneActivated below records whether the zone is
        /// actually active at the moment.
        /// </summary>
        private bool _GuardZone;
        /// <summary>
        /// Set only by ActivateGuardZone and cleared only by DeactivateGuardZone, so CheckGuardZone
        /// can act only on transitions.
        /// </summary>
        private bool _GuardZoneActivated;
        private bool _PredictorLine;
        private VesselGraphics _VesselGraphics;
        private Orientation _Orientation;
        private VesselOffsetEnum _VesselOffset;
        private bool _RadarOverlayPreference;
        private bool _PhotoOverlay;
        private bool _Terrain;
        private bool _PortsMarinas;
        private bool _TidesCurrents;
        private bool _RoadsPOI;
        private bool _GMDSSAreas;
        private bool _SARStations;
        /// <summary>
        /// A fraction of half the canvas height; CenterRadius turns it into _CenterRadiusPixels
        /// when it is set.
        /// </summary>
        private double _CenterRadius;
        private int _CenterRadiusPixels;
        private double _LookAheadRadius;
        private int _AngleDelay;
        private bool _MarpaTargets;
        private bool _ObjectInfo;
        private RangeBearingMode _RangeBearingMode;
        private bool _ShowCPA;
        private bool _ShowMarpaTargetData;
        private bool _ShowTargetHistory;
        private ChartPPIPaletteEnum _PaletteID;
        /// <summary>
        /// True when a pan or zoom has just sent the radar a range request; OnRadarRangeChange
        /// consumes it to skip one range adjustment.
        /// </summary>
        private bool _UserPanZoom;

        private Container components = null;
        /// <summary>
        /// Refreshed each UpdateCanvas from the target handler before deciding whether to attach or
        /// detach this canvas.
        /// </summary>
        private bool _AttachedToMARPAProcessing;

        /// <summary>
        /// Delegate type that lets ActionSampler call PublishChartState.
        /// </summary>
        private delegate void PublishSampler();

        /// <summary>
        /// Constructor for this canvas.
        /// </summary>
        /// <param name="viewName"></param>
        public ChartCanvas(string viewName)
        {
            // Guard zone alignment default comes from application settings; the GuardZoneOnHeading
            // property can change it later.
            _GuardZoneOnHeading = AppSettingsHelper.GuardZoneAlignment;
            // Range sync is on unless the "-RS" feature flag is present.
            _RangeSyncEnabled = !AppSettingsHelper.Feature("-RS");
            // Matches shapes by type, so any PositionMarker in the searched layer counts.
            _SearchPositionMarker = new UICanvas.Layer.TypeSearch(typeof(PositionMarker));
            _Datum = GeoDatum.WGS_84;
            _PhotoOverlay = true;
            _Terrain = true;
            _PortsMarinas = true;
            _TidesCurrents = true;
            _RoadsPOI = true;
            _GMDSSAreas = true;
            _SARStations = true;
            // Nothing in this class sets _IsValid to false after this.
            _IsValid = true;

            InitializeComponent();

            _ViewName = viewName;

            // Layers are added in this fixed order, and GetLayer calls elsewhere rely on each of
            // these names existing.
            Add(new Layer(WindowLayer));
            Add(new Layer(ZoneLayer));
            Add(new Layer(TrackLayer));
            Add(new Layer(PassiveRouteLayer));
            Add(new Layer(ActiveRouteLayer));
            Add(new Layer(WaypointLayer));
            Add(new Layer(ChartInfoLayer));
            Add(new Layer(RouteEditLayer));
            Add(new Layer(VesselLayer));
            Add(new Layer(InteractionLayer));

            _Viewport = new Viewport(this);
            // The PPI gets its overscan, redraw policy, zoom and azimuth calibration from the
            // spoke handler and settings before any spokes are attached.
            _PPI = new PPIController(this, true);
            _PPI.OverscanFactor = SharedModuleManager.RadarSpokeHandler.OverscanFactor;
            // The PPI gets a 1×1 Bitmap as its initial snapshot.
            _PPI.Snapshot = new Bitmap(1, 1);
            _PPI.RedrawPolicy = (RedrawPolicy)AppSettingsHelper.RadarRedrawPolicy;
            _PPI.Zoom = AppSettingsHelper.RadarOverlayZoomCalib;
            _PPI.ZeroAzimuth4096 = AppSettingsHelper.RadarAzimuthCalib;

            PanFactor = AppSettingsHelper.PanFactor;
            PanRepeatInterval = AppSettingsHelper.PanRepeatInterval;
            // Chosen once from the cursor type at construction: the zoom cursor gets the bump zone
            // size, any other type gets the pan zone size.
            PanZoneSize = (CursorManager.Instance.CursorType == CursorType.Zoom
                ? AppSettingsHelper.BumpZoneSize : AppSettingsHelper.PanZoneSize);

            // PublishChartState runs through the sampler rather than directly, so frequent
            // UpdateCanvas calls do not each publish.
            _UpdateOtherApps = new ActionSampler(new PublishSampler(PublishChartState),
                                  TimeSpan.FromSeconds(3.0));

            ZoomFactor = AppSettingsHelper.ZoomFactor;
            _QueryAreaSizeInPixels = AppSettingsHelper.ChartQueryArea;

            // UpdateInterval drives the base-class timer that calls UpdateCanvas; CleanUp sets it
            // to 0.
            UpdateInterval = AppSettingsHelper.ChartRedrawParameter; // set default update interval
        }

        /// <summary>
        /// Teardown order: detach from MARPA processing, save the view, stop the update timer, turn
        /// the overlay off so the PPI is detached from the spoke handler, dispose the PPI, then
        /// disable the controller and the canvas.
        /// </summary>
        public virtual void CleanUp()
        {
            SharedModuleManager.RadarTargetHandler.DetachCanvas(this);
            // Convert.ToUInt32 rounds MapScale to the nearest integer, so 12345.6 is stored as
            // 12346; a value outside the uint range throws OverflowException.
            SharedModuleManager.ChartHandler.LastViewportState = new ViewportState(Convert.ToUInt32(MapScale), Center, Azimuth);
            UpdateInterval = 0;
            RadarOverlayActive = false;
            _PPI.Dispose();
            // PaneBaseForm must be a PaneBaseControl whose Controller implements IChartController,
            // or these casts throw.
            IChartController ctrl = (IChartController)((PaneBaseControl)PaneBaseForm).Controller;
            ctrl.Disable();
            Enabled = false;
        }

        [Obfuscation(Feature = "renaming")]
        [Setting]
        public int ChartUpdInterval
        {
            // Exposes the base UpdateInterval as a setting, so changing it changes how often
            // UpdateCanvas runs.
            get { return UpdateInterval; }
            set { UpdateInterval = value; }
        }

        protected override void InitToolSets()
        {
            // One palette index per ChartColorEnum value, so adding an enum member automatically
            // adds a mapping.
            int colors = System.Enum.GetValues(typeof(ChartColorEnum)).Length;
            int[] colorMap = new int[colors];
            int i;

            // The first 70 colors are reserved
            for (i = 0; i < colors; i++)
            {
                // Enum value i maps to palette index 70 + i; value 3, for example, maps to 73
                // unless overridden below.
                colorMap[i] = 70 + i;
            }

            // Override the layout for specific colors with specific meanings
            colorMap[(int)ChartColorEnum.WhiteBlack] = 105;

            // The color may vary with the boat so do a default assignment
            colorMap[(int)ChartColorEnum.RedColor] = 145;
            colorMap[(int)ChartColorEnum.GreenColor] = 146;
            colorMap[(int)ChartColorEnum.UnderwayColor] = 147;

            // Pens and brushes share the same color map, so a ChartColorEnum index selects the
            // matching pen and brush color.
            _PenSet = new PenSet(colorMap);
            _BrushSet = new BrushSet(colorMap);
            SetPalette();
            // Width and style tweaks come after the sets are built and SetPalette has run.
            _PenSet[(int)ChartColorEnum.RedColor].Width = 3;

            // UnderwayColor is drawn with a wide pen and rounded joins so highlighted lines have
            // no spiked corners.
            Pen hiliteColor = _PenSet[(int)ChartColorEnum.UnderwayColor];
            hiliteColor.Width = 5.0F;
            hiliteColor.LineJoin = LineJoin.Round;

            _PenSet[(int)ChartColorEnum.GridLineColor].DashStyle = DashStyle.Dash;
            _PenSet[(int)ChartColorEnum.MinorTicColor].Width = 2;
            _PenSet[(int)ChartColorEnum.LineColor].Width = 2;
        }

        protected bool _IsValid;

        /// <summary>
        /// Stays true unless a derived class changes the protected _IsValid field.
        /// </summary>
        public bool IsValid
        {
            get { return _IsValid; }
        }

        /// <summary>
        /// The container is disposed only on an explicit dispose, but the viewport and PPI are
        /// disposed and set to null on every call.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            _Viewport.Dispose();
            _Viewport = null;
            _PPI.Dispose();
            _PPI = null;
            base.Dispose( disposing );
        }

        /// <summary>
        /// The 760×336 default size is what VisibleRectangle, CenterRadius and GetBestFit read
        /// through Width and Height until the control is resized.
        /// </summary>
        private void InitializeComponent()
        {

            // set the canvas cursor to the system set image
            Cursor = CursorManager.Instance.ViewCursor;
            Name = "ChartCanvas";
            Size = new System.Drawing.Size(760, 336);

        }
        
        public ChartViewHandler ChartViewHandler
        {
            get
            {
                // Casts the base ViewHandler; if it is not a ChartViewHandler the cast throws
                // InvalidCastException, and a null handler returns null.
                return (ChartViewHandler)ViewHandler;
            }
        }

        //
        //  PPI radar overlay
        //
        public PPIController PPI
        {
            get { return _PPI; }
        }

		/// <summary>
		/// Chart Canvas's must implement the ITideProvider, in order for the tide diagram to work.
		/// </summary>
		public virtual ITideDiagram TideDiagram
		{
			get
			{
				// The base chart has no tide diagram; derived canvases override this.
				return null;
			}
		}

        public void SetPPIPalette(bool updateImage)
        {
			// Rebuilds the palette from _PaletteID each time; PaletteID's setter passes false for
			// updateImage.
			_PPI.SetPalette(GetChartPPIPalette(), updateImage);
		}

		/// <summary>
		/// Returns a 16-entry color table picked by _PaletteID; entry 0 is 0 in every case except
		/// File, which reads it from the palette.
		/// </summary>
		public int[] GetChartPPIPalette()
		{
			int[] palette;

			switch (_PaletteID)
			{
				case ChartPPIPaletteEnum.File:
					// Copies palette slots 50 through 65 as ARGB values, so these entries carry
					// the palette's alpha.
					palette = new int[16];
					for (int j = 0; j < palette.Length; j++)
					{
						palette[j] = Palette.GetColor(50 + j).ToArgb();
					}
					break;
				case ChartPPIPaletteEnum.Color1:
					palette = new[] { 0, 0xFFCCFF, 0xCCFFFF, 0x99CCFF, 0x6699FF, 0x3366FF, 0x0033FF, 0x003399, 
											0x336699, 0x669999, 0x99CC99, 0x99CC33, 0xCCCC33, 0xFFCC33, 0xFF0000, 0x990000 };
					break;
				case ChartPPIPaletteEnum.Color2:
					palette = new[] { 0, 0xFFCCFF, 0x0000FF, 0x0033FF, 0x0099FF, 0x00CCFF, 0x00FFFF, 0x00FFCC, 0x00FF99, 
											0x00FF66, 0x00FF33, 0x00FF00, 0x00CC00, 0x009900, 0x006600, 0x001100 };
					break;
				case ChartPPIPaletteEnum.Flat: // Flat
					// Entry 0 keeps the int default of 0 and entries 1 through 15 all get the same
					// color.
					palette = new int[16];
					for (int j = 1; j < 16; j++)
					{
						palette[j] = 0x8800;
					}
					break;
				case ChartPPIPaletteEnum.Split: // Split
					// Entries 0 through 7 stay 0 and only entries 8 through 15 get a color.
					palette = new int[16];
					for (int j = 8; j < 16; j++)
					{
						palette[j] = 0x6600;
					}
					break;
				case ChartPPIPaletteEnum.Top: // Top
					// Only the last entry is non-zero.
					palette = new int[16];
					palette[15] = 0x4400;
					break;
				default:
					// Any other ID, Trails included, starts from this fixed descending table.
					palette = new[] { 0, 
                                                                         0xF000, 
                                                                         0xE000, 
                                                                         0xD000, 
                                                                         0xC000, 
                                                                         0xB000, 
                                                                         0xA000, 
                                                                         0x9000, 
                                                                         0x8000, 
                                                                         0x7000, 
                                                                         0x6000, 
                                                                         0x5000, 
                                                                         0x4000, 
                                                                         0x3000, 
                                                                         0x2000, 
                                                                         0x1000 };
					// Trails differs from the default only in entries 1 and 15.
					if (_PaletteID == ChartPPIPaletteEnum.Trails)
					{
						palette[1] = 0xFFC0CB;
						palette[15] = 0xCC33FF;
					}
					break;
			}
			return palette;
		}

        //
        //  _Viewport controls the relationship between screen coordinates and
        //  geological coordinates
        //
        public Viewport Viewport
        {
            get { return _Viewport; }
        }

        //
        // SetChartInfo informs extentions that a GUI manager will want to interact with
        // displays the chart information (and settings).
        //
        public void SetChartInfo(IChartInfo control)
        {
            // Stored as given with no null check; UpdateInfoBar later reads it.
            _ChartInfo = control;
        }

        //
        // SHowPositionInfo informs extensions that a GUI manager will want to interact with
        // displaying positional chart information.
        //
        public void SetPositionInfo(IPositionInfo control)
        {
            _PositionInfo = control;
        }
        //
        // SetRangeBearingInfo informs externsions that a GUI manager will want to interact with
        // displaying the range and bearing information.
        //
        public void SetRBInfo(IRangeBearingInfo control)
        {
            // May stay null; UpdateInfoBar skips the range-bearing update when it is.
            _RBInfo = control;
        }

        //
        // SetVoyageInfo informs extensions that a GUI manager will want to interact with
        // displaying voyage based data (eg ETA info, etc.)
        //
        public void SetVoyageInfo(IVoyageInfo control)
        {
            _VoyageInfo = control;
        }

        //
        // SetVesselPosition sets the vesel position symbol during repaints
        // of the canvas
        //
        protected virtual void SetVessel(GlobePoint pos, Vector ground)
        {
        }

        private bool HasMarker()
        {
            // True when ChartInfoLayer holds any PositionMarker; the layer always exists because
            // the constructor adds it.
            return (GetLayer(ChartInfoLayer).FindFirst(_SearchPositionMarker) != null);
        }

        //
        // UpdateInfoBar causes the chart info bar to show selected data such
        // as mode, range, bearing and position (ground/water)
        // In general the range and bearing is relative to own ship's position, 
        // but a CPR mode supports the option to set it to some other resource such
        // as a particular symbol
        //

        public void UpdateInfoBar()
        {

            // Taken before the PaneBaseForm check, but used only after it.
            VoyageHandler vh = SharedModuleManager.VoyageHandler;

            // Without a hosting form nothing is pushed to the panels.
            if (PaneBaseForm == null) return;

            // Clears only the NorthUp bit; ShallowWaterFloating | NorthUp, for example, reaches
            // the panel as ShallowWaterFloating.
            _ChartInfo.ScaleState = (ScaleState & ~ScaleState.NorthUp);

            // Computed even when a marker later replaces it as the cursor position.
            GlobePoint pos = CursorPosition();

            //
            // figure out the reference point for range and bearing
            //
            if (_PositionInfo.CoordinateSystem == CoordinateSystemEnum.WaypointRangeBearing
                && vh.HasActiveRoute)
            {
                // A waypoint mode without an active route, or a point mode with no marker set,
                // falls through to the vessel position as the reference.
                _PositionInfo.ReferencePosition = vh.Destination;
            }
            else if (_PositionInfo.CoordinateSystem == CoordinateSystemEnum.PointRangeBearing
                && !(ChartViewHandler.MarkerPosition.IsZero))
            {
                _PositionInfo.ReferencePosition = ChartViewHandler.MarkerPosition;
            }
            else
            {
                _PositionInfo.ReferencePosition = vh.Position;
            }

            bool hasCursor = CursorManager.Instance.IsCursorShowing;

            // With the system cursor hidden, an existing marker stands in as a visible cursor
            // position; otherwise the cursor counts as visible only when it is showing and over
            // the chart.
            if (!hasCursor && HasMarker())
            {
                _PositionInfo.CursorPosition = ChartViewHandler.MarkerPosition;
                _PositionInfo.CursorVisible = true;
            }
            else
            {
                _PositionInfo.CursorPosition = pos;
                _PositionInfo.CursorVisible = hasCursor && Contains(pos);
            }

            Layer interactionLayer = GetLayer(InteractionLayer);
            RangeBearingIH rbih;
            // Uses only the first RangeBearingIH in the interaction layer; FindFirst returns null
            // when there is none.
            rbih = (RangeBearingIH)interactionLayer.FindFirst(new RangeBearingShapeSearch());

            if (rbih != null && _RBInfo != null)
            {
                bool focused;
                Distance distance;
                Angle bearingFrom;
                Angle bearingTo;
                // GetRangeBearing fills all four values, which are then copied to the
                // range-bearing panel together.
                rbih.GetRangeBearing(out focused, out distance, out bearingFrom, out bearingTo);

                _RBInfo.SetRange(distance, focused);
                _RBInfo.BearingFrom = bearingFrom;
                _RBInfo.BearingTo = bearingTo;
            }

            //routes
            Route route;
            // A selected route takes priority and is shown as inactive; only when no route is
            // found for it does the current voyage route take over.
            Guid routeId = SharedModuleManager.SelectionHandler.SelectedRoute;

            route = SharedModuleManager.RouteHandler.Route(routeId);

            if (route == null)
            {
                routeId = vh.CurrentRouteID;
                // IsActive is true only when the voyage has a non-empty current route id.
                _VoyageInfo.IsActive = (routeId != Guid.Empty);
                route = SharedModuleManager.RouteHandler.Route(routeId);
            }
            else
            {
                _VoyageInfo.IsActive = false;
            }
            // Route can still be null when neither lookup finds a route.
            _VoyageInfo.Route = route;

            _VoyageInfo.COG = vh.Ground.Course;
            _VoyageInfo.SOG = vh.Ground.Speed;
            _VoyageInfo.Heading = vh.Heading;

            // Called last so the panel refreshes once with all properties already set.
            _VoyageInfo.UpdateVoyageInfo();
        }

        //
        // ClearNavObjects removes any active and passive objects which
        // will remove anycurrent route or highlighted route.
        // 
        public void ClearNavObjects()
        {
            // Clears only route, waypoint and route-edit layers; track, vessel, zone and
            // interaction layers keep their shapes.
            GetLayer(ActiveRouteLayer).Clear();
            GetLayer(PassiveRouteLayer).Clear();
            GetLayer(RouteEditLayer).Clear();
            GetLayer(WaypointLayer).Clear();
        }

        //
        //  VisibleRectangle defines a client rectangle's geometry 
        //
        public override Rectangle VisibleRectangle
        {
            get
            {
                // Shrinks the client area by 6 pixels in each direction from the origin; a 760×336
                // canvas gives a 754×330 rectangle.
                return new Rectangle(0, 0, Width - 6, Height - 6);
            }
        }

        public override void HasResized()
        {
            // After a resize the chart is re-zoomed so the radar range still fills the new size;
            // with the overlay off nothing changes.
            if (RadarOverlayActive)
            {
                AdjustToRadarRange(SharedModuleManager.RadarHandler.Range);
            }
        }

        public virtual void RotateAt(Angle newAzimuth, GlobePoint rotationCenter, GlobePoint newCenter)
        {
            Point rotationDevCenter, newDevCenter;
            // The PPI needs the change in azimuth, not the new absolute value.
            Angle azimuth = (newAzimuth - Azimuth);

            // Taken before SetView, because afterwards the same geographic point maps to a
            // different pixel.
            rotationDevCenter = GetContext().ToDev(rotationCenter);
            _PPI.RotateAt(Size, Resolution, azimuth.InDeg, rotationDevCenter);
            _PPI.CanvasAzimuth = newAzimuth;
            SetView(MapScale, newCenter, newAzimuth);

            // The same point after the view change; the difference is how far the chart moved it
            // on screen.
            newDevCenter = GetContext().ToDev(rotationCenter);
            Size shift = new Size(newDevCenter.X - rotationDevCenter.X, newDevCenter.Y - rotationDevCenter.Y);
            // Shifts the radar image by that difference, e.g. a point moving from (400,200) to
            // (420,180) pans the PPI by (20,-20), so radar and chart stay aligned.
            _PPI.Pan(shift.Width, shift.Height);
        }

        public override GlobePoint Center
        {
            set
            {
                GlobePoint oldCenter = CenterChart;

                // An identical center returns early, so neither the chart nor the PPI is touched.
                if (oldCenter.ExactlyEquals(value))
                {
                    return;
                }
                CenterChart = value;
                if (RadarOverlayActive)
                {
                    Point p1 = GetContext().ToDev(oldCenter);
                    Point p2 = GetContext().ToDev(value);
                    // With the old center at (380,168) and the new one 100 pixels to its right,
                    // the shift is (-100,0) and the radar image moves left; the difference is the
                    // same whether the context already reflects the new center or not.
                    Size shift = new Size(p1.X - p2.X, p1.Y - p2.Y);
                    _PPI.Pan(shift.Width, shift.Height);
                }
            }
            get
            {
                return CenterChart;
            }
        }

        /// <summary>
        /// Base storage hook: it stores nothing and returns GlobePoint.Zero, so Center and
        /// PublishChartState rely on derived charts overriding it.
        /// </summary>
        protected virtual GlobePoint CenterChart
        {
            set
            {

            }
            get
            {
                return GlobePoint.Zero;
            }
        }


        /// <summary>
        /// Returns false without contacting the radar when range sync is off; the result becomes
        /// _UserPanZoom, so a request that was never sent never suppresses a later range event.
        /// </summary>
        private bool RequestUpdateRadarRange(double factor, bool up)
        {
            if (!_RangeSyncEnabled)
            {
                return false;
            }

            // Adjust the range of the PPI overlay to keep it synched with the chart
            Point center = GetContext().ToDev(SharedModuleManager.VoyageHandler.Position);
            // Takes the pixel extent from PixelCalc.MaxPixels for the vessel's screen point and
            // converts it to distance through Resolution; both callers pass a factor of 1.0 and up
            // as true.
            double dist = PixelCalc.MaxPixels(Size, center);
            double range = dist / Resolution / factor;

            SharedModuleManager.RadarHandler.ExternalRangeChangeRequest(range, up);
            return true;
        }

        public void UserInitiatedPan(CanvasArea direction)
        {
            // Pan followed at once by EndPan, so a single user step triggers the radar range
            // request immediately.
            Pan(direction);
            EndPan();
        }

        public override void Pan(CanvasArea direction)
        {
            if (ShowBoat)
            {
                // Clearing ShowBoat publishes a ShowBoatEventArgs and forces a viewport update
                // before the chart moves.
                ShowBoat = false;
            }
            SharedModuleManager.VoyageHandler.NotifyExpensiveGUIOperation();
            // The Size returned by PanChart is not used here.
            PanChart(direction);
        }

        public override void BeginAutoPan()
        {
        }

        public override void EndPan()
        {
            // Only with the overlay active; _UserPanZoom becomes true when a request was sent, so
            // the radar's answering range event is not applied back to the chart.
            if (RadarOverlayActive)
            {
                _UserPanZoom = RequestUpdateRadarRange(1.0, true);
            }
        }

        protected virtual Size PanChart(CanvasArea direction)
        {
            // Base hook: moves nothing and reports no shift.
            return Size.Empty;
        }

        public override void Rotate(Angle azimuth)
        {
            // RotateChart returns the rotation actually applied; the base returns zero, which
            // makes Rotate a no-op here.
            Angle realAzi = RotateChart(azimuth);
            if (realAzi.InDeg == 0.0)
            {
                return;
            }
            if (RadarOverlayActive)
            {
                // The PPI is turned by the rotation actually applied, while CanvasAzimuth records
                // the requested azimuth.
                _PPI.Rotate(Size, Resolution, realAzi.InDeg);
                _PPI.CanvasAzimuth = azimuth;
            }
        }

        [Obfuscation(Feature = "renaming")]
        [Setting]
        public string LayerReport
        {
            // Read-only setting that reports the result of the base CheckConsistency.
            get { return CheckConsistency(); }
        }

        [Obfuscation(Feature = "renaming")]
        [Setting]
        public bool DebugSymbols
        {
            get
            {
                // Reports whether the debug layer is currently present, not a stored flag.
                return ( GetLayer( DebugLayer ) != null );
            }
            set
            {
                if( value )
                {

                    Layer debugLayer = new Layer( DebugLayer );
                    // The debug layer is marked not findable, and the text symbol at (5,50) is
                    // drawn in the red and white-black pen indices.
                    debugLayer.Findable = false;

                    debugLayer.Add( new CenterSymbolForChart( this ) );
                    debugLayer.Add( new CounterSymbol() );
                    debugLayer.Add( new GeoSymbol( Pens.Brown, GlobePoint.TorrimexNZ ) );
                    // UpdateCanvas finds this DebugTextSymbol and rewrites its label on each tick
                    // while the layer exists.
                    debugLayer.Add( new DebugTextSymbol( this,
                        new Point( 5, 50 ), (int)ChartColorEnum.RedColor, (int)ChartColorEnum.WhiteBlack ) );
                    Add( debugLayer );
                }
                else
                {
                    // Removes the layer by name, after which the getter returns false.
                    Remove( DebugLayer );
                }
            }
        }

        [Obfuscation(Feature = "renaming")]
        [Setting]
        public ChartShiftEnum ChartShift
        {
            get
            {
                return this._ChartShift;
            }
            set
            {
                this._ChartShift = value;
                if (this._ChartShift == ChartShiftEnum.Off)
                {
                    // GlobePoint's shifts are static, so switching off zeroes the offset for every
                    // position in the process; other modes leave the current shift as it is.
                    GlobePoint.ShiftLat = 0;
                    GlobePoint.ShiftLon = 0;
                }
            }
        }

        [Obfuscation(Feature = "renaming")]
        [Setting]
        public double OffsetLatDeg
        {
            // Stored in radians and shown in degrees; 0.5° is stored as about 0.0087266.
            get { return GlobePoint.ShiftLat * (180.0 / Math.PI); }
            set { GlobePoint.ShiftLat = value / (180.0 / Math.PI); }
        }

        [Obfuscation(Feature = "renaming")]
        [Setting]
        public double OffsetLonDeg
        {
            get { return GlobePoint.ShiftLon * (180.0 / Math.PI); }
            // Same conversion as OffsetLatDeg, applied to the longitude shift.
            set { GlobePoint.ShiftLon = value / (180.0 / Math.PI); }
        }

        /// <summary>
        /// User selects the geographic grid datum
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        [Setting]
        public GeoDatum GeoDatum
        {
            get { return this._Datum; }
            // Plain field, WGS_84 by default; nothing in this class reads it.
            set { this._Datum = value; }
        }

        /// <summary>
        /// Turns on or off whether or not range is synchronized
        /// between chart and external radar.  Only applied if
        /// Radar Overlay is enabled.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        [Setting]
        public bool RangeSyncEnabled
        {
            get
            {
                // Checked by RequestUpdateRadarRange, OnRadarRangeChange and AdjustToRadarRange,
                // each of which does nothing when it is false.
                return this._RangeSyncEnabled;
            }
            set
            {
                this._RangeSyncEnabled = value;
            }
        }

        /// <summary>
        /// Should GuardZoneOnHeading will determine if the guard zone is
        /// lined up with the ground vector (sog, cog) or with the water
        /// vector (speed, heading). If set to false, it will always line
        /// up with the ground vector.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        [Setting]
        public bool GuardZoneOnHeading
        {
            get
            {
                // Besides the guard zone, this also picks the water or ground vector that
                // UpdateCanvas passes to SetVessel.
                return this._GuardZoneOnHeading;
            }
            set
            {
                this._GuardZoneOnHeading = value;
            }
        }


        [Obfuscation(Feature = "renaming")]
        [Setting]
        public Angle TestRotate
        {
            set
            {
                // Write-only test setting that rotates by value relative to the current Azimuth;
                // the base Azimuth is zero, so here the value acts as an absolute azimuth.
                Rotate(Azimuth + value);
            }
        }

        [Obfuscation(Feature = "renaming")]
        [Setting]
        public ChartPPIPaletteEnum PaletteID
        {
            get
            {
                return _PaletteID;
            }
            set
            {
                _PaletteID = value;
                // Rebuilds the PPI palette at once but passes false so the current image is not
                // redrawn.
                SetPPIPalette(false);
            }
        }

        protected virtual Angle RotateChart(Angle azimuth)
        {
            // Base hook: no rotation is applied and zero is returned, so Rotate returns early.
            return Angle.Zero;
        }

        public bool AlreadyMaxZoomIn(double factor)
        {
            // A factor above 1 shrinks MapScale and zooms in; with MaxZoomIn at 500, MapScale
            // 500.8 and factor 2 give true, while factor 0.5 gives false.
            return ((factor > 1.0) && (MapScale <= (MaxZoomIn + 1.0)));
        }

        public void UserInitiatedZoom(double factor, Point zoomCenter)
        {
            // Zoom may refuse or shorten the step in LimitZoom, yet a range request is still sent
            // when the overlay is active.
            Zoom(factor, zoomCenter);
            if (RadarOverlayActive)
            {
                _UserPanZoom = RequestUpdateRadarRange(1.0, true);
            }
        }

        public override void ZoomFrame(double factor, Point center)
        {
            // A frame zoom at the zoom-in limit is dropped before any radar range request is made.
            if (!AlreadyMaxZoomIn(factor))
            {
                UserInitiatedZoom(factor, center);
            }
        }

        public override void Zoom(double factor, Point zoomCenter)
        {
            // LimitZoom may shrink factor so the scale stops at a bound, or refuse the zoom when
            // the scale already sits at that bound.
            bool limited = LimitZoom(ref factor);
            if (limited)
            {
                return;
            }
            // The viewport and voyage handler are told about the zoom before the chart changes.
            _Viewport.NotifyBrowsing();
            SharedModuleManager.VoyageHandler.NotifyExpensiveGUIOperation();
            ZoomChart(factor, zoomCenter);

            if (RadarOverlayActive)
            {
                // The PPI is scaled by the same possibly-limited factor about the same pixel, so
                // the radar image stays aligned with the chart.
                _PPI.Scale(Size, Resolution, factor, (float)zoomCenter.X, (float)zoomCenter.Y);
            }
        }

        public override Point GetCanvasCenter()
        {
            // The device pixel of the current geographic center, which is not necessarily the
            // middle of the control.
            return GetContext().ToDev(Center);
        }

        /// <summary>
        /// Returns a zoom point that keeps the vessel at the same pixel after zooming by factor, as
        /// long as the vessel is on screen.
        /// </summary>
        public Point GetVesselZoomCenter(double factor)
        {
            Point center = GetCanvasCenter();
            Point vesselPoint = GetContext().ToDev(SharedModuleManager.VoyageHandler.Position);

            if (ClientRectangle.Contains(vesselPoint))
            {
                // Even tho the center is geometrically preserved in (symbol) space,
                // it needs to be set to the position of vessel so that tiles are properly
                // loaded (while the icon stays where it is).
                double dx = center.X - vesselPoint.X;
                double dy = center.Y - vesselPoint.Y;
                // With center (400,200), vessel (300,250) and factor 2, dx=100 and dy=-50 give
                // (350,225); after the zoom that point becomes the center and the vessel's
                // 50-pixel offset doubles back to x=300.
                return new Point(vesselPoint.X + Convert.ToInt32(dx / factor),
                vesselPoint.Y + Convert.ToInt32(dy / factor)
                );
            }
            else
            {
                return center;
            }
        }

        /// <summary>
        /// Moves the chart center and the mouse pointer as side effects, then returns the point to
        /// zoom about.
        /// </summary>
        public Point CursorZoomCenter()
        {
            GlobePoint pos = SharedModuleManager.SelectionHandler.MarkerPosition;

            if (CursorManager.Instance.CursorType == CursorType.Bump)
            {
                if (!pos.IsZero)
                {
                    // In bump mode the chart recenters on the marker, if one is set, and zooms
                    // about the canvas center.
                    Center = pos;
                }
                // when in bump mode, the chart should'nt move because the cursor postion is the zoom center
                return GetCanvasCenter();
            }

            UIMode mode = SharedModuleManager.UIModeHandler.Mode;

            if (pos.IsZero && mode == UIMode.Navigation)
            {
                // With no marker set, navigation mode falls back to the cursor's geographic
                // position; other modes keep the zero position and the center does not move.
                pos = CursorPosition();
            }

            if (!pos.IsZero)
            {
                Center = pos;
            }

            Point dp = GetCanvasCenter();
            // The mouse pointer is moved onto the new center so the cursor stays over the zoom
            // point.
            Cursor.Position = PointToScreen(dp);

            if (mode == UIMode.Full)
            {
                SharedModuleManager.UIModeHandler.NotifyMode();
            }

            // The returned point is offset 2 pixels right and down, so center (380,168) is
            // returned as (382,170).
            dp.Offset(2, 2);

            return dp;
        }

        protected virtual void ZoomChart(double factor, System.Drawing.Point zoomCenter)
        {
            // The point under zoomCenter becomes the new center and the scale is divided by
            // factor; MapScale 4000 with factor 2 gives 2000.
            GlobePoint zp = GetContext().ToGlobe(zoomCenter);
            SetView(MapScale / factor, zp, Azimuth);
        }

        /// <summary>
        /// Returns true to refuse the zoom; otherwise it rewrites factor so the new scale lands
        /// inside [MaxZoomIn, MaxZoomOut].
        /// </summary>
        public virtual bool LimitZoom(ref double factor)
        {
            double oldScale = MapScale;
            double newScale = MapScale / factor;
            // Refuses only when the scale is exactly at a bound and the step would pass it; with
            // MaxZoomIn at 500, MapScale 500 and factor 2 are refused.
            if (((oldScale == MaxZoomIn) && (newScale < MaxZoomIn)) ||
                 ((oldScale == MaxZoomOut) && (newScale > MaxZoomOut)))
            {
                return true;
            }

            if (newScale < MaxZoomIn)
            {
                newScale = MaxZoomIn;
            }
            else if (newScale > MaxZoomOut)
            {
                newScale = MaxZoomOut;
            }

            // With MaxZoomIn at 500, MapScale 600 and factor 2 ask for 300, which is clamped to
            // 500, so factor becomes 1.2.
            factor = MapScale / newScale;
            return false;
        }

        //
        // event registration and maintenance
        //
        public virtual void RegisterEvents()
        {
        }

        /// <summary>
        /// Base implementation object is always null and the setter ignores the value.
        /// </summary>
        public virtual Object Implementation
        {
            get
            {
                return null;
            }
            set
            {

            }
        }

        public virtual void UnregisterEvents()
        {
        }

        /// <summary>
        /// Returns the ViewName associated with this ChartCanvas
        /// </summary>
        public string ViewName
        {
            get { return _ViewName; }
        }

        /// <summary>
        /// When azimuth is set, the chart is rotated in the view
        /// to have its azimuth set to the new value.  For most
        /// charts, azimuth doesn't mean anything.
        /// </summary>
        public override Angle Azimuth
        {
            // Base azimuth is always zero and assignments are ignored; derived charts that rotate
            // override both parts.
            set
            {
            }
            get
            {
                return Angle.Zero;
            }
        }

        public bool ShowTrackPoints
        {
            get
            {
                TrackHandler th = SharedModuleManager.TrackHandler;
                // Track points are hidden when there is no current track, the scale is above
                // 10000, the overlay is active, too many points would be drawn, or the track
                // handler turns them off.
                if (th.CurrentTrack == null
                     || MapScale > 10000 || RadarOverlayActive
                     || Math.Min(th.MaxTrackPoints, th.CurrentTrack.TotalCount) > SlowTrackDraw
                     || !SharedModuleManager.TrackHandler.ShowTrackPoints)
                {
                    return false;
                }

                return true;
            }
        }
        //
        // Extensions wanting to share information to other extensions can specify
        // a unique ID so other extensions have access to a particular instance
        //
        [Obfuscation(Feature = "renaming")]
        [Setting]
        public string UniqueID
        {
            // Taken from the base ID, so each canvas instance reports its own value.
            get { return ID.ToString(); }
        }


        [Obfuscation(Feature = "renaming")]
        [Setting]
        public string ChangeSettings
        {
            get { return _SettingsID; }
            set
            {
                // Order matters: the current settings are saved under the old ID first, then the
                // ID changes and that slot's settings are copied into Settings.
                Settings.CopyTo(SharedModuleManager.ChartHandler.Settings(_SettingsID));
                SharedModuleManager.ChartHandler.Settings(_SettingsID = value).CopyTo(Settings);
            }
        }

        [Obfuscation(Feature = "renaming")]
        [Setting]
        public bool ShowBoat
        {
            get { return _ShowBoat; }
            set
            {
                _ShowBoat = value;
                // The event carries _SettingsID so listeners can tell which chart changed.
                EventMediatorFacade.Publish(new ShowBoatEventArgs(value, _SettingsID));
                if (_ShowBoat)
                {
                    // Turning the boat on ends browsing; turning it off leaves the browsing state
                    // as it is.
                    Viewport.Browsing = false;
                }

                Viewport.ForceUpdate();

                if (RadarOverlayActive)
                {
                    if (value)
                    {
                        // Only turning the boat on with the overlay active re-zooms to the radar
                        // range.
                        AdjustToRadarRange(SharedModuleManager.RadarHandler.Range);
                    }
                }
            }
        }

        [EventHandler(typeof(ChartingHighlightDangerChangedEventArgs))]
        public void OnHighlightDangerChanged(bool highlight)
        {
            // The navigation setting is written first so DefineGuardZone sees the new value.
            SharedModuleManager.NavSettingsHandler.ShowGZObjects = highlight;
            if (_GuardZone)
            {
                DefineGuardZone();
            }
        }

        /// <summary>
        /// Runs on every UpdateCanvas and acts only on transitions: it activates once a reliable
        /// vector appears and deactivates when it is lost.
        /// </summary>
        private void CheckGuardZone()
        {
            if (_GuardZone)
            {
                VoyageHandler vh = SharedModuleManager.VoyageHandler;
                // The choice follows _GuardZoneOnHeading: heading reliability when true, ground
                // vector reliability when false.
                bool haveVector = (_GuardZoneOnHeading ? vh.HasReliableHeading() : vh.HasReliableGroundVector());

                if (haveVector && !_GuardZoneActivated)
                {

                    DefineGuardZone();
                }
                else if (!haveVector && _GuardZoneActivated)
                {
                    DeactivateGuardZone();
                }
            }
        }

        public bool GuardZone
        {
            get
            {
                return _GuardZone;
            }
            set
            {
                _GuardZone = value;
                if (_GuardZone)
                {
                    // Switching on can still end deactivated, since DefineGuardZone deactivates
                    // when ShowGZObjects is off.
                    DefineGuardZone();
                }
                else
                {
                    DeactivateGuardZone();
                    // The guard zone alarm is cleared only when the "+CGZ" feature flag is
                    // present.
                    if (AppSettingsHelper.Feature("+CGZ"))
                    {
                        SharedModuleManager.ClearAlarm(GuardZoneAlarmID);
                    }
                }
            }
        }

        //
        // The simple interface is a layer of indirection to insulate apps from
        // implementation specific requirements for guard zones or safety contours
        //
        private void DefineGuardZone()
        {
            NavSettingsHandler ns = SharedModuleManager.NavSettingsHandler;
            // The half angle and look-ahead time always come from the navigation settings at the
            // moment of the call.
            if (ns.ShowGZObjects)
            {
                ActivateGuardZone(ns.GuardZoneHalfAngle, ns.LookAheadTime);
            }
            else if (_GuardZoneActivated)
            {
                DeactivateGuardZone();
            }
        }

        // This function is made virtual to extend it in the
        // advanced edition of the chart to also look over ice zones.
        protected virtual void ActivateGuardZone(Angle halfWidth, Duration lookAhead)
        {
            // Base only records the active state; overrides that draw the zone must keep setting
            // this flag, or CheckGuardZone keeps calling DefineGuardZone.
            _GuardZoneActivated = true;
        }

        // This function is made virtual to extend it in the
        // advanced edition of the chart to also handle the deactivation
        // of many more on-cheart danger highlights
        protected virtual void DeactivateGuardZone()
        {
            // As with activation, overrides must clear this flag.
            _GuardZoneActivated = false;
        }

        public virtual XmlDocument FindObjectInfo(GlobePoint pos, bool quickInfo)
        {
            // Base result is an empty document with no root element.
            return new XmlDocument();
        }


        //
        // Detailed object information from the internal pointer
        //
        public ChartObjectInfo FullInfo(GlobePoint pos)
        {
            ChartObjectInfo obj = new ChartObjectInfo();

            XmlDocument doc = FindObjectInfo(pos, false);

            if (doc != null)
            {
                // The transform is read from an embedded resource and compiled again on every
                // FullInfo call.
                const string transformName = "Torrimex.Obdatra.Applications.AbstractChart.ChartObjectInfo.xslt";
                Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(transformName);

                XslCompiledTransform xslTransformer = new XslCompiledTransform();
                xslTransformer.Load(XmlReader.Create(s));
                s.Close();

                // create an XPathNavigator-based implementation

                XmlElement root = doc.DocumentElement;

                // The same navigator feeds the transform and the photo query below.
                XPathNavigator nv = root.CreateNavigator();

                MemoryStream ms = new MemoryStream();

                XmlTextWriter writer = new XmlTextWriter(ms, Encoding.UTF8);
                // The transformed text is written as UTF-8 into the memory stream.
                xslTransformer.Transform(nv, writer);

                // LongInfo then drops the first character of the decoded text, which is the
                // byte-order mark the UTF-8 writer puts at the start of the stream.
                byte[] info = ms.ToArray();
                writer.Close();

                // Encoding the resulting bytes

                obj.LongInfo = Encoding.UTF8.GetString(info).Substring(1);

                // The photo XPath comes from the GetPhotoXPath hook, and only a node-set result is
                // used.
                XPathNodeIterator iter = nv.Evaluate(GetPhotoXPath()) as XPathNodeIterator;

                if (iter != null && iter.Count > 0)
                {
                    List<string> paths = new List<string>();
                    string path = null;

                    while (iter.MoveNext())
                    {
                        path = iter.Current.Value;

                        // Duplicate paths are dropped while first-seen order is kept, so A, B, A
                        // becomes A, B.
                        if (!paths.Contains(path))
                            paths.Add(path);
                    }

                    Bitmap[] aerialPhoto = GetAerialPhoto(paths);

                    // Pictures keep their default when the hook returns null.
                    if (aerialPhoto != null)
                        obj.Pictures = aerialPhoto;
                }
            }
            return obj;
        }

        /// <summary>
        /// Base hook with no photo query.
        /// </summary>
        protected virtual string GetPhotoXPath()
        {
            return null;
        }

        /// <summary>
        /// Base hook that returns no photos for any names.
        /// </summary>
        protected virtual Bitmap[] GetAerialPhoto(List<string> names)
        {
            return null;
        }
        /// 
        /// Quick information contains header information (lat, lon, depth) and quick
        /// summary information if available of objects at that geographic point.
        /// 
        public ChartObjectInfo QuickInfo(GlobePoint pos, bool lights)
        {
            // Reads summary text from the attributes of the root's first child; any missing piece
            // leaves the rest of the result at its defaults.
            ChartObjectInfo obj = new ChartObjectInfo();

            XmlDocument doc = FindObjectInfo(pos, true);
            if (doc != null)
            {
                XmlElement root = doc.DocumentElement;

                if (root != null && root.ChildNodes.Count != 0)
                {
                    XmlNode first = root.FirstChild;

                    XmlAttribute xa;
                    XmlAttributeCollection attrs = first.Attributes;
                    // Fewer than three attributes on the first child means no text at all.
                    if (attrs != null && attrs.Count >= 3)
                    {
                        xa = attrs["OutputString"];
                        if (xa != null)
                        {
                            // LongInfo is set even when OutputShortString turns out to be missing;
                            // everything after it requires both strings.
                            obj.LongInfo = xa.Value;

                            xa = attrs["OutputShortString"];
                            if (xa != null)
                            {
                                obj.ShortInfo = xa.Value;

                                if (lights)
                                {
                                    try
                                    {
                                        // Uses the first LIGHTS object anywhere in the document,
                                        // not just under the first child.
                                        XmlNodeList nodes = doc.SelectNodes("//GeoObject[@Acronym='LIGHTS']");
                                        if (nodes.Count > 0)
                                        {
                                            XmlAttributeCollection nodeAttrs = nodes[0].Attributes;
                                            XmlAttribute xb = nodeAttrs["OutputString"];
                                            if (xb != null)
                                            {
                                                string s = xb.Value;
                                                // Light text is appended on a new line only when it
                                                // differs from the text already there, so the same
                                                // object is not listed twice.
                                                if (s != obj.LongInfo)
                                                {
                                                    obj.LongInfo = obj.LongInfo + "\n" + s;
                                                }
                                                // A missing short string throws here and lands in
                                                // the catch, which logs a warning with the position;
                                                // the long text may already include the appended
                                                // light line by then.
                                                s = nodeAttrs["OutputShortString"].Value;
                                                if (s != obj.ShortInfo)
                                                {
                                                    obj.ShortInfo = obj.ShortInfo + "\n" + s;
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        UICanvas.ViewHandler.TraceLogFilter.WriteLine(TraceLevel.Warning, "Lights info attributes missing {0}", pos);
                                    }
                                }

                                // another attribute informs the caller if there is additional object info
                                // such as site.idx reference or picture
                                xa = attrs["GUID"];
                                if (xa != null)
                                {
                                    // A GUID attribute that is not a valid GUID throws
                                    // FormatException out of QuickInfo, since it is outside the
                                    // try block.
                                    obj.ID = new Guid(xa.Value);
                                }
                            }
                        }
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// This current vector will be displayed if turned true.
        /// </summary>
        public bool PredictorLine
        {
            get { return _PredictorLine; }
            set
            {
                _PredictorLine = value;
                // Each change redraws the canvas straight away.
                Redraw();
            }
        }


        /// <summary>
        /// Graphical representation of the active offset, dead reck track, etc.
        /// </summary>
        public VesselGraphics VesselGraphics
        {
            get { return _VesselGraphics; }
            set
            {
                _VesselGraphics = value;
                // Like PredictorLine, each change redraws straight away.
                Redraw();
            }
        }

        /// <summary>
        /// Orientation indicates whether it is a North-up/Course-up
        /// or a Compass - perpetually Course-up 
        /// </summary>
        public Orientation Orientation
        {
            get { return _Orientation; }
            set
            {
                _Orientation = value;
                // A new orientation forces a viewport update rather than a plain redraw.
                _Viewport.ForceUpdate();
            }
        }

        /// <summary>
        /// Vessel offset indicates whether the vessel icon is centered
        /// or moved to the lower third of the screen.
        /// </summary>
        public VesselOffsetEnum VesselOffset
        {
            get { return _VesselOffset; }
            set
            {
                // Stored only; no redraw or viewport update follows.
                _VesselOffset = value;
            }
        }

        /// <summary>
        /// Chart detail determines if we are doing a normal, small or large chart...
        /// </summary>
        public virtual ChartDetail Detail
        {
            get
            {
                // base implementation should be dual
                return ChartDetail.Dual;
            }
            set
            {
                // specific charts can change chart definition
            }
        }

        /// <summary>
        /// Indicates whether or not we want the radar overlay to come up
        /// automatically when PPI data is coming in.
        /// </summary>
        public bool RadarOverlayPreference
        {
            // Read by CheckOverlayActive on every update; the overlay turns on only while this is
            // true.
            get { return _RadarOverlayPreference; }
            set
            {
                _RadarOverlayPreference = value;
            }
        }

        /// <summary>
        /// Indicates whether we are showing the rasters or not...
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        [Setting]
        public bool RadarOverlayActive
        {
            get
            {
                return this._PPI.RedrawEnabled;
            }
            set
            {
                // Acts only on an actual change, so CheckOverlayActive can assign it on every tick
                // at no extra cost.
                if (this._PPI.RedrawEnabled != value)
                {
                    this._PPI.RedrawEnabled = value;
                    if (value)
                    {
                        // CanvasAzimuth is set before attaching so the first spokes are drawn with
                        // the chart's current rotation.
                        this._PPI.CanvasAzimuth = Azimuth;
                        SharedModuleManager.RadarSpokeHandler.Attach(this._PPI);
                        // Spoke processing is switched on if needed, but turning the overlay off
                        // leaves it running.
                        if (!SharedModuleManager.RadarSpokeHandler.ProcessSpokes)
                            SharedModuleManager.RadarSpokeHandler.ProcessSpokes = true;
                        // Enabling the overlay re-zooms the chart to the radar's current range.
                        AdjustToRadarRange(SharedModuleManager.RadarHandler.Range);

                    }
                    else
                    {
                        SharedModuleManager.RadarSpokeHandler.Detach(this._PPI);
                    }
                }
            }
        }

        public bool RadarTransmitting
        {
            // Radar is considered on if it's transmitting, or if we are debugging radar
            get
            {
                // The radar counts as on when its status is Operate or when radar debugging is set
                // in application settings.
                return (SharedModuleManager.RadarHandler.Status == EventMediatorPublishableEvents.RadarStatusEnum.Operate ||
                    AppSettingsHelper.DebugRadar);
            }
        }

        /// <summary>
        /// Boolean for firing photo overalay or not, default true.
        /// </summary>
        public bool PhotoOverlay
        {
            get
            {
                return _PhotoOverlay;
            }
            set
            {
                // The layer ID is passed to the SetLayerVisibility hook only when the value
                // changes; the field is updated afterwards either way.
                if (this._PhotoOverlay != value)
                {
                    SetLayerVisibility(192, value);
                }

                this._PhotoOverlay = value;
            }
        }

        /// <summary>
        /// Boolean for firing ITEnvironment Terrain Overlay.
        /// </summary>
        public bool Terrain
        {
            get
            {
                return _Terrain;
            }
            set
            {
                if (this._Terrain != value)
                {
                    // Same pattern as PhotoOverlay, using a different layer ID.
                    SetLayerVisibility(193, value);
                }

                this._Terrain = value;
            }
        }

        /// <summary>
        /// Boolean for enabling Port/Marina layer
        /// </summary>
        public bool PortsMarinas
        {
            get
            {
                return this._PortsMarinas;
            }
            set
            {
                if (this._PortsMarinas != value)
                {
                    // Same change-only pattern as the other overlay switches.
                    SetLayerVisibility(184, value);
                }
                this._PortsMarinas = value;
            }
        }

        /// <summary>
        /// Boolean for enabling Tide/Current layer
        /// </summary>
        public bool TidesCurrents
        {
            get
            {
                return this._TidesCurrents;
            }
            set
            {
                if (this._TidesCurrents != value)
                {
                    SetLayerVisibility(183, value);
                }

                this._TidesCurrents = value;
            }
        }

        /// <summary>
        /// Boolean for enabling Road/Points of Interest layer
        /// </summary>
        public bool RoadsPOI
        {
            get
            {
                return this._RoadsPOI;
            }
            set
            {
                if (this._RoadsPOI != value)
                {
                    SetLayerVisibility(188, value);
                }

                this._RoadsPOI = value;
            }
        }

        /// <summary>
        /// Boolean for enabling GMDSS Area layer
        /// </summary>
        public bool GMDSSAreas
        {
            get
            {
                return this._GMDSSAreas;
            }
            set
            {
                if (this._GMDSSAreas != value)
                {
                    SetLayerVisibility(185, value);
                }

                this._GMDSSAreas = value;
            }
        }

        /// <summary>
        /// Boolean for enabling SAR Stations layer
        /// </summary>
        public bool SARStations
        {
            get
            {
                return this._SARStations;
            }
            set
            {
                if (this._SARStations != value)
                {
                    SetLayerVisibility(186, value);
                }

                this._SARStations = value;
            }
        }

        /// <summary>
        /// Base hook that ignores every layer ID; the overlay properties still keep their own
        /// fields.
        /// </summary>
        protected virtual void SetLayerVisibility(int layerID, bool enable)
        { 
        }

        /// <summary>
        /// Boolean for turning on or off MARPA Targets
        /// </summary>
        public bool MarpaTargets
        {
            get
            {
                return this._MarpaTargets;
            }
            set
            {
                this._MarpaTargets = value;
            }
        }

        /// <summary>
        /// Boolean for turning on or off Object Info
        /// </summary>
        public bool ObjectInfo
        {
            get
            {
                return this._ObjectInfo;
            }
            set
            {
                this._ObjectInfo = value;
            }
        }

        public RangeBearingMode RangeBearingMode
        {
            get { return _RangeBearingMode; }
            set { _RangeBearingMode = value; }
        }
        public int RadarOpacity
        {
            get { return _PPI.Alpha; }
            set
            {
                // The cast keeps only the low eight bits, so 300 becomes 44 and values from 0 to
                // 255 pass through unchanged.
                _PPI.Alpha = (byte)value;
            }
        }

        /// <summary>
        /// Boolean for turning on or off CPA
        /// </summary>
        public bool ShowCPA
        {
            get
            {
                return _ShowCPA;
            }
            set
            {
                _ShowCPA = value;
            }
        }

        /// <summary>
        /// Boolean for turning on or off MARPA Data Panel
        /// </summary>
        public bool ShowMarpaTargetData
        {
            get
            {
                return _ShowMarpaTargetData;
            }

            set
            {
                _ShowMarpaTargetData = value;

            }
        }

        /// <summary>
        ///Boolean for turning on or off MARPA Target History
        /// </summary>
        public bool ShowTargetHistory
        {
            get
            {
                return _ShowTargetHistory;
            }
            set
            {
                _ShowTargetHistory = value;
            }
        }

        public bool ShowMarpaTargets
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }


        public bool ShowTrack
        {
            get
            {
                // Reads and writes the Enabled flag of the track layer, so no separate field is
                // kept.
                return GetLayer(ChartCanvas.TrackLayer).Enabled;
            }
            set
            {
                GetLayer(ChartCanvas.TrackLayer).Enabled = value;
            }
        }

        public double CenterRadius
        {
            get { return _CenterRadius; }
            set
            {
                _CenterRadius = value;
                // Half the height in pixels times the fraction: 0.25 on a 336-pixel-high canvas
                // gives 168 × 0.25 = 42; it uses Height at the time of setting.
                _CenterRadiusPixels = Convert.ToInt32(_CenterRadius * (Height >> 1));
            }
        }

        public int CenterRadiusPixels
        {
            get { return _CenterRadiusPixels; }
        }

        public double LookAheadRadius
        {
            get { return _LookAheadRadius; }
            set { _LookAheadRadius = value; }
        }

        public int AngleDelay
        {
            get { return _AngleDelay; }
            set { _AngleDelay = value; }
        }

        /// <summary>
        /// Empty hook that receives OnShallowContour events.
        /// </summary>
        public virtual void SetShallowContour(Depth depth)
        {
        }

        public virtual void SetSafetyContour(Depth depth)
        {
        }

        public virtual void SetDeepContour(Depth depth)
        {
        }

        public virtual void SetDepthUnits(DepthUnits units)
        {
        }

        public virtual void SetAngleDelay(Angle angle)
        {
        }

        /// <summary>
        /// Empty hook; OnCenterCircleChanged passes a percentage converted to a fraction.
        /// </summary>
        public virtual void SetCenterRadius(double pct)
        {
        }

        public virtual void SetLookAheadRadius(double pct)
        {
        }

        public string DepthUnitLabel
        {
            get { return _DepthUnitLabel; }
        }

        public virtual ScaleState ScaleState
        {
            // returns the floating state of the chart
            get
            {
                // Base reports both floating bits; UpdateInfoBar removes NorthUp before passing
                // the value on.
                return ScaleState.ShallowWaterFloating | ScaleState.SafetyContourFloating;
            }
        }

        public virtual IChartSettings Settings
        {
            // Base returns null; BoatSymbol and ChangeSettings read it without a null check, so
            // derived charts must override it.
            get
            { return null; }
        }

        public string SettingsID
        {
            get { return _SettingsID; }
            set
            {
                // Plain assignment with no copying, unlike ChangeSettings.
                _SettingsID = value;
            }
        }

        public int BoatSymbol()
        {
            // 0 only for the Brg vessel graphics, 1 for every other value.
            if (Settings.VesselGraphics != VesselGraphics.Brg) return 1;
            else return 0;
        }

        [EventHandler(typeof(NavigationLookAheadDistanceChangedEventArgs))]
        public void OnLookAheadDistance(int pct)
        {
            // Percentage to fraction, so 25 becomes 0.25.
            SetLookAheadRadius(pct / 100.0);
        }

        [EventHandler(typeof(UnitsDepthChangedEventArgs))]
        public void OnDepthUnit(DepthUnits units)
        {
            SetDepthUnits(units);
        }

        [EventHandler(typeof(VesselStatisticsDraftChangedEventArgs))]
        public void OnShallowContour(Depth newDepth)
        {
            SetShallowContour(newDepth);
        }

        [EventHandler(typeof(ChartingSafetyContourChangedEventArgs))]
        public void OnSafetyContour(Depth newDepth)
        {
            SetSafetyContour(newDepth);
        }

        [EventHandler(typeof(ChartingDeepContourChangedEventArgs))]
        public void OnDeepContour(Depth newDepth)
        {
            SetDeepContour(newDepth);
        }

        [EventHandler(typeof(LocalGuardZoneChangedEventArgs), true)]
        public void OnGuardZoneChanged()
        {
            // Ignored unless the user's guard zone switch is on.
            if (_GuardZone)
            {
                DefineGuardZone();
            }
        }

        [EventHandler(typeof(NavigationAngleDelayChangedEventArgs))]
        public void OnAngleDelayChanged(Angle angleDelay)
        {
            SetAngleDelay(angleDelay);
        }

        [EventHandler(typeof(NavigationCenterCircleToUpdateChangedEventArgs))]
        public void OnCenterCircleChanged(int pct)
        {
            // Percentage to fraction, so 40 becomes 0.4.
            SetCenterRadius(pct / 100.0);
        }

        /// <summary>
        /// Both works out and applies the overlay state, since the assignment runs the
        /// RadarOverlayActive setter.
        /// </summary>
        internal bool CheckOverlayActive()
        {
            VoyageHandler vh = SharedModuleManager.VoyageHandler;

            bool active = (vh.HasReliableHeading()
                               && vh.HasReliablePosition()
                               && RadarTransmitting);

            // The test pattern replaces the heading, position and transmit conditions, but the
            // user preference and visibility are still required.
            return RadarOverlayActive = ((active || SharedModuleManager.RadarTestPatternGenerator.Enabled)
                && _RadarOverlayPreference && Visible);
        }
        

        // UpdateCanvas is called from a Canvas base class timer to allow
        // repainting events to be grouped instead of force immediately
        // from the invalidate logic.
        protected override void UpdateCanvas()
        {

            ChartViewHandler viewHandler = (ChartViewHandler)ViewHandler;

            // Returns early while the handler is not yet set, before any panel or viewport work.
            if (viewHandler == null) // catches some instantiation timing issues
                return;

            VoyageHandler vh = SharedModuleManager.VoyageHandler;

            GlobePoint pos = vh.Position;

            // Any exception in this block is swallowed, so a failing step skips the remaining
            // steps for this tick only.
            try
            {

                _PositionInfo.VesselPosition = pos;

                _Viewport.Update();

                // The same vector choice as the guard zone, so the symbol and the zone use the
                // same reference.
                Vector veh = (_GuardZoneOnHeading ? vh.Water : vh.Ground);

                SetVessel(pos, veh);           // drive extension to set vessel symbol/icon

                // Guard zone state is checked after the viewport and vessel update, on every tick.
                CheckGuardZone();

                UpdateInfoBar();                // drive extension to set display of chart state

                // Decides the overlay state before MARPA attachment is synced to it.
                bool radarOverlay = CheckOverlayActive();
                _AttachedToMARPAProcessing = SharedModuleManager.RadarTargetHandler.IsCanvasAttached(this);

                // Attaches or detaches only when the overlay state and the handler's state differ.
                if (radarOverlay != _AttachedToMARPAProcessing)
                {
                    if (radarOverlay)
                    {
                        SharedModuleManager.RadarTargetHandler.AttachCanvas(this);
                    }
                    else
                    {
                        SharedModuleManager.RadarTargetHandler.DetachCanvas(this);
                    }
                }

                if (radarOverlay || DebugSymbols)
                {
                    double ground = vh.Ground.Speed.InMetersPerSecond;
                    double scanTime = SharedModuleManager.RadarHandler.OneSweepTime;
                    // Pixels travelled during one sweep: 5 m/s over a 2.5 s sweep is 12.5 m, and
                    // at a Resolution of 400 this gives 5 pixels.
                    double pelsInScanLine = ground * scanTime * Resolution / 1000.0;

                    if (radarOverlay)
                    {
                        // Three sweeps of motion plus one: 5 pixels gives 16, while a stationary
                        // vessel gives 1 + max(1, 0) = 2.
                        _PPI.EraserWidth = (1 + Math.Max(1, Convert.ToInt32(3.0 * pelsInScanLine)));
                    }

                    Layer debugLayer = GetLayer(DebugLayer);
                    if (debugLayer != null)
                    {
                        // Assumes the debug layer holds a DebugTextSymbol, as DebugSymbols puts
                        // one there.
                        DebugTextSymbol debugSymbol = (DebugTextSymbol)debugLayer.FindFirst(
                            new Layer.TypeSearch(typeof(DebugTextSymbol)));

                        debugSymbol.Label = String.Format("Canvas={0} Hdg={1} ({2})\nPPI:Azi={3} Hdg={4}\n{5:0.0}m/s {6:0.0}pel/s Erase={7}",
                            Azimuth, vh.Heading, vh.HeadingSource, _PPI.CanvasAzimuth, _PPI.Heading, ground, pelsInScanLine, _PPI.EraserWidth);
                    }
                }

                viewHandler.IndicatePositionStatus();
                // For switching views, only the leading view does updates to other applications
                if (SharedModuleManager.ChartHandler.ActiveViewName == ViewName)
                {
                    // Only the view named as active by the chart handler publishes chart state.
                    _UpdateOtherApps.RequestExecute();
                }

                IChartController controller = (IChartController)((PaneBaseControl)PaneBaseForm).Controller;
                if (controller != null)
                {
                    controller.RadarOverlayCheck();
                }

                // When the PPI is redrawing, the canvas leaves repainting to it.
                if (!_PPI.RedrawEnabled)
                {
                    Redraw();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Publishes center, azimuth and scale through the event mediator; it runs only through
        /// _UpdateOtherApps.
        /// </summary>
        private void PublishChartState()
        {
            EventMediatorFacade.Publish(
                new LocalSyncChartEventArgs(CenterChart, Azimuth, MapScale));
        }

        public override void CPACheck(bool enableCPA)
        {
            PaneBaseControl pbc = PaneBaseForm as PaneBaseControl;
            SoftKeyMenu aMenu = pbc.ApplicationMenu;
            // Looks the button up by menu and button name; nothing happens when it is not found.
            MultiButton btnAlarms = aMenu.GetButton("ShowMARPADataPanel", "btnShowCPAGraphic");
            if (btnAlarms != null)
            {
                btnAlarms.State = enableCPA ? ButtonState.Enabled : ButtonState.Disabled;
                // Enabled state follows the argument, while the On/Off text follows ShowCPA and is
                // localized through LT.
                btnAlarms.AdditionalButtonText = ShowCPA ? LT.Get("On") : LT.Get("Off");
            }
        }

        [EventHandler(typeof(LocalUnderwayEventArgs), true)]
        public void UnderwayChanged(string id, bool isUnderway)
        {
            try
            {
                // Acts only for the id "CHART", compared without regard to case.
                if (String.Compare(id, "CHART", true) == 0)
                {
                    _VoyageInfo.Underway = isUnderway;
                    _Viewport.Update();
                    Redraw();
                }
            }
            catch
            {
            }
        }

        [EventHandler(typeof(LocalRangeEventArgs))]
        public void OnRadarRangeChange(double range)
        {
            if (!_RangeSyncEnabled)
                return;

            if (RadarOverlayActive)
            {
                // The first range event after a user pan or zoom only clears the flag; later
                // events re-zoom the chart.
                if (_UserPanZoom)
                {
                    _UserPanZoom = false;
                }
                else
                {
                    AdjustToRadarRange(range);
                }
            }
        }

        public void AdjustToRadarRange(double range)
        {
            if (!_RangeSyncEnabled)
                return;

            GlobePoint eyePoint = SharedModuleManager.VoyageHandler.Position;
            Point eyePixelCenter = GetContext().ToDev(eyePoint);
            double maxPixels = PixelCalc.MaxPixels(Size, eyePixelCenter);
            double mapRange = maxPixels / Resolution;
            // The ratio of the distance currently shown to the requested radar range; 3000 over
            // 1500 gives 2, so Zoom halves MapScale.
            double steps = mapRange / range;
            // Zooms about the vessel-preserving point, so the vessel stays where it is on screen
            // when visible.
            Zoom(steps, GetVesselZoomCenter(steps));
        }

        public void GetBestFit(Rectangle zoomFrame, out GlobePoint center, out double factor)
        {
            const int minZoomFrame = 10;
            // Frames smaller than 10 pixels are widened to 10, which keeps the factor finite.
            int frameW = Math.Max(zoomFrame.Width, minZoomFrame);
            int frameH = Math.Max(zoomFrame.Height, minZoomFrame);
            int windowW = Width;
            int windowH = Height;

            // The smaller of the width and height ratios, so the whole frame fits; a 200×50 frame
            // in 760×336 gives min(3.8, 6.72) = 3.8.
            factor = Math.Min((double)windowW / frameW, (double)windowH / frameH);

            // The center uses the widened size, so a 4-pixel-wide frame at x=100 is centered at
            // 105.
            Point p = new Point(zoomFrame.X + (frameW / 2), zoomFrame.Y + (frameH / 2));

            center = GetContext().ToGlobe(p);
        }

        /// <summary>
        /// Returns the device-pixel box around every route point plus the optional position;
        /// (10,20) and (50,5) give Rectangle(10,5,40,15).
        /// </summary>
        public Rectangle BoundingBox(Route route, GlobePoint? pos)
        {
            const int outOfRange = Int32.MinValue;
            int right = outOfRange;
            int bottom = outOfRange;
            int left = Int32.MaxValue;
            int top = Int32.MaxValue;
            IGlobeContext gc = GetContext();
            Point p;

            for (int i = 0; i < route.Count; i++)
            {
                p = gc.ToDev(route.Point(i).Position);

                if (p.X > right)
                    right = p.X;
                if (p.Y > bottom)
                    bottom = p.Y;
                if (p.X < left)
                    left = p.X;
                if (p.Y < top)
                    top = p.Y;
            }

            if (pos.HasValue)
            {
                p = gc.ToDev(pos.Value);

                if (p.X > right)
                    right = p.X;
                if (p.Y > bottom)
                    bottom = p.Y;
                if (p.X < left)
                    left = p.X;
                if (p.Y < top)
                    top = p.Y;
            }
            return new Rectangle(left, top, (right - left), (bottom - top));
        }

        #region IMapCanvas Members

        IViewHandler IMapCanvas.ViewHandler
        {
            // Explicit interface member that returns the base ViewHandler.
            get { return ViewHandler; }
        }

        #endregion

        /// <summary>
        /// Matches any RangeBearingIH shape by type; UpdateInfoBar uses it to find the
        /// range-bearing tool in the interaction layer.
        /// </summary>
        class RangeBearingShapeSearch : UICanvas.Layer.ISearch
        {
            #region ISearch Members

            public bool Match(UICanvas.IShape shape)
            {
                return (shape is RangeBearingIH);
            }

            #endregion
        }
    }
}
