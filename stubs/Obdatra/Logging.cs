// Stand-in for the product's Torrimex.Obdatra.Logging assembly: a trace filter that writes the
// messages at or above its level to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace Torrimex.Obdatra.Logging
{
    public class LogFilter
    {
        public LogFilter()
        {
            Level = TraceLevel.Warning;
        }

        public TraceLevel Level { get; set; }

        public void WriteLine(TraceLevel level, string format, params object[] args)
        {
            if (level <= Level)
                Trace.WriteLine(String.Format(format, args));
        }
    }
}
