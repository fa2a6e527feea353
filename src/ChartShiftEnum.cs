using System.Reflection;

using Torrimex.Obdatra.Common;
namespace Torrimex.Obdatra.Applications.AbstractChart
{
    /// <summary>
    /// The different chart shift modes supported.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public enum ChartShiftEnum
    {
        /// <summary>
        /// Assume charts are corrected.
        /// </summary>
        [Description("Off")]
        Off,
		
        /// <summary>
        /// Supports manual editing of the chart shifts
        /// </summary>
        [Description("Manual")]
        Manual,
		
        /// <summary>
        /// Enables automatic chart shifting.
        /// </summary>
        [Description("Datum")]
        Datum
    }
}
