/*
 * Checks, after a detection status change in a hearing-instrument upgrade session, whether
 * detection is finished. If it is, it ends the HAL connection and reports both sides' detected
 * data to the UI. Before testing anything, DetectionStatusChanged strips characters that XML
 * cannot hold from each side's firmware news. If any of its tests fail, it returns without doing
 * anything.
 */
using System.Linq;
using System.Xml;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    internal static class DetectionController
    {
                /// <summary>
                /// Detection counts as finished only when HAL detection completed without failure
                /// and every instrument either was never HAL-detected or has completed its own
                /// detection. For example, a left instrument that is still detecting keeps the
                /// connection open, even when the right side has no HAL-detected instrument.
                /// </summary>
                public static void DetectionStatusChanged(HiUpgradeSession hiUpgradeSession, IHiFirmwareUpgradeCallbacks uiCallbacks, IHIConnectionManager hiConnectionManager)
        {
            var instruments = hiUpgradeSession.Instruments;

            RemoveInvalidXmlCharacters(instruments);

            bool hasHalDetectionCompleted = hiUpgradeSession.HasHalDetectionCompleted;
            bool hasHalDetectionFailed = hiUpgradeSession.HasHalDetectionFailed;

            if (instruments.AsEnumerable().All(i => i.HalDetectedInstrument == null || i.IsDetectionCompleted) &&
                hasHalDetectionCompleted && !hasHalDetectionFailed)
            {
                // Disconnect from hal, we have all detected instruments and
                // info has been passed to the user interface.
                hiConnectionManager.AbortAsync(hiUpgradeSession.MediumSessionId);

                var instrumentsData = new Sideable<HiDetectionData>();
                // A missing side passes null through the ?. operator, so the UI gets null for that
                // side.
                instrumentsData.Assign(StrictSide.Left, instruments.Left?.DetectedInstrument);
                instrumentsData.Assign(StrictSide.Right, instruments.Right?.DetectedInstrument);

                uiCallbacks.RaiseInstrumentDetectionStatusChanged(
                    hiUpgradeSession.HiUpgradeSessionId,
                    hiUpgradeSession.DetectId,
                    DetectionStatus.Completed,
                    instrumentsData);
            }
        }

        /// <summary>
        /// Rewrites FirmwareNews in place on each side's detected instrument, keeping only the
        /// characters that XmlConvert.IsXmlChar accepts. A null news value becomes an empty string,
        /// because the string constructor returns empty for a null array.
        /// </summary>
        private static void RemoveInvalidXmlCharacters(Sideable<InstrumentData> instruments)
        {
            foreach (var side in instruments.StrictSides())
            {
                var instrument = instruments.Value(side);

                if (instrument.DetectedInstrument != null)
                {
                    // firware-news might container invalid xml
                    instrument.DetectedInstrument.FirmwareNews =
                        new string(instrument.DetectedInstrument.FirmwareNews?.Where(XmlConvert.IsXmlChar).ToArray());
                }
            }
        }
    }
}
