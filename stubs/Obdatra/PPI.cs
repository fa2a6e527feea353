// Stand-in for the product's Torrimex.Obdatra.PPI radar image renderer. It draws no radar image:
// it keeps the state the chart sets (placement, palette, alpha, eraser width, redraw on or off).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Torrimex.Obdatra.Geo;

namespace Torrimex.Obdatra.PPI
{
    public enum RedrawPolicy
    {
        Continuous,
        OnSweep
    }

    public class PPIController : IDisposable
    {
        /// <summary>The stand-in draws on no owner, so it keeps neither argument.</summary>
        public PPIController(Control owner, bool overlay)
        {
            Placement = new Matrix();
            Alpha = 255;
        }

        /// <summary>Where the radar image lies on the canvas.</summary>
        public Matrix Placement { get; private set; }
        public int[] Palette { get; private set; }
        public Size Size { get; private set; }
        public double Resolution { get; private set; }
        public double OverscanFactor { get; set; }
        public Bitmap Snapshot { get; set; }
        public RedrawPolicy RedrawPolicy { get; set; }
        public double Zoom { get; set; }
        public int ZeroAzimuth4096 { get; set; }
        public bool RedrawEnabled { get; set; }
        public Angle CanvasAzimuth { get; set; }
        public Angle Heading { get; set; }
        public int EraserWidth { get; set; }
        public byte Alpha { get; set; }

        public void SetPalette(int[] palette, bool updateImage)
        {
            Palette = palette;
        }

        public void SetSize(Size size, double resolution)
        {
            Size = size;
            Resolution = resolution;
        }

        /// <summary>A new size starts the image again, centred and unturned.</summary>
        public void Resize()
        {
            Placement.Reset();
        }

        public void Pan(int dx, int dy)
        {
            Placement.Translate(dx, dy, MatrixOrder.Append);
        }

        public void Rotate(Size size, double resolution, double degrees)
        {
            RotateAt(size, resolution, degrees, new Point(size.Width / 2, size.Height / 2));
        }

        /// <summary>The canvas turned by the degrees, so the image turns back by them about the point.</summary>
        public void RotateAt(Size size, double resolution, double degrees, Point center)
        {
            Placement.RotateAt((float)-degrees, center, MatrixOrder.Append);
        }

        /// <summary>As the chart zooms: the point comes to the centre of the canvas, scaled by the factor.</summary>
        public void Scale(Size size, double resolution, double factor, float x, float y)
        {
            Placement.Translate(-x, -y, MatrixOrder.Append);
            Placement.Scale((float)factor, (float)factor, MatrixOrder.Append);
            Placement.Translate(size.Width / 2f, size.Height / 2f, MatrixOrder.Append);
        }

        public void Dispose()
        {
            Placement.Dispose();
        }
    }
}
