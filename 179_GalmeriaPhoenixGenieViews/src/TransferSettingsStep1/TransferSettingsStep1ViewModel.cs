/*
 * View model for the first step of the transfer-settings wizard, describing the source session and
 * what cannot be transferred. Initialize reads the source session id, builds the list of resource
 * keys for settings that cannot be transferred, and sets the default-settings text. The client,
 * session and instrument labels are computed lazily on first read from the office,
 * instrument-selection and name-provider services. The instrument labels depend on the session id,
 * so they fail if read before Initialize. The session info comes from the modified source session
 * when one exists, and otherwise from the client's active session summary.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.TransferSettingWizard;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep1;

[Export(typeof(TransferSettingsStep1ViewModel), IsSingleton = false)]
public class TransferSettingsStep1ViewModel : TransferSettingsStepViewModelBase
{
    private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
    private readonly Lazy<IOfficeSessionManager> officeSessionManager;
    private readonly Lazy<IOfficeClientManager> officeClientManager;
    private readonly Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession;
    private readonly Lazy<IFittingSupport> fittingSupport;
    private readonly Lazy<IInstrumentNameProvider> instrumentNameProvider;
    private readonly Lazy<ISortingService> sortingService;
    private readonly Lazy<ITransferSettingsManager> transferSettingsManager;
    private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
    /// <summary>
    /// Set in Initialize and null until then. GetInstrumentSelectionForSourceSession throws while
    /// it is null or empty.
    /// </summary>
    private string sourceSessionId;

    [ImportingConstructor]
    public TransferSettingsStep1ViewModel(
        Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
        Lazy<IOfficeSessionManager> officeSessionManager,
        Lazy<IOfficeClientManager> officeClientManager,
        Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession,
        IViewModelSupport viewModelSupport,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<IInstrumentNameProvider> instrumentNameProvider,
        Lazy<ISortingService> sortingService,
        Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
        Lazy<ITransferSettingsManager> transferSettingsManager)
        : base(viewModelSupport)
    {
        this.instrumentSelectionManager = instrumentSelectionManager;
        this.officeSessionManager = officeSessionManager;
        this.officeClientManager = officeClientManager;
        this.transferSettingsSourceSession = transferSettingsSourceSession;
        this.fittingSupport = fittingSupport;
        this.instrumentNameProvider = instrumentNameProvider;
        this.sortingService = sortingService;
        this.displayDateTimeProvider = displayDateTimeProvider;
        this.transferSettingsManager = transferSettingsManager;
        // Each Lazy computes its text once, on first read, and keeps it for this instance's
        // lifetime. With the default Lazy mode, an exception thrown by the factory is cached and
        // thrown again on every later read.
        instrumentsInSourceSessionLabelText = new Lazy<string>(GetInstrumentsOnSourceSessionLabelText);
        sessionInfoLabelText = new Lazy<string>(GetSessionInfo);
        clientLabelText = new Lazy<string>(GetClientLabelText);
    }

    public override void Initialize()
    {
        base.Initialize();
        // Executing this command does nothing. Its availability follows IsActive.
        HeaderCommand = new UICommand(() => {}, () => IsActive, () => false)
        {
            LabelKey = "String.TransferSettingsDialog.SetupCommandLabel",
            GraphicKey = "Step1"
        };
        // The id must be read before CreateNotTransferableFunctionalitiesStrings, which passes it
        // to the transfer-settings manager.
        sourceSessionId = transferSettingsSourceSession.Value.GetSessionId();
        NotTransferableFunctionalitiesStrings = CreateNotTransferableFunctionalitiesStrings();
        DefaultSettingsInfo = GetLocalizedString("String.TransferSettings.Intro.DefaultSettingsInfo");
    }

    /// <summary>
    /// Entering the step refreshes nothing, so the lazily computed texts keep their first values.
    /// </summary>
    public override void OnStepEnter(string previousStepName)
    {
    }

    /// <summary>
    /// This array is a single resource key, not localized text.
    /// </summary>
    public string[] TransferableFunctionalitiesStrings { get; } =
    {
        "String.TransferSettings.Intro.Available"
    };

    public IUICommand HeaderCommand { get; private set; }

    private readonly Lazy<string> sessionInfoLabelText;

    public string SessionInfoLabelText
    {
        get { return sessionInfoLabelText.Value; }
    }

    private readonly Lazy<string> instrumentsInSourceSessionLabelText;

    public string InstrumentsInSourceSessionLabelText
    {
        get
        {
            return instrumentsInSourceSessionLabelText.Value;
        }
    }
        
    private string GetInstrumentsOnSourceSessionLabelText()
    {
        var instrumentLabelsSideable = GetHumanReadableLabelsForInstrumentsInSourceSession();
        // Sides are taken in the reverse of StrictSides() order. With two sides labelled A then B,
        // the result is "B, A", and with one side it is just that label.
        var labels = instrumentLabelsSideable.StrictSides().Reverse().Select(side => instrumentLabelsSideable.Value(side));
        return string.Join(", ", labels);
    }

    private readonly Lazy<string> clientLabelText;

    public string ClientLabelText
    {
        get { return clientLabelText.Value; }
    }

    private string GetClientLabelText()
    {
        // The client summary is loaded for the fitting support's current client. Its first and
        // last names fill the localized format.
        var clientSummary = officeClientManager.Value.LoadClientSummary(fittingSupport.Value.ClientId);
        return string.Format(GetLocalizedString("String.TransferSettingsStartDialog.SessionInfo.Format(FirstName.SecondName)"), clientSummary.FirstName, clientSummary.LastName);
    }

    public string[] NotTransferableFunctionalitiesStrings { get; private set; }
    public string DefaultSettingsInfo { get; private set; }

    private string GetSessionInfo()
    {
        DateTime creationDate;
        bool isBinaural;
        // This is a static flag on the manager class, not a call on the injected source-session
        // instance.
        if (TransferSettingsSourceSessionManager.IsSourceSessionModified)
        {
            var instrumentInfo = GetInstrumentSelectionForSourceSession();
            // A modified source session uses its update time, and it counts as binaural when its
            // instrument selection has both sides.
            creationDate = TransferSettingsSourceSessionManager.UpdateTime;
            isBinaural = instrumentInfo.HasBoth();
        }
        else
        {
            // Two loads are needed here. The client session summary gives the active session id,
            // and that session's summary gives the creation date and instruments.
            var currentClientSessionSummary = officeSessionManager.Value.LoadClientSessionSummary(fittingSupport.Value.ClientId);
            var sessionSummary = officeSessionManager.Value.LoadSessionSummary(currentClientSessionSummary.ActiveSessionId);
            creationDate = sessionSummary.CreationDate;
            isBinaural = sessionSummary.SelectedInstruments.HasBoth();
        }

        var creationDateValue = displayDateTimeProvider.Value.ToShortDateString(creationDate, true);
        // Binaural sessions get their own format. Any other selection uses the per-side format,
        // which also receives only the date.
        if (isBinaural)
        {
            return string.Format(GetLocalizedString("String.TransferSettingsStartDialog.SessionInfo.Binaural.Format(UpdateTime)"), creationDateValue);
        }

        return string.Format(GetLocalizedString("String.TransferSettingsStartDialog.SessionInfo.Side.Format(UpdateTime)"), creationDateValue);
    }

    private Sideable<string> GetHumanReadableLabelsForInstrumentsInSourceSession()
    {
        var instrumentSelectionKey = GetInstrumentSelectionForSourceSession();
        var result = new Sideable<string>();

        // One label is built per side present in the selection. The side's name becomes part of
        // the resource key, so each side has its own format.
        foreach (var side in instrumentSelectionKey.StrictSides())
        {
            var key = instrumentSelectionKey.Value(side);
            var name = instrumentNameProvider.Value.GetLocalizedInstrumentName(key, true);
            var format = GetLocalizedString($@"String.TransferSettingsStartDialog.SessionInfo.InstrumentInfoLabel.{side}.Format(InstrumentInfoLabel)");
            result.Assign(side, string.Format(format, name));
        }
        return result;
    }

    private Sideable<InstrumentKey> GetInstrumentSelectionForSourceSession()
    {
        // A null or empty id throws here. This covers every lazy label that needs the instrument
        // selection when it is read before Initialize.
        if (string.IsNullOrEmpty(sourceSessionId))
        {
            throw new NullReferenceException("GetInstrumentInfoLabels has not found any instruments.");
        }
        return instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sourceSessionId);
    }

    private string[] CreateNotTransferableFunctionalitiesStrings()
    {
        // Compares the source session with the current fitting session, then sorts the result by
        // Name in the "TransferSettings.NotTransferableSettings" context.
        var notTransferableSettings = transferSettingsManager.Value.GetNotTransferableSettings(sourceSessionId, fittingSupport.Value.SessionId);
        var settingNameStrContainer = sortingService.Value.Sort(
            "TransferSettings.NotTransferableSettings",
            notTransferableSettings,
            setting => setting.Name);
        // Each setting becomes the resource key "String.TransferSettings.Intro.<Name>". The result
        // is a key, not localized text, unlike DefaultSettingsInfo.
        return settingNameStrContainer
            .Select(setting => $"String.TransferSettings.Intro.{setting.Name}")
            .ToArray();
    }
}
