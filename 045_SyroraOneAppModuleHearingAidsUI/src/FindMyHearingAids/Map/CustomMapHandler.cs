using System.Collections.Generic;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics.Drawables;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Maps.Handlers;
using Microsoft.Maui.Platform;
using Java.Lang;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids.Map;

public class CustomMapHandler : MapHandler
{
    /// <summary>
    /// A V anchor of 1 puts the bottom edge of the icon on the location.
    /// </summary>
    private const int PinVAnchor = 1;

    /// <summary>
    /// Incremented on each pin redraw so image callbacks from an earlier redraw are ignored.
    /// </summary>
    private int _pinGeneration;

    /// <summary>
    /// Constructor for CustomMapHandler
    /// </summary>

    public CustomMapHandler() : base(CustomMapper, CommandMapper)
    {
    }

    /// <summary>
    /// List of markers on the map
    /// </summary>
    public List<(IMapPin pin, Marker marker)> Markers { get; } = [];

    /// <summary>
    /// Custom mapper for FindMyHearingAidsMap
    /// </summary>
    public static readonly IPropertyMapper<FindMyHearingAidMap, IMapHandler> CustomMapper =
        new PropertyMapper<FindMyHearingAidMap, IMapHandler>(MapHandler.Mapper)
        {
            [nameof(FindMyHearingAidMap.Pins)] = CustomMapPins,
            [nameof(FindMyHearingAidMap.InitialRegion)] = CustomMapInitialRegion
        };

    /// <summary>
    /// At the map init add a callback to handle map init and style it
    /// </summary>
    /// <param name="platformView"></param>
    protected override void ConnectHandler(MapView platformView)
    {
        base.ConnectHandler(platformView);

        // Pins can only be drawn once the native GoogleMap exists, so drawing is deferred to the
        // ready callback.
        MapCallbackHandler mapCallbackHandler = new(this);
        PlatformView.GetMapAsync(mapCallbackHandler);
    }

    /// <summary>
    /// Handles the map initialization. At the time of map init add pins and style the map
    /// </summary>
    private class MapCallbackHandler(CustomMapHandler mapHandler) : Java.Lang.Object, IOnMapReadyCallback
    {
        public void OnMapReady(GoogleMap? map)
        {
            SetMapStyle(map);
            // Pins set before the map was ready were skipped by AddPins, so they are re-applied
            // here.
            mapHandler.UpdateValue(nameof(IMap.Pins)); // Call for updates pins on the map
            if (map != null)
            {
                map.UiSettings.MyLocationButtonEnabled = false;
            }
        }
    }

    /// <summary>
    /// Add all pins based on what is in map.Pins
    /// </summary>
    /// <param name="mapPins">list of pins</param>
    private void AddPins(IEnumerable<IMapPin> mapPins)
    {
        int generation = ++_pinGeneration;
        // Map is null until OnMapReady; pins added before then are dropped and redrawn by the
        // ready callback.
        if (Map is null || MauiContext is null)
            return;

        foreach (IMapPin mapPin in mapPins)
        {
            if (mapPin.ToHandler(MauiContext) is not IMapPinHandler pinHandler)
                continue;

            if (mapPin is not HaMapPin HaMapPin)
                continue;

            var markerOption = pinHandler.PlatformView;
            // The marker is added only after the image loads. If the image is not a bitmap, the
            // marker is still added, just with the default icon.
            HaMapPin.LocalisationBadge.LoadImage(MauiContext, result =>
            {
                if (generation != _pinGeneration)
                    return;
                if (result?.Value is Drawable drawable && drawable is BitmapDrawable bitmapDrawable && bitmapDrawable.Bitmap != null)
                {
                    markerOption.SetIcon(BitmapDescriptorFactory.FromBitmap(bitmapDrawable.Bitmap));
                }
                AddMarker(Map, HaMapPin, markerOption);
            });
        }
    }

