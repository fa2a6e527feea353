/*
 * Exercises ChartViewHandler and the chart's viewport through a Host. Route, waypoint and track
 * changes are written into the shared modules or published on the mediator, and each test then
 * checks which layer holds the shapes, what the modules store and which controller calls were
 * recorded. Editing a route keeps a fixed order: the selection's Edited and EditedBy are set,
 * BeginEdit is published, the shapes move to "EditRoute", and FinishEditRoute saves them or puts
 * them back. Positions come from Host.At, so they are pixels of the view centred on Home, which
 * makes distances between shapes easy to read.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using Torrimex.Obdatra.Applications.AbstractChart;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.SharedUI;
using Torrimex.Obdatra.UICanvas;
using Xunit;
using Orientation = Torrimex.Obdatra.SharedLocalModules.Orientation;

namespace AbstractChart.Tests
{
    public class ViewTests
    {
        /// <summary>
        /// Read on every use rather than kept, because each Host resets the shared modules.
        /// </summary>
        static SelectionHandler Selection { get { return SharedModuleManager.SelectionHandler; } }
        static RouteHandler Routes { get { return SharedModuleManager.RouteHandler; } }

        static void Publish(Guid id, LocalRouteEventTypeEnum type)
        {
            // The event carries null as its third argument; every route test goes through here, so
            // the view handler gets the event on the mediator like any other subscriber.
            EventMediatorFacade.Publish(new LocalRouteEventArgs(id, type, null));
        }

        /// <summary>
        /// The vessel starts at pixel (100, 100) of the north-up view, and Pixel tells where the
        /// new view puts it. With the centre offset it lands on (400, 300). With the binnacle
        /// offset it is moved from the centre, against the heading, by LookAheadRadius times half
        /// the chart size. Bow up, heading 90 points up: 300 + 0.5 × 300 = 450. North up, heading
        /// 90 points right: 400 − 0.5 × 400 = 200. With the leg at 180 up, heading 90 points left:
        /// 400 + 200 = 600.
        /// </summary>
        [Theory]
        [InlineData(Orientation.NorthUp, VesselOffsetEnum.Center, true, false, 0, 400, 300)]
        [InlineData(Orientation.BowUp, VesselOffsetEnum.Center, true, false, 90, 400, 300)]
        [InlineData(Orientation.BowUp, VesselOffsetEnum.Binnacle, true, false, 90, 400, 450)]  // half the look-ahead below centre
        [InlineData(Orientation.NorthUp, VesselOffsetEnum.Binnacle, true, false, 0, 200, 300)] // centre ahead along the heading
        [InlineData(Orientation.Auto, VesselOffsetEnum.Center, true, false, 90, 400, 300)]     // no route: as bow up
        [InlineData(Orientation.Auto, VesselOffsetEnum.Binnacle, true, true, 180, 600, 300)]   // route: the leg's course up
        [InlineData(Orientation.Auto, VesselOffsetEnum.Center, false, true, 180, 400, 300)]
        [InlineData(Orientation.BowUp, VesselOffsetEnum.Center, false, false, 0, 400, 300)]    // no heading: north up
        public void ViewportFollowsPerOrientationAndOffset(Orientation orientation, VesselOffsetEnum offset, bool heading, bool route,
            double azimuth, int x, int y)
        {
            using (Host h = new Host())
            {
                GlobePoint vessel = h.At(100, 100);
                Host.Fix(vessel, heading);
                if (route)
                {
                    // The single route point is at pixel (100, 200), straight below the vessel in
                    // the north-up view, so the leg's course is 180; Auto takes it with or without
                    // a heading.
                    Route r = Host.SaveRoute(h.At(100, 200));
                    SharedModuleManager.VoyageHandler.CurrentRouteID = r.ID;
                    SharedModuleManager.VoyageHandler.CurrentRoutePointID = r.Point(0).ID;
                }
                h.Chart.LookAheadRadius = 0.5;
                h.Chart.VesselOffset = offset;
                h.Chart.ShowBoat = true;
                h.Chart.Orientation = orientation;
                // Azimuth to three decimals; the pixel checks allow one pixel either way for
                // rounding.
                Assert.Equal(azimuth, h.Chart.Azimuth.InDeg, 3);
                Point p = h.Pixel(vessel);
                Assert.InRange(p.X, x - 1, x + 1);
                Assert.InRange(p.Y, y - 1, y + 1);
            }
        }

        [Fact]
        public void ViewportPausesWhileBrowsingOrEditing()
        {
            using (Host h = new Host())
            {
                Viewport viewport = h.Chart.Viewport;
                GlobePoint vessel = h.At(100, 100);
                Host.Fix(vessel);
                // For 100 ms after NotifyBrowsing the viewport holds the view, so ShowBoat does
                // not recentre at once, as the Home assert shows; Pump then waits for the delayed
                // update to reach the vessel.
                viewport.DelayAfterBrowsing = 100;
                viewport.NotifyBrowsing();
                h.Chart.ShowBoat = true;
                Assert.Equal(Host.Home, h.Chart.Center);
                Assert.True(Host.Pump(() => h.Chart.Center.Equals(vessel)));

                // Within the update delay a plain update waits; a forced one does not.
                vessel = h.At(100, 100);
                Host.Fix(vessel);
                viewport.Update();
                Assert.NotEqual(vessel, h.Chart.Center);

                // Editing and Browsing each block even a forced update. Only with both cleared
                // does ForceUpdate recentre on the new vessel position.
                viewport.Editing = true;
                viewport.ForceUpdate();
                Assert.NotEqual(vessel, h.Chart.Center);
                viewport.Editing = false;
                viewport.Browsing = true;
                viewport.ForceUpdate();
                Assert.NotEqual(vessel, h.Chart.Center);
                viewport.Browsing = false;
                viewport.ForceUpdate();
                Assert.Equal(vessel, h.Chart.Center);
            }
        }

        [Fact]
        public void ActivatePutsTheRouteOnTheActiveLayerOnce()
        {
            using (Host h = new Host())
            {
                // Saving alone draws one route shape and two point shapes on "Route", and the last
                // controller call is UpdateRouteDialog.
                Route r = Host.SaveRoute(h.At(100, 100), h.At(200, 100));
                Assert.Single(h.On<RouteShape>("Route"));
                Assert.Equal(2, h.On<RoutePointShape>("Route").Count);
                Assert.Equal("UpdateRouteDialog", h.Controller.Calls.Last());

                SharedModuleManager.VoyageHandler.CurrentRouteID = r.ID;
                h.View.CurrentView.Name = "V102b";
                Publish(r.ID, LocalRouteEventTypeEnum.Activate);
                // Activation moves all three shapes, the route and its two points, from "Route" to
                // "ActiveRoute" and sets Display.
                Assert.Empty(h.Chart.GetLayer("Route").FindAll());
                Assert.Equal(3, h.Chart.GetLayer("ActiveRoute").FindAll().Count);
                Assert.True(r.Display);
                // After the save's UpdateRouteDialog, activation makes exactly Return(-1) and
                // UpdateButtonStates.
                Assert.Equal(new[] { "Return-1", "UpdateButtonStates" }, h.Controller.Calls.Skip(1));

                // A second Activate adds nothing; the active layer still holds three shapes.
                Publish(r.ID, LocalRouteEventTypeEnum.Activate);
                Assert.Equal(3, h.Chart.GetLayer("ActiveRoute").FindAll().Count);
            }
        }

        [Fact]
        public void OtherRouteEvents()
        {
            using (Host h = new Host())
            {
                Route r = Host.SaveRoute(h.At(100, 100), h.At(200, 100));
                h.Controller.Calls.Clear();
                // ElementUpdated only refreshes the route dialog.
                Publish(r.ID, LocalRouteEventTypeEnum.ElementUpdated);
                Assert.Equal(new[] { "UpdateRouteDialog" }, h.Controller.Calls);

                RoutePointShape rps = h.On<RoutePointShape>("Route")[0];
                rps.WaypointID = rps.LinkID = Guid.NewGuid();
                // ResetWaypoints clears both the waypoint id and the link id of the route's point
                // shapes.
                Publish(r.ID, LocalRouteEventTypeEnum.ResetWaypoints);
                Assert.Equal(Guid.Empty, rps.WaypointID);
                Assert.Equal(Guid.Empty, rps.LinkID);
                // A route not shown on this chart has nothing to reset.
                Publish(Guid.NewGuid(), LocalRouteEventTypeEnum.ResetWaypoints);

                Route other = Host.SaveRoute(h.At(300, 100));
                // Both routes are suspended, and afterwards the active layer holds r alone: its
                // route shape and two points.
                Publish(other.ID, LocalRouteEventTypeEnum.Suspend);
                Publish(r.ID, LocalRouteEventTypeEnum.Suspend);
                Assert.Equal(r.ID, h.On<RouteShape>("ActiveRoute").Single().ID);
                Assert.Equal(3, h.Chart.GetLayer("ActiveRoute").FindAll().Count);

                h.Controller.Calls.Clear();
                // Erase, then a delete through the module: the calls are two UpdateButtonStates
                // then UpdateRouteDialog, and the active layer ends empty.
                Publish(r.ID, LocalRouteEventTypeEnum.Erase);
                Routes.DeleteRoute(r.ID, false);
                Assert.Empty(h.Chart.GetLayer("ActiveRoute").FindAll());
                Assert.Equal(new[] { "UpdateButtonStates", "UpdateButtonStates", "UpdateRouteDialog" }, h.Controller.Calls);
                // Neither route counts as on the chart at the end, including other, which was only
                // suspended.
                Assert.False(h.View.IsRouteOnChart(r.ID));
                Assert.False(h.View.IsRouteOnChart(other.ID));
            }
        }

        /// <summary>
        /// Saves a route whose points sit on the given waypoints and carry their ids; a waypoint
        /// may appear more than once. The name is "L" plus the point count, so it is not unique.
        /// </summary>
        static Route Linked(params Guid[] waypoints)
        {
            Route r = new Route("L" + waypoints.Length);
            r.InitRoutePoints(waypoints.Select(w => new RoutePoint(r, Guid.NewGuid(),
                SharedModuleManager.UserObjectHandler.UserObject(w).Position) { WaypointID = w }).ToArray());
            Routes.SaveRoute(r);
            return r;
        }

        /// <summary>
        /// Remove also removes the route's dialog; Hide does not.
        /// </summary>
        [Theory]
        [InlineData(LocalRouteEventTypeEnum.Remove, true)]
        [InlineData(LocalRouteEventTypeEnum.Hide, false)]
        public void RemoveAndHideTakeOffTheRouteAndTheWaypointsOnlyItUses(LocalRouteEventTypeEnum type, bool dialogRemoved)
        {
            using (Host h = new Host())
            {
                Guid own = Host.Waypoint(h.At(100, 100));
                Guid shared = Host.Waypoint(h.At(200, 100));
                Guid home = Host.Waypoint(h.At(300, 100), UserObjectFlags.Home);
                // own is used only by r, as its first and last point; shared is also used by a
                // second route; home carries the Home flag.
                Route r = Linked(own, shared, home, own);
                Linked(shared);
                Publish(r.ID, type);
                Assert.False(h.View.IsRouteOnChart(r.ID));
                Assert.False(r.Display);
                // Only own comes off: shared is still used by the other route, and home stays
                // because of its flag.
                Assert.False(h.View.IsWaypointOnChart(own));
                Assert.True(h.View.IsWaypointOnChart(shared));
                Assert.True(h.View.IsWaypointOnChart(home));
                Assert.Equal(dialogRemoved, h.Controller.Calls.Contains("RemoveRouteDialog"));
            }
        }

        [Fact]
        public void MultiRoutesRefreshAndUnlink()
        {
            using (Host h = new Host())
            {
                Route a = Host.SaveRoute(h.At(100, 100));
                Route b = Host.SaveRoute(h.At(200, 100));
                // MultiRoutes rejects Remove with ApplicationException.
                Assert.Throws<ApplicationException>(() => h.View.MultiRoutes(new[] { a.ID }, LocalRouteEventTypeEnum.Remove, null));
                Publish(b.ID, LocalRouteEventTypeEnum.Hide);
                // After b is hidden only a's route shape remains.
                Assert.Single(h.On<RouteShape>("Route"));
                // Adding b back through MultiRoutes draws it again and reports through
                // UpdateMultiRouteDialog.
                h.View.MultiRoutes(new[] { b.ID }, LocalRouteEventTypeEnum.Add, null);
                Assert.Equal(2, h.On<RouteShape>("Route").Count);
                Assert.Equal("UpdateMultiRouteDialog", h.Controller.Calls.Last());

                Publish(b.ID, LocalRouteEventTypeEnum.Hide);
                // A refresh redraws from the routes still displayed, so the hidden b stays off.
                EventMediatorFacade.Publish(new LocalRefreshRouteShapes());
                Assert.Equal(a.ID, h.On<RouteShape>("Route").Single().ID);

                RoutePointShape rps = h.On<RoutePointShape>("Route").Single();
                rps.WaypointID = Guid.NewGuid();
                // Unlink keys are route point ids and the values are null here. An unknown id
                // leaves the shape's waypoint id as it was; a's own point id clears it.
                EventMediatorFacade.Publish(new UnlinkRoutePointShapeEventArgs(new Hashtable { { Guid.NewGuid(), null } }));
                Assert.NotEqual(Guid.Empty, rps.WaypointID);
                EventMediatorFacade.Publish(new UnlinkRoutePointShapeEventArgs(new Hashtable { { a.Point(0).ID, null } }));
                Assert.Equal(Guid.Empty, rps.WaypointID);
            }
        }

        [Fact]
        public void BrowseSelectedRouteClampsAtBothEnds()
        {
            using (Host h = new Host())
            {
                Route r = Host.SaveRoute(h.At(100, 100), h.At(200, 100), h.At(300, 100));
                h.View.Select(r.ID, r.Point(0).ID, Guid.Empty);
                // A step back from the first point stays there, still returns true and centres on
                // point 0.
                Assert.True(h.View.BrowseSelectedRoute(-1));
                Assert.Equal(r.Point(0).Position, h.Chart.Center);
                // Three steps forward from point 0 would reach index 3 of a three-point route; the
                // last step stays on point 2, which ends up both centred and selected.
                Assert.True(h.View.BrowseSelectedRoute(1));
                Assert.True(h.View.BrowseSelectedRoute(1));
                Assert.True(h.View.BrowseSelectedRoute(1));
                Assert.Equal(r.Point(2).Position, h.Chart.Center);
                Assert.Equal(r.Point(2).ID, Selection.SelectedRoutePoint);

                // An unknown selected point, or no selection at all, makes browsing return false.
                Selection.SelectedRoutePoint = Guid.NewGuid();
                Assert.False(h.View.BrowseSelectedRoute(1));
                h.View.Deselect();
                Assert.False(h.View.BrowseSelectedRoute(1));

                // The MarkerPosition setter writes through to the selection handler.
                h.View.MarkerPosition = Host.Home;
                Assert.Equal(Host.Home, Selection.MarkerPosition);
            }
        }

        /// <summary>
        /// Edited and EditedBy must name the route and this view handler before BeginEdit is
        /// published; with EditedBy set to another object the event is ignored, as the next test
        /// shows. Returns null when no route shape reached "EditRoute".
        /// </summary>
        static RouteShape BeginEdit(Host h, Route r)
        {
            Selection.Edited = r.ID;
            Selection.EditedBy = h.View;
            Publish(r.ID, LocalRouteEventTypeEnum.BeginEdit);
            return h.On<RouteShape>("EditRoute").SingleOrDefault();
        }

        [Fact]
        public void EditMovesTheRouteToTheEditLayerAndAnUnchangedOneBack()
        {
            using (Host h = new Host())
            {
                Route r = Host.SaveRoute(h.At(100, 100), h.At(200, 100));
                // Another object owns the edit, so BeginEdit leaves the edit layer empty.
                Selection.EditedBy = new object();
                Publish(r.ID, LocalRouteEventTypeEnum.BeginEdit);
                Assert.Empty(h.Chart.GetLayer("EditRoute").FindAll());

                RouteShape rs = BeginEdit(h, r);
                // The route shape and both points are on the edit layer, the viewport is editing,
                // and the controller opens the edit panel.
                Assert.Equal(3, h.Chart.GetLayer("EditRoute").FindAll().Count);
                Assert.True(h.Chart.Viewport.Editing);
                Assert.Equal("GoToEditRouteContextPanel", h.Controller.Calls.Last());

                // With nothing changed, FinishEditRoute returns null, puts the very same shape
                // back on "Route", ends editing and clears EditedBy.
                Assert.Null(h.View.FinishEditRoute(rs));
                Assert.Empty(h.Chart.GetLayer("EditRoute").FindAll());
                Assert.Same(rs, h.On<RouteShape>("Route").Single());
                Assert.False(h.Chart.Viewport.Editing);
                Assert.Null(Selection.EditedBy);
            }
        }

        [Fact]
        public void NewRouteStartsAtTheMarkerAndAnEmptiedOneIsDeleted()
        {
            using (Host h = new Host())
            {
                Route empty = new Route("E");
                Routes.SaveRoute(empty);
                // With no marker set, a route with no points opens an empty edit, and finishing it
                // deletes the route from the module and the chart.
                RouteShape rs = BeginEdit(h, empty);
                Assert.Equal(0, rs.Count);
                Assert.Null(h.View.FinishEditRoute(rs));
                Assert.Null(Routes.Route(empty.ID));
                Assert.False(h.View.IsRouteOnChart(empty.ID));

                Route r = new Route("N");
                Routes.SaveRoute(r);
                GlobePoint marker = h.At(100, 100);
                // With a marker set, an edit of a route with no points starts with one point at
                // the marker and opens the create panel instead of the edit panel; finishing saves
                // that point.
                h.View.MarkerPosition = marker;
                rs = BeginEdit(h, r);
                Assert.Equal(marker, rs[0].Position);
                Assert.Equal("GoToCreateRouteContextPanel", h.Controller.Calls.Last());
                Assert.Equal(new[] { marker }, h.View.FinishEditRoute(rs).Points);
                Assert.Equal(marker, r.Point(0).Position);
                Assert.True(h.View.IsRouteOnChart(r.ID));
            }
        }

        [Fact]
        public void ChangedRouteIsSavedWithLinkedPointsSharingOneWaypoint()
        {
            using (Host h = new Host())
            {
                Route r = Host.SaveRoute(h.At(100, 100), h.At(200, 100));
                Route other = Host.SaveRoute(h.At(200, 200));
                // twin shares other's name but is a separate route with its own point.
                Route twin = new Route(other.Name);
                twin.InitRoutePoints(new[] { new RoutePoint(twin, Guid.NewGuid(), h.At(250, 200)) });
                Routes.SaveRoute(twin);
                RouteShape rs = BeginEdit(h, r);
                Guid link = Guid.NewGuid();
                rs[1].LinkID = link;
                // r's shapes are now on the edit layer, so this gives one link id to point 1 of
                // the edited route and to the points of other and twin on "Route".
                foreach (RoutePointShape p in h.On<RoutePointShape>("Route"))
                    p.LinkID = link;
                // Three changes: point 0 is moved, it is given a snapped waypoint id, and a third
                // point is appended.
                rs[0].Move(h.At(100, 50));
                Guid snapped = Guid.NewGuid();
                rs[0].WaypointID = snapped;
                rs.Append(new RoutePointShape(rs, h.At(300, 100)));

                h.Controller.Calls.Clear();
                Assert.Equal(3, h.View.FinishEditRoute(rs).Points.Length);
                Assert.Equal(3, h.Controller.Calls.Count(c => c == "UpdateRouteDialog"));  // the two routes named alike are each saved
                Assert.Equal(new[] { h.At(100, 50), h.At(200, 100), h.At(300, 100) }, Enumerable.Range(0, 3).Select(i => r.Point(i).Position));
                // The linked points share one new waypoint, held by r's point 1 and other's point
                // 0; the snapped id is kept and the appended point has none.
                Guid wp = r.Point(1).WaypointID;
                Assert.NotEqual(Guid.Empty, wp);
                Assert.Equal(wp, other.Point(0).WaypointID);
                Assert.Equal(snapped, r.Point(0).WaypointID);
                Assert.Equal(Guid.Empty, r.Point(2).WaypointID);
                // Only one waypoint shape is drawn, and three route points refer to it: r's point
                // 1 and the points of other and twin.
                Assert.Single(h.On<UserObjectShape>("WayPoint"));
                Assert.Equal(3, h.Chart.Find(new SearchRoutePointWithUserObjectRef(wp)).Count);
                Assert.Empty(h.Chart.GetLayer("EditRoute").FindAll());
                // Finishing leaves the edit layer empty and all three routes back on "Route".
                Assert.Equal(3, h.On<RouteShape>("Route").Count);
            }
        }

        [Fact]
        public void LinkVisibleRoutePointsSkipsTemporaryAndEditedRoutes()
        {
            using (Host h = new Host())
            {
                // pos is 3 pixels right of r's first point; r's second point is 200 pixels away.
                GlobePoint pos = h.At(103, 100);
                Route r = Host.SaveRoute(h.At(100, 100), h.At(300, 100));
                Route temporary = Host.SaveRoute(h.At(100, 102));
                temporary.IsTemporary = true;
                Route edited = Host.SaveRoute(h.At(101, 100));
                Selection.Edited = edited.ID;
                Guid wp = Host.Waypoint(pos);
                // The link sets the waypoint id and moves r's point 0 onto pos. The temporary
                // route's point, about 3.6 pixels off, and the edited route's point, 2 pixels off,
                // are passed over although they are as near or nearer.
                h.View.LinkVisibleRoutePoints(wp, pos);
                Assert.Equal(wp, r.Point(0).WaypointID);
                Assert.Equal(pos, r.Point(0).Position);
                Assert.Equal(Guid.Empty, r.Point(1).WaypointID);
                Assert.Equal(Guid.Empty, temporary.Point(0).WaypointID);
                Assert.Equal(Guid.Empty, edited.Point(0).WaypointID);
                Assert.True(h.View.IsWaypointReferenced(wp));
            }
        }

        [Fact]
        public void WaypointsComeGoAndTheWarnedOneIsBroughtIntoView()
        {
            using (Host h = new Host())
            {
                // A new waypoint is drawn and displayed without moving the view.
                Guid wp = Host.Waypoint(h.At(100, 100));
                UserObjectShape shape = h.On<UserObjectShape>("WayPoint").Single();
                Assert.True(SharedModuleManager.UserObjectHandler.UserObject(wp).Display);
                Assert.Equal(Host.Home, h.Chart.Center);
                GlobePoint far = h.At(-500, 300);
                // Pixel −500 lies off the left edge of the chart; creating the waypoint with warn
                // recentres the view on it.
                Host.Waypoint(far, UserObjectFlags.None, true);
                Assert.Equal(far, h.Chart.Center);

                // ElementUpdated replaces the shape with a new one, and the call before the last
                // is UpdateButtonStates.
                EventMediatorFacade.Publish(new LocalUserObjectEventArgs(wp, LocalUserObjectEventTypeEnum.ElementUpdated, null));
                Assert.DoesNotContain(shape, h.On<UserObjectShape>("WayPoint"));
                Assert.Equal("UpdateButtonStates", h.Controller.Calls[h.Controller.Calls.Count - 2]);

                h.Controller.Calls.Clear();
                // Remove takes the shape off, clears Display, and makes RemoveUserObjectDialog
                // then UpdateUserObjectDialog.
                EventMediatorFacade.Publish(new LocalUserObjectEventArgs(wp, LocalUserObjectEventTypeEnum.Remove, null));
                Assert.False(h.View.IsWaypointOnChart(wp));
                Assert.False(SharedModuleManager.UserObjectHandler.UserObject(wp).Display);
                Assert.Equal(new[] { "RemoveUserObjectDialog", "UpdateUserObjectDialog" }, h.Controller.Calls);

                // MultiUserObjects rejects Delete, while Add published as a multi event brings the
                // waypoint back.
                Assert.Throws<ApplicationException>(() => h.View.MultiUserObjects(new[] { wp }, LocalUserObjectEventTypeEnum.Delete, null));
                EventMediatorFacade.Publish(new LocalMultiUserObjectEventArgs(new[] { wp }, LocalUserObjectEventTypeEnum.Add, null));
                Assert.True(h.View.IsWaypointOnChart(wp));
                Assert.Equal("UpdateMultiUserObjectDialog", h.Controller.Calls.Last());

                SharedModuleManager.UserObjectHandler.Hide(wp, null);
                // After wp is hidden, a refresh leaves only the warned waypoint drawn.
                EventMediatorFacade.Publish(new LocalRefreshUserObjectShapes());
                Assert.False(h.View.IsWaypointOnChart(wp));
                Assert.Single(h.On<UserObjectShape>("WayPoint"));
                // Showing the same waypoint twice draws it once, so the layer holds two shapes:
                // the warned one and wp.
                h.View.ShowUserObjectShape(wp);
                h.View.ShowUserObjectShape(wp);
                Assert.Equal(2, h.On<UserObjectShape>("WayPoint").Count);
            }
        }

        [Fact]
        public void WaypointQueries()
        {
            using (Host h = new Host())
            {
                Guid wp = Host.Waypoint(h.At(100, 100));
                Guid elsewhere = Host.Waypoint(h.At(300, 300));
                Route r = Linked(wp);
                // FirstUserObjectAt finds the waypoint at a route point's position, and null at
                // pixel (600, 500), where none lies.
                Assert.Equal(wp, h.View.FirstUserObjectAt(r.Point(0)).ID);
                Assert.Null(h.View.FirstUserObjectAt(new RoutePoint(r, Guid.Empty, h.At(600, 500))));
                Assert.True(h.View.IsWaypointReferenced(wp));
                Assert.False(h.View.IsWaypointReferenced(elsewhere));
                // Guid.Empty is not reported as referenced.
                Assert.False(h.View.IsWaypointReferenced(Guid.Empty));
                // WaypointReference names the route point that uses the waypoint, or null when
                // none does.
                Assert.Equal(r.Point(0).ID, h.View.WaypointReference(wp).RoutePointID);
                Assert.Null(h.View.WaypointReference(elsewhere));

                Assert.False(h.View.IsWaypointActive(wp));
                // A waypoint becomes active once the voyage's current route point is linked to it.
                SharedModuleManager.VoyageHandler.CurrentRouteID = r.ID;
                SharedModuleManager.VoyageHandler.CurrentRoutePointID = r.Point(0).ID;
                Assert.True(h.View.IsWaypointActive(wp));
                Assert.False(h.View.IsWaypointActive(elsewhere));
                Assert.False(h.View.IsWaypointActive(Guid.NewGuid()));
            }
        }

        [Fact]
        public void ManOverboardStartsATrackAndTracksComeAndGo()
        {
            using (Host h = new Host())
            {
                GlobePoint pos = h.At(200, 200);
                Host.Fix(pos);
                // The vessel is at pos, so a man overboard starts the current track with that
                // single point, draws it, and then confirms to the controller.
                EventMediatorFacade.Publish(new LocalPrepareMOBEventArgs(pos));
                Track track = SharedModuleManager.TrackHandler.CurrentTrack;
                Assert.Equal(new[] { pos }, track.Points);
                Assert.Single(h.On<TrackShape>("Tracks"));
                Assert.Equal(new[] { "UpdateTrackDialog", "MOBConfirmedConfirmation" }, h.Controller.Calls);

                // Remove takes the track shape off; showing it twice, or refreshing, leaves
                // exactly one.
                h.View.TrackUpdate(track.ID, LocalTrackEventTypeEnum.Remove);
                Assert.Empty(h.On<TrackShape>("Tracks"));
                h.View.ShowTrackShape(track.ID);
                h.View.ShowTrackShape(track.ID);
                Assert.Single(h.On<TrackShape>("Tracks"));
                EventMediatorFacade.Publish(new LocalRefreshTrackShapes());
                Assert.Single(h.On<TrackShape>("Tracks"));
            }
        }

        [Fact]
        public void MenuModeWithAControlShapeHoldsItAndTheRubberband()
        {
            using (Host h = new Host())
            {
                // Sets up SetAndSuppress, a control shape on the top layer and a route in edit.
                CursorManager.Instance.Features = CursorFeature.SetAndSuppress;
                IShape control = new PositionMarker(Host.Home);
                h.Chart.ControlShape = control;
                h.Chart.TopLayer.Add(control);
                RouteShape edited = BeginEdit(h, Host.SaveRoute(h.At(100, 100)));

                // Entering menu mode lifts the control shape off the top layer, suppresses the
                // edited route's rubberband and hides the cursor. Leaving restores the shape and
                // the rubberband but keeps the cursor hidden.
                h.View.SetMenuMode(true);
                Assert.DoesNotContain(control, h.Chart.TopLayer.FindAll().Cast<IShape>());
                Assert.True(edited.SuppressRubberband);
                Assert.False(CursorManager.Instance.IsCursorShowing);
                h.View.SetMenuMode(false);
                Assert.Contains(control, h.Chart.TopLayer.FindAll().Cast<IShape>());
                Assert.False(edited.SuppressRubberband);
                Assert.False(CursorManager.Instance.IsCursorShowing);
            }
        }

        [Fact]
        public void MenuModeWithoutAControlShapeShowsTheCursorAfter()
        {
            using (Host h = new Host())
            {
                // With Features still None from Host, menu mode leaves the cursor shown.
                h.View.SetMenuMode(true);
                Assert.True(CursorManager.Instance.IsCursorShowing);

                CursorManager.Instance.Features = CursorFeature.SetAndSuppress;
                // With SetAndSuppress and SimDown starting true, menu mode hides the cursor and
                // clears SimDown; leaving shows the cursor and sets SimDown back.
                h.View.CurrentInteractionHandler.InitialSimDownValue = true;
                h.View.SetMenuMode(true);
                Assert.False(CursorManager.Instance.IsCursorShowing);
                Assert.False(h.View.SimDown);
                h.View.SetMenuMode(false);
                Assert.True(CursorManager.Instance.IsCursorShowing);
                Assert.True(h.View.SimDown);
            }
        }

        [Fact]
        public void ReturnMouseExitAndMouseMove()
        {
            using (Host h = new Host())
            {
                // Returning to the main menu closes all dialogs before Return(-1).
                h.View.ReturnToMainMenu();
                Assert.Equal(new[] { "ReturnAllDialogs", "Return-1" }, h.Controller.Calls);
                h.Chart.Viewport.Browsing = true;
                // MouseExit ends browsing.
                h.View.MouseExit();
                Assert.False(h.Chart.Viewport.Browsing);
                int updates = h.Info.Updates;
                // One mouse move gives exactly one voyage info update.
                h.Chart.MoveMouse();
                Assert.Equal(updates + 1, h.Info.Updates);
            }
        }
    }
}
