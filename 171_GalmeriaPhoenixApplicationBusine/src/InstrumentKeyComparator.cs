using System;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Checks if data of detected <see cref="InstrumentKey"/> overrides data of fitted <see cref="InstrumentKey"/>.
    /// </summary>
    public static class InstrumentKeyComparator
    {
        /// <summary>
        /// Checks if data of detected <see cref="InstrumentKey"/> overrides data of fitted <see cref="InstrumentKey"/>.
        /// </summary>
        /// <param name="detectedHi">instrument key from detect.</param>
        /// <param name="currentHi">Selected <see cref="InstrumentKey"/>.</param>
        /// <param name="selectionSupport">Support for the selection logic in the instrument selection manager.</param>
        /// <returns><see cref="bool"/> indicating if the currently selected instrument can be kept, or if a new instrument selection needs to be triggered.</returns>
        public static bool CanKeepCurrentSelection(InstrumentKey detectedHi, InstrumentKey currentHi, IInstrumentSelectionSupport selectionSupport)
        {
            // Two missing instruments count as a match, so an empty side that stays empty keeps
            // the selection.
            if (detectedHi == null && currentHi == null)
            {
                return true;
            }

            // If only one side of the pair is null, or either key has no instrument ID, a new
            // selection is forced.
            if (detectedHi?.InstrumentId == null || currentHi?.InstrumentId == null)
            {
                return false;
            }

            // The serial number is compared only when the current key has one, so a fitted key
            // without a serial accepts any detected serial.
            if (!string.IsNullOrEmpty(currentHi.SerialNumber) && detectedHi.SerialNumber != currentHi.SerialNumber)
            {
                return false;
            }

            if (detectedHi.InstrumentId.ProductModel() != currentHi.InstrumentId.ProductModel())
            {
                return false;
            }

            if (detectedHi.InstrumentId.Style() != currentHi.InstrumentId.Style())
            {
                return false;
            }

            if (detectedHi.InstrumentId.BatterySize() != currentHi.InstrumentId.BatterySize())
            {
                return false;
            }

            // Fitting level is compared only when the detected instrument has no removable
            // speaker; otherwise a fitting-level difference alone keeps the selection.
            if (!InstrumentFeatures.HasRemovableSpeaker(detectedHi) && detectedHi.InstrumentId.FittingLevel() != currentHi.InstrumentId.FittingLevel())
            {
                return false;
            }

            // Capabilities are compared as sets: the lengths must match and every detected
            // capability must be in the current list, so the order does not matter. With
            // duplicates, {A, A} against {A, B} still passes this check.
            if (detectedHi.InstrumentId.HardwareCapabilities(selectionSupport).Length != currentHi.InstrumentId.HardwareCapabilities(selectionSupport).Length ||
                detectedHi.InstrumentId.HardwareCapabilities(selectionSupport).Any(capability => !currentHi.InstrumentId.HardwareCapabilities(selectionSupport).Contains(capability)))
            {
                return false;
            }

            if (detectedHi.InstrumentId.ReleasePackageVersion() != currentHi.InstrumentId.ReleasePackageVersion())
            {
                return false;
            }

            if (detectedHi.SupportsWirelessUpgrade != currentHi.SupportsWirelessUpgrade)
            {
                return false;
            }

            if (detectedHi.IsDemoFlexInstrument != currentHi.IsDemoFlexInstrument)
            {
                return false;
            }

            // Smart speaker module data is compared last and decides on its own whether a new
            // selection is needed.
            if (Galmeria.Phoenix.BusinessLogic.SmartSpeakerModuleData.IsNewSelectionRequired(detectedHi.SmartSpeakerModuleData, currentHi.SmartSpeakerModuleData))
            {
                return false;
            }

            // Every compared property matched, so the fitted selection stays valid.
            return true;
        }

        /// <summary>
        /// Checks if data of detected <see cref="Sideable{InstrumentKey}"/> overrides data of fitted <see cref="Sideable{InstrumentKey}"/>.
        /// </summary>
        /// <param name="sideableDetectedInstruments">instruments from detect.</param>
        /// <param name="sideableCurrentInstruments">Fitted <see cref="Sideable{InstrumentKey}"/>.</param>
        /// <param name="selectionSupport">Support for the selection logic in the instrument selection manager.</param>
        /// <returns><see cref="bool"/> true if detected <see cref="Sideable{InstrumentKey}"/> does not override data of fitted, false otherwise.</returns>
        public static bool CanKeepCurrentSelection(Sideable<InstrumentKey> sideableDetectedInstruments, Sideable<InstrumentKey> sideableCurrentInstruments, IInstrumentSelectionSupport selectionSupport)
        {
            if (sideableDetectedInstruments == null)
            {
                throw new ArgumentNullException(nameof(sideableDetectedInstruments));
            }

            if (sideableCurrentInstruments == null)
            {
                throw new ArgumentNullException(nameof(sideableCurrentInstruments));
            }

            // Both sides must pass. A side that is null in both pairs counts as a match, as in the
            // single-key overload.
            return CanKeepCurrentSelection(sideableDetectedInstruments.Left, sideableCurrentInstruments.Left, selectionSupport) &&
                CanKeepCurrentSelection(sideableDetectedInstruments.Right, sideableCurrentInstruments.Right, selectionSupport);
        }
    }
}
