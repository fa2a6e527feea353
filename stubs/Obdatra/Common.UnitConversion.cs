// Stand-in for the product's Torrimex.Obdatra.Common.UnitConversion: depths and depth units.
namespace Torrimex.Obdatra.Common.UnitConversion
{
    public enum DepthUnits
    {
        Meters,
        Feet,
        Fathoms
    }

    public struct Depth
    {
        public readonly double InMeters;

        public Depth(double meters)
        {
            InMeters = meters;
        }
    }
}
