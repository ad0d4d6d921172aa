// Stand-in for Microsoft.Maui.Controls.Maps (not served): the map view keeps its pins, the region it was moved to and
// whether it shows the user; a MapSpan is a centre with latitude/longitude extents. No tiles are drawn (no map
// service here).
using System.Collections.ObjectModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;

namespace Microsoft.Maui.Maps
{
    /// <summary>A distance in meters.</summary>
    public readonly struct Distance
    {
        private const double MetersPerKilometer = 1000d;

        public Distance(double meters) => Meters = meters;

        public double Meters { get; }

        public double Kilometers => Meters / MetersPerKilometer;

        public static Distance FromMeters(double meters) => new(meters);

        public static Distance FromKilometers(double kilometers) => new(kilometers * MetersPerKilometer);
    }

    /// <summary>A map region: its centre and its extents in degrees.</summary>
    public sealed class MapSpan
    {
        private const double EarthRadiusKilometers = 6371d;

        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 8.993216059187306E-06), 90d);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 8.993216059187306E-06), 180d);
        }

        public Location Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        public Distance Radius => Distance.FromKilometers(LatitudeDegrees / 2d * Math.PI / 180d * EarthRadiusKilometers);

        /// <summary>The region around a centre reaching the radius in every direction.</summary>
        public static MapSpan FromCenterAndRadius(Location center, Distance radius)
        {
            var latitudeDegrees = 2d * radius.Kilometers / EarthRadiusKilometers * 180d / Math.PI;
            var longitudeDegrees = latitudeDegrees / Math.Max(Math.Cos(center.Latitude * Math.PI / 180d), 1e-6);
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }
    }

    /// <summary>A pin as the map handler sees it.</summary>
    public interface IMapPin
    {
        Location Location { get; }

        string Label { get; }

        string Address { get; }
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    /// <summary>A marker on the map.</summary>
    public class Pin : Element, IMapPin
    {
        public static readonly BindableProperty LocationProperty =
            BindableProperty.Create(nameof(Location), typeof(Location), typeof(Pin), default(Location));

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), string.Empty);

        public static readonly BindableProperty AddressProperty =
            BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), string.Empty);

        public Location Location
        {
            get => (Location)GetValue(LocationProperty);
            set => SetValue(LocationProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public PinType Type { get; set; }
    }

    /// <summary>The map view: its pins, the region last moved to, whether the user's position is shown.</summary>
    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public Map()
        {
            Pins.CollectionChanged += (_, args) =>
            {
                foreach (var pin in args.NewItems?.OfType<Pin>() ?? Enumerable.Empty<Pin>())
                    pin.Parent = this;
            };
        }

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public ObservableCollection<Pin> Pins { get; } = new();

        /// <summary>The region the map was last moved to.</summary>
        public MapSpan? VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
    }
}
