/*
 * A singleton module that, once initialized, passes each ApplyingDetectedInstrumentsEvent's
 * detected instruments to IApplyingDetection.
 */
namespace Galmeria.Phoenix.GenieViews.ApplyingDetection
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class InstrumentSelectionApplierModule : Module
    {
        private readonly Lazy<IApplyingDetection> applyingDetection;

        [ImportingConstructor]
        public InstrumentSelectionApplierModule(Lazy<IApplyingDetection> applyingDetection, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.applyingDetection = applyingDetection;
        }

        public override void Initialize()
        {
            // The handler runs on the main thread, so applying the detection happens on that
            // thread.
            this.SubscribeToEvent<ApplyingDetectedInstrumentsEvent>(this.OnApplyingDetectedInstruments, EventThread.MainThread);
        }

        private void OnApplyingDetectedInstruments(ApplyingDetectedInstrumentsEvent e)
        {
            // The Lazy is resolved on the first event. Because the module is a singleton, every
            // later event reuses that same instance.
            this.applyingDetection.Value.ApplyDetectedInstruments(e.DetectedInstruments);
        }
    }
}
