/*
 * Exercises the chart canvas through a Host fixture that exposes the form, pane, view, chart and
 * info bar on an 800×600 pixel area whose centre is (400,300), with the vessel, routes and radar
 * driven through SharedModuleManager handlers and EventMediatorFacade events. Positions are made
 * from pixels with h.At and read back with h.Pixel, so most expectations are pixel arithmetic on
 * that area. Timer-driven behaviour is tested by setting UpdateInterval to a few milliseconds and
 * letting Host.Pump run until a condition holds, and Update switches the timer off again
 * afterwards. Radar tests start with RadarOn, and Aligned checks that the radar placement matrix
 * moves with the view.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Xml;
using Torrimex.Obdatra.Applications.AbstractChart;
using Torrimex.Obdatra.Applications.AbstractChart.Info;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.Common.UnitConversion;
using Torrimex.Obdatra.Configuration;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.SharedUI;
using Torrimex.Obdatra.SharedUI.RangeBearing;
using Torrimex.Obdatra.UICanvas;
using Xunit;

namespace AbstractChart.Tests
{
    public class ChartTests
    {
        [Fact]
        public void SetUpBuildsLayersTimerAndToolSets()
        {
            using (ProbeChart chart = new ProbeChart())
            {
                Assert.All(new[] { "Window", "Zone", "Tracks", "Route", "ActiveRoute", "WayPoint", "Info", "EditRoute", "Vessel", "Interaction" },
                    name => Assert.NotNull(chart.GetLayer(name)));
                Assert.Equal(1000, chart.UpdateInterval);
                Assert.Equal(0.25, chart.PanFactor);
                // Colours are compared through ToArgb because System.Drawing's Color equality also
                // compares how a colour was made, so two colours with the same ARGB value can
                // still be unequal.
                Assert.Equal(chart.Palette.GetColor(70).ToArgb(), chart.Pens[0].Color.ToArgb());
                Assert.Equal(chart.Palette.GetColor(105).ToArgb(), chart.Pens[(int)ChartColorEnum.WhiteBlack].Color.ToArgb());
                Pen red = chart.Pens[(int)ChartColorEnum.RedColor];
                Assert.Equal(chart.Palette.GetColor(145).ToArgb(), red.Color.ToArgb());
                Assert.Equal(3, red.Width);
                Pen underway = chart.Pens[(int)ChartColorEnum.UnderwayColor];
                Assert.Equal(chart.Palette.GetColor(147).ToArgb(), underway.Color.ToArgb());
                Assert.Equal(LineJoin.Round, underway.LineJoin);
                Assert.Equal(DashStyle.Dash, chart.Pens[(int)ChartColorEnum.GridLineColor].DashStyle);
            }
        }

        [Fact]
        public void PeriodicUpdateFollowsVesselFillsInfoAndPublishesChartStateOnce()
        {
            using (Host h = new Host())
            {
                // The vessel sits 300 px left of and 200 px above the canvas centre, so following
                // it must move the view centre onto it.
                GlobePoint vessel = h.At(100, 100);
                Host.Fix(vessel);
                h.Chart.ShowBoat = true;
                h.Chart.DebugSymbols = true;
                SharedModuleManager.ChartHandler.ActiveViewName = "Chart";
                h.Chart.UpdateInterval = 20;

                // RadarOverlayCheck reaching the controller three times shows that at least three
                // timer ticks ran, enough to prove that the chart-state event checked below is
                // sent only once and not on every tick.
                Assert.True(Host.Pump(() => h.Controller.Calls.Count(c => c == "RadarOverlayCheck") >= 3));
                Assert.Equal(vessel, h.Info.Vessel);
                Assert.Equal(vessel, h.Chart.Center);
                Assert.True(h.Info.Updates >= 3);
                Assert.Single(h.Events.Sync);
                // The third element of the published sync event carries the map scale.
                Assert.Equal(h.Chart.MapScale, (double)h.Events.Sync[0][2]);
                // DebugSymbols, switched on before the ticks, gave the chart a Debug layer whose
                // text symbol holds a report starting with "Canvas=".
                DebugTextSymbol debug = (DebugTextSymbol)h.Chart.GetLayer("Debug").FindFirst(new Layer.TypeSearch(typeof(DebugTextSymbol)));
                Assert.StartsWith("Canvas=", debug.Label);
            }
        }

        [Fact]
        public void InfoBarShowsReferenceCursorRangeBearingAndVoyage()
        {
            using (Host h = new Host())
            {
                GlobePoint vessel = h.At(400, 300);
                Host.Fix(vessel);
                Route route = Host.SaveRoute(h.At(500, 300), h.At(600, 300));
                VoyageHandler vh = SharedModuleManager.VoyageHandler;
                vh.CurrentRouteID = route.ID;
                vh.CurrentRoutePointID = route.Point(1).ID;

                // In the waypoint system the reference is the current route point named through
                // VoyageHandler, and the bar marks the route as active.
                h.Info.CoordinateSystem = CoordinateSystemEnum.WaypointRangeBearing;
                h.Chart.UpdateInfoBar();
                Assert.Equal(route.Point(1).Position, h.Info.Reference);
                Assert.Same(route, h.Info.Route);
                Assert.True(h.Info.Active);
                Assert.Equal(90, h.Info.Hdg.InDeg);
                Assert.Equal(5, h.Info.Sog.InMetersPerSecond);
                Assert.Equal(ScaleState.ShallowWaterFloating | ScaleState.SafetyContourFloating, h.Info.Scale);

                // A marker with the cursor hidden takes the cursor's place; the point system refers to it.
                GlobePoint marker = h.At(200, 200);
                h.View.MarkerPosition = marker;
                h.Chart.GetLayer("Info").Add(new PositionMarker(marker));
                CursorManager.Instance.CursorShowing(false);
                h.Info.CoordinateSystem = CoordinateSystemEnum.PointRangeBearing;
                // The focused range and bearing handler spans the vessel at (400,300) and
                // (400,200), 100 px straight up.
                h.Chart.GetLayer("Interaction").Add(new RangeBearingIH(vessel, h.At(400, 200)) { Focused = true });
                SharedModuleManager.SelectionHandler.SelectedRoute = route.ID;
                h.Chart.UpdateInfoBar();
                Assert.Equal(marker, h.Info.Reference);
                Assert.Equal(marker, h.Info.Cursor);
                Assert.True(h.Info.CursorShown);
                // Range in metres times pixels per metre gives back the 100 px between the two
                // ends; the bearings are north (0°) one way and 180° the other, each to within
                // 0.1°.
                Assert.Equal(100, h.Info.Range.InMeters * h.Chart.Resolution, 0);
                Assert.True(h.Info.Cumulative);
                Assert.InRange(Angle.Diff(h.Info.To, Angle.Zero).InDeg, 0, 0.1);
                Assert.InRange(Angle.Diff(h.Info.From, Angle.Deg(180)).InDeg, 0, 0.1);
                Assert.False(h.Info.Active);

                h.Info.CoordinateSystem = CoordinateSystemEnum.LatLon;
                h.Chart.UpdateInfoBar();
                // Lat/lon mode falls back to the vessel as reference even though the marker is
                // still set.
                Assert.Equal(vessel, h.Info.Reference);
            }
        }

        [Fact]
        public void UserZoomScalesAboutThePointAndPausesFollowing()
        {
            using (Host h = new Host())
            {
                GlobePoint pivot = h.At(200, 150);
                // Zooming by 2 about pixel (200,150) halves the map scale from 1000 to 500 and
                // brings that pixel's position to the canvas centre (400,300); a user zoom also
                // marks the viewport as browsing and stamps LastExpensiveGUIOperation.
                h.Chart.UserInitiatedZoom(2, new Point(200, 150));
                Assert.Equal(500, h.Chart.MapScale, 6);
                Assert.Equal(new Point(400, 300), h.Pixel(pivot));
                Assert.True(h.Chart.Viewport.UserIsBrowsing());
                Assert.NotEqual(DateTime.MinValue, SharedModuleManager.VoyageHandler.LastExpensiveGUIOperation);
            }
        }

        /// <summary>
        /// Zoom divides the map scale by the factor and keeps it between 100 and 1e8. From 1000, a
        /// factor of 100 is cut to 10 so the scale stops at 100, and 1e-6 is raised to 1e-5 so it
        /// stops at 1000 / 1e-5 = 1e8. LimitZoom returns true only when the scale already sits at
        /// the limit in the zoom's direction; then the factor is left as it was and Zoom changes
        /// nothing.
        /// </summary>
        [Theory]
        [InlineData(1000, 100, false, 10, 100)]        // clamped onto the largest scale
        [InlineData(100, 2, true, 2, 100)]             // already at the largest scale: no zoom
        [InlineData(1000, 1e-6, false, 1e-5, 1e8)]     // clamped onto the smallest scale
        [InlineData(1e8, 0.5, true, 0.5, 1e8)]         // already at the smallest scale
        [InlineData(1000, 2, false, 2, 500)]
        public void LimitZoomClampsAtBothLimits(double scale, double factor, bool limited, double clamped, double zoomed)
        {
            using (Host h = new Host())
            {
                h.Chart.SetView(scale, Host.Home, Angle.Zero);
                double f = factor;
                // f goes by ref because LimitZoom rewrites it with the clamped factor, while
                // factor itself stays unclamped so that the Zoom call below must clamp on its own.
                Assert.Equal(limited, h.Chart.LimitZoom(ref f));
                Assert.Equal(clamped, f, 9);
                h.Chart.Zoom(factor, new Point(400, 300));
                Assert.Equal(zoomed, h.Chart.MapScale, 3);
            }
        }

        [Fact]
        public void AlreadyMaxZoomInOnlyForZoomingInAtTheLimit()
        {
            using (Host h = new Host())
            {
                // One unit above MaxZoomIn still counts as fully zoomed in for a factor above 1,
                // so ZoomFrame leaves the scale unchanged; two units above does not count, and
                // zooming out by 0.5 is not refused.
                h.Chart.SetView(ChartCanvas.MaxZoomIn + 1, Host.Home, Angle.Zero);
                Assert.True(h.Chart.AlreadyMaxZoomIn(2));
                Assert.False(h.Chart.AlreadyMaxZoomIn(0.5));
                h.Chart.ZoomFrame(2, new Point(100, 100));
                Assert.Equal(ChartCanvas.MaxZoomIn + 1, h.Chart.MapScale);
                h.Chart.SetView(ChartCanvas.MaxZoomIn + 2, Host.Home, Angle.Zero);
                Assert.False(h.Chart.AlreadyMaxZoomIn(2));
            }
        }

        [Fact]
        public void VesselZoomCenterKeepsTheVesselPixel()
        {
            using (Host h = new Host())
            {
                GlobePoint vessel = h.At(300, 200);
                Host.Fix(vessel);
                // The centre from GetVesselZoomCenter keeps the vessel within a pixel of (300,200)
                // after a zoom by 4.
                h.Chart.Zoom(4, h.Chart.GetVesselZoomCenter(4));
                Point p = h.Pixel(vessel);
                Assert.InRange(p.X, 299, 301);
                Assert.InRange(p.Y, 199, 201);

                // With the vessel off the canvas, at x = -50, the zoom centre falls back to the
                // canvas centre.
                Host.Fix(h.At(-50, 200));
                Assert.Equal(new Point(400, 300), h.Chart.GetVesselZoomCenter(4));
            }
        }

        [Fact]
        public void CursorZoomCenterCentresOnMarker()
        {
            using (Host h = new Host())
            {
                GlobePoint marker = h.At(100, 100);
                // With a marker set and the UI in Full mode, CursorZoomCenter recentres the chart
                // on the marker and returns (402,302); the mode change publishes exactly one Full
                // event.
                SharedModuleManager.SelectionHandler.MarkerPosition = marker;
                SharedModuleManager.UIModeHandler.Mode = UIMode.Full;
                Assert.Equal(new Point(402, 302), h.Chart.CursorZoomCenter());
                Assert.Equal(marker, h.Chart.Center);
                Assert.Equal(UIMode.Full, h.Events.Modes.Single());

                // With the Bump cursor the marker is not used and the canvas centre (400,300)
                // comes back.
                CursorManager.Instance.CursorType = CursorType.Bump;
                SharedModuleManager.SelectionHandler.MarkerPosition = h.At(500, 500);
                Assert.Equal(new Point(400, 300), h.Chart.CursorZoomCenter());
            }
        }

        [Fact]
        public void BestFitAndBoundingBox()
        {
            using (Host h = new Host())
            {
                GlobePoint center;
                double factor;
                // A 100×50 px rectangle fits the 800×600 canvas 8 times across and 12 times down,
                // so the best fit zooms by the smaller, 8, about the rectangle's centre (150,125);
                // an empty rectangle gives 60.
                h.Chart.GetBestFit(new Rectangle(100, 100, 100, 50), out center, out factor);
                Assert.Equal(8, factor);
                Assert.Equal(new Point(150, 125), h.Pixel(center));
                h.Chart.GetBestFit(new Rectangle(100, 100, 0, 0), out center, out factor);
                Assert.Equal(60, factor);

                // BoundingBox spans the route points (100,200) and (300,50) in pixels and, when
                // one is given, an extra position, here (500,400).
                Route route = Host.SaveRoute(h.At(100, 200), h.At(300, 50));
                Assert.Equal(new Rectangle(100, 50, 200, 150), h.Chart.BoundingBox(route, null));
                Assert.Equal(new Rectangle(100, 50, 400, 350), h.Chart.BoundingBox(route, h.At(500, 400)));
            }
        }

        /// <summary>
        /// Puts the vessel at the canvas centre, sets the radar to Operate and asks for the
        /// overlay, then runs updates until the chart reports the overlay active; the radar tests
        /// rely on the vessel being at (400,300).
        /// </summary>
        static void RadarOn(Host h)
        {
            Host.Fix(h.At(400, 300));
            SharedModuleManager.RadarHandler.Status = RadarStatusEnum.Operate;
            h.Chart.RadarOverlayPreference = true;
            Update(h, () => h.Chart.RadarOverlayActive);
        }

        /// <summary>Lets the chart's update timer run until the condition holds.</summary>
        static void Update(Host h, Func<bool> done)
        {
            // 20 ms keeps the wait short; setting 0 afterwards stops the timer, so later
            // assertions see no further ticks.
            h.Chart.UpdateInterval = 20;
            Assert.True(Host.Pump(done));
            h.Chart.UpdateInterval = 0;
        }

        [Fact]
        public void PanMovesTheViewAndTheOverlayThenAsksTheRadarRange()
        {
            using (Host h = new Host())
            {
                RadarOn(h);
                h.Chart.ShowBoat = true;
                GlobePoint oldCenter = h.Chart.Center;
                // The pan moves by PanFactor 0.25 of the 800 px width, 200 px: the old centre ends
                // at (200,300), ShowBoat goes false, and the radar image's x offset shifts by the
                // same -200 px so the overlay stays on the chart.
                float x = h.Chart.PPI.Placement.OffsetX;
                h.Chart.UserInitiatedPan(CanvasArea.Right);
                Assert.False(h.Chart.ShowBoat);
                Assert.Equal(new Point(200, 300), h.Pixel(oldCenter));
                Assert.Equal(x - 200, h.Chart.PPI.Placement.OffsetX, 3);

                // The radar answers the pan's range request later; that answer does not zoom the chart again.
                double scale = h.Chart.MapScale;
                // The pan asked the radar for a range; waiting for 7408 to arrive and then
                // comparing scales shows that the answer did not zoom the chart again.
                Assert.True(Host.Pump(() => SharedModuleManager.RadarHandler.Range == 7408));
                Assert.Equal(scale, h.Chart.MapScale);
            }
        }

        /// <summary>The radar image moves with the chart: a place's pixel before and after the change agree.</summary>
        static void Aligned(Host h, Action change)
        {
            GlobePoint place = h.At(500, 200);
            PointF[] p = { h.Pixel(place) };
            // The old placement is inverted before the change so it can map the place's old pixel
            // back into radar image coordinates.
            Matrix m = h.Chart.PPI.Placement.Clone();
            m.Invert();
            change();
            // Append applies the new placement after the inverse of the old one, so m carries an
            // old screen pixel to where the radar image now draws that point, which must be within
            // 1.5 px of the place's new chart pixel.
            m.Multiply(h.Chart.PPI.Placement, MatrixOrder.Append);
            m.TransformPoints(p);
            Point after = h.Pixel(place);
            Assert.InRange(p[0].X, after.X - 1.5, after.X + 1.5);
            Assert.InRange(p[0].Y, after.Y - 1.5, after.Y + 1.5);
        }

        [Fact]
        public void CenterAndRotateKeepTheOverlayAligned()
        {
            using (Host h = new Host())
            {
                RadarOn(h);
                Aligned(h, () => h.Chart.Center = h.At(400, 200));
                // TestRotate turns the chart to 30°, and the PPI's CanvasAzimuth must follow it to
                // the same angle.
                Aligned(h, () => h.Chart.TestRotate = Angle.Deg(30));
                Assert.Equal(30, h.Chart.Azimuth.InDeg, 6);
                Assert.Equal(30, h.Chart.PPI.CanvasAzimuth.InDeg, 6);
                Aligned(h, () => h.Chart.RotateAt(Angle.Deg(300), h.At(300, 300), h.At(200, 200)));
                Assert.Equal(300, h.Chart.Azimuth.InDeg, 6);
                Aligned(h, () => h.Chart.UserInitiatedZoom(2, new Point(200, 100)));
                Aligned(h, () => h.Chart.UserInitiatedPan(CanvasArea.Bottom));
            }
        }

        [Fact]
        public void RadarOverlayFollowsTheRadarRange()
        {
            using (Host h = new Host())
            {
                // Before RadarOn the chart reports no transmission.
                Assert.False(h.Chart.RadarTransmitting);
                RadarOn(h);
                Assert.True(h.Chart.PPI.RedrawEnabled);
                Assert.Contains(h.Chart.PPI, SharedModuleManager.RadarSpokeHandler.Attached);
                Assert.True(SharedModuleManager.RadarSpokeHandler.ProcessSpokes);
                // Switched on, the chart shows the radar range from the vessel to the farthest edge.
                Assert.Equal(SharedModuleManager.RadarHandler.Range, 400 / h.Chart.Resolution, 3);

                // A range of 1852 m sets the map scale so that the 400 px from the centred vessel
                // to the side edges cover 1852 m.
                EventMediatorFacade.Publish(new LocalRangeEventArgs(1852));
                Assert.Equal(1852, 400 / h.Chart.Resolution, 3);

                // A user zoom asks the radar to follow; the radar's answer is not zoomed to again.
                h.Chart.UserInitiatedZoom(1.5, new Point(400, 300));
                double scale = h.Chart.MapScale;
                Assert.True(Host.Pump(() => SharedModuleManager.RadarHandler.Range == 1852));
                Assert.Equal(scale, h.Chart.MapScale);
                EventMediatorFacade.Publish(new LocalRangeEventArgs(3704));
                Assert.Equal(3704, 400 / h.Chart.Resolution, 3);

                // An opacity of 300 is not kept; the chart reads back 44.
                h.Chart.RadarOpacity = 300;
                Assert.Equal(44, h.Chart.RadarOpacity);

                // A radar on standby sends no spokes, so the overlay goes off.
                SharedModuleManager.RadarHandler.Status = RadarStatusEnum.Standby;
                // On standby no spokes arrive, so after an update the overlay is inactive and the
                // PPI is detached from the spoke handler.
                Update(h, () => !h.Chart.RadarOverlayActive);
                Assert.DoesNotContain(h.Chart.PPI, SharedModuleManager.RadarSpokeHandler.Attached);
            }
        }

        [Fact]
        public void ResizeSizesThePPIAndMatchesTheRadarRange()
        {
            using (Host h = new Host())
            {
                Assert.Equal(new Size(800, 600), h.Chart.PPI.Size);  // sized from the start
                RadarOn(h);
                // Resizing the form to 600×600 resizes the PPI and rescales the chart so that the
                // 300 px from the centre to the edge match the radar range.
                h.Form.ClientSize = new Size(600, 600);
                Assert.Equal(new Size(600, 600), h.Chart.PPI.Size);
                Assert.Equal(SharedModuleManager.RadarHandler.Range, 300 / h.Chart.Resolution, 3);
            }
        }

        /// <summary>
        /// Each palette has 16 entries with entry 0 at 0; the test compares entries 1, 3 (8 for
        /// Split) and 15, and GetChartPPIPalette must return the same contents.
        /// </summary>
        [Theory]
        [InlineData(ChartPPIPaletteEnum.Smooth, 0xF000, 0xD000, 0x1000)]
        [InlineData(ChartPPIPaletteEnum.Trails, 0xFFC0CB, 0xD000, 0xCC33FF)]
        [InlineData(ChartPPIPaletteEnum.Flat, 0x8800, 0x8800, 0x8800)]
        [InlineData(ChartPPIPaletteEnum.Split, 0, 0x6600, 0x6600)]
        [InlineData(ChartPPIPaletteEnum.Top, 0, 0, 0x4400)]
        [InlineData(ChartPPIPaletteEnum.Color1, 0xFFCCFF, 0x99CCFF, 0x990000)]
        [InlineData(ChartPPIPaletteEnum.Color2, 0xFFCCFF, 0x0033FF, 0x001100)]
        public void PPIPalettes(ChartPPIPaletteEnum id, int first, int third, int last)
        {
            using (Host h = new Host())
            {
                h.Chart.PaletteID = id;
                int[] p = h.Chart.PPI.Palette;
                Assert.Equal(16, p.Length);
                Assert.Equal(0, p[0]);
                Assert.Equal(new[] { first, third, last }, new[] { p[1], p[id == ChartPPIPaletteEnum.Split ? 8 : 3], p[15] });
                Assert.Equal(p, h.Chart.GetChartPPIPalette());
            }
        }

        [Fact]
        public void FilePaletteReadsSlots50To65()
        {
            using (Host h = new Host())
            {
                h.Chart.PaletteID = ChartPPIPaletteEnum.File;
                // The File palette takes its 16 entries, as ARGB values, from slots 50 to 65 of
                // the chart palette.
                Assert.Equal(Enumerable.Range(50, 16).Select(i => h.Chart.Palette.GetColor(i).ToArgb()), h.Chart.PPI.Palette);
            }
        }

        [Fact]
        public void GuardZoneFollowsItsSettingHighlightAndShape()
        {
            using (Host h = new Host())
            {
                // The guard zone alarm is added up front so that switching the zone off can be
                // seen removing it. The call log expected below reads: switching on activates with
                // a 30° half angle, highlight off deactivates, highlight on reactivates, a half
                // angle of 45° reactivates with it, and switching off deactivates.
                SharedModuleManager.Alarms.Add("Vessel.DangerInGuardZone");
                h.Chart.GuardZone = true;
                EventMediatorFacade.Publish(new ChartingHighlightDangerChangedEventArgs(false));
                EventMediatorFacade.Publish(new ChartingHighlightDangerChangedEventArgs(true));
                SharedModuleManager.NavSettingsHandler.GuardZoneHalfAngle = Angle.Deg(45);
                h.Chart.GuardZone = false;
                Assert.Equal(new[] { "Activate 30.0", "Deactivate", "Activate 30.0", "Activate 45.0", "Deactivate" }, h.Chart.Calls);
                Assert.Empty(SharedModuleManager.Alarms);
            }
        }

        /// <summary>
        /// Each update deactivates the zone when its basis is gone: on heading it needs a heading,
        /// on ground vector it needs speed. Calls is cleared after switching on, so only the
        /// updates' calls are compared.
        /// </summary>
        [Theory]
        [InlineData(true, true, 0, true)]     // on heading: a heading is enough
        [InlineData(true, false, 5, false)]   // on heading: no heading, no zone
        [InlineData(false, false, 5, true)]   // on ground vector: way on is enough
        [InlineData(false, true, 0, false)]   // on ground vector: stopped, no zone
        public void GuardZoneCheckOnEachUpdate(bool onHeading, bool heading, double speed, bool active)
        {
            using (Host h = new Host())
            {
                h.Chart.GuardZoneOnHeading = onHeading;
                h.Chart.GuardZone = true;
                h.Chart.Calls.Clear();
                Host.Fix(Host.Home, heading, speed);
                h.Chart.UpdateInterval = 20;
                // Two info updates mean at least two timer ticks ran.
                Assert.True(Host.Pump(() => h.Info.Updates >= 2));
                Assert.Equal(active ? new string[0] : new[] { "Deactivate" }, h.Chart.Calls);
            }
        }

        static XmlDocument Objects(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // Wraps the objects in an ObjectInfo root for ObjectsFound; XmlDocument decodes
            // entities such as &amp; and &lt; in the attributes, which is why FullInfo's text
            // shows them decoded.
            doc.LoadXml("<ObjectInfo>" + xml + "</ObjectInfo>");
            return doc;
        }

        [Fact]
        public void QuickInfoWithAndWithoutLights()
        {
            using (Host h = new Host())
            {
                GlobePoint buoy = GlobePoint.Degrees(-36.83, 174.80);
                // With lights asked for, the buoy's light adds a line to both LongInfo and
                // ShortInfo, and the info carries the found object's ID.
                ChartObjectInfo info = h.Chart.QuickInfo(buoy, true);
                Assert.Equal("Port lateral buoy No 3, red can\nLight Fl R 4s 6m 3M", info.LongInfo);
                Assert.Equal("Buoy No 3\nFl R 4s", info.ShortInfo);
                Assert.Equal(new Guid("6f1c2a0e-5d4b-4c3a-9e2f-1a2b3c4d5e01"), info.ID);

                info = h.Chart.QuickInfo(buoy, false);
                Assert.Equal("Port lateral buoy No 3, red can", info.LongInfo);
                Assert.Equal("Buoy No 3", info.ShortInfo);

                // A position at the canvas corner finds nothing and gives null LongInfo.
                Assert.Null(h.Chart.QuickInfo(h.At(0, 0), true).LongInfo);

                // The buoy is within the query area too, but the nearest object answers.
                GlobePoint wreck = GlobePoint.Degrees(-36.84, 174.815);
                // At scale 20000 the query area around the wreck takes in the buoy as well, but
                // the nearest object, the wreck, answers.
                h.Chart.SetView(20000, wreck, Angle.Zero);
                Assert.Equal("Wreck 12 m", h.Chart.QuickInfo(wreck, false).ShortInfo);
            }
        }

        [Fact]
        public void QuickInfoRules()
        {
            using (Host h = new Host())
            {
                // An object without an Acronym yields no info at all.
                h.Chart.ObjectsFound = Objects("<GeoObject OutputString='a' OutputShortString='b'/>");
                Assert.Null(h.Chart.QuickInfo(Host.Home, true).LongInfo);

                // A light without its short text keeps the text built so far.
                h.Chart.ObjectsFound = Objects("<GeoObject Acronym='BOYLAT' OutputString='a' OutputShortString='b'/>"
                    + "<GeoObject Acronym='LIGHTS' OutputString='c'/>");
                ChartObjectInfo info = h.Chart.QuickInfo(Host.Home, true);
                Assert.Equal("a\nc", info.LongInfo);
                Assert.Equal("b", info.ShortInfo);
                // The objects here carry no ID, which shows as Guid.Empty.
                Assert.Equal(Guid.Empty, info.ID);

                // The light that is the object itself is not added twice.
                h.Chart.ObjectsFound = Objects("<GeoObject Acronym='LIGHTS' OutputString='a' OutputShortString='b'/>");
                info = h.Chart.QuickInfo(Host.Home, true);
                Assert.Equal("a", info.LongInfo);
                Assert.Equal("b", info.ShortInfo);
            }
        }

        [Fact]
        public void FullInfoGivesTextAndPhotos()
        {
            using (Host h = new Host())
            {
                // FullInfo writes every object as "Acronym: text" ending in a newline and loads
                // the photos they reference; the wreck's photo is 32×24.
                ChartObjectInfo info = h.Chart.FullInfo(GlobePoint.Degrees(-36.84, 174.815));
                Assert.Equal("WRECKS: Wreck, depth 12 m, dangerous to navigation\n", info.LongInfo);
                Assert.Equal(new Size(32, 24), info.Pictures.Single().Size);

                h.Chart.ObjectsFound = Objects("<GeoObject Acronym='A' OutputString='a' Photo='Photos/wreck.png'/>"
                    + "<GeoObject Acronym='B' OutputString='b' Photo='Photos/wreck.png'/><GeoObject Acronym='C' OutputString='Rocks &amp; shoals &lt;2 m'/>");
                info = h.Chart.FullInfo(Host.Home);
                // Objects A and B reference the same photo path, which yields one picture.
                Assert.Equal("A: a\nB: b\nC: Rocks & shoals <2 m\n", info.LongInfo);
                Assert.Single(info.Pictures);
            }
        }

        [Fact]
        public void SettingsShiftDatumSettingsSetsBoatAndDebug()
        {
            using (Host h = new Host())
            {
                // A latitude offset of 0.01° shifts the chart so that Home draws north of the
                // centre, above y = 300; Manual shift keeps the offset and Off resets
                // GlobePoint.ShiftLat to 0.
                h.Chart.OffsetLatDeg = 0.01;
                Assert.Equal(0.01, h.Chart.OffsetLatDeg, 9);
                Assert.True(h.Pixel(Host.Home).Y < 300);
                h.Chart.ChartShift = ChartShiftEnum.Manual;
                Assert.Equal(0.01, h.Chart.OffsetLatDeg, 9);
                h.Chart.ChartShift = ChartShiftEnum.Off;
                Assert.Equal(0, GlobePoint.ShiftLat);

                // Settings are kept per name: editing "day" and then switching to "night" leaves
                // day's Brg graphics stored and gives night's Icon; BoatSymbol maps Brg to 0 and
                // Icon to 1.
                h.Chart.SettingsID = "day";
                h.Chart.Settings.VesselGraphics = VesselGraphics.Brg;
                Assert.Equal(0, h.Chart.BoatSymbol());
                h.Chart.ChangeSettings = "night";
                Assert.Equal(VesselGraphics.Brg, SharedModuleManager.ChartHandler.Settings("day").VesselGraphics);
                Assert.Equal(VesselGraphics.Icon, h.Chart.Settings.VesselGraphics);
                Assert.Equal(1, h.Chart.BoatSymbol());
                Assert.Equal("night", h.Chart.ChangeSettings);

                // Turning ShowBoat on ends browsing and publishes one event carrying true and the
                // current settings name.
                h.Chart.Viewport.Browsing = true;
                h.Chart.ShowBoat = true;
                Assert.False(h.Chart.Viewport.Browsing);
                Assert.Equal(new object[] { true, "night" }, h.Events.ShowBoat.Single());

                // The Debug layer holds four shapes while debug symbols are on and is gone from
                // the report once they are off.
                h.Chart.DebugSymbols = true;
                Assert.Contains("Debug=4", h.Chart.LayerReport);
                h.Chart.DebugSymbols = false;
                Assert.DoesNotContain("Debug", h.Chart.LayerReport);
                Assert.Equal(h.Chart.ID.ToString(), h.Chart.UniqueID);
                h.Chart.ChartUpdInterval = 50;
                Assert.Equal(50, h.Chart.UpdateInterval);
            }
        }

        [Fact]
        public void LayerOptionsSwitchOnlyOnChange()
        {
            using (Host h = new Host())
            {
                // Each option logs a Layer call only when its value changes: PhotoOverlay set to
                // true again logs nothing, while SARStations set false and then true logs twice.
                h.Chart.PhotoOverlay = true;
                h.Chart.PhotoOverlay = false;
                h.Chart.Terrain = false;
                h.Chart.PortsMarinas = false;
                h.Chart.TidesCurrents = false;
                h.Chart.RoadsPOI = false;
                h.Chart.GMDSSAreas = false;
                h.Chart.SARStations = false;
                h.Chart.SARStations = true;
                Assert.Equal(new[] { "Layer 192 False", "Layer 193 False", "Layer 184 False", "Layer 183 False",
                    "Layer 188 False", "Layer 185 False", "Layer 186 False", "Layer 186 True" }, h.Chart.Calls);

                h.Chart.ShowTrack = false;
                Assert.False(h.Chart.GetLayer("Tracks").Enabled);
                // A centre radius of 0.25 comes out as 75 pixels on this canvas.
                h.Chart.CenterRadius = 0.25;
                Assert.Equal(75, h.Chart.CenterRadiusPixels);

                // ClearNavObjects empties both the route shapes found across all layers and the
                // WayPoint layer.
                Host.SaveRoute(h.At(1, 1));
                Host.Waypoint(Host.Home);
                h.Chart.ClearNavObjects();
                Assert.Empty(h.Chart.Find(new RouteShapeSearch()));
                Assert.Empty(h.Chart.GetLayer("WayPoint").FindAll());
            }
        }

        /// <summary>
        /// Track points show only at scale 5000 here, with no more than 1000 points, the option on
        /// and no radar overlay; each case that hides them breaks exactly one of these.
        /// </summary>
        [Theory]
        [InlineData(5000, 10, true, false, true)]
        [InlineData(20000, 10, true, false, false)]  // zoomed out
        [InlineData(5000, 1001, true, false, false)] // too many points
        [InlineData(5000, 10, false, false, false)]  // switched off
        [InlineData(5000, 10, true, true, false)]    // radar overlay on
        public void TrackPointsShowOnlyWhenCheap(double scale, int points, bool show, bool radar, bool shown)
        {
            using (Host h = new Host())
            {
                Assert.False(h.Chart.ShowTrackPoints);
                for (int i = 0; i < points; i++)
                    SharedModuleManager.TrackHandler.CreateTrackPoint(TrackPointCause.Timed);
                SharedModuleManager.TrackHandler.ShowTrackPoints = show;
                if (radar)
                    RadarOn(h);
                h.Chart.SetView(scale, Host.Home, Angle.Zero);
                Assert.Equal(shown, h.Chart.ShowTrackPoints);
            }
        }

        [Fact]
        public void NavSettingEventsReachTheChart()
        {
            using (Host h = new Host())
            {
                // Percent settings arrive as fractions: a look-ahead of 50 gives 0.5, and a centre
                // circle of 25 gives the same 75 px as a CenterRadius of 0.25.
                EventMediatorFacade.Publish(new NavigationLookAheadDistanceChangedEventArgs(50));
                EventMediatorFacade.Publish(new NavigationCenterCircleToUpdateChangedEventArgs(25));
                EventMediatorFacade.Publish(new NavigationAngleDelayChangedEventArgs(Angle.Deg(10)));
                EventMediatorFacade.Publish(new UnitsDepthChangedEventArgs(DepthUnits.Feet));
                EventMediatorFacade.Publish(new ChartingSafetyContourChangedEventArgs(new Depth(10)));
                Assert.Equal(0.5, h.Chart.LookAheadRadius);
                Assert.Equal(75, h.Chart.CenterRadiusPixels);
                Assert.Equal(10, h.Chart.AngleDelay);
                Assert.Equal("Feet", h.Chart.DepthUnitLabel);

                // Underway events are addressed by name, and only the one named "Chart" reaches
                // the info bar.
                EventMediatorFacade.Publish(new LocalUnderwayEventArgs("other", true));
                Assert.False(h.Info.Underway);
                EventMediatorFacade.Publish(new LocalUnderwayEventArgs("Chart", true));
                Assert.True(h.Info.Underway);
            }
        }

        [Fact]
        public void MarpaAttachEnablesTheCpaButton()
        {
            using (Host h = new Host())
            {
                // The button starts disabled; with ShowCPA on, attaching to the radar target
                // handler enables it and labels it "On".
                MultiButton button = new MultiButton("ShowMARPADataPanel", "btnShowCPAGraphic") { State = ButtonState.Disabled };
                h.Pane.ApplicationMenu.Add(button);
                h.Chart.ShowCPA = true;
                RadarOn(h);
                Assert.Equal(ButtonState.Enabled, button.State);
                Assert.Equal("On", button.AdditionalButtonText);
                Assert.True(SharedModuleManager.RadarTargetHandler.IsCanvasAttached(h.Chart));
            }
        }

        [Fact]
        public void CleanUpSavesTheViewAndStopsTheChart()
        {
            // Not in a using block, because the last assertions need the chart after Dispose.
            // CleanUp stores the view with the map scale rounded to UInt32, stops the timer and
            // the overlay, detaches the spokes, ends with a Disable call to the controller and
            // disables the control; Dispose then drops Viewport and PPI.
            Host h = new Host();
            RadarOn(h);
            h.Chart.CleanUp();
            ViewportState state = SharedModuleManager.ChartHandler.LastViewportState;
            Assert.Equal(Convert.ToUInt32(h.Chart.MapScale), state.MapScale);
            Assert.Equal(h.Chart.Center, state.Center);
            Assert.Equal(0, h.Chart.UpdateInterval);
            Assert.False(h.Chart.RadarOverlayActive);
            Assert.Empty(SharedModuleManager.RadarSpokeHandler.Attached);
            Assert.Equal("Disable", h.Controller.Calls.Last());
            Assert.False(h.Chart.Enabled);
            h.Dispose();
            Assert.Null(h.Chart.Viewport);
            Assert.Null(h.Chart.PPI);
        }

        /// <summary>
        /// An age of -1 means no fix at all and gives "No Position Data"; a fresh fix clears the
        /// banner, and fixes 10 or 60 seconds old both give "No Position Fix"; the banner is
        /// enabled exactly when it has text.
        /// </summary>
        [Theory]
        [InlineData(-1, "No Position Data")]
        [InlineData(0, "")]
        [InlineData(10, "No Position Fix")]
        [InlineData(60, "No Position Fix")]
        public void PositionStatusBanner(int age, string text)
        {
            using (Host h = new Host())
            {
                if (age >= 0)
                {
                    Host.Fix(Host.Home);
                    SharedModuleManager.VoyageHandler.FixTime = DateTime.Now.AddSeconds(-age);
                }
                h.View.IndicatePositionStatus();
                TextSymbol banner = h.On<TextSymbol>("Window").Single();
                Assert.Equal(text, banner.Label);
                Assert.Equal(text != "", banner.Enabled);
            }
        }

        /// <summary>
        /// Draws on the test bitmap through the given Graphics while taking its projection from the
        /// chart's context, so shapes land where they would on the chart.
        /// </summary>
        class Paper : IGlobeContext
        {
            readonly IGlobeContext _Chart;
            public Paper(IGlobeContext chart, Graphics g) { _Chart = chart; Graphics = g; }
            public Graphics Graphics { get; private set; }
            public Brush Brush { get; set; }
            public Point ToDev(GlobePoint pos) { return _Chart.ToDev(pos); }
            public GlobePoint ToGlobe(Point p) { return _Chart.ToGlobe(p); }
            public Brush GetSharedBrush(SpriteCode code) { return code == SpriteCode.BLACK ? Brushes.Black : Brushes.White; }
        }

        [Fact]
        public void BannerDrawsUnderTheVesselOrAtTheTop()
        {
            using (Host h = new Host())
            using (Bitmap bmp = new Bitmap(800, 600))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                TextSymbol banner = h.On<TextSymbol>("Window").Single();
                banner.Label = "No Position Fix";
                banner.Enabled = true;
                // With the vessel at (400,100) the banner draws below it: (340,117) turns black
                // while (400,10) near the top stays transparent, which is ARGB 0.
                Host.Fix(h.At(400, 100));
                banner.Draw(new Paper(h.Chart.GetContext(), g));
                Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(400 - 60, 117).ToArgb());
                Assert.Equal(0, bmp.GetPixel(400, 10).ToArgb());

                g.Clear(Color.Transparent);
                // With the vessel far below the 600 px canvas, the banner moves to the top edge,
                // where y = 1 turns black.
                Host.Fix(h.At(400, 900));
                banner.Draw(new Paper(h.Chart.GetContext(), g));
                Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(400 - 60, 1).ToArgb());
            }
        }

        /// <summary>
        /// Fit keeps a box inside the area: (-5,-5) becomes (0,0), and (790,590) with a 100×50 box
        /// becomes (800 - 100, 600 - 50) = (700,550).
        /// </summary>
        [Theory]
        [InlineData(10, 20, 10, 20)]
        [InlineData(-5, -5, 0, 0)]
        [InlineData(790, 590, 700, 550)]
        public void BannerFitsInside(int x, int y, int fx, int fy)
        {
            Assert.Equal(new Point(fx, fy), TextSymbol.Fit(new Size(800, 600), new Point(x, y), new Size(100, 50)));
        }

        [Fact]
        public void BannerBiggerThanTheAreaGoesNegative()
        {
            // A box 200 wide in an area 100 wide gets x = 100 - 200 = -100, while y stays 0
            // because a height of 20 fits in 50.
            Assert.Equal(new Point(-100, 0), TextSymbol.Fit(new Size(100, 50), new Point(10, 0), new Size(200, 20)));
        }
    }
}
