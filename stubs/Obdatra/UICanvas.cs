// Stand-in for the product's Torrimex.Obdatra.UICanvas assembly: the layered map control with its
// projection, shape search, pens, brushes and palette, and the view handler base class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.Logging;

namespace Torrimex.Obdatra.UICanvas
{
    public interface IShape
    {
        void Draw(IGlobeContext g);
        bool Contains(IGlobeContext g, GlobePoint pos);
        void Move(GlobePoint pos);
    }

    public interface IViewHandler
    {
    }

    /// <summary>The edge zones of the canvas that a pan moves towards.</summary>
    public enum CanvasArea
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>A named, ordered list of shapes.</summary>
    public class Layer
    {
        public interface ISearch
        {
            bool Match(IShape shape);
        }

        public class TypeSearch : ISearch
        {
            private readonly Type _Type;

            public TypeSearch(Type type)
            {
                _Type = type;
            }

            public bool Match(IShape shape)
            {
                return _Type.IsInstanceOfType(shape);
            }
        }

        private readonly ArrayList _Shapes = new ArrayList();

        public Layer(string name)
        {
            Name = name;
            Enabled = true;
            Findable = true;
        }

        public string Name { get; private set; }
        public bool Enabled { get; set; }
        public bool Findable { get; set; }

        public void Add(IShape shape) { _Shapes.Add(shape); }
        public void Remove(IShape shape) { _Shapes.Remove(shape); }
        public void Clear() { _Shapes.Clear(); }

        public ArrayList FindAll()
        {
            return new ArrayList(_Shapes);
        }

        public IShape FindFirst(ISearch search)
        {
            foreach (IShape s in _Shapes)
            {
                if (search.Match(s))
                    return s;
            }
            return null;
        }
    }

    /// <summary>The pens of a canvas, one per colour of its colour map.</summary>
    public class PenSet
    {
        private readonly Pen[] _Pens;

        public PenSet(int[] colorMap)
        {
            ColorMap = colorMap;
            _Pens = new Pen[colorMap.Length];
            for (int i = 0; i < _Pens.Length; i++)
                _Pens[i] = new Pen(Color.Black);
        }

        public int[] ColorMap { get; private set; }
        public Pen this[int i] { get { return _Pens[i]; } }
    }

    public class BrushSet
    {
        private readonly SolidBrush[] _Brushes;

        public BrushSet(int[] colorMap)
        {
            ColorMap = colorMap;
            _Brushes = new SolidBrush[colorMap.Length];
            for (int i = 0; i < _Brushes.Length; i++)
                _Brushes[i] = new SolidBrush(Color.Black);
        }

        public int[] ColorMap { get; private set; }
        public SolidBrush this[int i] { get { return _Brushes[i]; } }
    }

    /// <summary>The display's colour table: one hex RGB colour a line in Palette.txt.</summary>
    public class Palette
    {
        private readonly List<Color> _Colors = new List<Color>();

