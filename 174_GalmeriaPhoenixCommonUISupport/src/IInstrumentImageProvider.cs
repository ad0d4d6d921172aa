/*
 * Looks up instrument pictures, each keyed by instrument and ear side: the image, its hotspots, an
 * image for an unknown instrument and a wireframe. All but the wireframe also take acoustic
 * options.
 */
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>Provides access to instrument images related functions.</summary>
public interface IInstrumentImageProvider
{
    /// <summary>
    /// The image comes back typed as object, so callers must cast it. Because acoustics is a params
    /// array, it can be left out entirely, and the method then receives an empty array.
    /// </summary>
    object TryGetInstrumentImage(InstrumentKey instrumentKey, StrictSide side, params AcousticOption[] acoustics);

    ImageHotspots TryGetInstrumentImageHotspots(InstrumentKey instrumentKey, StrictSide side, params AcousticOption[] acoustics);

    object TryGetUnknownInstrumentImage(InstrumentKey instrumentKey, StrictSide side, params AcousticOption[] acoustics);

    object TryGetInstrumentImageWireframe(InstrumentKey instrumentKey, StrictSide side);
}
