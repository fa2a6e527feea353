// Stand-in for the product's Torrimex.Obdatra.Common: the description attribute of the setting
// enums, the action sampler and the host's application settings (AppSettingsHelper sits here
// because every file that names it imports this namespace).
using System;
using System.Configuration;
using System.Globalization;

namespace Torrimex.Obdatra.Common
{
    /// <summary>The text a settings panel shows for an enum member.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    /// <summary>Runs an action on request, at most once in each interval; requests in between are dropped.</summary>
    public class ActionSampler
    {
        private readonly Delegate _Action;
        private readonly TimeSpan _Interval;
        private DateTime _LastRun = DateTime.MinValue;

        public ActionSampler(Delegate action, TimeSpan interval)
        {
            _Action = action;
            _Interval = interval;
        }

        public void RequestExecute()
        {
            DateTime now = DateTime.Now;
            if (now - _LastRun < _Interval)
                return;
            _LastRun = now;
            _Action.DynamicInvoke();
        }
    }

    /// <summary>The host's appSettings, each with its default when the host does not set it.</summary>
    public static class AppSettingsHelper
    {
        static T Get<T>(string key, T defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>True when the "Features" setting lists the feature switch, such as "+CGZ".</summary>
        public static bool Feature(string feature)
        {
            return Array.IndexOf(Get("Features", "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), feature) >= 0;
        }

        public static double LargestChartScale { get { return Get("LargestChartScale", 100.0); } }
        public static bool GuardZoneAlignment { get { return Get("GuardZoneAlignment", true); } }
        public static int RadarRedrawPolicy { get { return Get("RadarRedrawPolicy", 0); } }
        public static double RadarOverlayZoomCalib { get { return Get("RadarOverlayZoomCalib", 1.0); } }
        public static int RadarAzimuthCalib { get { return Get("RadarAzimuthCalib", 0); } }
        public static double PanFactor { get { return Get("PanFactor", 0.25); } }
        public static int PanRepeatInterval { get { return Get("PanRepeatInterval", 500); } }
        public static int PanZoneSize { get { return Get("PanZoneSize", 20); } }
        public static int BumpZoneSize { get { return Get("BumpZoneSize", 40); } }
        public static double ZoomFactor { get { return Get("ZoomFactor", 2.0); } }
        public static int ChartQueryArea { get { return Get("ChartQueryArea", 10); } }
        public static int ChartRedrawParameter { get { return Get("ChartRedrawParameter", 1000); } }
        public static bool DebugRadar { get { return Get("DebugRadar", false); } }
        public static int ChartUpdateDelay { get { return Get("ChartUpdateDelay", 500); } }
        public static int BrowseTimerInterval { get { return Get("BrowseTimerInterval", 10000); } }
    }
}
