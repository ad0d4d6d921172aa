namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>Represents the context in which side coupling can happen.</summary>
public enum SideCouplingContext
{
    /// <summary>The default global context.</summary>
    Global = 0,

    /// <summary>The tinnitus context.</summary>
    Tinnitus = 1,
}
