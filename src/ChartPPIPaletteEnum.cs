using System.Reflection;

using Torrimex.Obdatra.Common;
namespace Torrimex.Obdatra.Applications.AbstractChart
{
    /// <summary>
    /// The depth color maps supported in ECDIS
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public enum ChartPPIPaletteEnum
    {
        /// <summary>
        /// Read the colors from the file
        /// </summary>
        [Description(@"Read from file")]
        File,

        /// <summary>
        /// Smooth Gradient
        /// </summary>
        [Description("Smooth Gradient")]
        Smooth,

        /// <summary>
        /// Trails Gradient
        /// </summary>
        [Description("Trails Gradient")]
        Trails,

        /// <summary>
        /// Flat Gradient
        /// </summary>
        [Description("Flat Gradient")]
        Flat,

        /// <summary>
        /// Split
        /// </summary>
        [Description("Split")]
        Split,

        /// <summary>
        /// Top
        /// </summary>
        [Description("Top")]
        Top,

        /// <summary>
        /// Color 1 
        /// </summary>
        [Description("1 Color")]
        Color1,

        /// <summary>
        /// Color 2
        /// </summary>
        [Description("2 Color")]
        Color2,
    }
}
