using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// DTO rapper of the same type as the ChipCom InstrumentDetails.
    /// </summary>
    public class InstrumentDetailsDTOv1
    {
        /// <summary>
        /// Indicating that it is bonded and should be used and treated as a GALMERIA instrument.
        /// </summary>
        public bool IsBonded { get; set; }

        /// <summary>
        /// Indicating that the instrument is muted
        /// </summary>
        public bool IsInstrumentMuted { get; set; }

        /// <summary>
        /// The corresponding Realtek Cm4TargetUid that is used towards the Realtek SDK.
        /// </summary>
        public int EsPlatformTargetUid { get; set; }

        /// <summary>
        /// Hiid data retrieved from Hiid harvester.
        /// This is used to indicate the hardware and firmware version 
        /// as well as artworks paths, limitations, and estimations.
        /// </summary>
        public HiidDataDTOv1? HiidData { get; set; }

        /// <summary>
        /// Actual detection result from chipcom.
        /// Collection of detectable parameters from a RealtekApp prior to start any DUT communication directly.
        /// key: The parameter name.
        /// value: The read value serialized as string.
        /// </summary>
        public Dictionary<string, object>? DetectInformation { get; set; }

        /// <summary>
        /// Custom indicator when an instrument has been setup by WFU.
        /// This will disable/prevent changes to DUT in some workflows instead of just prompt a warning.
        /// </summary>
        public bool IsWfuInstrument { get; set; }
        /// <summary>
        /// Indicating that the application that is executing towards the connected instrument has a reserved usage.
        /// This means the current instrument has a active conversation with a FW supported application towards the instrument,
        /// and should not be changed without a warning popup.
        /// </summary>
        public string? ExecutingApplicationId { get; set; }
    }
}
