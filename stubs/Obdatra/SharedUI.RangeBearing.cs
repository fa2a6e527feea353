// Stand-in for the product's Torrimex.Obdatra.SharedUI.RangeBearing: the range and bearing
// measuring interaction, drawn as a line from its origin to its end.
using System.Drawing;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.UICanvas;

namespace Torrimex.Obdatra.SharedUI.RangeBearing
{
    public enum RangeBearingMode
    {
        Off,
        FromVessel,
        FromPoint
    }

    public class RangeBearingIH : InteractionHandler, IShape
    {
        public RangeBearingIH(GlobePoint from, GlobePoint to)
        {
            From = from;
            To = to;
        }

        public GlobePoint From { get; private set; }
        public GlobePoint To { get; private set; }
        /// <summary>The measurement adds up legs rather than measuring one.</summary>
        public bool Focused { get; set; }

        public void GetRangeBearing(out bool focused, out Distance distance, out Angle bearingFrom, out Angle bearingTo)
        {
            GlobeCalc calc = GlobeCalc.Instance(Curve.GreatCircle);
            focused = Focused;
            distance = calc.Range(From, To);
            bearingTo = calc.Bearing(From, To);
            bearingFrom = calc.Bearing(To, From);
        }

        public void Draw(IGlobeContext g)
        {
            g.Graphics.DrawLine(Pens.Black, g.ToDev(From), g.ToDev(To));
        }

        public bool Contains(IGlobeContext g, GlobePoint pos) { return false; }

        /// <summary>The end of the measurement follows the cursor.</summary>
        public void Move(GlobePoint pos)
        {
            To = pos;
        }
    }
}
