/*
 * Turns the shared incompatible-settings view model into a one-window step by adding fixed step
 * flags, a detection help id and a factory that takes a continue callback. Most behaviour comes
 * from the base class. This class only marks the base Ok command as preferred and extends Ok so
 * that, after the base handling, it continues the flow and passes the inherited decisions to the
 * binaural decision collector.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.GenieViews.IncompatibleSettings;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    /// <summary>
    /// One window step view model that displays/handles <see cref="IIncompatibleSettingsViewModel"/>.
    /// </summary>
    [Export(new[] { typeof(IncompatibleSettingsStepViewModel), typeof(IIncompatibleSettingsStepViewModel) }, IsSingleton = false)]
    public class IncompatibleSettingsStepViewModel
        : IncompatibleSettingsViewModel, IIncompatibleSettingsStepViewModel
    {
        /// <inheritdoc cref="IOneWindowStepViewModel.CanCancel"/>
        public bool CanCancel => false;

        /// <inheritdoc cref="ITopLevelStepViewModel.CanPreviewSelectedInstruments"/>
        public bool CanPreviewSelectedInstruments => true;

        /// <inheritdoc cref="ITopLevelStepViewModel.DisplaySelectedInstrumentDetails"/>
        public bool DisplaySelectedInstrumentDetails => false;

        /// <inheritdoc cref="ITopLevelStepViewModel.CanChangeFittingLevel"/>
        public bool CanChangeFittingLevel => false;

        /// <inheritdoc cref="ITopLevelStepViewModel.CanChangeSelection"/>
        public ReadOnlySideable<bool> CanChangeSelection { get; } = new ReadOnlySideable<bool>();

        /// <inheritdoc cref="ITopLevelStepViewModel.CanDisplayNotifications"/>
        public bool CanDisplayNotifications => false;

        /// <inheritdoc cref="ITopLevelStepViewModel.ShallUpdateDemoFlexUpdateButtonDescription"/>
        public bool ShallUpdateDemoFlexUpdateButtonDescription => false;

        /// <inheritdoc cref="ITopLevelStepViewModel.FooterLabel"/>
        public string FooterLabel => null;

        /// <inheritdoc cref="IOneWindowStepViewModel.HelpId"/>
        string IOneWindowStepViewModel.HelpId => "Help.7_Detection";

        /// <inheritdoc cref="IOneWindowStepViewModel.NotificationsFilter"/>
        public IReadOnlyCollection<string> NotificationsFilter { get; } = Array.Empty<string>();

        // Receives the inherited decisions collection when Ok is executed.
        private readonly IBinauralSettingsDecisionCollector binauralSettingsDecisionCollector;
        private readonly Action continueCallback;

        /// <summary>
        /// Initializes a new <see cref="IncompatibleSettingsStepViewModel"/> instance.
        /// </summary>
        /// <param name="continueCallback">A callback that is called if the user clicks ok.</param>
        /// <param name="fittingSupport">To access the fitting.</param>
        /// <param name="incompatibleSettingsHandlerFactory">To create handler.</param>
        /// <param name="binauralSettingsDecisionCollector">To provide user decision.</param>
        /// <param name="viewModelSupport">The view model support containing all the default services.</param>
        [ImportingConstructor]
        public IncompatibleSettingsStepViewModel(
            Action continueCallback,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IIncompatibleSettingsHandlerFactory> incompatibleSettingsHandlerFactory,
            IBinauralSettingsDecisionCollector binauralSettingsDecisionCollector,
            IViewModelSupport viewModelSupport)
            : base(fittingSupport, incompatibleSettingsHandlerFactory, viewModelSupport)
        {
            this.binauralSettingsDecisionCollector = binauralSettingsDecisionCollector;
            this.continueCallback = continueCallback;
        }

        /// <inheritdoc cref="IncompatibleSettingsViewModelBase.AddCommands"/>
        protected override void AddCommands()
        {
            base.AddCommands();
            // OkCommand is created by base.AddCommands, so it can only be marked preferred after
            // that call.
            OkCommand.IsPreferred = true;
        }

        /// <inheritdoc cref="IncompatibleSettingsViewModelBase.ExecuteOk"/>
        protected override void ExecuteOk()
        {
            // The base Ok handling runs first, so anything it does to decisions happens before
            // they are reported below.
            base.ExecuteOk();
            // The null-conditional call skips a missing callback, and the decisions are still
            // reported in that case.
            continueCallback?.Invoke();
            // decisions is an inherited member, and it is passed on exactly as the base left it.
            binauralSettingsDecisionCollector.UserDecisionProvided(decisions);
        }

        // Exposes the inherited Commands collection through the step interface.
        UICollection<IUICommand> IOneWindowStepViewModel.Commands => Commands;

        // Lets callers create the step by passing only the continue callback.
        [ImportingFactory]
        public delegate IIncompatibleSettingsStepViewModel Factory(Action continueCallback);
    }
}
