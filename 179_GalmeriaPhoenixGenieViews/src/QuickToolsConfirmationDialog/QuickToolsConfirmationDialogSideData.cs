/*
 * Builds the four localized display strings for one instrument side of the quick tools
 * confirmation dialog from an InstrumentKey, which may be null. The constructor stores the key and
 * the lazily resolved services, then runs each Update method once. Each method reads the key,
 * fetches a format or name through the string resolver and writes the result into a backing-value
 * property. IsDemoFlexInstrument reads the key directly and keeps no state of its own.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.QuickToolsConfirmationDialog
{
    /// <summary>
    /// This class contains the sided data that will be used to populate the QuickToolsConfirmationDialogView.
    /// It takes an InstrumentKey to perform the operations.
    /// </summary>
    [Export(typeof(QuickToolsConfirmationDialogSideData), IsSingleton = false)]
    public class QuickToolsConfirmationDialogSideData : PhoenixLanguageAwareBase
    {
        /// <summary>
        /// Both services are Lazy: Value is read only inside the Update methods, and
        /// selectionSupport is read only when the key has a non-empty serial number.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly InstrumentKey instrumentKey;

        /// <summary>
        /// Provides a factory to create one instance of the QuickToolsConfirmationDialogSideData.
        /// </summary>
        /// <param name="instrumentKey">the description of the side.</param>
        [ImportingFactory]
        public delegate QuickToolsConfirmationDialogSideData Factory(InstrumentKey instrumentKey);

        /// <summary>
        /// The fields must be assigned before the Update calls, since those methods read
        /// instrumentKey and the resolvers.
        /// </summary>
        [ImportingConstructor]
        public QuickToolsConfirmationDialogSideData(
            InstrumentKey instrumentKey,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IPhoenixStringResolver> phoenixStringResolver)
        {
            this.instrumentKey = instrumentKey;
            this.selectionSupport = selectionSupport;
            this.stringResolver = phoenixStringResolver;

            UpdateSerialNumberDisplayString();
            UpdateInstrumentNameDisplayString();
            UpdateReceiverSerialNumberDisplayString();
            UpdateWireLengthDisplayString();
        }

        public string InstrumentNameDisplayString
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public string SerialNumberDisplayString
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public string ReceiverSerialNumberDisplayString
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public string WireLengthDisplayString
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// A null key yields false.
        /// </summary>
        public bool IsDemoFlexInstrument => this.instrumentKey?.IsDemoFlexInstrument ?? false;

        #region Display strings

        /// <summary>
        /// The format is resolved at call time, so each call picks up the resolver's current text.
        /// A null or empty serial leaves SerialNumberDisplayString unchanged rather than clearing
        /// it.
        /// </summary>
        [LanguageChangeAware]
        private void UpdateSerialNumberDisplayString()
        {
            var serialNumber = this.instrumentKey?.SerialNumber;

            if (!string.IsNullOrEmpty(serialNumber))
            {
                // The raw serial is turned into its display form before formatting; for example,
                // if the format text were "S/N {0}", the display serial would fill {0}.
                serialNumber = this.selectionSupport.Value.SerialNumberForDisplay(serialNumber);
                var serialNumberText = stringResolver.Value.GetString("String.QuickTools.SerialNumber.Format(SerialNumber)");
                SerialNumberDisplayString = string.Format(CultureInfo.CurrentUICulture, serialNumberText, serialNumber);
            }
        }

        /// <summary>
        /// A null key gives a null name rather than an empty string; otherwise a new
        /// InstrumentNameHelper is built for each call and given the Lazy resolver.
        /// </summary>
        [LanguageChangeAware]
        private void UpdateInstrumentNameDisplayString() =>
           InstrumentNameDisplayString = this.instrumentKey != null
               ? new InstrumentNameHelper(stringResolver).GetLocalizedInstrumentName(this.instrumentKey)
               : null;

        [LanguageChangeAware]
        private void UpdateReceiverSerialNumberDisplayString()
        {
            // The null-conditional chain makes a null key, missing smart speaker module data, or a
            // null or empty receiver serial all fall through to an empty string.
            if (!string.IsNullOrEmpty(this.instrumentKey?.SmartSpeakerModuleData?.SerialNumber))
            {
                var serialNumberText = stringResolver.Value.GetString("String.QuickTools.SmartSpeakerModule.SerialNumber.Format(ReceiverSerialNumber)");
                ReceiverSerialNumberDisplayString = string.Format(CultureInfo.CurrentUICulture, serialNumberText, this.instrumentKey.SmartSpeakerModuleData.SerialNumber);
            }
            else
            {
                ReceiverSerialNumberDisplayString = string.Empty;
            }
        }

        [LanguageChangeAware]
        private void UpdateWireLengthDisplayString()
        {
            // A WireLength of Undefined is handled like absent module data and produces an empty
            // string.
            if (this.instrumentKey?.SmartSpeakerModuleData != null && this.instrumentKey.SmartSpeakerModuleData.WireLength != WireLength.Undefined) // the length of missing module data, as 198's print data gives it (NotDefined -> Undefined)
            {
                var wireLengthText = stringResolver.Value.GetString("String.QuickTools.SmartSpeakerModule.WireLength.Format(WireLength)");
                // The enum value is converted with ToFriendlyString before it is inserted into the
                // format's placeholder.
                WireLengthDisplayString = string.Format(
                                            CultureInfo.CurrentCulture,
                                            wireLengthText,
                                            this.instrumentKey.SmartSpeakerModuleData.WireLength.ToFriendlyString());
            }
            else
            {
                WireLengthDisplayString = string.Empty;
            }
        }

        #endregion
    }
}
