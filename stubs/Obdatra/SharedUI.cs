// Stand-in for the product's Torrimex.Obdatra.SharedUI: the shapes that the applications draw on
// their canvases (routes, route points, user objects, tracks, markers, debug symbols), the shape
// searches and the canvas interfaces. Route, user object and track shapes read their model from
// the shared modules when they are built.
using System;
using System.Collections.Generic;
using System.Drawing;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.UICanvas;

namespace Torrimex.Obdatra.SharedUI
{
    public interface IMapCanvas
    {
        IViewHandler ViewHandler { get; }
    }

    /// <summary>The target display settings that MARPA processing works with.</summary>
    public interface ISharedTargetUISettings
    {
    }

    /// <summary>A shape drawn at one place, found within its size in pixels.</summary>
    public abstract class PointShape : IShape
    {
        protected PointShape(GlobePoint position, int size)
        {
            Position = position;
            Size = size;
        }

        public GlobePoint Position { get; private set; }
        public int Size { get; private set; }

        public abstract void Draw(IGlobeContext g);

        public bool Contains(IGlobeContext g, GlobePoint pos)
        {
            Point a = g.ToDev(Position), b = g.ToDev(pos);
            return Math.Abs(a.X - b.X) <= Size && Math.Abs(a.Y - b.Y) <= Size;
        }

        public void Move(GlobePoint pos)
        {
            Position = pos;
        }

        protected Rectangle Box(IGlobeContext g)
        {
            Point p = g.ToDev(Position);
            return new Rectangle(p.X - Size / 2, p.Y - Size / 2, Size, Size);
        }
    }

    public class PositionMarker : PointShape
    {
        public PositionMarker(GlobePoint position) : base(position, 12) { }

        public override void Draw(IGlobeContext g)
        {
            Rectangle r = Box(g);
            g.Graphics.DrawLine(Pens.Magenta, r.Left, r.Top, r.Right, r.Bottom);
            g.Graphics.DrawLine(Pens.Magenta, r.Left, r.Bottom, r.Right, r.Top);
        }
    }

    public class GeoSymbol : PointShape
    {
        private readonly Pen _Pen;

        public GeoSymbol(Pen pen, GlobePoint position) : base(position, 10)
        {
            _Pen = pen;
        }

        public override void Draw(IGlobeContext g)
        {
            Rectangle r = Box(g);
            g.Graphics.DrawLine(_Pen, r.Left, r.Top + Size / 2, r.Right, r.Top + Size / 2);
            g.Graphics.DrawLine(_Pen, r.Left + Size / 2, r.Top, r.Left + Size / 2, r.Bottom);
        }
    }

    /// <summary>A circle about the canvas centre.</summary>
    public class CenterSymbol : IShape
    {
        protected Canvas _Canvas;

        public CenterSymbol(Canvas canvas)
        {
            _Canvas = canvas;
        }

        protected virtual int Radius()
        {
            return 10;
        }

        public void Draw(IGlobeContext g)
        {
            Point c = _Canvas.GetCanvasCenter();
            int r = Radius();
            g.Graphics.DrawEllipse(Pens.Orange, c.X - r, c.Y - r, 2 * r, 2 * r);
        }

        public bool Contains(IGlobeContext g, GlobePoint pos) { return false; }
        public void Move(GlobePoint pos) { }
    }

    /// <summary>Counts the repaints and shows the count in the top left corner.</summary>
    public class CounterSymbol : IShape
    {
        private int _Count;

        public void Draw(IGlobeContext g)
        {
            g.Graphics.DrawString((++_Count).ToString(), SystemFonts.DefaultFont, Brushes.Brown, 5, 5);
        }

        public bool Contains(IGlobeContext g, GlobePoint pos) { return false; }
        public void Move(GlobePoint pos) { }
    }

    /// <summary>A text at a fixed place, in two colours of the canvas's colour map.</summary>
    public class DebugTextSymbol : IShape
    {
        private readonly Canvas _Canvas;
        private readonly Point _At;
        private readonly int _Fore, _Back;