    /// <summary>
    /// Add a marker to the map. Pin anchor is set to the bottom corner based on the pin side
    /// </summary>
    /// <param name="map"></param>
    /// <param name="pin"></param>
    /// <param name="markerOption"></param>
    private void AddMarker(GoogleMap map, HaMapPin pin, MarkerOptions markerOption)
    {
        Marker? marker = map.AddMarker(markerOption);
        if (marker == null) return;

        // The marker is stored with its pin so the next pin update can remove it from the native
        // map.
        marker.SetAnchor(GetUAnchor(pin.HiDetails.Side), PinVAnchor);
        pin.MarkerId = marker.Id;
        Markers.Add((pin, marker));
    }

    /// <summary>
    /// Get the pin anchor horizontal offset based on the pin direction
    /// </summary>
    /// <param name="pinSide"></param>
    /// <returns></returns>
    private static int GetUAnchor(Side pinSide) => pinSide == Side.Left ? 1 : 0;

    /// <summary>
    /// Switch between custom maps styles defined using Google Cloud Platform Style Warrior
    /// </summary>
    /// <param name="map">Google map object that implements </param>
    private static void SetMapStyle(GoogleMap? map)
    {
        if (map == null) return;

        // Dark styling needs both the dark theme and the IsDarkModeSupported resource; a missing
        // resource counts as false.
        bool isDarkModeSupported = Application.Current?.GetResource<bool>("IsDarkModeSupported") ?? false;
        if (Application.Current?.RequestedTheme == AppTheme.Dark && isDarkModeSupported)
        {
            map.SetMapStyle(new MapStyleOptions(LoadMapStyle("Map/map_style_dark.json")));
        }
        else
        {
            // An empty style array clears any earlier dark style when switching back to light.
            map.SetMapStyle(new MapStyleOptions("[]")); // register default style
        }
    }

    /// <summary>
    /// Refresh map theme (dark/light) if dark mode is supported
    /// </summary>
    public void RefreshMapTheme()
    {
        if (Map == null) return;
        SetMapStyle(Map);
    }

    /// <summary>
    /// Map style property for map map map_style_<theme>.json
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    private static string LoadMapStyle(string fileName)
    {
        try
        {
            // The style is read from the Android assets; any missing file or read error returns an
            // empty string.
            Stream? stream = Platform.AppContext.Assets?.Open(fileName);
            if (stream == null) return string.Empty;
            using StreamReader reader = new(stream);
            return reader.ReadToEnd();
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Custom pins for HA map map mapper
    /// Map mapper property is not available on non-android platforms, handling of it happens here 
    /// </summary>
    /// <param name="handler"></param>
    /// <param name="map"></param>
    private static void CustomMapPins(IMapHandler handler, IMap map)
    {
        if (handler is CustomMapHandler customMapHandler)
        {
            // Every native marker is removed before the pins are redrawn, so a pin update never
            // leaves duplicates behind.
            customMapHandler.Markers.ForEach(marker =>
            {
                marker.marker.Remove();
            });
            customMapHandler.Markers.Clear();
            customMapHandler.AddPins(map.Pins);
        }
    }

    /// <summary>
    /// Custom initial region handler for supporting custom map
    /// Map mapper property is not available on non-android platforms, handling of it happens here 
    /// </summary>
    /// <param name="handler"></param>
    /// <param name="map"></param>
    private static void CustomMapInitialRegion(IMapHandler handler, FindMyHearingAidMap map)
    {
        if (handler == null) return;
        GoogleMap? platformMap = handler.Map;
        if (platformMap == null) return;
        MapSpan? mapSpan = map.InitialRegion;
        if (mapSpan == null) return;
        // Get the center of the map span and calculate the northeast and southwest corners
        Location location = mapSpan.Center;
        // A span of 0.01 degrees centred on latitude 50 gives bounds from 49.995 to 50.005.
        double deltaLat = mapSpan.LatitudeDegrees / 2;
        double deltaLon = mapSpan.LongitudeDegrees / 2;
        LatLng northEast = new(location.Latitude + deltaLat, location.Longitude + deltaLon);
        LatLng southWest = new(location.Latitude - deltaLat, location.Longitude - deltaLon);
        // Zero padding makes the bounds fill the view exactly.
        CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(southWest, northEast), 0);
        // Move the camera without unnecessary animation
        platformMap.MoveCamera(cameraUpdate);
    }
}
