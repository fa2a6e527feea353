/*
 * Supplies the base centre symbol with its radius, read from the chart canvas's CenterRadiusPixels
 * each call.
 */
using Torrimex.Obdatra.SharedUI;

namespace Torrimex.Obdatra.Applications.AbstractChart
{
	public class CenterSymbolForChart : CenterSymbol
	{
        public CenterSymbolForChart(ChartCanvas canvas)
            : base(canvas)
		{
		}

        override protected int Radius()
        {
            return ((ChartCanvas)_Canvas).CenterRadiusPixels;
        }
    }
}