        public DebugTextSymbol(Canvas canvas, Point at, int foreColor, int backColor)
        {
            _Canvas = canvas;
            _At = at;
            _Fore = foreColor;
            _Back = backColor;
            Label = "";
        }

        public string Label { get; set; }

        public void Draw(IGlobeContext g)
        {
            SizeF size = g.Graphics.MeasureString(Label, SystemFonts.DefaultFont);
            g.Graphics.FillRectangle(_Canvas._BrushSet[_Back], new RectangleF(_At, size));
            g.Graphics.DrawString(Label, SystemFonts.DefaultFont, _Canvas._BrushSet[_Fore], _At);
        }

        public bool Contains(IGlobeContext g, GlobePoint pos) { return false; }
        public void Move(GlobePoint pos) { }
    }

    /// <summary>A route on the chart: the legs between its point shapes, which share its layer.</summary>
    public class RouteShape : IShape
    {
        private readonly Canvas _Canvas;
        private readonly List<RoutePointShape> _Points = new List<RoutePointShape>();
        private string _EditStart;

        public RouteShape(Canvas canvas, Guid id)
        {
            _Canvas = canvas;
            ID = id;
        }

        public Guid ID { get; private set; }
        public int Count { get { return _Points.Count; } }
        public RoutePointShape this[int index] { get { return _Points[index]; } }
        public bool Editing { get; private set; }
        public bool ShowCurrentWaypointOnly { get; set; }
        /// <summary>Holds the line from the last point to the cursor while editing.</summary>
        public bool SuppressRubberband { get; set; }

        /// <summary>Builds the shape of a stored route with points of the given size; null for an unknown route.</summary>
        public static RouteShape AddToLayer(Canvas canvas, Guid id, Layer layer, int pointSize)
        {
            Route route = SharedModuleManager.RouteHandler.Route(id);
            if (route == null)
                return null;
            RouteShape rs = new RouteShape(canvas, id);
            layer.Add(rs);
            for (int i = 0; i < route.Count; i++)
            {
                RoutePoint rp = route.Point(i);
                RoutePointShape rps = new RoutePointShape(rs, rp.Position, pointSize);
                rps.RoutePointID = rp.ID;
                rps.WaypointID = rp.WaypointID;
                rs.Append(rps);
                layer.Add(rps);
            }
            return rs;
        }

        public void RemoveFromLayer(Layer layer)
        {
            layer.Remove(this);
            foreach (RoutePointShape rps in _Points)
                layer.Remove(rps);
        }

        public Route Route()
        {
            return SharedModuleManager.RouteHandler.Route(ID);
        }

        public void Append(RoutePointShape rps)
        {
            _Points.Add(rps);
        }

        public void BeginEdit()
        {
            Editing = true;
            _EditStart = State();
        }

        public void EndEdit()
        {
            Editing = false;
        }

        /// <summary>Whether a point was added, removed, moved, linked or unlinked since BeginEdit.</summary>
        public bool HasChanged()
        {
            return State() != _EditStart;
        }

        private string State()
        {
            return String.Join(";", _Points.ConvertAll(p => String.Join(",", p.RoutePointID, p.Position.Lat, p.Position.Lon, p.WaypointID, p.LinkID)).ToArray());
        }

        public void Draw(IGlobeContext g)
        {
            Pen pen = Editing ? Pens.Orange : Pens.Red;
            for (int i = 1; i < _Points.Count; i++)
                g.Graphics.DrawLine(pen, g.ToDev(_Points[i - 1].Position), g.ToDev(_Points[i].Position));
            if (Editing && !SuppressRubberband && _Points.Count > 0)
                g.Graphics.DrawLine(Pens.Gray, g.ToDev(_Points[_Points.Count - 1].Position), g.ToDev(_Canvas.CursorPosition()));
        }

        public bool Contains(IGlobeContext g, GlobePoint pos) { return false; }
        public void Move(GlobePoint pos) { }
    }

    public class RoutePointShape : PointShape
    {
        public RoutePointShape(RouteShape routeShape, GlobePoint position) : this(routeShape, position, 20) { }

        internal RoutePointShape(RouteShape routeShape, GlobePoint position, int size) : base(position, size)
        {
            RouteShape = routeShape;
        }

