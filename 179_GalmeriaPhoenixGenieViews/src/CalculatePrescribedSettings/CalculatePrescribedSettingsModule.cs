namespace Galmeria.Phoenix.GenieViews.CalculatePrescribedSettings
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    /// <summary>The CalculatePrescribedSettingsModule module.</summary>
    [Export(new Type[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class CalculatePrescribedSettingsModule : Module
    {
        /// <summary>Initializes a new instance of the CalculatePrescribedSettingsModule class.</summary>
        /// <param name="moduleSupport">Helper for base module support functionallity.</param>
        [ImportingConstructor]
        public CalculatePrescribedSettingsModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>Initializes the calculate prescribed settings module.</summary>
        public override void Initialize()
        {
            // Registers the view and view-model pair under the view name, targeting the modal
            // dialog region, so opening it shows the dialog modally.
            base.RegisterViewFactory<CalculatePrescribedSettingsView, CalculatePrescribedSettingsViewModel>("CalculatePrescribedSettingsView", "ModalDialogRegion");
        }
    }
}
