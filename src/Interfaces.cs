using System;
using Torrimex.Obdatra.Geo;

namespace Torrimex.Obdatra.Applications.AbstractChart
{
        /// <summary>
        /// Defines the interface for all ChartForm controllers.
        /// </summary>
        public interface IChartController
        {
            /// <summary>
            /// Starts the Add Route wizard
            /// </summary>
            void GoToCreateRouteContextPanel();

            /// <summary>
            /// Moves the chart to the Edit route form
            /// </summary>
            void GoToEditRouteContextPanel(bool snap);

            /// <summary>
            /// Moves the chart to the GoTo form
            /// </summary>
            void GoToGoToPanel();

            /// <summary>
            /// Starts the Measure context panel
            /// </summary>
            void GoToWRTPanel();

            /// <summary>
            /// Performs any post operation for the MOB.
            /// </summary>
            /// <param name="pos">MOB position</param>
            void MOBConfirmedConfirmation(GlobePoint pos);

            /// <summary>
            /// Refreshes the enabled and checked state of the controller's buttons. Call it after
            /// any change that alters which actions are available.
            /// </summary>
            void UpdateButtonStates();

            /// <summary>
            /// Re-evaluates the radar overlay for this chart. The contract takes no arguments, so
            /// the implementation works from its own current state.
            /// </summary>
            void RadarOverlayCheck();

            /// <summary>
            /// Returns the chart to the default view
            /// </summary>
            /// <param name="i">number of back steps</param>
            void Return(int i);

            /// <summary>
            /// Set the range for this chart.
            /// </summary>
            void SetRange(Distance range, bool cumulative);

            /// <summary>
            /// Set the Bearing To for this chart
            /// </summary>
            void SetBearingTo(Angle bearingTo);

            /// <summary>
            /// Set the bearing from for this chart
            /// </summary>
            void SetBearingFrom(Angle bearingFrom);


            /// <summary>
            /// Returns every open dialog, not just one. The step count used by Return(int) does not
            /// apply here.
            /// </summary>
            void ReturnAllDialogs();

            /// <summary>
            /// Updates the details of the route dialog
            /// </summary>
            void UpdateRouteDialog(Guid id);

            /// <summary>
            /// Counterpart of UpdateRouteDialog, keyed by the same route Guid. Use it when the
            /// route is gone, rather than calling Update with an id that no longer exists.
            /// </summary>
            void RemoveRouteDialog(Guid id);

            /// <summary>
            /// Updates the details of the multi-selected route dialog
            /// </summary>
            void UpdateMultiRouteDialog(Guid[] ids);

            /// <summary>
            /// Updates the details of the user object dialog
            /// </summary>
            void UpdateUserObjectDialog(Guid id);

            /// <summary>
            /// Counterpart of UpdateUserObjectDialog, keyed by the same Guid. There is no matching
            /// remove for tracks or for the multi-selection dialogs in this contract.
            /// </summary>
            void RemoveUserObjectDialog(Guid id);

            /// <summary>
            /// Updates the details of the multi-selected user object dialog
            /// </summary>
            void UpdateMultiUserObjectDialog(Guid[] ids);

            /// <summary>
            /// Updates the details of the track dialog
            /// </summary>
            void UpdateTrackDialog(Guid id);

            /// <summary>
            /// Updates the details of the multi-selected track dialog
            /// </summary>
            void UpdateMultiTrackDialog(Guid[] ids);
        
            /// <summary>
            /// Called when the chart is disabled and should be grayed out
            /// </summary>
            void Disable();
        }

    

    /// <summary>
    /// Define the methods needed by any Tidal Diagram that will be used with a Chart
    /// </summary>
    public interface ITideDiagram
    {
        /// <summary>
        /// Set the global ljsp database manager
        /// </summary>
        /// <param name="mgr"></param>
        void SetDatabaseManager(Object mgr);

        /// <summary>
        /// Specifies whether tide data should be output in UTC(true) or LocalTime(false)
        /// </summary>
        bool OutputUtc { get; set; }

        /// <summary>
        /// The name of the current station.
        /// </summary>
        string StationName { get; }

        /// <summary>
        /// The station id number.
        /// </summary>
        Guid StationID { get; set; }
        /// <summary>
        /// Called when stations has changed.
        /// </summary>
        /// <param name="reinit">
        /// Delete any internal references indicated by associated stations.
        /// </param>
        /// <param name="timeZone">Station's TimeZone</param>
        /// <returns>
        /// Time for current station.
        /// </returns>
        DateTime GetStationDateTime(bool reinit, out double timeZone);

        /// <summary>
        /// Sets the Date used to check for tides for the diagram
        /// </summary>
        /// <param name="dt">Date time</param>
        void SetDate(DateTime dt);

        /// <summary>
        /// Gets/Sets the time used for current in the diagram.
        /// </summary>
        DateTime CurrentUtc { get; set; }

        /// <summary>
        /// Redraw all charts
        /// </summary>
        void Redraw();

    }
}
