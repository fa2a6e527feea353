using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using Torrimex.Obdatra.UICanvas;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.SharedUI;
using Torrimex.Obdatra.VoyageControl;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.Configuration;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Obdatra.Applications.AbstractChart
{
    /// <summary>
    /// Encapsulates view dependent functionality for the chart.
    /// </summary>
    public class ChartViewHandler : ViewHandler
    {
        private AbstractUIMediator _UIMediator;
     
        #region Marker Variables
        readonly private TextSymbol _PositionStatusSymbol;
        private static readonly string NoPositionFix = LT.Get("No Position Fix");
        private static readonly string NoPositionData = LT.Get("No Position Data");
        #endregion
        private GlobePoint _MarkerPosition;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214")]
        public ChartViewHandler(Canvas canvas)
            : base(canvas)
        {
            // The canvas is told about this handler before the status symbol is built, so the
            // status query sees a fully registered view.
            canvas.SetViewHandler(this);

            //Display the GPS status
            _PositionStatusSymbol = new TextSymbol(canvas);
            IndicatePositionStatus();
            // The status symbol goes on the window layer, so it stays in place while the chart
            // pans.
            canvas.GetLayer("Window").Add(_PositionStatusSymbol);
        }

        /// <summary>
        /// Inidicates the current position status by enabling or disabling the
        /// position status label.
        /// </summary>
        public void IndicatePositionStatus()
        {
            VoyageHandler voyageHandler = SharedModuleManager.VoyageHandler;
            string str = string.Empty;
            int age;
            switch (voyageHandler.GetPositionStatus(out age))
            {
                // A bad position and a warning position both show as no fix, while a missing
                // position shows as no data.
                case PositionStatus.Bad:
                case PositionStatus.WarningPosition:
                    str = NoPositionFix;
                    break;
                case PositionStatus.NoPosition:
                    str = NoPositionData;
                    break;
            }

            // The label shows only for the three bad states; any other status leaves the text
            // empty and hides the symbol.
            bool enable = (str != string.Empty);
            _PositionStatusSymbol.Label = str;
            _PositionStatusSymbol.Enabled = enable;
        }

        protected static string TypeName
        {
            get { return "ChartViewHandler"; }
        }

        public AbstractUIMediator UIMediator
        {
            get
            {
                return _UIMediator;
            }
            set
            {
                _UIMediator = value;
            }
        }

        protected override void Resized()
        {
            ChartCanvas cc = (ChartCanvas)Canvas;
            PPI.PPIController ppi = cc.PPI;
            ppi.SetSize(new Size(Canvas.Width, Canvas.Height), Canvas.Resolution);
            ppi.Resize();
        }

        /// <summary>
        /// Resets any canvas mode when mouse leaves the canvas
        /// </summary>
        public override void MouseExit()
        {
            base.MouseExit();
            ((ChartCanvas)Canvas).Viewport.Browsing = false;
        }

        protected override void UpdatePositionInfo()
        {
            ((ChartCanvas)Canvas).UpdateInfoBar();
        }

        /// <summary>
        /// Gets or sets the position of the marker
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214")]
        public GlobePoint MarkerPosition
        {
            get { return _MarkerPosition; }
            set
            {
                // The marker is kept here and in the selection handler; setting it here always
                // updates both.
                _MarkerPosition = value;
                SelectionHandler sh = SharedModuleManager.SelectionHandler;
                sh.MarkerPosition = value;
            }
        }

        /// <summary>
        /// Selects the route and/or waypoint. The route and waypoint can
        /// belong to different routes.
        /// </summary>
        /// <param name="route"></param>
        /// <param name="routePoint"></param>
        /// <param name="userObject"></param>
        public void Select(Guid route, Guid routePoint, Guid userObject)
        {
            SharedModuleManager.SelectionHandler.Select(
                route, routePoint, userObject, true);
        }

        /// <summary>Deselect in the UI.</summary>
        public void Deselect()
        {
            SharedModuleManager.SelectionHandler.Deselect();
        }

        /// <summary>
        /// Moves the center of the screen to the next waypoint n the
        /// waypoints route.
        /// </summary>
        /// <param name="direction">Either -1 or +1</param>
        /// <returns>true if the map centre changed</returns>
        public bool BrowseSelectedRoute(int direction)
        {
            SelectionHandler selectionHandler = SharedModuleManager.SelectionHandler;
            Route route = SharedModuleManager.RouteHandler.Route(selectionHandler.SelectedRoute);

            if (route != null)
            {
                // A selected point that is not in the route, -1, leaves the centre unchanged.
                int index = route.Index(selectionHandler.SelectedRoutePoint);

                if (index != -1)
                {
                    index += direction;

                    // The index is clamped, so browsing past either end stays on the first or last
                    // point and still returns true. For example, with 5 points, index 4 plus 1
                    // stays 4.
                    if (index < 0)
                    {
                        index = 0;
                    }
                    if (index >= route.Count)
                    {
                        index = route.Count - 1;
                    }

                    RoutePoint rp = route.Point(index);

                    Canvas.Center = rp.Position;
                    selectionHandler.SelectedRoutePoint = rp.ID;
                    return true;
                }
            }

            return false;
        }

        [EventHandler(typeof(LocalRefreshRouteShapes))]
        public void RefreshRoutes()
        {
            // All three route layers are cleared before the cached routes are added again, so no
            // shape is left over from an earlier refresh.
            Canvas.GetLayer("EditRoute").Clear();
            Canvas.GetLayer("Route").Clear();
            Canvas.GetLayer("ActiveRoute").Clear();
            Guid[] routeIDs = SharedModuleManager.RouteHandler.GetCachedRouteIDs(true);
            MultiRoutes(routeIDs, LocalRouteEventTypeEnum.Add, null);
        }

        /// <summary>
        /// Refreshes the user object (IAmHere etc) shapes on the chart.
        /// </summary>
        [EventHandler(typeof(LocalRefreshUserObjectShapes))]
        public void RefreshUserObjects()
        {
            Canvas.GetLayer("WayPoint").Clear();
            Guid[] userObjectIDs = SharedModuleManager.UserObjectHandler.GetCachedUserObjectIDs();
            MultiUserObjects(userObjectIDs, LocalUserObjectEventTypeEnum.Add, null);
        }

        /// <summary>
        /// Refresh the tracks shapes on the chart.
        /// </summary>
        [EventHandler(typeof(LocalRefreshTrackShapes))]
        public void RefreshTracks()
        {
            Canvas.GetLayer("Tracks").Clear();

            Guid[] ids = SharedModuleManager.TrackHandler.GetCachedTrackIDs();
            foreach (Guid id in ids)
            {
                TrackUpdate(id, LocalTrackEventTypeEnum.Add);
            }
        }

        /// <summary>
        /// Used to change the route mode from AUTO to other modes and related
        /// changes in the route overlay.
        /// </summary>
        /// <param name="unlink"></param>
        [EventHandler(typeof(UnlinkRoutePointShapeEventArgs))]
        public void RoutePointShapeUpdate(Hashtable unlink)
        {
            // An empty set of route points means nothing to unlink, so the three layers are not
            // searched.
            if (unlink.Count == 0)
                return;

            ArrayList list = new ArrayList();
            list.AddRange(Canvas.GetLayer("Route").FindAll());
            list.AddRange(Canvas.GetLayer("ActiveRoute").FindAll());
            list.AddRange(Canvas.GetLayer("EditRoute").FindAll());
            foreach (IShape shape in list)
            {
                RoutePointShape rps = shape as RoutePointShape;
                if (rps != null && unlink.ContainsKey(rps.RoutePointID))
                {
                    // Both the waypoint and the pending link are cleared, so the point neither
                    // shows the waypoint nor creates one when the edit is finished.
                    rps.WaypointID = rps.LinkID = Guid.Empty;
                }
            }
        }

        /// <summary>Called whenever a route event occurs.</summary>
        /// <param name="id">The route id</param>
        /// <param name="type">Indicates the event type</param>
        /// <param name="settingsID"></param>
        [EventHandler(typeof(LocalRouteEventArgs))]
        public void RouteUpdate(Guid id, LocalRouteEventTypeEnum type, string settingsID)
        {
            SelectionHandler sh = SharedModuleManager.SelectionHandler;
            Layer layerFound;
            RouteShape routeShape = (RouteShape)Canvas.FindFirst(new SearchByRouteID(id), out layerFound);
            PaneBaseControl pbc = (PaneBaseControl)Canvas.PaneBaseForm;
            IChartController chartController = (IChartController)pbc.Controller;

            TraceLogFilter.WriteLine(TraceLevel.Verbose,
                "LocalRouteEvent type={0} id={1} rs={2} {3}", type, id, settingsID, routeShape, layerFound);

            switch (type)
            {
                case LocalRouteEventTypeEnum.ElementUpdated:
                    chartController.UpdateRouteDialog(id);
                    return;

                case LocalRouteEventTypeEnum.Add:
                    {
                        if (routeShape == null)
                        {
                            AddRouteShape(id, null);
                        }
                        chartController.UpdateRouteDialog(id);
                    }
                    break;

                case LocalRouteEventTypeEnum.Delete:
                    {
                        // The route is rebuilt on the layer it was found on, so a route being
                        // edited or active keeps its layer.
                        if (layerFound != null)
                        {
                            if (routeShape != null)
                            {
                                RemoveRouteShape(routeShape, layerFound, false);
                            }
                            AddRouteShape(id, layerFound);
                        }
                        chartController.UpdateButtonStates();
                        chartController.UpdateRouteDialog(id);
                    }
                    break;

                // A route that is not shown on this chart has no shape here and nothing to reset.
                case LocalRouteEventTypeEnum.ResetWaypoints:
                    for (int i = 0; routeShape != null && i < routeShape.Count; i++)
                    {
                        RoutePointShape rp = (RoutePointShape)routeShape[i];
                        rp.WaypointID = rp.LinkID = Guid.Empty;
                    }
                    break;

                case LocalRouteEventTypeEnum.BeginEdit:
                    {
                        // Only the view that began the edit moves the route to the edit layer;
                        // other views still receive the event and ignore it.
                        if (routeShape == null || sh.EditedBy != this)
                        {
                            break;
                        }

                        ((ChartCanvas)Canvas).Viewport.Editing = true;

                        bool active = SharedModuleManager.VoyageHandler.CurrentRouteID == routeShape.ID;
                        // The edit layer holds one route at a time, so anything left there is
                        // cleared before the route moves in.
                        Canvas.GetLayer("EditRoute").Clear();
                        ShiftRoute(routeShape, active ? "ActiveRoute" : "Route", "EditRoute");
                        routeShape.BeginEdit();

                        // A new route starts empty; its first point is placed at the marker,
                        // unless no marker has been set.
                        if (routeShape.Count == 0)
                        {
                            // Create a route point at the marker location
                            if (!_MarkerPosition.IsZero)
                            {
                                RoutePointShape rp = new RoutePointShape(routeShape, _MarkerPosition);
                                routeShape.Append(rp);
                                Canvas.GetLayer("EditRoute").Add(rp);
                            }
                            chartController.GoToCreateRouteContextPanel();
                        }
                        else
                        {
                            chartController.GoToEditRouteContextPanel(true);
                        }
                    }
                    break;

                case LocalRouteEventTypeEnum.EndEdit:
                    {
                        if (routeShape == null || sh.EditedBy != this)
                        {
                            break;
                        }

                        ((ChartCanvas)Canvas).Viewport.Editing = false;

                        bool active = SharedModuleManager.VoyageHandler.CurrentRouteID == routeShape.ID;
                        // The route returns to the active layer if it is the current voyage route,
                        // otherwise to the plain route layer.
                        ShiftRoute(routeShape, "EditRoute", active ? "ActiveRoute" : "Route");
                        routeShape.EndEdit();
                        // EditedBy is cleared only after the route has left the edit layer, so
                        // AddRouteShape no longer places it on the edit layer.
                        sh.EditedBy = null;
                        Canvas.GetLayer("EditRoute").Clear();
                    }
                    break;

                case LocalRouteEventTypeEnum.Suspend:
                    {
                        if (routeShape == null)
                        {
                            break;
                        }

                        // The active layer is cleared before the route moves in, so only one route
                        // shows as active.
                        Canvas.GetLayer("ActiveRoute").Clear();
                        ShiftRoute(routeShape, "Route", "ActiveRoute");
                        chartController.UpdateButtonStates();
                    }
                    break;

                case LocalRouteEventTypeEnum.Erase:
                    chartController.UpdateButtonStates();
                    break;

                case LocalRouteEventTypeEnum.Remove:
                case LocalRouteEventTypeEnum.Hide:
                    {
                        if (type == LocalRouteEventTypeEnum.Remove)
                        {
                            chartController.RemoveRouteDialog(id);
                        }
                        if (routeShape != null)
                        {
                            RemoveRouteShape(routeShape, layerFound, true);
                        }
                        chartController.UpdateRouteDialog(id);
                    }
                    break;

                case LocalRouteEventTypeEnum.Activate:
                    {
                        // A route being edited stays on the edit layer; EndEdit later puts it back
                        // on the active layer.
                        if (layerFound != null &&
                            layerFound.Name != "EditRoute" && routeShape != null)
                        {
                            ShiftRoute(routeShape, layerFound.Name, "ActiveRoute");
                        }

                        if (CurrentView.Name == "V102b")
                        {
                            chartController.Return(-1);
                        }

                        chartController.UpdateButtonStates();
                    }
                    break;
            }

            // Erase changes only the buttons, so the chart is not redrawn for it.
            if (type != LocalRouteEventTypeEnum.Erase)
            {
                Canvas.Redraw();
            }
        }

        /// <summary>
        /// When this method is called route(s) will be displayed. At present
        /// this is just the own vessel route so ids is of length one. Although this
        /// may change in the future.
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="type">At present, only the add type is supported</param>
        public void MultiRoutes(Guid[] ids, LocalRouteEventTypeEnum type, string settingsID)
        {
            TraceLogFilter.WriteLine(TraceLevel.Info,
                                     "LocalMultiRouteEvent type={0} n={1}", type, ids.Length);


            switch (type)
            {
                case LocalRouteEventTypeEnum.Add:
                    {
                        for (int i = 0; i < ids.Length; i++)
                        {
                            ShowRouteShape(ids[i]);
                        }

                        PaneBaseControl pbc = (PaneBaseControl)Canvas.PaneBaseForm;
                        IChartController chartController = (IChartController)pbc.Controller;
                        chartController.UpdateMultiRouteDialog(ids);
                    }
                    break;

                default:
                    // Only Add is handled; any other type throws.
                    throw new ApplicationException(type + " not implemented");
            }

            // The full collection comes after the shapes are replaced in bulk, and before the
            // redraw.
            GC.Collect();
            Canvas.Redraw();
        }

        #region User Object event handling

        /// <summary>
        /// Called whenever a user object event occurs.
        /// </summary>
        [EventHandler(typeof(LocalUserObjectEventArgs))]
        public void UserObjectUpdate(Guid id, 
            LocalUserObjectEventTypeEnum type, string settingsID)
        {
            Layer layerFound;
            UserObjectShape ownerUserObjectShape = (UserObjectShape)
                Canvas.FindFirst(new SearchByUserObjectID(id), out layerFound);
            TraceLogFilter.WriteLine(TraceLevel.Info,
                                     "LocalUserObjectEvent type={0} id={1} rs={2} {3}", type, id, settingsID, ownerUserObjectShape, layerFound);
            PaneBaseControl pbc = (PaneBaseControl)Canvas.PaneBaseForm;
            IChartController chartController = (IChartController)pbc.Controller;

            switch (type)
            {
                case LocalUserObjectEventTypeEnum.Add:
                    if (ownerUserObjectShape == null)
                    {
                        Canvas.GetLayer("WayPoint").Add(
                            ownerUserObjectShape = new UserObjectShape(Canvas, id));
                        // Shapes are added already displayed, so the warning zone sees the object
                        // as shown.
                        SetDisplayFlag(ownerUserObjectShape, true);
                        EnsureVisibleIfVesselInWarningZone(ownerUserObjectShape);
                    }
                    chartController.UpdateUserObjectDialog(id);
                    break;

                case LocalUserObjectEventTypeEnum.Remove:
                case LocalUserObjectEventTypeEnum.Delete:
                    {
                        if (type == LocalUserObjectEventTypeEnum.Remove)
                        {
                            chartController.RemoveUserObjectDialog(id);
                        }
                        if (ownerUserObjectShape != null)
                        {
                            SetDisplayFlag(ownerUserObjectShape, false);
                            // layerFound is not null here, because the shape was found on it.
                            layerFound.Remove(ownerUserObjectShape);
                        }
                        chartController.UpdateUserObjectDialog(id);
                    }
                    break;

                case LocalUserObjectEventTypeEnum.ElementUpdated:
                    {
                        if (layerFound != null)
                        {
                            if (ownerUserObjectShape != null)
                            {
                                layerFound.Remove(ownerUserObjectShape);
                            }

                            // The shape is rebuilt rather than updated, so it takes the object's
                            // new data; it stays on the same layer.
                            layerFound.Add(ownerUserObjectShape =
                                           new UserObjectShape(Canvas, id));
                            EnsureVisibleIfVesselInWarningZone(ownerUserObjectShape);
                        }
                        chartController.UpdateButtonStates();
                        chartController.UpdateUserObjectDialog(id);
                    }
                    break;

                case LocalUserObjectEventTypeEnum.RoutePointReferenced:
                    break;
                case LocalUserObjectEventTypeEnum.RoutePointUnreferenced:
                    break;
            }

            Canvas.Redraw();
        }

        /// <summary>
        /// Displays the user objects. At present, only the add type is supported.
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="type"></param>
        /// <param name="settingsID"></param>
        [EventHandler(typeof(LocalMultiUserObjectEventArgs))]
        public void MultiUserObjects(Guid[] ids, LocalUserObjectEventTypeEnum type, string settingsID)
        {
            TraceLogFilter.WriteLine(TraceLevel.Info,
                                     "LocalMultiUserObjectEventArgs type={0} n={1}", type, ids.Length);

            switch (type)
            {
                case LocalUserObjectEventTypeEnum.Add:
                    {
                        for (int i = 0; i < ids.Length; i++)
                        {
                            ShowUserObjectShape(ids[i]);
                        }

                        PaneBaseControl pbc = (PaneBaseControl)Canvas.PaneBaseForm;
                        IChartController chartController = (IChartController)pbc.Controller;
                        chartController.UpdateMultiUserObjectDialog(ids);
                    }
                    break;

                default:
                    throw new ApplicationException(type + " not implemented");
            }

            GC.Collect();
            Canvas.Redraw();
        }

        /// <summary>
        /// Called whenever a track event occurs.
        /// </summary>
        /// <param name="id">The track id</param>
        /// <param name="type">Indicates the event type</param>
        [EventHandler(typeof(LocalTrackEventArgs))]
        public void TrackUpdate(Guid id, LocalTrackEventTypeEnum type)
        {
            TraceLogFilter.WriteLine(TraceLevel.Info,
                                     "ChVH: TrackUpdate type={0} {1}", type, id);

            Layer layer = Canvas.GetLayer("Tracks");
            // A track ID has at most one shape, so adding it again is ignored.
            IShape trackShape = layer.FindFirst(new SearchByTrackID(id));

            switch (type)
            {
                case LocalTrackEventTypeEnum.Add:
                    if (trackShape == null)
                    {
                        layer.Add(new TrackShape((IMapCanvas)Canvas, id));
                    }
                    break;

                case LocalTrackEventTypeEnum.Remove:
                    if (trackShape != null)
                    {
                        layer.Remove(trackShape);
                    }
                    break;

                case LocalTrackEventTypeEnum.Update:
                    {
                        PaneBaseControl pbc = (PaneBaseControl)Canvas.PaneBaseForm;
                        IChartController chartController = (IChartController)pbc.Controller;
                        chartController.UpdateTrackDialog(id);
                    }
                    break;
            }
        }

        /// <summary>
        /// Used by the Canvas to tell the View(s) to handle an
        /// enter condition of a user object shape
        /// </summary>
        /// <param name="uos"></param>
        private void EnsureVisibleIfVesselInWarningZone(UserObjectShape uos)
        {
            UserObject uo = uos.GetUserObject();
            if (uo != null && uo.Warn)
            {
                // The chart is recentred only when the object lies outside the visible client
                // area.
                if (!Canvas.ClientRectangle.Contains(Canvas.GetContext().ToDev(uos.Position)))
                {
                    Canvas.Center = uo.Position;
                }
            }
        }
        #endregion
        /// <summary>
        /// Called when a user object becomes visible, must be called explicitly.
        /// </summary>
        /// <param name="id"></param>
        public void ShowUserObjectShape(Guid id)
        {
            // Controlling var
            Layer layerFound = Canvas.GetLayer("WayPoint");

            // See if this way point is displayed
            UserObjectShape ownerUserObjectShape = (UserObjectShape)
                layerFound.FindFirst(new SearchByUserObjectID(id));

            // Determine whether this way point is already displayed
            if (ownerUserObjectShape == null)
            {

                ownerUserObjectShape = new UserObjectShape(Canvas, id);

                layerFound.Add(ownerUserObjectShape);
            }

            SetDisplayFlag(ownerUserObjectShape, true);
        }

        /// <summary>
        /// Must be called when this event is received.
        /// </summary>
        /// <param name="id"></param>
        public void ShowRouteShape(Guid id)
        {
            AddRouteShape(id, null);
        }

        public void ShowTrackShape(Guid id)
        {
            Layer layer = Canvas.GetLayer("Tracks");
            TrackShape ts = (TrackShape)layer.FindFirst(new SearchByTrackID(id));
            if (ts == null)
            {
                layer.Add(
                    new TrackShape((IMapCanvas)Canvas, id));
            }
        }

        /// <summary>
        /// Changes the Display flag on the userobject().
        /// Flag is always assigned throug this method so that
        /// the Warning zone managment does not get confused.
        /// </summary>
        /// <param name="uos"></param>
        /// <param name="flag"></param>
        private static void SetDisplayFlag(UserObjectShape uos, bool flag)
        {
            UserObject uo = uos.GetUserObject();
            if (uo != null)
            {
                uo.Display = flag;
            }
        }

        /// <summary>
        /// Changes the Display flag on the route
        /// Flag is always assigned throug this method so that
        /// the Warning zone managment does not get confused.
        /// </summary>
        /// <param name="rs"></param>
        /// <param name="flag"></param>
        private static void SetDisplayFlag(RouteShape rs, bool flag)
        {
            Route r = rs.Route();
            if (r != null)
            {
                r.Display = flag;
            }
        }

        #region MOB event handling
        [EventHandler(typeof(LocalPrepareMOBEventArgs))]
        public void OnPrepareMOB(GlobePoint pos)
        {
            // Force an immediate tp to be added
            SharedModuleManager.TrackHandler.CreateTrackPoint(TrackPointCause.MOBStart);

            PaneBaseControl pbc = (PaneBaseControl)Canvas.PaneBaseForm;
            IChartController chartController = (IChartController)pbc.Controller;
            chartController.MOBConfirmedConfirmation(pos);
        }

        /// <summary>
        /// Adds a new route shape to the canvas and associated layer.
        /// Provides special handling for active and edit routes.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="ly">Determines the layer when supplied</param>
        private void AddRouteShape(Guid id, Layer ly)
        {
            string layerName;
            if (ly == null)
            {
                SelectionHandler sh = SharedModuleManager.SelectionHandler;
                // Layer choice order: the edit layer wins over the active layer, so a current
                // route being edited in this view is shown as edited.
                if (id == sh.Edited && sh.EditedBy == this)
                {
                    layerName = "EditRoute";
                }
                else if (id == SharedModuleManager.VoyageHandler.CurrentRouteID)
                {
                    layerName = "ActiveRoute";
                }
                else
                {
                    layerName = "Route";
                }

                ly = Canvas.GetLayer(layerName);
            }

            // AddToLayer may return null; the display flag is then left unchanged.
            RouteShape r = RouteShape.AddToLayer(Canvas, id, ly, 20);

            if (r != null)
            {
                r.ShowCurrentWaypointOnly = false;
                SetDisplayFlag(r, true);
            }
        }

        /// <summary>
        /// Updates the canvas and associated layer.
        /// </summary>
        /// <param name="rs">The route</param>
        /// <param name="ly"></param>
        /// <param name="includeDependentWaypoints"></param>
        private void RemoveRouteShape(RouteShape rs, Layer ly, bool includeDependentWaypoints)
        {
            if (includeDependentWaypoints)
            {
                UserObjectHandler uoh = SharedModuleManager.UserObjectHandler;
                IList routeShapes = Canvas.Find(new RouteShapeSearch());

                // Loop through all waypoints in this route
                for (int i = 0; i < rs.Count; i++)
                {
                    RoutePointShape rps = (RoutePointShape)rs[i];

                    if (rps.WaypointID != Guid.Empty)
                    {
                        UserObject uo = uoh.UserObject(rps.WaypointID);
                        // Waypoints with a special attribute or still used by another route stay
                        // visible; only waypoints that belong to this route alone are hidden with
                        // it.
                        if (uo != null && !MultiReferenced(routeShapes, uo.ID) &&
                            !uo.OneOf(UserObjectFlags.SpecialAttributeMask))
                        {
                            uoh.Hide(uo.ID, null);
                        }
                    }
                }
            }


            rs.RemoveFromLayer(ly);
            SetDisplayFlag(rs, false);
        }

        /// <summary>
        /// Examines all routes shapes to see if the supplied waypointID
        /// is referenced by more than one route.
        /// </summary>
        /// <param name="routeShapes"></param>
        /// <param name="wpid"></param>
        /// <returns>true if it is referenced by more than one route</returns>
        private static bool MultiReferenced(IList routeShapes, Guid wpid)
        {
            int referenceCount = 0;
            foreach (RouteShape rs in routeShapes)
            {
                for (int i = 0; i < rs.Count; i++)
                {
                    RoutePointShape rps = (RoutePointShape)rs[i];
                    if (rps.WaypointID == wpid)
                    {
                        // Counting stops at the second route: one reference is the route being
                        // removed itself, so a second means another route still uses the waypoint.
                        if (++referenceCount > 1)
                        {
                            return true;
                        }
                        // Each route counts at most once, even if several of its points use the
                        // same waypoint.
                        break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the model when the route edit is finished.
        /// </summary>
        /// <param name="routeShape"></param>
        /// <returns>Information needed to save the route elsewhere
        /// (i.e. to sim file), or null if not available <c>RouteHandler.EndEditRoute</c></returns>
        public RouteSaveInfo FinishEditRoute(RouteShape routeShape)
        {
            RouteSaveInfo result = null;
            RouteHandler rh = SharedModuleManager.RouteHandler;
            Route route = rh.Route(routeShape.ID);
            int count = routeShape.Count;
            // An edit that leaves no points removes the whole route instead of saving an empty
            // one.
            if (count == 0)
            {
                rh.EndEditRoute(routeShape.ID);
                rh.DeleteRoute(route.ID, false);
            }
            else if (routeShape.HasChanged())
            {
                RoutePoint[] routePoints = new RoutePoint[count];

                // Create waypoints based linked routepoints
                IDictionary updatedRoutes = UpdateWaypoints(routeShape);

                // Loop through all route points
                for (int i = 0; i < count; i++)
                {
                    RoutePointShape rps = (RoutePointShape)routeShape[i];

                    RoutePoint rp;

                    if (rps.RoutePointID == Guid.Empty)
                    {
                        // Create a new route point
                        rp = new RoutePoint(route, Guid.NewGuid(), rps.Position);
                    }
                    else
                    {
                        // Update the route point
                        rp = route.Point(rps.RoutePointID);
                        rp.Position = rps.Position;
                    }

                    // The shape's waypoint reference is copied onto the model, including an empty
                    // one, so unlinked points lose their waypoint.
                    rp.WaypointID = rps.WaypointID;

                    // Add the route point to the array
                    routePoints[i] = rp;
                }

                // Inform the route handler that the route is ready for
                // assembly
                route.InitRoutePoints(routePoints);

                // Save to the engine and the simulator (we need the save info)
                result = rh.SaveRoute(route);

                // Save related routes as well..
                foreach (Route r in updatedRoutes.Values)
                {
                    // The edited route was already saved above and its save info is the result;
                    // saving it again here would repeat the work.
                    if (r != route)
                    {
                        rh.SaveRoute(r);
                    }
                }
            }
            else
            {
                rh.EndEditRoute(routeShape.ID);
            }

            return result;
        }

        private IDictionary UpdateWaypoints(RouteShape routeShape)
        {
            ArrayList routeShapes = (ArrayList)Canvas.Find(new RouteShapeSearch());
            IDictionary updatedRoutes = new Hashtable();

            RouteShape[] list = (RouteShape[])routeShapes.ToArray(typeof(RouteShape));

            int count = routeShape.Count;
            // j numbers the generated waypoint names across the whole route, so the first linked
            // point gets index 0, the next 1, and so on.
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                RoutePointShape rps = (RoutePointShape)routeShape[i];
                Guid id = rps.LinkID;

                // A non-empty LinkID marks route points that should share one new waypoint; every
                // point with the same LinkID, in any route on the canvas, is turned into a
                // reference to it.
                if (id != Guid.Empty)
                {
                    string name = SharedModuleManager.RouteHandler.GenerateIndexedName("_PrefixWaypoint", j++);
                    Guid wpid = SharedModuleManager.UserObjectHandler.Create(
                        rps.Position, name, null, SpecialUserObject.RoutePointUserObject, null,
                        ZoneFlags.None, UserObjectFlags.Undeletable,   false);

                    for (int k = 0; k < list.Length; k++)
                    {
                        RouteShape srs = list[k];
                        Route r = srs.Route();
                        // Loop through all waypoints in this route
                        for (int l = 0; l < srs.Count; l++)
                        {
                            RoutePointShape rpx = (RoutePointShape)srs[l];
                            if (rpx.LinkID == id)
                            {
                                // Clearing LinkID keeps the same link from creating a second
                                // waypoint when a later point of this route carries the same
                                // LinkID.
                                rpx.LinkID = Guid.Empty;
                                rpx.WaypointID = wpid;
                                RoutePoint p = rpx.RoutePoint();
                                if (p != null)
                                {
                                    p.WaypointID = wpid;
                                }
                                // Routes are keyed by ID, so a route touched by several links is
                                // saved only once by the caller, and routes named alike are each saved.
                                updatedRoutes[r.ID] = r;
                            }
                        }
                    }
                }
            }

            return updatedRoutes;
        }

        /// <summary>
        /// Shifts the route from one layer to another layer.
        /// </summary>
        /// <param name="rs"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        private void ShiftRoute(RouteShape rs, string from, string to)
        {
            try
            {
                Layer f = Canvas.GetLayer(from);
                Layer t = Canvas.GetLayer(to);

                // The route shape moves first, then each of its point shapes; the points live on
                // the same layer as the route and would be left behind otherwise.
                f.Remove(rs);
                t.Add(rs);

                // Loop through all waypoints in this route
                for (int i = 0; i < rs.Count; i++)
                {
                    RoutePointShape rps = (RoutePointShape)rs[i];
                    f.Remove(rps);
                    t.Add(rps);
                }
            }
            catch (Exception x)
            {
                TraceLogFilter.WriteLine(TraceLevel.Error, "ShiftRoute {0}", x.ToString());
            }
        }


        /// <summary>
        /// Associates the waypoint with all visible route points except the one 
        /// at the marker position.
        /// </summary>
        /// <param name="waypointID"></param>
        /// <param name="pos"></param>
        public void LinkVisibleRoutePoints(Guid waypointID, GlobePoint pos)
        {
            IList shapes = Canvas.Find(pos);

            RouteHandler routeHandler = SharedModuleManager.RouteHandler;
            SelectionHandler selectionHandler = SharedModuleManager.SelectionHandler;

            foreach (IShape s in shapes)
            {
                if (s is RoutePointShape)
                {
                    RoutePointShape rps = (RoutePointShape)s;
                    RouteShape rs = rps.RouteShape;
                    // Only unlinked route points on saved routes, other than the one being edited,
                    // are linked; the point is then moved onto pos so it sits exactly on the
                    // waypoint.
                    if (rps.WaypointID == Guid.Empty &&
                        !rs.Route().IsTemporary && rs.ID != selectionHandler.Edited)
                    {
                        routeHandler.LinkWayPoint(rs.ID, rps.RoutePointID, waypointID);
                        routeHandler.MoveRoutePoint(rs.ID, rps.RoutePointID, pos);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the first user object at the position specified
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public UserObject FirstUserObjectAt(IPosition obj)
        {
            UserObjectShape uos = FirstUserObjectShapeAt(obj);
            if (uos != null)
            {
                return uos.GetUserObject();
            }
            return null;
        }

        /// <summary>
        /// Gets the first user object shaped obj at the position specified
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public UserObjectShape FirstUserObjectShapeAt(IPosition obj)
        {
            IList shapes = Canvas.Find(obj.Position);

            foreach (IShape s in shapes)
            {
                if (s is UserObjectShape)
                {
                    return (UserObjectShape)s;
                }
            }

            return null;
        }

        /// <summary>
        /// Is the waypoint on the chart?
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsWaypointOnChart(Guid id)
        {
            Layer ignore;
            UserObjectShape uos = (UserObjectShape)Canvas.FindFirst(
                new SearchByUserObjectID(id), out ignore);

            return uos != null;
        }

        /// <summary>
        /// Is there at least one route point using this waypoint?
        /// </summary>
        /// <param name="wpid"></param>
        /// <returns></returns>
        public bool IsWaypointReferenced(Guid wpid)
        {
            // Waypoint ID is not valid
            if (wpid == Guid.Empty)
            {
                // An empty ID is never treated as referenced, because unlinked route points carry
                // the empty ID.
                return false;
            }

            IList list = Canvas.Find(new SearchRoutePointWithUserObjectRef(wpid));

            return list.Count > 0;
        }

        /// <summary>
        /// Gets one route point that references the waypiont
        /// </summary>
        /// <param name="wpid"></param>
        /// <returns></returns>
        public RoutePointShape WaypointReference(Guid wpid)
        {
            IList list = Canvas.Find(new SearchRoutePointWithUserObjectRef(wpid));

            if (list.Count > 0)
            {
                return list[0] as RoutePointShape;
            }
            return null;
        }

        /// <summary>
        /// Is the route on the chart?
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsRouteOnChart(Guid id)
        {
            Layer ignore;
            RouteShape rs = (RouteShape)Canvas.FindFirst(new SearchByRouteID(id), out ignore);

            return rs != null;
        }

        /// <summary>
        /// Checks to see if the waypoint is the same as the active routepoint.
        /// </summary>
        /// <param name="wpid"></param>
        /// <returns></returns>
        public bool IsWaypointActive(Guid wpid)
        {
            Guid routePointID = SharedModuleManager.VoyageHandler.CurrentRoutePointID;
            Guid routeID = SharedModuleManager.VoyageHandler.CurrentRouteID;

            // With no active route or point, no waypoint can be active.
            if (routeID == Guid.Empty || routePointID == Guid.Empty)
            {
                return false;
            }

            Route r = SharedModuleManager.RouteHandler.Route(routeID);
            RoutePoint rp = r.Point(routePointID);
            UserObject uo = SharedModuleManager.UserObjectHandler.UserObject(wpid);

            if (uo == null)
            {
                return false;
            }
            // Waypoint and route point are compared by exact position, not by ID, so a route point
            // matches the waypoint only when both sit at exactly the same place.
            return rp.Position.ExactlyEquals(uo.Position);
        }
        #endregion
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214")]
        public override void ReturnToMainMenu()
        {
            PaneBaseControl pbc = (PaneBaseControl)Canvas.PaneBaseForm;
            IChartController chartController = (IChartController)pbc.Controller;
            chartController.ReturnAllDialogs();
            chartController.Return(-1);
        }
        
        public override void SetMenuMode(bool menuMode)
        {
            if (Canvas == null)
            {
                return;
            }

            if (CursorManager.Instance.HasFeature(CursorFeature.SetAndSuppress))
            {
                // In menu mode the cursor may leave the chart; otherwise it is kept inside the
                // clipping rectangle.
                Cursor.Clip = menuMode ? Rectangle.Empty : CursorClippingRectangle();

                IShape controlShape = Canvas.ControlShape;
                if (controlShape != null)
                {
                    RouteShape edited = Canvas.GetLayer("EditRoute").FindFirst(
                        new Layer.TypeSearch(typeof(RouteShape))) as RouteShape;
                    if (edited != null)
                    {
                        // The rubber band line of the route being edited is held while menus are
                        // open, so it does not follow the cursor into them.
                        edited.SuppressRubberband = menuMode;
                    }

                    Layer overLayer = Canvas.TopLayer;
                    // The control shape is taken off the top layer during menu mode and put back
                    // afterwards; the system cursor stays hidden in both cases.
                    if (menuMode)
                    {
                        overLayer.Remove(controlShape);
                    }
                    else
                    {
                        overLayer.Add(controlShape);
                    }

                    CursorManager.Instance.CursorShowing(false);

                    Canvas.Redraw();
                }
                else
                {
                    CursorManager.Instance.CursorShowing(!menuMode);

                    if (!menuMode)
                    {
                        // Leaving menu mode without a control shape shows the cursor again and
                        // resets SimDown to the current interaction's starting value.
                        SimDown = CurrentInteractionHandler.InitialSimDownValue;
                    }
                }
            }
        }
    }
}
