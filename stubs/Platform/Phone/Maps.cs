// Stand-in for the Windows Phone 8 map control (Microsoft.Phone.Maps.Controls): it keeps its type,
// centre, zoom and overlays, which the phone stand-in prints; no map is drawn.
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Maps.Controls
{
    public enum MapCartographicMode { Road, Aerial, Hybrid, Terrain }

    public class Map : Control
    {
        public MapCartographicMode CartographicMode { get; set; }
        public GeoCoordinate Center { get; set; } = new GeoCoordinate(0, 0);
        public double ZoomLevel { get; set; } = 1;
        public Collection<MapLayer> Layers { get; } = new Collection<MapLayer>();
    }

    public class MapLayer : Collection<MapOverlay> { }

    public class MapOverlay
    {
        public object Content { get; set; }
        public Point PositionOrigin { get; set; }
        public GeoCoordinate GeoCoordinate { get; set; }
    }
}
