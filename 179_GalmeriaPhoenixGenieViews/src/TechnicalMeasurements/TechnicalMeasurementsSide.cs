/*
 * Holds the per-instrument state behind the technical measurements screen: a localized instrument
 * name, a list of setting commands with the one selected, and commands to program or reset
 * settings. Property values live in the base class's backing store rather than in fields. The
 * constructor leaves the name unset; only UpdateInstrumentName fills it.
 */
namespace Galmeria.Phoenix.GenieViews.TechnicalMeasurements
{
    using System;
    using Application.BusinessTierFacade;
    using CommonUI;
    using BusinessLogic.InstrumentSelectionManager;

    public class TechnicalMeasurementsSide : PhoenixViewModelBase
    {
        public string InstrumentName
        {
            get { return this.GetBackingValue<string>(nameof(this.InstrumentName)); }
            // The protected setter means only this class and its subclasses change the name, as
            // UpdateInstrumentName does.
            protected set { this.SetBackingValue(value, nameof(this.InstrumentName)); }
        }

        /// <summary>
        /// One collection is created with the object and there is no setter, so callers add or
        /// remove commands in it rather than replacing it.
        /// </summary>
        public UICollection<UICommand> Settings => this.settings;

        public UICommand SelectedSetting
        {
            get { return this.GetBackingValue<UICommand>(nameof(this.SelectedSetting)); }
            set { this.SetBackingValue(value, nameof(this.SelectedSetting)); }
        }

        public UICommand ProgramSettingCommand
        {
            get { return this.GetBackingValue<UICommand>(nameof(this.ProgramSettingCommand)); }
            set { this.SetBackingValue(value, nameof(this.ProgramSettingCommand)); }
        }

        public UICommand ResetSettingsCommand
        {
            get { return this.GetBackingValue<UICommand>(nameof(this.ResetSettingsCommand)); }
            set { this.SetBackingValue(value, nameof(this.ResetSettingsCommand)); }
        }

        /// <summary>
        /// Kept for subclasses, which may override UpdateInstrumentName and rebuild the name from
        /// the same instrument and resolver.
        /// </summary>
        protected InstrumentKey Instrument { get; }
        protected readonly Lazy<IPhoenixStringResolver> StringResolver;
        private readonly UICollection<UICommand> settings = new UICollection<UICommand>();

        public TechnicalMeasurementsSide(InstrumentKey instrument, Lazy<IPhoenixStringResolver> phoenixStringResolver, IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
            this.Instrument = instrument;
            this.StringResolver = phoenixStringResolver;
        }

        [LanguageChangeAware]
        public virtual void UpdateInstrumentName()
        {
            // A null Family passes a null family name to ShowFamilyName, so an instrument without
            // a family still reaches the header call.
            this.InstrumentName = new InstrumentNameHelper(this.StringResolver).GetLocalizedInstrumentNameHeader(
                this.Instrument, null, InstrumentFeatures.ShowFamilyName(this.Instrument.Family?.Name));
        }
    }
}
