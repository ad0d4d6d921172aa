/*
 * Presents the silencer trimmer of the NoiseReduction unit as a hierarchical UI item in the
 * Automatics area. Initialize sets its identifier and text resource keys, and the overrides bind
 * it to the binaural SilencerControlBinaural trimmer in the common program slot. Whether the item
 * is available and whether it accepts changes depend on the active program being P1, a boolean
 * preference and the CROS state. A change to that preference reruns Initialize. SubscribeToEvents
 * and UnsubscribeFromEvents are meant to be called in pairs so the preference handler is attached
 * and later removed.
 */
namespace Galmeria.Phoenix.GenieViews.Automatics
{
    using System;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Preferences;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(SilencerControl))]
    public class SilencerControl : TrimmerBasedHierarchicalUIData, IAutomaticsControl
    {
        private readonly Lazy<IPreferenceManager> preferenceManager;

        protected readonly Lazy<ICROSSupport> crosSupport;

        /// <summary>
        /// Category and element must match the literal strings tested in OnPreferenceChanged;
        /// changing one without the other stops the item reacting when the preference changes.
        /// </summary>
        private readonly PreferencePath showSilencerPreferencePath = new PreferencePath { Category = "Controls", Element = "ShowSilencerControl" };

        [ImportingConstructor]
        public SilencerControl(Lazy<IPreferenceManager> preferenceManager, Lazy<ICROSSupport> crosSupport, ITrimmerBasedHierarchicalUIDataSupport trimmerBasedControlSupport)
            : base(trimmerBasedControlSupport)
        {
            this.preferenceManager = preferenceManager;
            this.crosSupport = crosSupport;
        }

        public override void Initialize()
        {
            base.Initialize();
            Id = "Automatics.SilencerControl";
            LabelKey = "String.Automatics.SilencerControl.Label";
            DescriptionKey = "String.Automatics.SilencerControl.Description";
        }

        private bool IsP1Selected()
        {
            return ProgramManager.Value.GetActiveProgram(FittingSupport.Value.SessionId) == ProgramSlot.P1;
        }

        protected override bool IsTrimmerAvailable(Trimmer trimmer)
        {
            // All three conditions must hold. For example, with P2 active the trimmer is
            // unavailable even when the preference is true. Evaluation short-circuits, so the
            // preference is read only when the base check passes and P1 is active.
            return base.IsTrimmerAvailable(trimmer) && IsP1Selected() && this.preferenceManager.Value.GetPreference<bool>(this.showSilencerPreferencePath);
        }

        protected override bool IsTrimmerEnabled(Trimmer trimmer)
        {
            bool result = base.IsTrimmerEnabled(trimmer) && IsP1Selected();
            // Even with P1 active, a session where the device is a CROS receiver in CROS mode for
            // the common slot makes the trimmer disabled. The CROS check is skipped when result is
            // already false.
            if (result && this.crosSupport.Value.IsCrosReceiverAndCrosMode(FittingSupport.Value.SessionId, ProgramSlot.Common))
            {
                return false;
            }

            return result;
        }

        /// <summary>
        /// The trimmer sits in the Common slot, although availability and enabling depend on P1
        /// being the active program.
        /// </summary>
        public override string Path => TrimmerPath.CreateBinaural(SystemPart.LongMemory, ProgramSlot.Common, UnitName, TrimmerName);

        protected override string SortingContext => "Automatics.SilencerControl";

        protected override string CollectionGraphicKey => "Automatics.SilencerControl";
        
        protected override string UnitName => "NoiseReduction";

        protected override string TrimmerName => "SilencerControlBinaural";

        protected override string UndoRedoFormatKey => "String.UndoRedo.Automatics.SilencerControl.Format(Value)";

        protected override string GetValueLabelKey(string value)
        {
            // For a value "High" this returns "String.Automatics.SilencerControl.High", and GetId
            // returns the matching "Automatics.SilencerControl.High".
            return "String.Automatics.SilencerControl." + value;
        }

        protected override string GetId(string value)
        {
            return "Automatics.SilencerControl." + value;
        }

        public override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
        }

        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            if (e.Path.Category == "Controls" && e.Path.Element == "ShowSilencerControl")
            {
                // Reruns the base setup along with the identifier and key assignments. Changes to
                // any other preference are ignored.
                Initialize();
            }
        }

        [ImportingFactory]
        public delegate SilencerControl Factory();
    }
}
