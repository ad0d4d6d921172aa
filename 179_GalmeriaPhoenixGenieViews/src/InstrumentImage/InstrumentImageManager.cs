/*
 * Finds a display image for an instrument on one side by asking each injected provider in turn and
 * returning the first non-null result. The provider-looping methods share that pattern, so
 * enumeration order sets precedence. The session and wireless-connection entry points first work
 * out which instrument key and acoustic options to look up, then pass them to GetInstrumentImage.
 * The acoustics and selection managers are held as Lazy values and resolved on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.InstrumentImage
{
    [Export(typeof(IInstrumentImageManager), IsSingleton = true)]
    public class InstrumentImageManager : IInstrumentImageManager
    {
        /// <summary>
        /// Enumerated in full on every lookup; the first provider to return non-null wins and the
        /// rest are not asked.
        /// </summary>
        private readonly IEnumerable<IInstrumentImageProvider> providers;
        private Lazy<IAcousticsManager> AcousticsManager { get; }
        private Lazy<IInstrumentSelectionManager> InstrumentSelectionManager { get; }

        [ImportingConstructor]
        public InstrumentImageManager(
            IEnumerable<IInstrumentImageProvider> providers,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager)
        {
            this.providers = providers;
            AcousticsManager = acousticsManager;
            InstrumentSelectionManager = instrumentSelectionManager;
        }

        /// <summary>
        /// A key in the side's selection snapshot takes priority and is looked up with its
        /// DetailData-tagged acoustics. If there is no key, a CROS transmitter instrument is built
        /// only when crosSupport is non-null and reports CROS selected. Otherwise the result is
        /// null.
        /// </summary>
        public object GetSessionInstrumentImage(string sessionId, StrictSide side, ICROSSupport crosSupport)
        {
            var snapshot = InstrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);
            var instrumentKey = snapshot.Value(side);

            if (instrumentKey != null)
            {
                var acoustics = AcousticsManager.Value.GetTaggedAcousticOptions(sessionId, side, AcousticOptionTag.DetailData);
                return this.GetInstrumentImage(instrumentKey, side, acoustics);
            }

            if (crosSupport != null && crosSupport.IsCrosSelected(side, sessionId))
            {
                instrumentKey = crosSupport.CreateCrosTransmitterInstrument(snapshot, side);
                // The lone null binds to the params array itself, so providers receive a null
                // acoustics array rather than an empty one.
                return this.GetInstrumentImage(instrumentKey, side, null);
            }   

            return null;
        }

        public object GetWirelessConnectionInstrumentImage(InstrumentKey instrumentKey, string selectedReceiver, bool isSupported, StrictSide side)
        {
            // Unsupported connections skip all acoustics handling and ask providers for the
            // unknown-instrument image with an empty options array.
            if (!isSupported)
                return this.GetUnknownInstrumentImage(instrumentKey, side, Array.Empty<AcousticOption>());

            var instrumentConfiguration = instrumentKey.InstrumentId;

            var selectedAcoustics = this.AcousticsManager.Value.GetSelectedAcoustics(instrumentConfiguration);
            // The configuration is rebuilt only when the requested receiver is not already a
            // selected PredefinedReceiver option and more than one option is selected. For
            // example, with a single selected option nothing is rebuilt even if the receiver
            // differs.
            if (!selectedAcoustics.Any(ao => ao.AcousticType == AcousticType.PredefinedReceiver && ao.Value == selectedReceiver) && selectedAcoustics.Length > 1)
            {
                // The first update pairs the requested receiver with fixed receiver, tip and wire
                // values, so the next step can read which parts that receiver allows.
                var tempAcoustics = new List<AcousticOption>()
                {
                    new AcousticOption { AcousticType = AcousticType.PredefinedReceiver, Value = selectedReceiver },
                    new AcousticOption { AcousticType = AcousticType.Receiver, Value = "HIPC.Earpiece.None" },
                    new AcousticOption { AcousticType = AcousticType.Tip, Value = "HIPC.Vent.None" },
                    new AcousticOption { AcousticType = AcousticType.Wire, Value = "HIPC.Hook.None" }
                };

                instrumentConfiguration = this.AcousticsManager.Value.GetUpdatedInstrumentKey(instrumentConfiguration, tempAcoustics.ToArray());
                // The list is reused to collect the parts for the second update.
                tempAcoustics.Clear();

                // These are read from the selection made before the first update, so they describe
                // the earlier parts, not the fixed values just applied.
                var existingReceiver = selectedAcoustics.FirstOrDefault(x => x.AcousticType == AcousticType.Receiver);
                var existingTip = selectedAcoustics.FirstOrDefault(x => x.AcousticType == AcousticType.Tip);
                var existingWire = selectedAcoustics.FirstOrDefault(x => x.AcousticType == AcousticType.Wire);

                // This is queried on the updated configuration and decides which earlier parts can
                // be kept.
                var selectable = this.AcousticsManager.Value.GetPossibleAcoustics(instrumentConfiguration);

                // Defaults are picked only if none of the earlier receiver, tip or wire is still
                // selectable; if any one survives, the earlier parts that are still selectable
                // are carried over.
                if ((existingReceiver == null || !selectable.Contains(existingReceiver)) &&
                    (existingTip == null || !selectable.Contains(existingTip)) &&
                    (existingWire == null || !selectable.Contains(existingWire)))
                {
                    // For each of receiver, tip and wire, the first selectable option of that type
                    // is taken; a type with no selectable option is left out.
                    var recv = selectable.FirstOrDefault(x => x.AcousticType == AcousticType.Receiver);
                    if (recv != null)
                    {
                        tempAcoustics.Add(recv);
                    }

                    var tip = selectable.FirstOrDefault(x => x.AcousticType == AcousticType.Tip);
                    if (tip != null)
                    {
                        tempAcoustics.Add(tip);
                    }

                    var wire = selectable.FirstOrDefault(x => x.AcousticType == AcousticType.Wire);
                    if (wire != null)
                    {
                        tempAcoustics.Add(wire);
                    }
                }
                else
                {
                    if (existingReceiver != null && selectable.Contains(existingReceiver))
                    {
                        tempAcoustics.Add(existingReceiver);
                    }

                    if (existingTip != null && selectable.Contains(existingTip))
                    {
                        tempAcoustics.Add(existingTip);
                    }

                    if (existingWire != null && selectable.Contains(existingWire))
                    {
                        tempAcoustics.Add(existingWire);
                    }
                }

                // With nothing collected, the first update stands and selectedAcoustics still
                // holds the earlier selection.
                if (tempAcoustics.Count > 0)
                {
                    instrumentConfiguration = this.AcousticsManager.Value.GetUpdatedInstrumentKey(instrumentConfiguration, tempAcoustics.ToArray());
                    // This re-reads the options so the image lookup uses the acoustics that belong
                    // to the final configuration.
                    selectedAcoustics = this.AcousticsManager.Value.GetSelectedAcoustics(instrumentConfiguration);
                }
            }

            // The result of Clone().Anonymize() receives the rebuilt configuration as its
            // InstrumentId, and instrumentKey itself is not assigned to.
            InstrumentKey wirelessConnectedInstrument = instrumentKey.Clone().Anonymize();
            wirelessConnectedInstrument.InstrumentId = instrumentConfiguration;

            return this.GetInstrumentImage(wirelessConnectedInstrument, side, selectedAcoustics);
        }

        /// <inheritdoc cref="IInstrumentImageProvider.TryGetInstrumentImageHotspots"/>
        public ImageHotspots GetInstrumentImageHotspots(InstrumentKey instrumentKey, StrictSide side, params AcousticOption[] acoustics)
        {
            // This returns null when no provider yields hotspots, or when the provider sequence is
            // empty.
            foreach (var provider in this.providers)
            {
                var result = provider.TryGetInstrumentImageHotspots(instrumentKey, side, acoustics);

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <inheritdoc cref="IInstrumentImageProvider.TryGetInstrumentImage"/>
        public object GetInstrumentImage(InstrumentKey instrumentKey, StrictSide side, params AcousticOption[] acoustics)
        {
            foreach (var provider in this.providers)
            {
                var result = provider.TryGetInstrumentImage(instrumentKey, side, acoustics);

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// This uses the same first-non-null rule as GetInstrumentImage, but calls each provider's
        /// unknown-instrument lookup.
        /// </summary>
        public object GetUnknownInstrumentImage(InstrumentKey instrumentKey, StrictSide side, params AcousticOption[] acoustics)
        {
            foreach (var provider in this.providers)
            {
                var result = provider.TryGetUnknownInstrumentImage(instrumentKey, side, acoustics);

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