        public RouteShape RouteShape { get; private set; }
        /// <summary>The model's route point; empty for a point added during an edit.</summary>
        public Guid RoutePointID { get; internal set; }
        public Guid WaypointID { get; set; }
        /// <summary>Points with the same link become one new waypoint when the edit is finished.</summary>
        public Guid LinkID { get; set; }

        public RoutePoint RoutePoint()
        {
            Route r = RouteShape.Route();
            return r == null ? null : r.Point(RoutePointID);
        }

        public override void Draw(IGlobeContext g)
        {
            if (RouteShape.ShowCurrentWaypointOnly && RoutePointID != SharedModuleManager.VoyageHandler.CurrentRoutePointID)
                return;
            g.Graphics.DrawEllipse(WaypointID == Guid.Empty ? Pens.Red : Pens.Blue, Box(g));
        }
    }

    public class UserObjectShape : PointShape
    {
        public UserObjectShape(Canvas canvas, Guid id) : base(Place(id), 12)
        {
            ID = id;
        }

        private static GlobePoint Place(Guid id)
        {
            UserObject uo = SharedModuleManager.UserObjectHandler.UserObject(id);
            return uo == null ? GlobePoint.Zero : uo.Position;
        }

        public Guid ID { get; private set; }

        public UserObject GetUserObject()
        {
            return SharedModuleManager.UserObjectHandler.UserObject(ID);
        }

        public override void Draw(IGlobeContext g)
        {
            Rectangle r = Box(g);
            Point c = new Point(r.Left + Size / 2, r.Top + Size / 2);
            g.Graphics.DrawPolygon(Pens.Blue, new[] { new Point(c.X, r.Top), new Point(r.Right, c.Y), new Point(c.X, r.Bottom), new Point(r.Left, c.Y) });
            UserObject uo = GetUserObject();
            if (uo != null)
                g.Graphics.DrawString(uo.Name, SystemFonts.DefaultFont, Brushes.Blue, r.Right, r.Top);
        }
    }

    public class TrackShape : IShape
    {
        public TrackShape(IMapCanvas canvas, Guid id)
        {
            ID = id;
        }

        public Guid ID { get; private set; }

        public void Draw(IGlobeContext g)
        {
            Track t = SharedModuleManager.TrackHandler.Track(ID);
            if (t == null || t.TotalCount < 2)
                return;
            g.Graphics.DrawLines(Pens.DarkGreen, t.Points.ConvertAll(p => g.ToDev(p)).ToArray());
        }

        public bool Contains(IGlobeContext g, GlobePoint pos) { return false; }
        public void Move(GlobePoint pos) { }
    }

    public class SearchByRouteID : Layer.ISearch
    {
        private readonly Guid _ID;
        public SearchByRouteID(Guid id) { _ID = id; }
        public bool Match(IShape shape) { RouteShape s = shape as RouteShape; return s != null && s.ID == _ID; }
    }

    public class SearchByUserObjectID : Layer.ISearch
    {
        private readonly Guid _ID;
        public SearchByUserObjectID(Guid id) { _ID = id; }
        public bool Match(IShape shape) { UserObjectShape s = shape as UserObjectShape; return s != null && s.ID == _ID; }
    }

    public class SearchByTrackID : Layer.ISearch
    {
        private readonly Guid _ID;
        public SearchByTrackID(Guid id) { _ID = id; }
        public bool Match(IShape shape) { TrackShape s = shape as TrackShape; return s != null && s.ID == _ID; }
    }

    /// <summary>Finds the route points that use a waypoint.</summary>
    public class SearchRoutePointWithUserObjectRef : Layer.ISearch
    {
        private readonly Guid _ID;
        public SearchRoutePointWithUserObjectRef(Guid waypointID) { _ID = waypointID; }
        public bool Match(IShape shape) { RoutePointShape s = shape as RoutePointShape; return s != null && s.WaypointID == _ID; }
    }

    public class RouteShapeSearch : Layer.TypeSearch
    {
        public RouteShapeSearch() : base(typeof(RouteShape)) { }
    }
}
