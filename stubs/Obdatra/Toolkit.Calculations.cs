// Stand-in for the product's Torrimex.Toolkit.Calculations: pixel calculations.
using System;
using System.Drawing;

namespace Torrimex.Toolkit.Calculations
{
    public static class PixelCalc
    {
        /// <summary>The largest distance in pixels from the point to an edge of the area.</summary>
        public static double MaxPixels(Size size, Point p)
        {
            return Math.Max(Math.Max(p.X, size.Width - p.X), Math.Max(p.Y, size.Height - p.Y));
        }
    }
}
