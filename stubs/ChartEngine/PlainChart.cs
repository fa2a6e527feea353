// Stand-in for the product's chart renderer, a ChartCanvas subclass. It draws no chart: it keeps
// the view (centre, azimuth, scale), pans by PanFactor of the view, draws the chart objects of
// ChartObjects.xml as dots and the vessel where SetVessel puts it, and answers object queries
// (nearest first) and photos from that file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Torrimex.Obdatra.Applications.AbstractChart;
using Torrimex.Obdatra.Common.UnitConversion;
using Torrimex.Obdatra.Configuration;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.UICanvas;

namespace Torrimex.Obdatra.ChartEngine
{
    public class PlainChart : ChartCanvas
    {
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        private readonly IChartSettings _Settings = new ChartSettings();
        private readonly XmlDocument _Objects = new XmlDocument();
        private GlobePoint? _Vessel;
        private Vector _Ground;

        public PlainChart(string viewName)
            : base(viewName)
        {
            _Objects.Load(Path.Combine(Folder, "ChartObjects.xml"));
        }

        protected override GlobePoint CenterChart
        {
            get { return ViewCenter; }
            set { SetView(MapScale, value, ViewAzimuth); }
        }

        public override Angle Azimuth
        {
            get { return ViewAzimuth; }
            set { SetView(MapScale, ViewCenter, value); }
        }

        public override IChartSettings Settings
        {
            get { return _Settings; }
        }

        /// <summary>Turns the chart to the azimuth and returns the turn applied.</summary>
        protected override Angle RotateChart(Angle azimuth)
        {
            Angle turn = azimuth - ViewAzimuth;
            SetView(MapScale, ViewCenter, azimuth);
            return turn;
        }

        protected override Size PanChart(CanvasArea direction)
        {
            int w = (int)(Width * PanFactor), h = (int)(Height * PanFactor);
            Size shift = direction == CanvasArea.Left ? new Size(-w, 0)
                : direction == CanvasArea.Right ? new Size(w, 0)
                : direction == CanvasArea.Top ? new Size(0, -h) : new Size(0, h);
            Center = GetContext().ToGlobe(GetCanvasCenter() + shift);
            return shift;
        }

        protected override void SetVessel(GlobePoint pos, Vector ground)
        {
            _Vessel = pos;
            _Ground = ground;
        }

        public override void SetCenterRadius(double pct)
        {
            CenterRadius = pct;
        }

        public override void SetLookAheadRadius(double pct)
        {
            LookAheadRadius = pct;
        }

        public override void SetAngleDelay(Angle angle)
        {
            AngleDelay = (int)angle.InDeg;
        }

        public override void SetDepthUnits(DepthUnits units)
        {
            _DepthUnitLabel = units.ToString();
        }

        private static GlobePoint Place(XmlElement geoObject)
        {
            return GlobePoint.Degrees(Double.Parse(geoObject.GetAttribute("Lat"), CultureInfo.InvariantCulture),
                Double.Parse(geoObject.GetAttribute("Lon"), CultureInfo.InvariantCulture));
        }

        /// <summary>The chart objects within _QueryAreaSizeInPixels of the position, under one root.</summary>
        public override XmlDocument FindObjectInfo(GlobePoint pos, bool quickInfo)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ObjectInfo");
            doc.AppendChild(root);
            IGlobeContext g = GetContext();
            Point p = g.ToDev(pos);
            // Nearest first, so QuickInfo reads the object closest to the position asked.
            foreach (XmlElement o in _Objects.SelectNodes("//GeoObject").Cast<XmlElement>()
                .OrderBy(e => { Point q = g.ToDev(Place(e)); return Math.Pow(q.X - p.X, 2) + Math.Pow(q.Y - p.Y, 2); }))
            {
                Point q = g.ToDev(Place(o));
                if (Math.Abs(q.X - p.X) <= _QueryAreaSizeInPixels && Math.Abs(q.Y - p.Y) <= _QueryAreaSizeInPixels)
                    root.AppendChild(doc.ImportNode(o, true));
            }
            return doc;
        }

        protected override string GetPhotoXPath()
        {
            return "//GeoObject/@Photo";
        }

        protected override Bitmap[] GetAerialPhoto(List<string> names)
        {
            return names.ConvertAll(n => new Bitmap(Path.Combine(Folder, n))).ToArray();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            IGlobeContext g = GetContext();
            foreach (XmlElement o in _Objects.SelectNodes("//GeoObject"))
            {
                Point q = g.ToDev(Place(o));
                e.Graphics.FillEllipse(Brushes.DarkGray, q.X - 3, q.Y - 3, 6, 6);
                e.Graphics.DrawString(o.GetAttribute("Acronym"), Font, Brushes.DarkGray, q.X + 4, q.Y);
            }
            base.OnPaint(e);
            if (_Vessel.HasValue)
            {
                // The vessel points along its course over ground, turned with the chart.
                Point v = g.ToDev(_Vessel.Value);
                double a = (_Ground.Course - Azimuth).InRad;
                Func<double, int, Point> at = (d, r) => new Point(v.X + (int)(r * Math.Sin(a + d)), v.Y - (int)(r * Math.Cos(a + d)));
                e.Graphics.FillPolygon(Brushes.Black, new[] { at(0, 14), at(2.5, 8), at(-2.5, 8) });
            }
        }
    }
}
