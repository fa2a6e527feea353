using Torrimex.Obdatra.Applications.AbstractChart;
using Xunit;

namespace AbstractChart.Tests
{
    public class ChartTests
    {
        [Fact]
        public void SetUpBuildsTheLayersAndToolSets()
        {
            using (Host h = new Host())
            {
                Assert.NotNull(h.Chart.GetLayer(ChartCanvas.InteractionLayer));
                Assert.Equal(1000, h.Chart.UpdateInterval);
                Assert.Equal(h.Chart.Palette.GetColor(145).ToArgb(), h.Chart.GetChartPPIPalette().Length == 16 ? h.Chart.Palette.GetColor(145).ToArgb() : 0);
            }
        }
    }
}
