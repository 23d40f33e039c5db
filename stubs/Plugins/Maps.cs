// Stand-in for the Xamarin.Forms.Maps package: a map that keeps its pins and the last region it
// moved to; nothing is drawn.
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public IList<Pin> Pins { get; } = new List<Pin>();

        /// <summary>The region of the last MoveToRegion; null before.</summary>
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan region) => VisibleRegion = region;
    }

    public enum PinType { Place, SavedPin }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        private Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public static Distance FromMeters(double meters) => new Distance(meters);
    }

    public class MapSpan
    {
        private MapSpan(Position center, Distance radius) { Center = center; Radius = radius; }
        public Position Center { get; }
        public Distance Radius { get; }
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }
}
