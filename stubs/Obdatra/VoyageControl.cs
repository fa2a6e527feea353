// Stand-in for the product's Torrimex.Obdatra.VoyageControl: what a saved route hands on to be
// stored elsewhere.
using System;
using Torrimex.Obdatra.Geo;

namespace Torrimex.Obdatra.VoyageControl
{
    public class RouteSaveInfo
    {
        public RouteSaveInfo(Guid routeID, string name, GlobePoint[] points)
        {
            RouteID = routeID;
            Name = name;
            Points = points;
        }

        public Guid RouteID { get; private set; }
        public string Name { get; private set; }
        public GlobePoint[] Points { get; private set; }
    }
}
