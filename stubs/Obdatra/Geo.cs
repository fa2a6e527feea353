// Stand-in for the product's Torrimex.Obdatra.Geo assembly (positions, angles, units and globe
// calculations on a sphere). Only the members this library and its example call.
using System;
using System.Drawing;

namespace Torrimex.Obdatra.Geo
{
    /// <summary>A position on the globe, latitude and longitude in radians.</summary>
    public struct GlobePoint
    {
        public static readonly GlobePoint Zero = new GlobePoint();
        public static readonly GlobePoint TorrimexNZ = Degrees(-36.8485, 174.7633);

        /// <summary>Chart shift in radians, added to every point as it is drawn.</summary>
        public static double ShiftLat;
        public static double ShiftLon;

        public readonly double Lat;
        public readonly double Lon;

        public GlobePoint(double lat, double lon)
        {
            Lat = lat;
            Lon = lon;
        }

        public static GlobePoint Degrees(double lat, double lon)
        {
            return new GlobePoint(lat * Math.PI / 180.0, lon * Math.PI / 180.0);
        }

        public bool IsZero
        {
            get { return Lat == 0.0 && Lon == 0.0; }
        }

        public bool ExactlyEquals(GlobePoint other)
        {
            return Lat == other.Lat && Lon == other.Lon;
        }

        public override string ToString()
        {
            return String.Format("{0:0.00000} {1:0.00000}", Lat * 180.0 / Math.PI, Lon * 180.0 / Math.PI);
        }
    }

    /// <summary>An angle kept in degrees in [0,360).</summary>
    public struct Angle
    {
        public static readonly Angle Zero = new Angle();

        private readonly double _Deg;

        private Angle(double deg)
        {
            deg %= 360.0;
            _Deg = deg < 0 ? deg + 360.0 : deg;
        }

        public static Angle Deg(double deg) { return new Angle(deg); }
        public static Angle Rad(double rad) { return new Angle(rad * 180.0 / Math.PI); }

        public double InDeg { get { return _Deg; } }
        public double InRad { get { return _Deg * Math.PI / 180.0; } }

        /// <summary>The absolute smallest difference between two angles, 0 to 180.</summary>
        public static Angle Diff(Angle a, Angle b)
        {
            double d = Math.Abs(a._Deg - b._Deg);
            return new Angle(d > 180.0 ? 360.0 - d : d);
        }

        public static Angle operator +(Angle a, Angle b) { return new Angle(a._Deg + b._Deg); }
        public static Angle operator -(Angle a, Angle b) { return new Angle(a._Deg - b._Deg); }

        public override string ToString() { return _Deg.ToString("0.0"); }
    }

    public struct Distance
    {
        public readonly double InMeters;
        private Distance(double m) { InMeters = m; }
        public static Distance Meters(double m) { return new Distance(m); }
        public override string ToString() { return InMeters.ToString("0") + " m"; }
    }

    public struct Speed
    {
        public readonly double InMetersPerSecond;
        private Speed(double v) { InMetersPerSecond = v; }
        public static Speed MetersPerSecond(double v) { return new Speed(v); }
        public override string ToString() { return InMetersPerSecond.ToString("0.0") + " m/s"; }
    }

    public struct Duration
    {
        public readonly double InSeconds;
        private Duration(double s) { InSeconds = s; }
        public static Duration Seconds(double s) { return new Duration(s); }
    }

    /// <summary>A course with a speed: the ground or the water vector of the vessel.</summary>
    public struct Vector
    {
        public readonly Speed Speed;
        public readonly Angle Course;

        public Vector(Speed speed, Angle course)
        {
            Speed = speed;
            Course = course;
        }
    }

    public interface IPosition
    {
        GlobePoint Position { get; }
    }

    public enum SpriteCode
    {
        BLACK,
        WHITE
    }

    /// <summary>Turns globe positions into device pixels and back, and draws on a Graphics.</summary>
    public interface IGlobeContext
    {
        Point ToDev(GlobePoint pos);
        GlobePoint ToGlobe(Point p);
        Graphics Graphics { get; }
        Brush Brush { get; set; }
        Brush GetSharedBrush(SpriteCode code);
    }

    public enum Curve
    {
        GreatCircle
    }

    public interface IGlobeCalc
    {
        GlobePoint Travel(GlobePoint from, Angle course, Distance distance);
    }

    /// <summary>Great-circle calculations on a sphere of the earth's mean radius.</summary>
    public class GlobeCalc : IGlobeCalc
    {
        public const double EarthRadius = 6371000.0;
        private static readonly GlobeCalc _GreatCircle = new GlobeCalc();

        public static GlobeCalc Instance(Curve curve)
        {
            return _GreatCircle;
        }

        public GlobePoint Travel(GlobePoint from, Angle course, Distance distance)
        {
            double d = distance.InMeters / EarthRadius;
            double c = course.InRad;
            double lat = Math.Asin(Math.Sin(from.Lat) * Math.Cos(d) + Math.Cos(from.Lat) * Math.Sin(d) * Math.Cos(c));
            double lon = from.Lon + Math.Atan2(Math.Sin(c) * Math.Sin(d) * Math.Cos(from.Lat),
                                               Math.Cos(d) - Math.Sin(from.Lat) * Math.Sin(lat));
            return new GlobePoint(lat, lon);
        }

        public Distance Range(GlobePoint a, GlobePoint b)
        {
            double h = Math.Pow(Math.Sin((b.Lat - a.Lat) / 2), 2)
                + Math.Cos(a.Lat) * Math.Cos(b.Lat) * Math.Pow(Math.Sin((b.Lon - a.Lon) / 2), 2);
            return Distance.Meters(2 * EarthRadius * Math.Asin(Math.Sqrt(h)));
        }

        public Angle Bearing(GlobePoint a, GlobePoint b)
        {
            double dLon = b.Lon - a.Lon;
            return Angle.Rad(Math.Atan2(Math.Sin(dLon) * Math.Cos(b.Lat),
                Math.Cos(a.Lat) * Math.Sin(b.Lat) - Math.Sin(a.Lat) * Math.Cos(b.Lat) * Math.Cos(dLon)));
        }
    }
}
