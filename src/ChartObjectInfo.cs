using System;
using System.Drawing;

namespace Torrimex.Obdatra.Applications.AbstractChart
{
    /// <summary>
    /// What the chart tells about the objects at a position: the full and the short text, the
    /// photos and the ID of the object that has more to show.
    /// </summary>
    public class ChartObjectInfo
    {
        public string LongInfo;
        public string ShortInfo;
        public Bitmap[] Pictures;
        public Guid ID;
    }
}
