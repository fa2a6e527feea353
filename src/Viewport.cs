/*
 * Keeps a chart canvas following the vessel, rotating it for the chosen orientation and moving its
 * centre when the boat drifts out of place. Update does this under a lock, but skips while the
 * user browses or edits and waits ChartUpdateDelay milliseconds after the last view change.
 * NotifyBrowsing restarts a timer on each call, and when it fires ResumeShowBoat stops it and runs
 * Update, so following resumes once browsing input stops. ForceUpdate clears the last-update time,
 * which lifts both the delay and the rotation threshold. Dispose detaches and releases the timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.UICanvas;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.Common;
using Orientation = Torrimex.Obdatra.SharedLocalModules.Orientation;

namespace Torrimex.Obdatra.Applications.AbstractChart
{
    public class Viewport : IDisposable
	{
        readonly object _SyncRoot = new object();
        /// <summary>
        /// Milliseconds; Update multiplies by 10000 to compare with DateTime ticks.
        /// </summary>
        readonly int _ChartUpdateDelay = AppSettingsHelper.ChartUpdateDelay;

        bool _Disposed;
        ChartCanvas _Canvas;
        /// <summary>
        /// While this timer is enabled the user counts as browsing and Update does nothing.
        /// </summary>
        Timer _BrowseTimer;

        bool _Browsing;
        bool _Editing;

        /// <summary>
        /// Ticks of the last Update that changed the view; zero, as set by ForceUpdate, also forces
        /// rotation.
        /// </summary>
        long _LastUpdate;

        public Viewport(ChartCanvas canvas)
        {
            _Canvas = canvas;
            _BrowseTimer = new Timer();
            _BrowseTimer.Interval = AppSettingsHelper.BrowseTimerInterval;
            _BrowseTimer.Tick += new EventHandler(BrowseTimerTick);
        }

        void BrowseTimerTick(object sender, EventArgs e)
        {
            ResumeShowBoat();
        }

        public int DelayAfterBrowsing
        {
            get
            {
                int result;

                lock (_SyncRoot)
                {
                    result = _BrowseTimer.Interval;
                }

                return result;
            }

            set
            {
                lock (_SyncRoot)
                {
                    _BrowseTimer.Interval = value;
                }
            }
        }

        /// <summary>
        /// Each call pushes back the moment the view resumes following the boat by a full timer
        /// interval.
        /// </summary>
        public void NotifyBrowsing()
        {
            lock (_SyncRoot)
            {
                if (_BrowseTimer.Enabled)
                    _BrowseTimer.Stop();

                _BrowseTimer.Start();
            }
        }

        /// <summary>
        /// Either the running countdown or the Browsing flag blocks Update.
        /// </summary>
        public bool UserIsBrowsing()
        {
            return _BrowseTimer.Enabled || _Browsing;
        }

        public bool Editing
        {
            get
            {
                return _Editing;
            }

            set
            {
                _Editing = value;
            }
        }

        public bool Browsing
        {
            get
            {
                return _Browsing;
            }

            set
            {
                _Browsing = value;
            }
        }

        public void ForceUpdate()
        {
            _LastUpdate = 0;
            Update();
        }
        
        public void Update()
        {
            lock (_SyncRoot)
            {
                if (UserIsBrowsing() || _Editing)
                    return;

                long t = DateTime.Now.Ticks;

                // With a 500 ms delay, calls within 5,000,000 ticks of the last view change are
                // dropped.
                if (t - _LastUpdate < _ChartUpdateDelay * 10000L)
                    return;

                VoyageHandler voyageHandler = SharedModuleManager.VoyageHandler;
                bool reliableHeading = voyageHandler.HasReliableHeading();

                Orientation orientation = _Canvas.Orientation;

                // Auto without a route follows the heading, so it takes the same binnacle
                // placement as bow-up.
                bool isBowOrAuto = orientation == Orientation.BowUp || (orientation == Orientation.Auto && !voyageHandler.HasActiveRoute);

                IGlobeContext g = _Canvas.GetContext();

                GlobePoint position = voyageHandler.Position;

                Point pt = g.ToDev(position);

                Angle heading = voyageHandler.Heading;

                double lookAheadRadius = _Canvas.LookAheadRadius;

                double halfHeight = _Canvas.Height / 2.0;
                double halfWidth = _Canvas.Width / 2.0;

                bool viewChanged = false;

                if (reliableHeading)
                {
                    Angle newRotationAngle;

                    switch (orientation)
                    {
                        case Orientation.BowUp:
                            newRotationAngle = heading;
                            break;
                        case Orientation.NorthUp:
                            newRotationAngle = Angle.Zero;
                            break;
                        default:
                            // While a route is followed, Auto aligns to the leg course and any
                            // other orientation to north; with no route or navigating beyond it,
                            // the heading is used.
                            if (voyageHandler.HasActiveRoute && !voyageHandler.NavigatingBeyond)
                                newRotationAngle = orientation == Orientation.Auto ? voyageHandler.LegCourse() : Angle.Zero;

                            else
                                newRotationAngle = heading;

                            break;
                    }

                    Angle rotationDiff = Angle.Diff(_Canvas.Azimuth, newRotationAngle);

                    // Rotates only when the azimuth is off by more than AngleDelay degrees, such
                    // as 6 against a delay of 5, or after a forced update.
                    bool mustRotate = rotationDiff.InDeg > _Canvas.AngleDelay || _LastUpdate == 0;

                    // For binnacle offset in bow-up or Auto, rotation and recentring happen
                    // together through RotateAt, triggered also when the boat leaves its band.
                    if (_Canvas.ShowBoat && isBowOrAuto && _Canvas.VesselOffset == VesselOffsetEnum.Binnacle)
                    {
                        // A zero-size rectangle at the vertical position (look-ahead radius + 1) * half height,
                        // then inflated to full width and a quarter of the height; the boat must
                        // stay in this band below centre.
                        Rectangle r = new Rectangle(_Canvas.Width >> 1, (int)((lookAheadRadius + 1) * halfHeight), 0, 0);
                        r.Inflate(_Canvas.Width >> 1, _Canvas.Height >> 3);

                        bool shipPositionOutsideArea = _Canvas.ShowBoat && !r.Contains(pt);
                        if (mustRotate || shipPositionOutsideArea)
                        {
                            IGlobeCalc calc = GlobeCalc.Instance(Curve.GreatCircle);
                            // The centre is placed look-ahead radius half-heights ahead of the boat along
                            // the new rotation; with a 600 px tall canvas and a radius of 0.5 that is 150 px,
                            // turned into metres by dividing by Resolution.
                            Distance distance = Distance.Meters(halfHeight * lookAheadRadius / _Canvas.Resolution);
                            GlobePoint newCenterPos = calc.Travel(position, newRotationAngle, distance);
                            _Canvas.RotateAt(newRotationAngle, position, newCenterPos);

                            viewChanged = true;
                        }
                    }
                    else if (mustRotate)
                    {
                        _Canvas.Rotate(newRotationAngle);
                        viewChanged = true;
                    }
                }
                else if (orientation == Torrimex.Obdatra.SharedLocalModules.Orientation.Auto && voyageHandler.HasActiveRoute)
                {
                    // Without a reliable heading, Auto with a route still aligns to the leg
                    // course; this always counts as a view change.
                    _Canvas.Rotate(SharedModuleManager.VoyageHandler.LegCourse());
                    viewChanged = true;
                }
                else if (_Canvas.Azimuth.InDeg != 0.0)
                {
                    // Otherwise an unreliable heading returns the chart to north up.
                    _Canvas.Rotate(Angle.Zero);
                    viewChanged = true;
                }

                // Rotation changes the screen mapping, so the context and boat point are taken
                // again before the centring checks.
                if (viewChanged) { g = _Canvas.GetContext(); pt = g.ToDev(position); }
                if (_Canvas.ShowBoat)
                {
                    // Uses the same CenterRadiusPixels radius the centre symbol is drawn with.
                    bool insideCenterCircle = _Canvas.InCircle(position, _Canvas.CenterRadiusPixels, _Canvas.GetCanvasCenter());

                    // Centre offset, or any offset without a reliable heading, recentres on the
                    // boat only once it leaves that circle.
                    if (_Canvas.VesselOffset == VesselOffsetEnum.Center || !reliableHeading)
                    {
                        if (!insideCenterCircle)
                        {
                            _Canvas.Center = position;
                            viewChanged = true;
                        }
                    }
                    else
                    {
                        // When isBowOrAuto holds, no recentring happens here; placement then
                        // relies on the rotation step above.
                        if (!isBowOrAuto)
                        {
                            bool shipPositionOutsideArea = !_Canvas.ClientRectangle.Contains(pt);

                            double dx = halfWidth - pt.X;
                            double dy = pt.Y - halfHeight;
                            // Direction from the boat to the canvas centre, clockwise from screen
                            // up: centre straight above gives dx 0 and dy positive, so 0; centre
                            // to the right gives 90 degrees.
                            Angle targetOffset = Angle.Rad(Math.Atan2(dx, dy));

                            // Heading relative to chart up, which is where the centre should lie
                            // from the boat.
                            Angle currentOffset = heading - _Canvas.Azimuth;

                            Angle offsetDiff = Angle.Diff(targetOffset, currentOffset);

                            // Re-aims when the centre drifts more than AngleDelay from that
                            // direction, or the boat sits in the centre circle or off screen.
                            if (offsetDiff.InDeg > _Canvas.AngleDelay || insideCenterCircle || shipPositionOutsideArea)
                            {
                                double rad = currentOffset.InRad;
                                double x = halfWidth * lookAheadRadius;
                                double y = halfHeight * lookAheadRadius;
                                // The new centre lies ahead of the boat along its heading on
                                // screen, scaled by the look-ahead radius on each half-axis; sine gives X and
                                // negative cosine gives Y because screen Y points down.
                                int dpx = (int)(x * Math.Sin(rad));
                                int dpy = (int)(-y * Math.Cos(rad));
                                _Canvas.Center = g.ToGlobe(new Point(pt.X + dpx, pt.Y + dpy));
                                viewChanged = true;
                            }
                        }
                    }
                }

                // Only real changes restart the delay, so an update that changed nothing may run
                // again at once.
                if (viewChanged)
                    _LastUpdate = t;
            }
        }

        void ResumeShowBoat()
        {
            lock (_SyncRoot)
            {
                // Once disposed the timer is null, so a late tick must stop here.
                if (_Disposed)
                    return;

                _BrowseTimer.Stop();
                Update();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            lock (_SyncRoot)
            {
                if (!_Disposed)
                {
                    _Disposed = true;

                    // A fresh delegate for the same target and method compares equal, so this
                    // removes the handler added in the constructor.
                    _BrowseTimer.Tick -= new EventHandler(BrowseTimerTick);
                    _BrowseTimer.Stop();
                    _BrowseTimer.Dispose();
                    _BrowseTimer = null;
                }
            }
        }

        #endregion
    }
}
