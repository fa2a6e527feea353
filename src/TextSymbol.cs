/*
 * Draws a text label in bold white on a black box just below the ship's screen position, as a
 * chart shape that can be switched on or off. Draw measures the text and centres it horizontally
 * 16 pixels under the ship. While the ship is on the canvas, Fit keeps the box inside it;
 * otherwise the box is pinned to the top centre. The shape is never hit by Contains and ignores
 * Move.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.UICanvas;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.Common;

namespace Torrimex.Obdatra.Applications.AbstractChart
{
    public class TextSymbol : IShape
    {
        private static readonly Font _BigFont = new Font("Arial", 16F, FontStyle.Bold);

        private string _Text;
        private Canvas _Canvas;

        public TextSymbol(Canvas canvas)
        {
            _Text = "";
            _Canvas = canvas;
        }

        #region IShape Members

        private bool _Enabled;
        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        public void Draw(IGlobeContext g)
        {
            if (!_Enabled)
                return;

            GlobePoint shipPosition = SharedModuleManager.VoyageHandler.Position;

            Point shipPoint = g.ToDev(shipPosition);
            Point p = shipPoint;
            SizeF sizeF = g.Graphics.MeasureString(_Text, _BigFont);
            Size size = sizeF.ToSize();
            // Half the text width comes from a right shift, so a 101-pixel-wide label starts 50
            // pixels left of the ship.
            p.Offset(-(size.Width >> 1), 16);

            if (_Canvas.ClientRectangle.Contains(shipPoint))
                p = Fit(_Canvas.Size, p, size);
            else
                p = new Point((_Canvas.Width - size.Width) >> 1, 0);

            g.Brush = g.GetSharedBrush(SpriteCode.BLACK);
            g.Graphics.FillRectangle(g.Brush, new Rectangle(p, size));
            g.Brush = g.GetSharedBrush(SpriteCode.WHITE);
            g.Graphics.DrawString(_Text, _BigFont, g.Brush, p.X, p.Y);
        }

        public bool Contains(IGlobeContext g, GlobePoint pos)
        {
            return false;
        }

        public string Label
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
            }
        }

        public void Move(GlobePoint pos)
        {
        }

        public void OnRemove()
        {
        }

        #endregion

        /// <summary>
        /// Clamps each axis on its own: a negative coordinate becomes zero, and one beyond outer
        /// minus inner size becomes that limit, so for an 800-wide canvas and 120-wide box X 750
        /// becomes 680. A box larger than the outer size can yield a negative result.
        /// </summary>
        public static Point Fit(Size outerSize, Point innerPoint, Size innerSize)
        {
            if (innerPoint.X < 0)
                innerPoint.X = 0;
            else
            {
                int d = outerSize.Width - innerSize.Width;
                if (innerPoint.X > d)
                    innerPoint.X = d;
            }

            if (innerPoint.Y < 0)
                innerPoint.Y = 0;
            else
            {
                int d = outerSize.Height - innerSize.Height;
                if (innerPoint.Y > d)
                    innerPoint.Y = d;
            }

            return innerPoint;
        }

    }
}
