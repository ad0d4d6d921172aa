namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;

/// <summary>
/// Provides access to applied HAL session configuration.
/// </summary>
public interface IHalSessionConfiguration {

    /// <summary>
    /// Applied configuration as a string.
    /// e.g.:"11-03-2025: (including WRA) First release MP-IFU Configuration (+TI +URID.0000.3139=4)."
    /// </summary>
    string Configuration { get; }
}
