// Stand-in for the product's Torrimex.Obdatra.Configuration: the chart settings set and the
// vessel graphic and chart detail choices.
namespace Torrimex.Obdatra.Configuration
{
    public enum VesselGraphics
    {
        Icon,
        Brg
    }

    public enum ChartDetail
    {
        Normal,
        Small,
        Large,
        Dual
    }

    public interface IChartSettings
    {
        VesselGraphics VesselGraphics { get; set; }
        void CopyTo(IChartSettings other);
    }

    public class ChartSettings : IChartSettings
    {
        public VesselGraphics VesselGraphics { get; set; }

        public void CopyTo(IChartSettings other)
        {
            other.VesselGraphics = VesselGraphics;
        }
    }
}
