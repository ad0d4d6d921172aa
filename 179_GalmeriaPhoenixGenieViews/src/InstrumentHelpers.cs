/*
 * Builds the InstrumentData shown for a detected instrument from its DetectInformation. It
 * resolves the instrument key, localized family and style names, receiver and fitting-level
 * choices, side assignment, password need and battery info, and then adds an image per side.
 * GetPossibleFittingLevel and GetPossibleReceivers share one rule: when a non-custom configuration
 * offers more than one fitting-level option, the options are sorted and the current one is taken
 * from smart speaker module data or the selected acoustics; otherwise a single value read from the
 * configuration is used. Every dependency is held lazily except the password manager, which is
 * created in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// using Syrora.MpConfig.Contracts;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using System.Globalization;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.InstrumentImage;
using Galmeria.Phoenix.GenieViews.Utils;
using Galmeria.Phoenix.CommonUI.Support.Batteries;
using Galmeria.Phoenix.CommonUI.Support.PasswordProtection;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(IInstrumentHelpers), IsSingleton = true)]
    public class InstrumentHelpers : IInstrumentHelpers
    {
        private readonly Lazy<IAcousticsManager> acousticsManager;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Passed unchanged into every InstrumentData that is created.
        /// </summary>
        private readonly Lazy<IInputConverter>[] converters;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IInstrumentImageManager> imageManager;
        private readonly Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport;
        private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;
        private readonly IPasswordManager passwordManager;
        private readonly Lazy<IConditionCatalog> conditionCatalog;

        [ImportingConstructor]
        public InstrumentHelpers(
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IInputConverter>[] converters,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<ISortingService> sortingService,
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            Lazy<IInstrumentImageManager> imageManager,
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
            Lazy<IPasswordManagerFactory> passwordManagerFactory,
            Lazy<IConditionCatalog> conditionCatalog)
        {
            this.acousticsManager = acousticsManager;
            this.sortingService = sortingService;
            this.selectionSupport = selectionSupport;
            this.converters = converters;
            this.stringResolver = phoenixStringResolver;
            this.imageManager = imageManager;
            this.instrumentSelectionSupport = instrumentSelectionSupport;
            this.communicationDevicesProvider = communicationDevicesProvider;
            // Reading Value here resolves the factory and creates the password manager at
            // construction time, unlike the other dependencies, which resolve on first use.
            this.passwordManager = passwordManagerFactory.Value.CreatePasswordManager();
            this.conditionCatalog = conditionCatalog;
        }

        public InstrumentData GetInstrumentData(DetectInformation detectInfo)
        {
            // Gives the proposed side, fitted side and side weight that CreateInstrumentData
            // copies onto the result.
            InstrumentSideAssignmentInfo instrumentSideAssignment =
                DetectedSidesHelper.GetInstrumentSideAssignmentInfo(detectInfo);
            GetSelectedSide(detectInfo);
            InstrumentData instrumentData = CreateInstrumentData(
                detectInfo,
                instrumentSideAssignment);

            // Family is null when the platform supports the model but not the instrument (see
            // CreateInstrumentData). In that case the style name moves into the family slot and
            // style is cleared, e.g. family null, style "S" becomes family "S", style "".
            if (string.IsNullOrWhiteSpace(instrumentData.InstrumentFamilyName))
            {
                instrumentData.InstrumentFamilyName = instrumentData.InstrumentStyleName;
                instrumentData.InstrumentStyleName = string.Empty;
            }

            {
                // The main image uses the fitted side, or Left when no side is fitted; the two
                // side images are always produced as well.
                var fittedSideOrOneSide = instrumentData.FittedSide ?? StrictSide.Left;
                instrumentData.Image = imageManager.Value.GetWirelessConnectionInstrumentImage(instrumentData.InstrumentKey, instrumentData.Receiver, instrumentData.IsSupported, fittedSideOrOneSide);
                instrumentData.ImageLeftSide = imageManager.Value.GetWirelessConnectionInstrumentImage(instrumentData.InstrumentKey, instrumentData.Receiver, instrumentData.IsSupported, StrictSide.Left);
                instrumentData.ImageRightSide = imageManager.Value.GetWirelessConnectionInstrumentImage(instrumentData.InstrumentKey, instrumentData.Receiver, instrumentData.IsSupported, StrictSide.Right);
            }
            // Every result leaves this method enabled.
            instrumentData.IsEnabled = true;

            return instrumentData;
        }

        /// <summary>
        /// Returns every fitting level the configuration allows as InstrumentFeatureItems and
        /// reports the current one through fittingLevelReceiver. CreateInstrumentData calls it with
        /// instrumentKey.InstrumentId as the configuration.
        /// </summary>
        public List<InstrumentFeatureItem> GetPossibleFittingLevel(
            HipcConfiguration hipcConfiguration,
            SmartSpeakerModuleData smartSpeakerModuleData,
            out InstrumentFeatureItem fittingLevelReceiver)
        {
            AcousticOption[] possibleAcoustics = acousticsManager.Value.GetPossibleAcoustics(hipcConfiguration);
            AcousticOption[] selectedAcoustics = acousticsManager.Value.GetSelectedAcoustics(hipcConfiguration);

            // A choice exists only when MustVerifyReceiver finds a non-custom configuration with
            // more than one FittingLevel option.
            if (MustVerifyReceiver(possibleAcoustics, hipcConfiguration))
            {
                IEnumerable<string> fittingLevels =
                    from option in possibleAcoustics
                    where option.AcousticType == AcousticType.FittingLevel
                    select option.Value;
                // The FittingLevel option values are sorted under the "Instrument.FittingLevels"
                // context, using each string as its own key and display value.
                List<string> sortedReceivers = sortingService.Value.Sort(
                    "Instrument.FittingLevels",
                    fittingLevels,
                    s => s,
                    s => s,
                    false).ToList();
                // We have to convert twice from enum to string - From HipcConfiguration it is HipcFittingLevel - From SMS it is string
                // Then we convert back from string to InstrumentFeatureItem.  InstrumentFeatureItem handles converting types back in the UI so we don't show the type in the UI.
                string receiver = InstrumentFeatures.HasSmartSpeakerModuleWithData(smartSpeakerModuleData)
                    ? sortedReceivers.FirstOrDefault(x => x.Contains(smartSpeakerModuleData.FittingLevel))
                    : selectedAcoustics.FirstOrDefault(option => option.AcousticType == AcousticType.FittingLevel)?.Value;
                // receiver is null when no sorted entry contains the module's fitting level, or
                // when no FittingLevel option is selected; the out value is then null. With a
                // substring match, the first sorted entry containing the level wins.
                fittingLevelReceiver = string.IsNullOrEmpty(receiver) ? null : new InstrumentFeatureItem(receiver, true);
                // The returned list holds new items, distinct from the object placed in
                // fittingLevelReceiver.
                return sortedReceivers.Select(receiver => new InstrumentFeatureItem(receiver, true)).ToList();
            }
            else if (InstrumentFeatures.HasSmartSpeakerModuleWithData(smartSpeakerModuleData))
            {
                // With no choice to offer, the key is built from the module's level. The one-item
                // list holds the same object as the out value.
                fittingLevelReceiver = new InstrumentFeatureItem($"HIPC.FittingLevel.{smartSpeakerModuleData.FittingLevel}", true);
                return new List<InstrumentFeatureItem> { fittingLevelReceiver };
            }
            else
            {
                // Fallback without module data: the configuration's own fitting level becomes the
                // only entry.
                fittingLevelReceiver = new InstrumentFeatureItem(Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.FittingLevel(hipcConfiguration), true);
                return new List<InstrumentFeatureItem> { fittingLevelReceiver };
            };
        }

        /// <summary>
        /// Collects all values shown for one detected instrument into a single InstrumentData; side
        /// assignment comes from the caller.
        /// </summary>
        private InstrumentData CreateInstrumentData(DetectInformation detectInformation, InstrumentSideAssignmentInfo sideAssignment)
        {
            InstrumentKey instrumentKey = selectionSupport.Value.ToInstrumentKey(detectInformation);
            string communicationChannel = detectInformation.CommunicationChannel;
            bool isSupportedByPlatformConfiguration = detectInformation.InstrumentSupportedByPlatformConfiguration;
            bool isModelSupportedByPlatformConfiguration = detectInformation.ProductModelSupportedByPlatformConfiguration;
            bool showFamilyName = InstrumentFeatures.ShowFamilyName(Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.ProductModel(detectInformation.InstrumentKey));
            // Whether the last communication device is wireless changes one of the flags used for
            // the style name.
            var isWirelessConnection = communicationDevicesProvider.Value.LastCommunicationDevice.IsWireless;

            // The non-short-circuit & evaluates both flags. Family is null only when the
            // instrument is unsupported while its model is supported, which triggers the name swap
            // in GetInstrumentData.
            string family = !isSupportedByPlatformConfiguration & isModelSupportedByPlatformConfiguration
                ? null : new InstrumentNameHelper(stringResolver).GetLocalizedInstrumentName(instrumentKey, null, false, false, false, showFamilyName, false, false);
            string style = new InstrumentNameHelper(stringResolver).GetLocalizedInstrumentName(instrumentKey, null, showFamilyName || !isWirelessConnection, false, false, false, true, false);

            InstrumentData instrumentData;

            var selectedFamily = selectionSupport.Value.GetSelectedFamily()?.Name;
            var productModel = Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.ProductModel(detectInformation.InstrumentKey);
            // Both comparisons are false whenever either name is missing. For example, selected
            // "A" and model "B" gives a different family, while the group flag depends on
            // AreInstrumentsInTheSameFamilyGroup.
            bool differentFamilyThanSelected =
                !string.IsNullOrEmpty(selectedFamily)
                && !string.IsNullOrEmpty(productModel)
                && selectedFamily != productModel;
            bool differentFamilyGroupThanSelected =
                !string.IsNullOrEmpty(selectedFamily)
                && !string.IsNullOrEmpty(productModel)
                && !instrumentSelectionSupport.Value.AreInstrumentsInTheSameFamilyGroup(selectedFamily, productModel);

            string receiver = null;
            InstrumentFeatureItem fittingLevelReceiver = null;
            // Receiver lists are computed only for instruments the platform configuration
            // supports. Otherwise both lists are empty and receiver and fittingLevelReceiver stay
            // null, so ShowReceivers ends up false.
            List<string> possibleReceivers = isSupportedByPlatformConfiguration
                    ? GetPossibleReceivers(instrumentKey, out receiver) : new List<string>();
            List<InstrumentFeatureItem> possibleFittingLevels = isSupportedByPlatformConfiguration
                    ? GetPossibleFittingLevel(instrumentKey.InstrumentId, instrumentKey.SmartSpeakerModuleData, out fittingLevelReceiver) : new List<InstrumentFeatureItem>();
            // A single-entry list, such as the fallback branch of GetPossibleReceivers returns,
            // never counts as selectable.
            bool hasSelectableReceiver = possibleReceivers.Count > 1;
            bool customInstrument = detectInformation.InstrumentKey.IsCustom();
            string developmentModelConflictInfo = DevelopmentModelHelper.GetDevelopmentModelConflictInfo(detectInformation.ConflictDetails);
            bool requirePassword = GetRequirePassword(detectInformation.PinCode);
            BatterySideData batteryInfo = GenerateBatteryInfo(detectInformation, instrumentKey);

            // Only whether the detected serial number is among the selected instruments is passed
            // on, not which side it is on.
            StrictSide? selectedSide = GetSelectedSide(detectInformation);

            // HasSupportedAcoustics is true for every non-custom instrument and, for custom ones,
            // only when the platform supports their acoustics. IsSupported also requires support
            // by the current FS version.
            instrumentData = new InstrumentData(converters, instrumentKey, communicationChannel,
                detectInformation.IsLegacyInstrument, isSupportedByPlatformConfiguration,
                !string.IsNullOrEmpty(developmentModelConflictInfo), selectedSide.HasValue)
            {
                InstrumentFamilyName = family,
                InstrumentStyleName = style,
                IsDifferentFamilyThanSelected = differentFamilyThanSelected,
                IsDifferentFamilyGroupThanSelected = differentFamilyGroupThanSelected,
                CorrectPassword = detectInformation.PinCode,
                Receiver = receiver,
                FittingLevelReceiver = fittingLevelReceiver,
                PossibleReceivers = possibleReceivers,
                PossibleFittingLevels = possibleFittingLevels,
                HasSelectableReceiver = hasSelectableReceiver,
                ShowReceivers = receiver != null,
                SerialNumber = selectionSupport.Value.SerialNumberForDisplay(detectInformation.SerialNumber),
                FirmwareVersion = detectInformation.SoftwareRevision,
                HasCorruptedData = detectInformation.IsPartialPhoenixInstrument,
                HasSupportedAcoustics = (customInstrument && detectInformation.AcousticsSupportedByPlatformConfiguration) || !customInstrument,
                ProposedSide = sideAssignment.ProposedSide,
                FittedSide = sideAssignment.FittedSide,
                SideWeight = sideAssignment.SideWeight,
                PhysicalSide = detectInformation.PhysicalSide,
                ConflictDetails = developmentModelConflictInfo,
                DetectInfo = detectInformation,
                IsSupported = isSupportedByPlatformConfiguration && detectInformation.InstrumentSupportedByCurrentFSVersion,
                IsSupportedInRemoteAssistanceMode = detectInformation.InstrumentSupportedInRemoteAssistance,
                RequirePassword = requirePassword,
                IsInUpdateProcess = detectInformation.IsInstrumentInFirmwareUpdateProcess,
                IsBatteryLevelTooLowForFitting = detectInformation.IsBatteryLevelTooLowForFitting,
                BatteryInfo = batteryInfo,
                GapDeviceName = detectInformation.GapDeviceName,
                IsFactoryNew = detectInformation.IsFactoryNew,
                IsDemoFlexInstrument = detectInformation.IsDemoFlexInstrument,
                DemoFlexPossibleInternalModels = detectInformation.DemoFlexPossibleInternalModels,
            };

            return instrumentData;
        }

        /// <summary>
        /// Same selection rule as GetPossibleFittingLevel, but it returns plain strings and checks
        /// the smart speaker module through the InstrumentKey overload.
        /// </summary>
        [ZENTATRAObsolete]
        private List<string> GetPossibleReceivers(InstrumentKey instrumentKey, out string currentReceiver)
        {
            AcousticOption[] possibleAcoustics = acousticsManager.Value.GetPossibleAcoustics(instrumentKey.InstrumentId);
            AcousticOption[] selectedAcoustics = acousticsManager.Value.GetSelectedAcoustics(instrumentKey.InstrumentId);

            if (MustVerifyReceiver(possibleAcoustics, instrumentKey.InstrumentId))
            {
                IEnumerable<string> fittingLevels =
                    from option in possibleAcoustics
                    where option.AcousticType == AcousticType.FittingLevel
                    select option.Value;
                List<string> sortedReceivers = sortingService.Value.Sort(
                    "Instrument.FittingLevels",
                    fittingLevels,
                    s => s,
                    s => s,
                    false).ToList();
                // We have to convert twice from enum to string - From HipcConfiguration it is HipcFittingLevel - From SMS it is string
                // Then we convert back from string to InstrumentFeatureItem.  InstrumentFeatureItem handles converting types back in the UI so we don't show the type in the UI.
                currentReceiver = InstrumentFeatures.HasSmartSpeakerModuleWithData(instrumentKey)
                    ? sortedReceivers.FirstOrDefault(x => x.Contains(instrumentKey.SmartSpeakerModuleData.FittingLevel))
                    : selectedAcoustics.FirstOrDefault(option => option.AcousticType == AcousticType.FittingLevel)?.Value;
                return sortedReceivers;
            }
            else
            {
                currentReceiver = Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.FittingLevel(instrumentKey.InstrumentId);
                // The fallback list holds one entry equal to currentReceiver.
                return new List<string>() { Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.FittingLevel(instrumentKey.InstrumentId) };
            }
        }

        /// <summary>
        /// True only for a non-custom configuration with non-null options containing at least two
        /// FittingLevel entries. For example, two FittingLevel options plus one other option gives
        /// true; one FittingLevel option gives false.
        /// </summary>
        private static bool MustVerifyReceiver(IEnumerable<AcousticOption> possibleOptions, HipcConfiguration hipcConfiguration)
        {
            if (!hipcConfiguration.IsCustom() && possibleOptions != null
                                              && possibleOptions.Count(o => o.AcousticType == AcousticType.FittingLevel) > 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Searches the selected instruments for the detected serial number. If several sides
        /// match, the last one in Sides order is returned; if none match, the result is null.
        /// </summary>
        private StrictSide? GetSelectedSide(DetectInformation detectInfo)
        {
            ObservableSideable<InstrumentKey> selectedInstruments = selectionSupport.Value.Instruments;
            StrictSide? selectedSide = null;

            foreach (StrictSide side in selectedInstruments.Sides)
            {
                if (selectedInstruments[side].SerialNumber == detectInfo.SerialNumber)
                {
                    selectedSide = side;
                }
            }

            return selectedSide;
        }

        private BatterySideData GenerateBatteryInfo(DetectInformation detectInformation, InstrumentKey instrumentKey)
        {
            bool isGetIsFittingInTheChargerSupportedCondition = false;

            // When the catalog has no condition of this name, the flag stays false; otherwise the
            // condition is evaluated against the instrument key.
            if (conditionCatalog.Value.TryGetCondition("IsFittingInTheChargerSupported", out Func<object, bool> isFittingInTheChargerSupportedCondition))
            {
                isGetIsFittingInTheChargerSupportedCondition = isFittingInTheChargerSupportedCondition(instrumentKey);
            }

            BatterySideData batteryInfo = new BatterySideData
            {
                IsFittingInTheChargerSupported = isGetIsFittingInTheChargerSupportedCondition,
                IsRechargeable = instrumentKey.IsRechargeable(),
                BatteryLevel = (int)detectInformation.BatteryLevel,
                IsBatteryLevelSupportedDuringDetection = detectInformation.IsBatteryLevelSupportedDuringDetection,
                IsBatteryCharging = detectInformation.IsBatteryCharging,
                IsBatteryLevelTooLowForFitting = detectInformation.IsBatteryLevelTooLowForFitting
            };

            // The tooltip text is chosen from the battery state, then formatted in the current
            // culture with BatteryLevel as its first argument.
            string tooltipKey = BatteryLevelUiSupport.GetBatteryLevelToolTipKey(batteryInfo);
            string tooltip = string.Format(CultureInfo.CurrentCulture, stringResolver.Value.GetString(tooltipKey), batteryInfo.BatteryLevel);
            batteryInfo.BatteryLevelTooltip = tooltip;

            return batteryInfo;
        }

        /// <summary>
        /// A password is required only when the instrument reports a PIN and the password manager
        /// rejects it; an empty or null PIN never requires one.
        /// </summary>
        private bool GetRequirePassword(string instrumentPassword)
        {
            return !string.IsNullOrEmpty(instrumentPassword) && !this.passwordManager.IsInstrumentPasswordValid(instrumentPassword);
        }
    }
}
