using System;
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    /// <summary>
    /// ViewModel for the technical settings step.
    /// </summary>
    [Export(typeof(TechnicalSettingsStepViewModel), typeof(ITechnicalSettingsStepViewModel), IsSingleton = false)]
    public class TechnicalSettingsStepViewModel : PhoenixViewModelBase, ITechnicalSettingsStepViewModel
    {
        private readonly Action continueCallback;
        /// <summary>
        /// Fixed at construction; it is read only in Initialize, when the content line is built.
        /// </summary>
        private string contentKey;

        /// <summary>
        /// Implements the <see cref="Factory"/> construction delegate.
        /// </summary>
        /// <param name="continueCallback">The Callback to be used on the OK button.</param>
        /// <param name="contentKey">message to be displayed.</param>
        /// <returns>The view model <see cref="TechnicalSettingsStepViewModel"/>.</returns>
        [ImportingFactory]
        public delegate ITechnicalSettingsStepViewModel Factory(Action continueCallback, string contentKey);

        /// <summary>
        /// Initializes a new instance of the <see cref="TechnicalSettingsStepViewModel"/> class.
        /// </summary>
        /// <param name="continueCallback">The Callback to be used on the OK button.</param>
        /// <param name="contentKey">message to be displayed.</param>
        /// <param name="viewModelSupport">The view model support.</param>
        [ImportingConstructor]
        public TechnicalSettingsStepViewModel(Action continueCallback, string contentKey, IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            // The callback is invoked as is, without a null check, when OK runs.
            this.continueCallback = continueCallback;
            this.contentKey = contentKey;
        }

        #region IOneWindowStepViewModel
        /// <inheritdoc />
        public bool CanCancel => false;

        /// <inheritdoc />
        public bool CanPreviewSelectedInstruments => true;

        /// <inheritdoc />
        public bool DisplaySelectedInstrumentDetails => false;

        /// <inheritdoc />
        public bool CanChangeFittingLevel => false;

        /// <inheritdoc />
        public bool CanDisplayNotifications => false;

        /// <inheritdoc />
        public bool ShallUpdateDemoFlexUpdateButtonDescription => false;

        /// <inheritdoc />
        public ReadOnlySideable<bool> CanChangeSelection { get; } = new ();

        /// <inheritdoc />
        public IReadOnlyCollection<string> NotificationsFilter { get; } = Array.Empty<string>();

        UICollection<IUICommand> IOneWindowStepViewModel.Commands => this.Commands;
        #endregion

        /// <inheritdoc cref="IHeaderedControlOneWindowStepViewModel"/>
        public override string? HelpId => "Help.7_Detection";

        /// <inheritdoc cref="IHeaderedControlOneWindowStepViewModel.MessageIconKey"/>
        public string MessageIconKey => this.IsFeatureEnabled(FeatureName.GenieFlexDesign) ? "Private.Indicator.Attention" : "Private.Path.SeverityDefinition.MedicalRisk.Small";

        /// <inheritdoc />
        public new string? FooterLabel => null;

        /// <inheritdoc />
        public Message HeaderMessageLine => new ()
        {
            LabelKey = "String.ConnectDetect.Warning.TechnicalMeasurement.Header",
            Level = 1,
        };

        /// <inheritdoc />
        public IEnumerable<Message> ContentMessageLines
        {
            get => this.GetBackingValue<IEnumerable<Message>>();
            set => this.SetBackingValue(value);
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            base.Initialize();
            // The content lines are built only here, so ContentMessageLines has no value before
            // Initialize.
            this.ContentMessageLines = new[]
            {
                new Message
                {
                    // The constructor's content key becomes the single content line, at the same
                    // level as the header.
                    LabelKey = this.contentKey,
                    Level = 1,
                },
            };
        }

        /// <inheritdoc />
        protected override void AddCommands()
        {
            base.AddCommands();

            // OK is the only command added here and CanCancel is false, so OK is the way forward
            // from this step.
            this.Commands.Add(new UICommand(this.ExecuteOk, this.CanExecuteOk)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label",
                IsPreferred = true,
            });
        }

        private void ExecuteOk()
        {
            this.continueCallback();
        }

        /// <summary>
        /// OK is disabled while the view model is busy.
        /// </summary>
        private bool CanExecuteOk()
        {
            return !this.IsBusy();
        }
    }
}
