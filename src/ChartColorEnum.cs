using System.Reflection;

using Torrimex.Obdatra.Common;
namespace Torrimex.Obdatra.Applications.AbstractChart
{
	/// <summary>
    /// Lists the different color types that can be registered for the colour marker system.
	/// </summary>
    [Obfuscation(Feature = "renaming")]
    public enum ChartColorEnum
	{
		/// <summary>
		/// The PPI position marker fill color & alpha.
		/// </summary>
		[Description("PPI position marker fill color & alpha")]
		PositionMarkerFill,
		
		/// <summary>
		/// The PPI position marker cross color & alpha.
		/// </summary>
		[Description("PPI position marker cross color & alpha")]
		PositionMarkerCross,
		
		/// <summary>
		/// The PPI position marker circle color & alpha.
		/// </summary>
		[Description("PPI position marker circle color & alpha")]
		PositionMarkerCircle,
		
        /// <summary>
		/// The PPI pan zone fill color & alpha.
		/// </summary>
		[Description("PPI pan zone fill color & alpha")]
		PanZoneFill,
		
        /// <summary>
		/// The PPI frame border color & alpha.
		/// </summary>
		[Description("PPI frame border color & alpha")]
		FrameBorder,
		
        /// <summary>
		/// The PPI frame length label color & alpha.
		/// </summary>
		[Description("PPI frame length label color & alpha")]
		FrameLengthLabel,
		
        /// <summary>
		/// The PPI frame factor label color & alpha.
		/// </summary>
		[Description("PPI frame factor label color & alpha")]
		FrameFactorLabel,
		
        /// <summary>
		/// The PPI frame context color & alpha.
		/// </summary>
		[Description("PPI frame context clor & alpha")]
		FrameContext,
		
        /// <summary>
		/// The PPI frame cross hair color & alpha.
		/// </summary>
		[Description("PPI frame cross hair color & alpha")]
		FrameCrossHair,
		
        /// <summary>
		/// The positive (ocean) end of the PPI depth scale.
		/// </summary>
		[Description("PPI depth color map positive color")]
		FramePos,
		
		/// <summary>
		/// The negative (Land) number end of the PPI depth scale.
		/// </summary>
		[Description("PPI depth color map negative color")]
		FrameNeg,
		
        /// <summary>
        /// The colour used when drawing transparent items in a polygon.
        /// </summary>
        [Description("Color used as transparent in polygon")]
        Transparent,
		
        /// <summary>
		/// The PPI predictor line color & alpha.
		/// </summary>
		[Description("PPI predictor line color & alpha")]
		PredictorLine,
		
        /// <summary>
		/// The PPI predictor 5 min mark color & alpha.
		/// </summary>
		[Description("PPI 5 min mark on predictor line color & alpha")]
		Predictor5MinMark,
		
        /// <summary>
		/// The PPI vessel center circle color & alpha.
		/// </summary>
		[Description("PPI vessel center color & alpha")]
		CenterCircle,
        
		/// <summary>
		/// The color used for vessel track points.
		/// </summary>
		[Description("Track color")]
		Track,

		/// <summary>
		/// The color used for Track2Vessel points.
		/// </summary>
		[Description("Track2Vessel color")]
		Track2Vessel,

		/// <summary>
		/// The color used for guard zone perimeters.
		/// </summary>
		[Description("Guard zone plerimeters color")]
		GuardZonePerimeter,

        /// <summary>
        /// The background color used when No chart present warning displayed.
        /// </summary>
        [Description("Background colour used when No chart present warning displayed")]
        NoDataWarningBg,

        /// <summary>
        /// The color used for text when No chart present warning displayed.
        /// </summary>
        [Description("Colour used for text when No chart present warning displayed")]
        NoDataWarningText,

        /// <summary>
        /// The color used for the local user waypoints on the map when not set on the waypoint.
        /// </summary>
        [Description("Waypoint Line Color")]
        DefaultRoutePen,

        /// <summary>
        /// The forecolor to draw a chart symbol.
        /// </summary>
        [Description("Fore color to draw a chart symbol")]
        ChartSymbolForeground,

        /// <summary>
        /// The background color to draw a chart symbol.
        /// </summary>
        [Description("Background colour to draw a chart symbol")]
        ChartSymbolBackground,

        /// <summary>
        /// The Background color to draw a chart symbol.
        /// </summary>
        [Description("Background colour to draw a chart symbol")]
        ChartSymbolBackgroundSolid,

        /// <summary>
        /// White or black text and background.
        /// </summary>
        [Description("White or black text and background")]
        WhiteBlack,

        /// <summary>
        /// Red.
        /// </summary>
        [Description("Red")]
        RedColor,

        /// <summary>
        /// Green.
        /// </summary>
        [Description("Green")]
        GreenColor,

        /// <summary>
        /// Highlight of the vessel underway.
        /// </summary>
        [Description("Highlight of the vessel underway")]
        UnderwayColor,

        /// <summary>
        /// Grid lines.
        /// </summary>
        [Description("Grid lines")]
        GridLineColor,

        /// <summary>
        /// Minor tics.
        /// </summary>
        [Description("Minor tics")]
        MinorTicColor,

        /// <summary>
        /// Lines.
        /// </summary>
        [Description("Lines")]
        LineColor,
	}
}
