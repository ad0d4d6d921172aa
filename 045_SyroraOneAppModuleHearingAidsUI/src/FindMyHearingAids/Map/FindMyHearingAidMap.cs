using System.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.MemoryCache;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Maps;
using Bindables.Maui;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids.Map;

/// <summary>
/// Map used for Find My Hearing Aids. It follows the Customization style https://learn.microsoft.com/en-us/dotnet/maui/user-interface/handlers/customize-a-map-handler
/// </summary>
public partial class FindMyHearingAidMap : Microsoft.Maui.Controls.Maps.Map
{
    /// <summary>
    /// Set after the first automatic centring so later position updates do not move the camera the
    /// user may have panned.
    /// </summary>
    private bool _wasMapCenteredOnHi;
    private readonly IAppLogger<FindMyHearingAidMap> _logger;

    /// <summary>
    /// Left hearing aid hi detail.
    /// </summary>
    [BindableProperty(typeof(HiDetails), OnPropertyChanged = nameof(LeftHiDetailsPropertyChanged))]
    public static readonly BindableProperty LeftHiDetailsProperty;

    /// <summary>
    /// Right hearing aid hi detail.
    /// </summary>
    [BindableProperty(typeof(HiDetails), OnPropertyChanged = nameof(RightHiDetailsPropertyChanged))]
    public static readonly BindableProperty RightHiDetailsProperty;

    private readonly MemoryCache<ImageSource> _localisationBadgeCache = new();

    /// <summary>
    /// Default FindMyHearingAidMap constructor
    /// </summary>
    public FindMyHearingAidMap()
    {
        // Requires Application.Current to exist when the map is constructed.
        _logger = Application.Current!.ResolveService<IAppLogger<FindMyHearingAidMap>>();
        // The theme handler is attached only while the map is loaded, so an unloaded map does not
        // keep receiving theme events.
        Loaded += (_, _) =>
        {
            if (Application.Current != null)
            {
                Application.Current.RequestedThemeChanged += OnRequestedAppThemeChanged;
            }
        };

        Unloaded += (_, _) =>
        {
            if (Application.Current != null)
            {
                Application.Current.RequestedThemeChanged -= OnRequestedAppThemeChanged;
            }
        };
    }

    /// <summary>
    /// Initial Region used internally by the Map to 
    /// </summary>
    public MapSpan InitialRegion { get; private set; }

    /// <summary>
    /// Set the initial region of the map
    /// </summary>
    /// <param name="initialRegion"></param>
    public void SetInitialRegion(MapSpan initialRegion)
    {
        MoveToRegion(initialRegion);
        // Stored so the handler's InitialRegion mapper can fit the camera to these bounds once the
        // native map exists.
        InitialRegion = initialRegion;
    }

    private static void LeftHiDetailsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is FindMyHearingAidMap findMyHearingAidMap)
        {
            if (newValue is HiDetails HiDetails)
            {
                findMyHearingAidMap._logger.Debug("Left HiDetails refreshed on map: state: {State} Location: {@Location}", new object[] { HiDetails.State, HiDetails.Location });
                // Centring happens before the pin update; it only takes effect for the first aid
                // reported, either side.
                findMyHearingAidMap.RefreshPositionHiDetailOnMap(HiDetails);
                findMyHearingAidMap.DisplayHaPin(HiDetails);
            }
        }
    }

    private static void RightHiDetailsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is FindMyHearingAidMap findMyHearingAidMap)
        {
            if (newValue is HiDetails HiDetails)
            {
                findMyHearingAidMap._logger.Debug("Right HiDetails refreshed on map: state: {State} Location: {@Location}", new object[] { HiDetails.State, HiDetails.Location });
                findMyHearingAidMap.RefreshPositionHiDetailOnMap(HiDetails);
                findMyHearingAidMap.DisplayHaPin(HiDetails);
            }
        }
    }

    public void CenterMap()
    {
        MapSpan? mapSpan = MapSpanCalculator.CalculateMapSpan(LeftHiDetails, RightHiDetails);

        if (mapSpan != null)
        {
            MoveToRegion(mapSpan);
        }
    }

    public void RefreshPositionHiDetailOnMap(HiDetails hiDetails)
    {
        if (_wasMapCenteredOnHi)
        {
            return;
        }

        _wasMapCenteredOnHi = true;
        // There seems to be no give a center with a radius function, so we are estimating this
        const double delta = 0.005;
        // 0.005 degrees is about 550 m of latitude.
        MapSpan mapSpan = new(new Location(hiDetails.Location.Latitude, hiDetails.Location.Longitude), delta, delta);
        MoveToRegion(mapSpan);
    }

    #region Dark mode support

    private void OnRequestedAppThemeChanged(object? sender, AppThemeChangedEventArgs e)
    {
#if ANDROID
        if (Handler is CustomMapHandler mapHandler)
        {
            mapHandler.RefreshMapTheme();
        }
#endif

        // Refresh pins to get the correct localization badge for the new theme
        if (LeftHiDetails != null)
        {
            // Rebuilding the pins fetches the badge for the new theme, because the asset name
            // depends on the theme.
            DisplayHaPin(LeftHiDetails);
        }
        if (RightHiDetails != null)
        {
            DisplayHaPin(RightHiDetails);
        }
    }

    #endregion

    /// <summary>
    /// Each update builds a new pin rather than changing the old one, so the Pins change makes the
    /// handler redraw the markers.
    /// </summary>
    private void DisplayHaPin(HiDetails hiDetails)
    {
        var newMapPin = new HaMapPin(
            hiDetails.Side,
            new Location(hiDetails.Location.Latitude, hiDetails.Location.Longitude + LongitudeSideOffset(hiDetails.Side)),
            string.Empty,
            hiDetails.State,
            hiDetails.TimeStamp,
            GetLocalisationBadge(hiDetails.Side, hiDetails.State)
        );
        AddAndReplaceToGenericPins(newMapPin);
    }

    private void AddAndReplaceToGenericPins(HaMapPin newMapPin)
    {
        // Keeps at most one pin per side.
        RemoveGenericPin(newMapPin.HiDetails.Side);
        Pins.Add(newMapPin);
    }

    private void RemoveGenericPin(Lib.InternalFramework.Side side)
    {
        // Assumes every pin in Pins is a HaMapPin; any other pin type would make the cast throw.
        var existingPin = Pins.FirstOrDefault(pin => ((HaMapPin)pin).HiDetails.Side == side);
        if (existingPin != null)
        {
            Pins.Remove(existingPin);
        }
    }

    private ImageSource GetLocalisationBadge(Lib.InternalFramework.Side side, HAOnMapConnectionState state)
    {
        var key = AssetNameSelector.GetLocalisationBadgeName(side, state);
        // Badges are cached by file name, so the theme and state together give four light and four
        // dark entries.
        if (_localisationBadgeCache.TryGetValue(key, out var localisationBadge) && localisationBadge != null)
        {
            return localisationBadge;
        }

        var newLocalisationBadge = ImageSource.FromFile(key);
        _localisationBadgeCache.AddOrUpdate(key, newLocalisationBadge);
        return newLocalisationBadge;
    }

    private static double LongitudeSideOffset(Lib.InternalFramework.Side side)
    {
        // 0.00001 degrees is roughly 1 m at the equator.
        var negativeOffset = -0.00001;
        var positiveOffset = 0.00001;

        var offset = side == Lib.InternalFramework.Side.Left ? negativeOffset : positiveOffset;
        return offset;
    }
}
