using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.AbstractChart;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.ChartEngine;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.Geo;
using Torrimex.Obdatra.SharedLocalModules;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AbstractChart.Tests
{
    /// <summary>Joins the chart as the host does: a PlainChart in a pane with a controller, its view handler, registered.</summary>
    sealed class Host : IDisposable
    {
        public static readonly GlobePoint Home = GlobePoint.Degrees(-36.84, 174.80);
        public readonly Form Form = new Form { ClientSize = new System.Drawing.Size(800, 600) };
        public readonly Recorder Controller = new Recorder();
        public readonly PlainChart Chart;
        public readonly ChartViewHandler View;

        public Host()
        {
            SharedModuleManager.Reset();
            PaneBaseControl pane = new PaneBaseControl { Dock = DockStyle.Fill, Controller = Controller };
            Chart = new PlainChart("Chart") { Dock = DockStyle.Fill };
            pane.Controls.Add(Chart);
            Form.Controls.Add(pane);
            View = new ChartViewHandler(Chart);
            EventMediatorFacade.Register(Chart);
            EventMediatorFacade.Register(View);
            Chart.SetView(1000, Home, Angle.Zero);
        }

        public void Dispose()
        {
            EventMediatorFacade.Unregister(View);
            EventMediatorFacade.Unregister(Chart);
            Chart.UpdateInterval = 0;
            Form.Dispose();
        }
    }

    /// <summary>A chart controller that records each call.</summary>
    class Recorder : IChartController
    {
        public readonly List<string> Calls = new List<string>();
        void Log(string call) { Calls.Add(call); }

        public void GoToCreateRouteContextPanel() { Log("GoToCreateRouteContextPanel"); }
        public void GoToEditRouteContextPanel(bool snap) { Log("GoToEditRouteContextPanel"); }
        public void GoToGoToPanel() { Log("GoToGoToPanel"); }
        public void GoToWRTPanel() { Log("GoToWRTPanel"); }
        public void MOBConfirmedConfirmation(GlobePoint pos) { Log("MOBConfirmedConfirmation"); }
        public void UpdateButtonStates() { Log("UpdateButtonStates"); }
        public void RadarOverlayCheck() { Log("RadarOverlayCheck"); }
        public void Return(int i) { Log("Return" + i); }
        public void SetRange(Distance range, bool cumulative) { Log("SetRange"); }
        public void SetBearingTo(Angle bearingTo) { Log("SetBearingTo"); }
        public void SetBearingFrom(Angle bearingFrom) { Log("SetBearingFrom"); }
        public void ReturnAllDialogs() { Log("ReturnAllDialogs"); }
        public void UpdateRouteDialog(Guid id) { Log("UpdateRouteDialog"); }
        public void RemoveRouteDialog(Guid id) { Log("RemoveRouteDialog"); }
        public void UpdateMultiRouteDialog(Guid[] ids) { Log("UpdateMultiRouteDialog"); }
        public void UpdateUserObjectDialog(Guid id) { Log("UpdateUserObjectDialog"); }
        public void RemoveUserObjectDialog(Guid id) { Log("RemoveUserObjectDialog"); }
        public void UpdateMultiUserObjectDialog(Guid[] ids) { Log("UpdateMultiUserObjectDialog"); }
        public void UpdateTrackDialog(Guid id) { Log("UpdateTrackDialog"); }
        public void UpdateMultiTrackDialog(Guid[] ids) { Log("UpdateMultiTrackDialog"); }
        public void Disable() { Log("Disable"); }
    }
}
