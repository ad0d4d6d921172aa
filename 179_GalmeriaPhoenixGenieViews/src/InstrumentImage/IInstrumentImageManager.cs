using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.InstrumentImage;

/// <summary>
/// Interface for Instrument image manager
/// </summary>
public interface IInstrumentImageManager
{
    /// <summary>
    /// Gets a general instrument image
    /// </summary>
    /// <param name="instrumentKey">the instrument info</param>
    /// <param name="side">the instrument side</param>
    /// <param name="acoustics">the acoustic option</param>
    /// <returns>instrument image</returns>
    object GetInstrumentImage(InstrumentSelectionManager.InstrumentKey instrumentKey, StrictSide side, params AcousticsManager.AcousticOption[] acoustics);

    /// <summary>
    /// Gets the instrument image based on a session
    /// </summary>
    /// <param name="sessionId">The Session Id</param>
    /// <param name="side">The side</param>
    /// <param name="crosSupport">The CROS Support</param>
    /// <returns>The instrument image</returns>
    object GetSessionInstrumentImage(string sessionId, StrictSide side, ICROSSupport crosSupport);

    /// <summary>
    /// Gets a wireless connection instrument image
    /// </summary>
    /// <param name="instrumentKey">the instrument info</param>
    /// <param name="selectedReceiver">receiver selected by user in UI</param>
    /// <param name="isSupported">if instrument is supported</param>
    /// <param name="side">the instrument side</param>
    /// <returns>Wireless connection instrument image</returns>
    object GetWirelessConnectionInstrumentImage(InstrumentSelectionManager.InstrumentKey instrumentKey, string selectedReceiver, bool isSupported, StrictSide side);

    /// <summary>
    /// Gets the instrument image hotspots
    /// </summary>
    /// <param name="instrumentKey">the instrument key</param>
    /// <param name="side">the instrument side</param>
    /// <param name="acoustics">acoustic optins</param>
    /// <returns>instrument image hotspots</returns>
    ImageHotspots GetInstrumentImageHotspots(InstrumentSelectionManager.InstrumentKey instrumentKey, StrictSide side, params AcousticsManager.AcousticOption[] acoustics);

    /// <summary>
    /// Gets the image of a generic instrument (not its specialized image)
    /// </summary>
    /// <param name="instrumentKey">the instrument info</param>
    /// <param name="side">the instrument side</param>
    /// <param name="acoustics">the acoustic option</param>
    /// <returns>instrument image</returns>
    object GetUnknownInstrumentImage(InstrumentSelectionManager.InstrumentKey instrumentKey, StrictSide side, params AcousticsManager.AcousticOption[] acoustics);
}