        public Palette(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length > 0)
                    _Colors.Add(Color.FromArgb(255, Color.FromArgb(Int32.Parse(line.Trim(), NumberStyles.HexNumber))));
            }
        }

        public Color GetColor(int index)
        {
            return _Colors[index];
        }
    }

    /// <summary>A page of the host's view stack.</summary>
    public class CanvasView
    {
        public string Name { get; set; }
    }

    /// <summary>The handler of the current mouse interaction on the canvas.</summary>
    public class InteractionHandler
    {
        public bool InitialSimDownValue { get; set; }
    }

    /// <summary>
    /// Projects positions north up about the view centre, turned by the azimuth, with a local
    /// equirectangular scale; ToGlobe is its exact inverse.
    /// </summary>
    class CanvasContext : IGlobeContext
    {
        private readonly GlobePoint _Center;
        private readonly double _Cos, _Sin, _CosLat, _Resolution, _HalfW, _HalfH;

        public CanvasContext(Canvas canvas, Graphics graphics)
        {
            Graphics = graphics;
            _Center = canvas.ViewCenter;
            _Cos = Math.Cos(canvas.ViewAzimuth.InRad);
            _Sin = Math.Sin(canvas.ViewAzimuth.InRad);
            _CosLat = Math.Cos(_Center.Lat);
            _Resolution = canvas.Resolution;
            _HalfW = canvas.Width / 2.0;
            _HalfH = canvas.Height / 2.0;
        }

        public Graphics Graphics { get; private set; }
        public Brush Brush { get; set; }

        public Point ToDev(GlobePoint pos)
        {
            double east = (pos.Lon + GlobePoint.ShiftLon - _Center.Lon) * _CosLat * GlobeCalc.EarthRadius;
            double north = (pos.Lat + GlobePoint.ShiftLat - _Center.Lat) * GlobeCalc.EarthRadius;
            double x = (east * _Cos - north * _Sin) * _Resolution;
            double y = (east * _Sin + north * _Cos) * _Resolution;
            return new Point((int)Math.Round(_HalfW + x), (int)Math.Round(_HalfH - y));
        }

        public GlobePoint ToGlobe(Point p)
        {
            double x = (p.X - _HalfW) / _Resolution;
            double y = (_HalfH - p.Y) / _Resolution;
            double east = x * _Cos + y * _Sin;
            double north = -x * _Sin + y * _Cos;
            return new GlobePoint(_Center.Lat + north / GlobeCalc.EarthRadius - GlobePoint.ShiftLat,
                _Center.Lon + east / (GlobeCalc.EarthRadius * _CosLat) - GlobePoint.ShiftLon);
        }

        public Brush GetSharedBrush(SpriteCode code)
        {
            return code == SpriteCode.BLACK ? Brushes.Black : Brushes.White;
        }
    }

    /// <summary>
    /// A map control of layers of shapes. It keeps the map scale (metres per inch), the view centre
    /// and azimuth set by SetView, paints its enabled layers in order and runs UpdateCanvas on a
    /// timer every UpdateInterval milliseconds.
    /// </summary>
    public abstract class Canvas : UserControl
    {
        public const double ScreenDpi = 96.0;
        private static Palette _Palette;

        private readonly List<Layer> _Layers = new List<Layer>();
        private readonly Timer _UpdateTimer = new Timer();
        private double _MapScale = 10000.0;
        private GlobePoint _Center;
        private Angle _Azimuth;

        protected internal PenSet _PenSet;
        protected internal BrushSet _BrushSet;

        protected Canvas()
        {
            ID = Guid.NewGuid();
            DoubleBuffered = true;
            _UpdateTimer.Tick += delegate { UpdateCanvas(); };
            InitToolSets();
        }

        public Guid ID { get; private set; }
        public ViewHandler ViewHandler { get; private set; }
        public IShape ControlShape { get; set; }
        public double PanFactor { get; set; }
        public int PanRepeatInterval { get; set; }
        public int PanZoneSize { get; set; }
        public double ZoomFactor { get; set; }

        public Palette Palette
        {
            get
            {
                if (_Palette == null)
                    _Palette = new Palette(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Palette.txt"));
                return _Palette;
            }
        }

        public int UpdateInterval
        {
            get { return _UpdateTimer.Enabled ? _UpdateTimer.Interval : 0; }
            set
            {
                _UpdateTimer.Enabled = value > 0;
                if (value > 0)
                    _UpdateTimer.Interval = value;
            }
        }

        public double MapScale { get { return _MapScale; } }

        /// <summary>Pixels per metre on the screen at the current map scale.</summary>
        public double Resolution { get { return ScreenDpi / _MapScale; } }

        protected internal GlobePoint ViewCenter { get { return _Center; } }
        protected internal Angle ViewAzimuth { get { return _Azimuth; } }

        public abstract GlobePoint Center { get; set; }
        public abstract Angle Azimuth { get; set; }
        public abstract Rectangle VisibleRectangle { get; }

        protected abstract void InitToolSets();
        protected abstract void UpdateCanvas();
        public abstract void HasResized();
        public abstract void Pan(CanvasArea direction);
        public abstract void BeginAutoPan();
        public abstract void EndPan();
        public abstract void Rotate(Angle azimuth);
        public abstract void Zoom(double factor, Point zoomCenter);
        public abstract void ZoomFrame(double factor, Point center);
        public abstract Point GetCanvasCenter();
        public abstract void CPACheck(bool enableCPA);

        public void SetView(double mapScale, GlobePoint center, Angle azimuth)
        {
            _MapScale = mapScale;
            _Center = center;
            _Azimuth = azimuth;
            Redraw();
        }

        public IGlobeContext GetContext()
        {
            return new CanvasContext(this, null);
        }

        /// <summary>Gives each pen and brush the palette colour its colour map names.</summary>
        protected void SetPalette()
        {
            for (int i = 0; i < _PenSet.ColorMap.Length; i++)
                _PenSet[i].Color = Palette.GetColor(_PenSet.ColorMap[i]);
            for (int i = 0; i < _BrushSet.ColorMap.Length; i++)
                _BrushSet[i].Color = Palette.GetColor(_BrushSet.ColorMap[i]);
        }

        public void SetViewHandler(ViewHandler viewHandler)
        {
            ViewHandler = viewHandler;
            viewHandler.Resized();
        }

        /// <summary>The pane that holds this canvas, null until it is placed in one.</summary>
        public PaneBaseControl PaneBaseForm
        {
            get
            {
                Control c = Parent;
                while (c != null && !(c is PaneBaseControl))
                    c = c.Parent;
                return (PaneBaseControl)c;
            }
        }

        public void Add(Layer layer) { _Layers.Add(layer); }

        public void Remove(string name)
        {
            _Layers.RemoveAll(l => l.Name == name);
        }

        public Layer GetLayer(string name)
        {
            return _Layers.Find(l => l.Name == name);
        }

        public Layer TopLayer
        {
            get { return _Layers[_Layers.Count - 1]; }
        }

        public IList Find(Layer.ISearch search)
        {
            ArrayList found = new ArrayList();
            foreach (Layer layer in _Layers)
            {
                if (!layer.Findable)
                    continue;
                foreach (IShape s in layer.FindAll())
                {
                    if (search.Match(s))
                        found.Add(s);
                }
            }
            return found;
        }

        public IList Find(GlobePoint pos)
        {
            IGlobeContext g = GetContext();
            ArrayList found = new ArrayList();
            foreach (Layer layer in _Layers)
            {
                if (!layer.Findable)
                    continue;
                foreach (IShape s in layer.FindAll())
                {
                    if (s.Contains(g, pos))
                        found.Add(s);
                }
            }
            return found;
        }

        public IShape FindFirst(Layer.ISearch search, out Layer layerFound)
        {
            foreach (Layer layer in _Layers)
            {
                IShape s = layer.Findable ? layer.FindFirst(search) : null;
                if (s != null)
                {
                    layerFound = layer;
                    return s;
                }
            }
            layerFound = null;
            return null;
        }

        /// <summary>Counts the shapes of each layer and names any shape held more than once.</summary>
        public string CheckConsistency()
        {
            List<string> lines = new List<string>();
            HashSet<IShape> seen = new HashSet<IShape>();
            foreach (Layer layer in _Layers)
            {
                ArrayList shapes = layer.FindAll();
                lines.Add(layer.Name + "=" + shapes.Count);
                foreach (IShape s in shapes)
                {
                    if (!seen.Add(s))
                        lines.Add("duplicate " + s.GetType().Name + " in " + layer.Name);
                }
            }
            return String.Join("\n", lines.ToArray());
        }

        public bool Contains(GlobePoint pos)
        {
            return ClientRectangle.Contains(GetContext().ToDev(pos));
        }

        public bool InCircle(GlobePoint pos, int radius, Point center)
        {
            Point p = GetContext().ToDev(pos);
            double dx = p.X - center.X, dy = p.Y - center.Y;
            return dx * dx + dy * dy <= (double)radius * radius;
        }

        /// <summary>The globe position under the mouse.</summary>
        public GlobePoint CursorPosition()
        {
            return GetContext().ToGlobe(PointToClient(MousePosition));
        }

        public void Redraw()
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            IGlobeContext g = new CanvasContext(this, e.Graphics);
            foreach (Layer layer in _Layers.ToArray())
            {
                if (!layer.Enabled)
                    continue;
                foreach (IShape s in layer.FindAll())
                    s.Draw(g);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (ViewHandler == null)
                return;
            ViewHandler.Resized();
            HasResized();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (ViewHandler != null)
                ViewHandler.UpdatePositionInfo();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (ViewHandler != null)
                ViewHandler.MouseExit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _UpdateTimer.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>The view dependent logic of a canvas: menus, mouse and position info.</summary>
    public class ViewHandler : IViewHandler
    {
        public static readonly LogFilter TraceLogFilter = new LogFilter();

        public ViewHandler(Canvas canvas)
        {
            Canvas = canvas;
            CurrentView = new CanvasView();
            CurrentInteractionHandler = new InteractionHandler();
        }

        public Canvas Canvas { get; private set; }
        public CanvasView CurrentView { get; set; }
        public InteractionHandler CurrentInteractionHandler { get; set; }

        /// <summary>Whether the mouse button counts as held down.</summary>
        public bool SimDown { get; set; }

        protected internal virtual void Resized() { }

        protected internal virtual void UpdatePositionInfo() { }

        public virtual void MouseExit()
        {
            SimDown = false;
        }

        public virtual void ReturnToMainMenu() { }

        public virtual void SetMenuMode(bool menuMode) { }

        /// <summary>The screen rectangle that the cursor is kept in outside menu mode.</summary>
        public Rectangle CursorClippingRectangle()
        {
            return Canvas.RectangleToScreen(Canvas.VisibleRectangle);
        }
    }
}
