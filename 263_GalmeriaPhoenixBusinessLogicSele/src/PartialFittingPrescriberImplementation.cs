/*
 * Rebuilds a session's fitting after an instrument selection. Acoustics are prescribed for every
 * side, compared with the acoustics the new instrument already carries, and written into the
 * session's selection. Product registers are then prescribed from that updated selection, and
 * binaural pairing values from the previous system configuration are merged in when no side
 * changed instrument or fitting level. The new configuration replaces the old one, the fitting
 * control state is reset, program labels are written back and the prescribed sides are logged.
 * Steps run in a fixed order because each one reads what the one before wrote into sessionData.
 */
using System;
using System.Linq;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    /// <summary>
    /// Exported as a singleton, so every caller shares one instance; it keeps no per-call state in
    /// fields, and all working data travels through parameters and sessionData.
    /// </summary>
    [Export(typeof(IPartialFittingPrescriber), IsSingleton = true)]
    public class PartialFittingPrescriberImplementation : IPartialFittingPrescriber, ILoggable
    {
        /// <summary>
        /// Prescribes acoustics and product registers; both calls happen in PrescribeFitting.
        /// </summary>
        private readonly IPrescriptionEngine prescriptionEngine;

        private readonly IProgramEngine programEngine;

        /// <summary>
        /// Checks vent availability and builds new instrument keys from acoustic option values.
        /// </summary>
        private readonly IQueryHipcModel hipcModel;

        /// <summary>
        /// Appended to a well-known property name to form the value meaning "no option of this
        /// kind", e.g. the Vent name plus ".None".
        /// </summary>
        private const string NoneSuffix = ".None";

        /// <summary>
        /// Logging is optional and defaults to null, so Logging may be null.
        /// </summary>
        [ImportingConstructor]
        public PartialFittingPrescriberImplementation(IPrescriptionEngine prescriptionEngine, IProgramEngine programEngine,
            IQueryHipcModel hipcModel, [Instance(IsOptional = true)] ILogging<PartialFittingPrescriberImplementation> logging = default)
        {
            this.prescriptionEngine = prescriptionEngine;
            this.programEngine = programEngine;
            this.hipcModel = hipcModel;
            Logging = logging;
        }

        public ILogging? Logging { get; private set; }

        /// <summary>
        /// Both Sideable arguments are read per side of the session's selection, so they must hold
        /// a value for every side the session's InstrumentSelection has.
        /// </summary>
        public void PrescribeFitting(SessionData sessionData, Sideable<SelectedInstrument> newSelection,
            Sideable<bool> instrumentOrFittingLevelChanged)
        {
            // A null session is logged and ignored rather than thrown on.
            if (sessionData == null)
            {
                this.Log().Info("PrescribeFitting: Unable to prescribe, sessionData is null, call ignored.");
                return;
            }

            var selection = sessionData.InstrumentSelection;
            // The engine is handed Copy() results rather than the session's own per-side objects;
            // the session's selection is changed only by AssignPrescribedAcousticsToSession below.
            var selectionCopy = new Sideable<InstrumentSelectionData>();
            foreach (var side in selection.StrictSides())
            {
                selectionCopy.Assign(side, selection.Value(side).Copy());
            }

            var prescribedAcoustics = prescriptionEngine.PrescribeAcoustics(
                sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                selectionCopy,
                sessionData.HcpPreferences);

            // Marks a side when a prescribed acoustic option differs from the value already stored
            // on the newly selected instrument.
            var acousticsChanged = CompareAcoustics(newSelection, prescribedAcoustics);

            // Must run before PrescribeProdRegs, which reads sessionData.InstrumentSelection, the
            // same object updated here.
            AssignPrescribedAcousticsToSession(
                selection,
                newSelection,
                prescribedAcoustics,
                instrumentOrFittingLevelChanged,
                acousticsChanged);

            // Prescribed from the selection as updated above, so the registers match the acoustics
            // just written.
            var prescribedSystemProdRegs = prescriptionEngine.PrescribeProdRegs(
                sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                sessionData.InstrumentSelection,
                sessionData.HcpPreferences,
                AdaptationStep.Default);

            // Pairing values are carried over only when Any() on the change flags is false; after
            // an instrument or fitting-level change the old pairing data is not merged. This must
            // happen before HISystemConfiguration is overwritten, since that property is the merge
            // source.
            if (!instrumentOrFittingLevelChanged.Any())
                MergePairingInfo(sessionData.HISystemConfiguration, prescribedSystemProdRegs);
            else
                this.Log().Debug("Pairing info has not been merged due to selection change.");

            // Locators are generated on the new configuration before it is stored on the session.
            prescribedSystemProdRegs?.GenerateLocators();

            sessionData.HISystemConfiguration = prescribedSystemProdRegs;
            // The fitting state is reset because the new configuration has no programs yet; the
            // first program is active and no fitting ids are set.
            sessionData.FittingControlState = new FittingControlState
            {
                ActiveProgram = ProgramId.P1,
                FittingId = new Sideable<Guid>()
            };
            // Runs after the configuration is replaced and the control state reset, and reads
            // labels back through the program engine.
            CopyProgramLabels(sessionData);
            LogPrescribedSides(sessionData, prescribedSystemProdRegs);
        }

        /// <summary>
        /// Only sides flagged by either change flag are touched; other sides keep their current key
        /// and AcousticsVerified value.
        /// </summary>
        private void AssignPrescribedAcousticsToSession(
            Sideable<InstrumentSelectionData> selection,
            Sideable<SelectedInstrument> newSelection,
            Sideable<AcousticsConfiguration> prescribedAcoustics,
            Sideable<bool> instrumentOrFittingLevelChanged,
            Sideable<bool> acousticsChanged)
        {
            foreach (var side in selection.StrictSides())
            {
                if (instrumentOrFittingLevelChanged.Value(side) || acousticsChanged.Value(side))
                {
                    var serialNumber = newSelection.Value(side).SerialNumber;
                    var instrumentSelection = selection.Value(side);
                    instrumentSelection.InstrumentGeneration = newSelection.Value(side).InstrumentGeneration;
                    // A custom instrument with a serial number keeps its current acoustic options
                    // and only gains the missing ones; any other instrument has all options
                    // overwritten by the prescription.
                    if (instrumentSelection.InstrumentKey.IsCustom() && !string.IsNullOrEmpty(serialNumber))
                    {
                        // An unusable vent is replaced by the prescribed vent before appending, so
                        // the append step keeps it; the prescribed value may be null if the
                        // prescription has no vent.
                        if (VentIsInvalid(instrumentSelection.InstrumentKey))
                        {
                            var ventValue = Array
                                .Find(prescribedAcoustics.Value(side).AcousticOptions, o => o.AcousticType == AcousticType.Vent)?
                                .Value;

                            instrumentSelection.InstrumentKey.SetProperty(new StringProperty {Name = WellknownProperties.Vent, Value = ventValue});
                        }

                        AppendPrescribedAcousticConfiguration(instrumentSelection, prescribedAcoustics.Value(side));
                    }
                    else
                    {
                        // Options absent from the prescription become their ".None" value here.
                        ApplyPrescribedAcousticConfiguration(instrumentSelection, prescribedAcoustics.Value(side));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for a side only when both the instrument's value and the prescribed value
        /// are non-empty and differ, e.g. stored "A" versus prescribed "B"; an empty value on
        /// either side is not a change. Sides with no difference are never assigned.
        /// </summary>
        private Sideable<bool> CompareAcoustics(
            Sideable<SelectedInstrument> newSelection,
            Sideable<AcousticsConfiguration> prescribedAcoustics)
        {
            var result = new Sideable<bool>();
            foreach (var newSelectionValue in newSelection.StrictSides())
            {
                // Stops at the first differing type for a side, since one difference is enough to
                // flag it.
                foreach (AcousticType acousticType in Enum.GetValues(typeof(AcousticType)))
                {
                    // The receiver is the fitting level, not one of the HIPC acoustic properties.
                    if (acousticType == AcousticType.Receiver) continue;
                    // Builds the property name the instrument id uses for this acoustic type.
                    var hipcAcousticId = $"{WellknownProperties.Hipc}.{acousticType}";
                    // Every AcousticType other than Receiver must map to one of these five names;
                    // a new enum member without a matching property makes every call throw.
                    if (!new[] { WellknownProperties.Earpiece, WellknownProperties.Hook, WellknownProperties.Vent, WellknownProperties.Tubing, WellknownProperties.AttachmentMethod }
                        .Contains(hipcAcousticId))
                    {
                        throw new ArgumentException(
                            "HIPC configuration properties does not contain specific acoustic type.");
                    }
                    var prescribedAcoustic = Array
                        .Find(prescribedAcoustics.Value(newSelectionValue).AcousticOptions, o => o.AcousticType == acousticType)?
                        .Value;

                    // SingleOrDefault throws if the id has two properties with this name, and the
                    // cast throws if the property is not a StringProperty.
                    var instrumentSelectionsAcousticValue = ((StringProperty)newSelection.Value(newSelectionValue).InstrumentId.Properties
                            .SingleOrDefault(p => p.Name == hipcAcousticId))?
                        .Value;

                    if (!string.IsNullOrEmpty(instrumentSelectionsAcousticValue)
                        && !string.IsNullOrEmpty(prescribedAcoustic)
                        && prescribedAcoustic != instrumentSelectionsAcousticValue)
                    {
                        result.Assign(newSelectionValue, true);
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns early when there is no selection or it has no sides, so the program engine is
        /// not queried for an empty session.
        /// </summary>
        private void CopyProgramLabels(SessionData sessionData)
        {
            if (sessionData?.InstrumentSelection == null ||
                !sessionData.InstrumentSelection.StrictSides().Any()) return;

            //As programs are not existing at this moment the only way to get labels is to query already existing session
            var slotDescriptions = programEngine.GetSlotDescriptions(sessionData, false).
                Where(sd => !string.IsNullOrEmpty(sd.Label)).ToArray();
            // Only slot descriptions with a non-empty label are written back; nothing is written
            // if none have one.
            if (slotDescriptions.Any())
            {
                programEngine.SetSlotDescriptions(sessionData, slotDescriptions);
            }
        }

        /// <summary>
        /// Logs which side the prescribed registers cover; "None" when the configuration or its
        /// per-side registers are null.
        /// </summary>
        private void LogPrescribedSides(SessionData sessionData, SystemProdRegs systemProdRegs)
        {
            var dominantStrictSide = "None";
            if (systemProdRegs?.HIProdRegs != null)
            {
                // Later checks overwrite earlier ones, so whenever HasSide(Left) is true the log
                // says Left even if Both or Right matched before.
                if (systemProdRegs.HIProdRegs.HasBoth())
                    dominantStrictSide = "Both";
                if (systemProdRegs.HIProdRegs.HasSide(StrictSide.Right))
                    dominantStrictSide = StrictSide.Right.ToString();
                if (systemProdRegs.HIProdRegs.HasSide(StrictSide.Left))
                    dominantStrictSide = StrictSide.Left.ToString();
            }

            this.Log().Info("PrescribeFitting: Fitting data prescribed side:{0}, sessionId:<{1}>",
                dominantStrictSide, sessionData.SessionId);
        }

        /// <summary>
        /// True when the key has no vent, holds the vent ".None" value, or names a vent the model
        /// does not offer for this device configuration.
        /// </summary>
        private bool VentIsInvalid(HipcConfiguration instrumentKey)
        {
            var ventValue = instrumentKey.Vent();
            if (ventValue == null || ventValue == WellknownProperties.Vent + NoneSuffix)
                return true;
            return !hipcModel.GetAvailableVents(instrumentKey.ToHearingDeviceConfiguration()).Contains(ventValue);
        }

        /// <summary>
        /// Does nothing when the configuration or its option array is null, leaving the key and
        /// AcousticsVerified unchanged.
        /// </summary>
        private void ApplyPrescribedAcousticConfiguration(InstrumentSelectionData selection, AcousticsConfiguration configuration)
        {
            if (configuration?.AcousticOptions == null) return;

            // Each option comes from the prescription, or its ".None" value if absent, e.g. no
            // Hook option gives the Hook name plus ".None".
            var earpiece = Array.Find(configuration.AcousticOptions, o => o.AcousticType == AcousticType.Earpiece)?.Value
                ?? WellknownProperties.Earpiece + NoneSuffix;
            var hook = Array.Find(configuration.AcousticOptions, o => o.AcousticType == AcousticType.Hook)?.Value
                        ?? WellknownProperties.Hook + NoneSuffix;
            var vent = Array.Find(configuration.AcousticOptions, o => o.AcousticType == AcousticType.Vent)?.Value
                        ?? WellknownProperties.Vent + NoneSuffix;
            var tubing = Array.Find(configuration.AcousticOptions, o => o.AcousticType == AcousticType.Tubing)?.Value
                        ?? WellknownProperties.Tubing + NoneSuffix;
            var attachmentMethod = Array.Find(configuration.AcousticOptions, o => o.AcousticType == AcousticType.AttachmentMethod)?.Value
                                   ?? WellknownProperties.AttachmentMethod + NoneSuffix;
            // The model returns a new configuration that replaces the key as a whole rather than
            // editing it in place.
            selection.InstrumentKey = hipcModel.ApplyAcousticsToInstrument(
                selection.InstrumentKey.ToHearingDeviceConfiguration(),
                earpiece, hook, vent, tubing, attachmentMethod).ToHipcConfiguration();
            selection.AcousticsVerified = configuration.AcousticsVerified;
        }

        /// <summary>
        /// Like ApplyPrescribedAcousticConfiguration, but options the key already has win over the
        /// prescription.
        /// </summary>
        private void AppendPrescribedAcousticConfiguration(InstrumentSelectionData selection, AcousticsConfiguration configuration)
        {
            if (configuration?.AcousticOptions == null) return;

            var earpiece = RetrieveAcousticOption(selection.InstrumentKey.Earpiece(), configuration, AcousticType.Earpiece);
            var hook = RetrieveAcousticOption(selection.InstrumentKey.Hook(), configuration, AcousticType.Hook);
            var vent = RetrieveAcousticOption(selection.InstrumentKey.Vent(), configuration, AcousticType.Vent);
            var tubing = RetrieveAcousticOption(selection.InstrumentKey.Tubing(), configuration, AcousticType.Tubing);
            // The attachment method is never read from the current key; it always comes from the
            // prescription or its ".None" value.
            var attachmentMethod = Array.Find(configuration.AcousticOptions, o => o.AcousticType == AcousticType.AttachmentMethod)?.Value
                                   ?? WellknownProperties.AttachmentMethod + NoneSuffix;

            selection.InstrumentKey = hipcModel.ApplyAcousticsToInstrument(
                selection.InstrumentKey.ToHearingDeviceConfiguration(),
                earpiece, hook, vent, tubing, attachmentMethod).ToHipcConfiguration();
            selection.AcousticsVerified = configuration.AcousticsVerified;
        }

        /// <summary>
        /// A non-null current option is returned unchanged; otherwise the prescribed option of the
        /// given type is used.
        /// </summary>
        private static string RetrieveAcousticOption(string? currentAcousticOption, AcousticsConfiguration configuration, AcousticType type)
        {
            return currentAcousticOption ?? Array.Find(configuration.AcousticOptions, o => o.AcousticType == type)?.Value
                        ?? WellknownProperties.Vent + NoneSuffix;
        }

        /// <summary>
        /// Copies only the values inside the "BinauralPairing" general unit, and only for sides
        /// present in both configurations; a null on either side skips the merge.
        /// </summary>
        private void MergePairingInfo(SystemProdRegs? sourceProdRegs, SystemProdRegs? destinationProdRegs)
        {
            if (sourceProdRegs?.HIProdRegs == null || destinationProdRegs?.HIProdRegs == null) return;

            foreach (var side in sourceProdRegs.HIProdRegs.StrictSides())
            {
                if (destinationProdRegs.HIProdRegs.HasSide(side))
                {
                    var generalProdRegsSource = sourceProdRegs.HIProdRegs.Value(side).GeneralUnits.FirstOrDefault(e => e.Name == "BinauralPairing");
                    var generalProdRegsDestination = destinationProdRegs.HIProdRegs.Value(side).GeneralUnits.FirstOrDefault(e => e.Name == "BinauralPairing");
                    // A side missing the unit on either side is logged as an error and left with
                    // its prescribed values.
                    if ((generalProdRegsSource is null) || (generalProdRegsDestination is null))
                    {
                        this.Log().Error($"{nameof(MergePairingInfo)}: can not copy pairing info on the {side}");
                    }
                    else
                    {
                        // Each of the four value arrays is merged separately by entry name.
                        MergeProdRegs(generalProdRegsSource.DoubleValue, generalProdRegsDestination.DoubleValue);
                        MergeProdRegs(generalProdRegsSource.MatrixDouble, generalProdRegsDestination.MatrixDouble);
                        MergeProdRegs(generalProdRegsSource.StringValue, generalProdRegsDestination.StringValue);
                        MergeProdRegs(generalProdRegsSource.VectorDouble, generalProdRegsDestination.VectorDouble);
                    }
                }
            }
        }

        /// <summary>
        /// Matches by name; destination entries without a source counterpart keep their prescribed
        /// value, and source entries without a destination counterpart are only logged. With
        /// duplicate names, FirstOrDefault picks the first match.
        /// </summary>
        private void MergeProdRegs(DoubleProdRegs[] source, DoubleProdRegs[] destination)
        {
            if (source == null || destination == null) return;

            foreach (var sourceProdReg in source)
            {
                var destinationProdValue = destination.FirstOrDefault(p => p.Name == sourceProdReg.Name);
                // The value is taken from a Copy() of the source entry rather than from the source
                // entry itself.
                if (destinationProdValue is not null)
                    destinationProdValue.Value = sourceProdReg.Copy().Value;
                else
                    this.Log().Error($"{nameof(MergeProdRegs)} Can not copy " + sourceProdReg.Name);
            }
        }

        private void MergeProdRegs(MatrixDoubleProdRegs[] source, MatrixDoubleProdRegs[] destination)
        {
            if (source == null || destination == null) return;

            foreach (var sourceProdReg in source)
            {
                var destinationProdValue = destination.FirstOrDefault(p => p.Name == sourceProdReg.Name);
                if (destinationProdValue is not null)
                    destinationProdValue.Value = sourceProdReg.Copy().Value;
                else
                    this.Log().Error($"{nameof(MergeProdRegs)}Can not copy " + sourceProdReg.Name);
            }
        }

        private void MergeProdRegs(StringProdRegs[] source, StringProdRegs[] destination)
        {
            if (source == null || destination == null) return;

            foreach (var sourceProdReg in source)
            {
                var destinationProdValue =
                    destination.FirstOrDefault(p => p.Name == sourceProdReg.Name);
                if (destinationProdValue is not null)
                    destinationProdValue.Value = sourceProdReg.Copy().Value;
                else
                    this.Log().Error($"{nameof(MergeProdRegs)}Can not copy " + sourceProdReg.Name);
            }
        }

        private void MergeProdRegs(VectorDoubleProdRegs[] source, VectorDoubleProdRegs[] destination)
        {
            if (source == null || destination == null) return;

            foreach (var sourceProdReg in source)
            {
                var destinationProdValue =
                    destination.FirstOrDefault(p => p.Name == sourceProdReg.Name);
                if (destinationProdValue is not null)
                    destinationProdValue.Value = sourceProdReg.Copy().Value;
                else
                    this.Log().Error($"{nameof(MergeProdRegs)} Can not copy " + sourceProdReg.Name);
            }
        }
    }
}
