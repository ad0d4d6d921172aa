/*
 * Builds the client report. Callers set ClientReportViewModel's show-flags before Initialize.
 * Initialize copies those flags into a ClientReportInput along with the locale, the active fitting
 * session and the first active acoustics temporary session. It passes that input to the injected
 * factory, initializes the resulting data and takes its title. ClientReportProgramDataInput wraps
 * a ClientReportInput, forwards several of its flags, and adds a per-program fitting session id, a
 * culture and a set of transfer-settings trimmer paths.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;


namespace Galmeria.Phoenix.GenieViews.ClientReport
{
    /// <summary>
    /// This class holds all the information required for processing
    /// a program related subreport.
    /// As it holds both, the report input and additionally required
    /// information, it may evolve for a concrete program data
    /// item into an for that program specialized sub report processor class.
    /// </summary>
    public class ClientReportProgramDataInput
    {
        /// <summary>
        /// Source of the forwarded properties below. Flags such as ShowPersonalizationData and
        /// ShowFittingLevel, which the view model sets on the input, are not forwarded.
        /// </summary>
        private readonly ClientReportInput baseInput;

        public string Locale
        {
            get { return baseInput.Locale; }
        }

        public string ActiveFittingSessionId
        {
            get { return baseInput.ActiveFittingSessionId; }
        }

        public bool ShowNumbers
        {
            get { return baseInput.ShowNumbers; }
        }

        public bool IsTransferSettingsReport
        {
            get { return baseInput.IsTransferSettingsReport; }
        }

        public bool ShowAct
        {
            get { return baseInput.ShowAct; }
        }

        public bool ShowMpoAsRelative
        {
            get { return baseInput.ShowMpoAsRelative; }
        }

        public bool SupportCros
        {
            get { return baseInput.SupportCros; }
        }

        public bool ShowBasicProgramInfo
        {
            get { return baseInput.ShowBasicProgramInfo; }
        }

        public bool ShowGraphs
        {
            get { return baseInput.ShowGraphs; }
        }

        /// <summary>
        /// This is separate from ActiveFittingSessionId, which comes from the wrapped input, so a
        /// program's session can differ from the active one.
        /// </summary>
        public string FittingSessionId { get; private set; }
        public CultureInfo CurrentCulture { get; private set; }

        /// <summary>
        /// Stored exactly as passed in. Lookups use the default case-sensitive string comparison.
        /// </summary>
        public HashSet<string> TransferSettingsResultTrimmerPaths { get; private set; }

        public ClientReportProgramDataInput(ClientReportInput input, string fittingSessionId, CultureInfo currentCulture,
            HashSet<string> transferSettingsResultTrimmerPaths)
        {
            this.baseInput = input;
            this.FittingSessionId = fittingSessionId;
            this.CurrentCulture = currentCulture;
            this.TransferSettingsResultTrimmerPaths = transferSettingsResultTrimmerPaths;
        }
    }

    [Export(typeof(ClientReportViewModel), IsSingleton = false)]
    public class ClientReportViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        /// <summary>
        /// Delegate that turns a ClientReportInput into the report data. It is invoked once per
        /// Initialize.
        /// </summary>
        private readonly ClientReportData.Factory clientReportDataFactory;

        /// <summary>
        /// Seven flags default to true and the other five to false. All of them are read only in
        /// Initialize, so changes made afterwards do not reach the current Data.
        /// </summary>
        public bool ShowBasicProgramInfo { get; set; } = true;

        public bool ShowNumbers { get; set; } = true;

        public bool ShowGraphs { get; set; } = true;

        public bool ShowPersonalizationData { get; set; } = true;

        public bool ShowAdaptationManagerStep { get; set; } = true;

        public bool ShowFittingLevel { get; set; } = true;

        public bool ShowRealEarData { get; set; } = true;

        public bool SupportCros { get; set; }

        public bool ShowOSPL90 { get; set; }

        public bool ShowAct { get; set; }

        public bool ShowMpoAsRelative { get; set; }

        public bool IsTransferSettingsReport { get; set; }

        /// <summary>
        /// Kept in the base class's named backing store under "Data".
        /// </summary>
        public IClientReportData Data
        {
            get
            {
                return this.GetBackingValue<IClientReportData>("Data");
            }
            set
            {
                this.SetBackingValue(value, "Data");
            }
        }

        [ImportingConstructor]
        public ClientReportViewModel(IViewModelSupport viewModelSupport,
            Lazy<ITemporarySessionManager> temporarySessionManager,
        ClientReportData.Factory clientReportDataFactory) : base(viewModelSupport)
        {
            this.temporarySessionManager = temporarySessionManager;
            this.clientReportDataFactory = clientReportDataFactory;
        }

        public override void Initialize(object state, string locale)
        {
            // The temporary session is looked up for the Acoustics owner and passed to the input
            // as is.
            var firstActiveTemporarySession = temporarySessionManager.Value.GetFirstActiveSession(TemporarySessionOwner.CommonOwners.Acoustics);
            this.Data = clientReportDataFactory(new ClientReportInput(locale, this.ActiveFittingSessionId, firstActiveTemporarySession)
            {
                ShowBasicProgramInfo = this.ShowBasicProgramInfo,
                ShowNumbers = this.ShowNumbers,
                ShowGraphs = this.ShowGraphs,
                ShowPersonalizationData = this.ShowPersonalizationData,
                ShowAdaptationManagerStep = this.ShowAdaptationManagerStep,
                ShowFittingLevel = this.ShowFittingLevel,
                ShowRealEarData = this.ShowRealEarData,
                ShowMpoAsRelative = this.ShowMpoAsRelative,
                ShowOSPL90 = this.ShowOSPL90,
                SupportCros = this.SupportCros,
                ShowAct = this.ShowAct,
                IsTransferSettingsReport = this.IsTransferSettingsReport,
            });

            // Data is initialized before Title is read, so the title reflects the initialized
            // report.
            this.Data.Initialize();

            this.Title = this.Data.Title;
        }
    }
}
