namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>Represents the context in which side coupling can happen.</summary>
public enum SideCouplingContext
{
    /// <summary>The default global context.</summary>
    Global = 0,

    /// <summary>The tinnitus context.</summary>
    Tinnitus = 1,

    // 179's tinnitus sound controls (TinnitusSoundsViewModelBase's coupling toggle, the signal levels, the noise
    // types) name the tinnitus context so, as their neighbours TinnitusOnOff/TinnitusAmplitudeModulation name it Tinnitus
    Signal = Tinnitus,
    Volume = Tinnitus,
    Unit = Tinnitus,

    /// <summary>Never coupled (179 MuteMicrophone, TinnitusLevelSteering: a change on one side is not copied to the
    /// other); SideCouplingManager reports a context it was never given as uncoupled.</summary>
    Independent = 2,

    /// <summary>The frequency-compression grids' own coupling (179 FittingGridsViewModel), kept apart from the global one.</summary>
    FrequencyCompression = 3,

    /// <summary>The TV adapter's streaming coupling (179 TVAccessoriesViewModel), kept apart from the global one.</summary>
    Tv = 4,

    /// <summary>179 SoundPerceptionViewModel names the default global context so.</summary>
    General = Global,
}
