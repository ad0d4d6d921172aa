/*
 * Runs the confirmation dialog that asks whether to recompute prescribed settings for a set of
 * represcription causes, keep the current settings, or cancel. Initialize takes a
 * ReprescribeConfirmationConfig from its state argument and derives two flags that pick the header
 * and description keys: only an ACT change, or only an experience-level change. It also fills the
 * visible list of causes. AddCommands builds Yes with optional checkbox subcommands, No, and
 * Cancel when the config allows it. Refresh events change the shared config's cases afterwards.
 * Any choice sets userSelectedOption, which disables every command. Cases with an AutoFit cause
 * are finished only when a ReprescriptionSuggestedEvent arrives.
 */
namespace Galmeria.Phoenix.GenieViews.ReprescribeSettings
{
  using Galmeria.Phoenix.Application.ApplicationCore;
  using Galmeria.Phoenix.Application.BusinessTierFacade;
  using Galmeria.Phoenix.BusinessLogic;
  using Galmeria.Phoenix.BusinessLogic.ClientManager;
  using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
  using Galmeria.Phoenix.BusinessLogic.SessionManager;
  using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
  using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
  using Galmeria.Phoenix.Composition;
  using Galmeria.Phoenix.CommonUI;
  using Galmeria.Phoenix.CommonUI.Support;
  using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
  using Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;
  using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Galmeria.Phoenix.Configuration.FeatureToggles;

  [Export(typeof(ReprescribeSettingsViewModel), IsSingleton = false)]
  public class ReprescribeSettingsViewModel : ConfirmationDialogViewModelBase
  {
    /// <summary>
    /// Every resource key used here is this prefix plus suffix segments.
    /// </summary>
    private const string MessageKeyPrefix = "String.ReprescribeSettings";
    private const string ReprescribeSettingsHeader = MessageKeyPrefix + ".RecalculateFrameHeader";
    private const string ReprescribeSettingsCausesHeader = MessageKeyPrefix + ".CausesHeader";
    /// <summary>
    /// Cause labels are built as this prefix, a dot and the enum name, so a High cause yields
    /// "String.ReprescribeSettings.Cause.High".
    /// </summary>
    private static readonly string MessageForCauseKeyPrefix = MessageKeyPrefix + ".Cause";

    /// <summary>
    /// Kept as a property so OnRefreshSuggested can update its description key after the cause
    /// flags change.
    /// </summary>
    private HierarchicalUICommand ReprescribeSettingsCommand { get; set; }

    public UIDataItem AdditionalMessage { get; private set; }

    public UICollection<UIDataItem> CausesList { get; }

    public string CausesHeader
    {
      get => GetBackingValue<string>(nameof(CausesHeader));
      set
      {
        SetBackingValue(value, nameof(CausesHeader));
        RaisePropertyChanged(null, nameof(CausesHeader));
      }
    }

    /// <summary>
    /// Evaluated on every read, so it follows the current cases. Tinnitus options are hidden
    /// whenever any case has the AutoFit cause, even with tinnitus on.
    /// </summary>
    private bool showTinnitusSetting =>
      tinnitusSupport.Value.IsTinnitusOn(ActiveFittingSessionId)
      && config.Cases.Represcriptions.All(x => x.Cause != ReprescriptionCause.AutoFit);

    /// <summary>
    /// Shared with refresh handling, which replaces Cases.Represcriptions in place. Represcribe
    /// later receives this same Cases object.
    /// </summary>
    private ReprescribeConfirmationConfig config;
    /// <summary>
    /// Cached so OnRefreshSuggested can detect when a recomputed value differs and only then
    /// rewrite headers and banners.
    /// </summary>
    private bool hasOnlyActChanged;
    private bool hasOnlyExperienceLevelChanged;
    /// <summary>
    /// Null until a choice is made. Every command's can-execute check requires null, so the first
    /// choice locks the whole dialog.
    /// </summary>
    private ReprescribeSettingsSelectedOption? userSelectedOption;

    private readonly Lazy<ISessionManager> sessionManager;
    private readonly Lazy<IAutoFitManager> autoFitManager;
    private readonly Lazy<ITinnitusSupport> tinnitusSupport;
    private readonly Lazy<ITrimmerManager> trimmerManager;
    private readonly Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper;
    private readonly Lazy<IClinicalDataManager> clinicalDataManager;
    private readonly Lazy<INavigationControl> navigationControl;
    private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
    private readonly ReprescriptionHelper.Factory represcriptionHelperFactory;
    private readonly Lazy<IUsageLogger> usageLogger;
    /// <summary>
    /// MapCases drops any cause not in this set from the displayed list, for example AutoFit or
    /// NewAct. Those cases still take part in represcription.
    /// </summary>
    private readonly IReadOnlyCollection<ReprescriptionCause> listableCauses = new[] {
      ReprescriptionCause.High, ReprescriptionCause.ACTGender, ReprescriptionCause.Mpo,
      ReprescriptionCause.StandardAct, ReprescriptionCause.Tinnitus, ReprescriptionCause.StandardActv2
    };

    [ImportingConstructor]
    public ReprescribeSettingsViewModel(
      Lazy<ISessionManager> sessionManager,
      Lazy<IAutoFitManager> autoFitManager,
      Lazy<ITinnitusSupport> tinnitusSupport,
      Lazy<ITrimmerManager> trimmerManager,
      Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
      Lazy<IClinicalDataManager> clinicalDataManager,
      Lazy<INavigationControl> navigationControl,
      Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
      ReprescriptionHelper.Factory represcriptionHelperFactory,
      Lazy<IUsageLogger> usageLogger,
      IViewModelSupport viewModelSupport)
      : base(viewModelSupport)
    {
      this.sessionManager = sessionManager;
      this.autoFitManager = autoFitManager;
      this.tinnitusSupport = tinnitusSupport;
      this.trimmerManager = trimmerManager;
      this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
      this.clinicalDataManager = clinicalDataManager;
      this.navigationControl = navigationControl;
      this.remoteAssistanceStatus = remoteAssistanceStatus;
      this.represcriptionHelperFactory = represcriptionHelperFactory;
      this.usageLogger = usageLogger;
      CausesList = new UICollection<UIDataItem>();
    }

    protected ReprescriptionHelper DefaultReprescriptionHelper { get; private set; }

    public override void Initialize(object state)
    {
      // Helper built once per initialization. ReprescribeSettings uses it to apply the
      // recomputation.
      DefaultReprescriptionHelper = this.represcriptionHelperFactory(null);

      // The state must be a ReprescribeConfirmationConfig: any other type makes the cast throw,
      // and a null state leaves config null, so the next line fails.
      config = (ReprescribeConfirmationConfig)state;

      // Set before commands are built, because AddCommands adds the Cancel command only when this
      // is true.
      CanCancel = config.CanCancel;

      // Both flags need exactly one distinct cause, so at most one of them can be true.
      hasOnlyActChanged = EvaluateHasOnlyActChanged();
      hasOnlyExperienceLevelChanged = HasOnlySpecificCause(ReprescriptionCause.CombiExperienceChanged);

      if (config.AdditionalNoteKey != null)
      {
        // The note key shares the cause label prefix, so a note key of X becomes
        // "String.ReprescribeSettings.Cause.X".
        AdditionalMessage = new UIDataItem { LabelKey = $"{MessageForCauseKeyPrefix}.{config.AdditionalNoteKey}" };
      }

      // The ACT-only case also gets an info banner. OnRefreshSuggested rebuilds the same header
      // and banner choice when the flags change.
      if (hasOnlyActChanged)
      {
        CausesHeader = $"{ReprescribeSettingsCausesHeader}.Act";
        MiniBanners.Add(
          new MiniBanner { Severity = Severity.Info, LabelKey = MessageKeyPrefix + ".ActInfo" });
      }
      else if (hasOnlyExperienceLevelChanged)
      {
        CausesHeader = $"{ReprescribeSettingsCausesHeader}.ExperienceLevel";
      }
      else
      {
        CausesHeader = ReprescribeSettingsCausesHeader;
      }

      // The causes list is filled before the base initialization runs.
      RefreshCauses();

      base.Initialize();
    }

    protected override void AddCommands()
    {
      base.AddCommands();
      if (CanCancel)
      {
        // Cancel exists only for cancellable configs. InitializeConfirmationCommands relies on
        // this to discard a Cancel action otherwise.
        Commands.Add(new UICommand(ExecuteCancel, () => userSelectedOption == null)
        {
          Id = "Cancel", LabelKey = "String.ReprescribeSettings.Command.Cancel.Label"
        });
      }

      // Its description key follows the cause flags. The graphic key is set only when the feature
      // toggle is enabled.
      ReprescribeSettingsCommand = new HierarchicalUICommand(ExecuteReprescribeSettings, () => userSelectedOption == null)
      {
        Id = "Yes",
        LabelKey = "String.ReprescribeSettings.Command.Yes.Label",
        DescriptionKey = GetRecalculateFrameHeaderKey(),
        GraphicKey = IsFeatureEnabled(FeatureName.RefreshPrescribedSettingsWhenRepresribingV2) ? "CalculatePrescribedSettings" : null
      };

      Commands.Add(ReprescribeSettingsCommand);

      // Must follow the creation of ReprescribeSettingsCommand, because the subcommands are added
      // to its Subcommands collection.
      AddReprescribeSettingsSubCommands();

      var keepSettingsCommand = new HeaderedUICommand(ExecuteKeepSettings, () => userSelectedOption == null)
      {
        Id = "No",
        HeaderKey = GetKeepSettingsFrameHeaderKey(),
        LabelKey = "String.ReprescribeSettings.Command.No.Label"
      };

      // This description appears only when the tinnitus subcommand is also offered.
      if (showTinnitusSetting)
      {
        keepSettingsCommand.DescriptionKey = "String.ReprescribeSettings.Command.No.Description";
      }

      Commands.Add(keepSettingsCommand);
    }

    protected override void InitializeConfirmationCommands(
      IDictionary<string, Action> actionsMapping, IDictionary<string, Func<bool>> canExecutes = null,
      string primaryCommandId = null)
    {
      // Special keys are consumed and removed from the mapping, so the base mapping only sees what
      // is left. Single throws unless exactly one Yes and one No command already exist.
      if (actionsMapping != null)
      {
        var yesCommand = (UICommand)Commands.Single(c => c.Id == "Yes");
        var noCommand = (UICommand)Commands.Single(c => c.Id == "No");

        if (actionsMapping.TryGetValue("BeforeReprescribe", out var beforeReprescribe))
        {
          // Registered with ExecutionOrder.First, so the caller's preparation runs before the Yes
          // handler's own work.
          yesCommand.RegisterAction(beforeReprescribe, order: ExecutionOrder.First);
          actionsMapping.Remove("BeforeReprescribe");
        }

        if (actionsMapping.TryGetValue("BeforeKeepSettings", out var beforeKeepSettings))
        {
          noCommand.RegisterAction(beforeKeepSettings, order: ExecutionOrder.First);
          actionsMapping.Remove("BeforeKeepSettings");
        }

        if (actionsMapping.TryGetValue("Ok", out var executeOnConfirmation))
        {
          // The same confirmation callback is attached to both Yes and No, so the caller is
          // notified whichever of the two is chosen.
          yesCommand.RegisterAction(executeOnConfirmation);
          noCommand.RegisterAction(executeOnConfirmation);
          actionsMapping.Remove("Ok");
        }

        // When this dialog has no Cancel command, the Cancel action is removed, so the base
        // mapping never receives it.
        if (!CanCancel && actionsMapping.TryGetValue("Cancel", out var executeOnCancel))
        {
          actionsMapping.Remove("Cancel");
        }
      }

      // Commands do not close the dialog by themselves. The handlers close it by setting
      // DialogResult.
      base.MapCommandsWithUserDefinedActionsInternal(actionsMapping,
        closeDialogOnEachCommand: false,
        createCommandsIfDoNotExist: true,
        primaryCommandId: primaryCommandId);
    }

    protected override void SubscribeToEvents()
    {
      base.SubscribeToEvents();
      SubscribeToEvent<ReprescriptionSuggestedEvent>(OnReprescriptionSuggested);
      SubscribeToEvent<ReprescribeSettingsRefreshSuggestedEvent>(OnRefreshSuggested);
    }

    protected override void UnsubscribeFromEvents()
    {
      base.UnsubscribeFromEvents();
      UnsubscribeFromEvent<ReprescriptionSuggestedEvent>(OnReprescriptionSuggested);
      UnsubscribeFromEvent<ReprescribeSettingsRefreshSuggestedEvent>(OnRefreshSuggested);
    }

    private void OnRefreshSuggested(ReprescribeSettingsRefreshSuggestedEvent e)
    {
      // A null at any level of the event, or an empty array, counts as no change.
      var addNewCauses = e.NewReprescriptionCases?.Represcriptions?.Any() == true;
      var removeCauses = e.RemovedReprescriptionCases?.Represcriptions?.Any() == true;

      if (!addNewCauses && !removeCauses)
      {
        return;
      }

      if (addNewCauses)
      {
        // Existing cases win over incoming ones with the same cause.
        MergeCases(e.NewReprescriptionCases.Represcriptions);
      }

      if (removeCauses)
      {
        // This Select is re-evaluated for each case tested in the Where below, and ToArray forces
        // the filtering at once.
        var removedCauses = e.RemovedReprescriptionCases.Represcriptions
          .Select(represcription => represcription.Cause);
        config.Cases.Represcriptions =
          config.Cases.Represcriptions.Where(represcription => !removedCauses.Contains(represcription.Cause)).ToArray();
        // If every case has been removed, the dialog is cancelled with DialogResult false and
        // nothing else is refreshed.
        if (!config.Cases.Represcriptions.Any())
        {
          ExecuteCancel();
          return;
        }
      }

      // Example: cases were only NewAct and the event adds High. The cached ACT flag is true and
      // the recomputed one is false, so headers and banners are rewritten.
      var isActChangedChanged = hasOnlyActChanged != EvaluateHasOnlyActChanged();
      var isExperienceChangedChanged =
        hasOnlyExperienceLevelChanged != HasOnlySpecificCause(ReprescriptionCause.CombiExperienceChanged);
      
      if (isActChangedChanged || isExperienceChangedChanged)
      {
        hasOnlyActChanged = EvaluateHasOnlyActChanged();
        hasOnlyExperienceLevelChanged = HasOnlySpecificCause(ReprescriptionCause.CombiExperienceChanged);
        UpdateHeaders();
        UpdateBanners();
      }

      RefreshCauses();

      void UpdateHeaders()
      {
        if (hasOnlyActChanged)
        {
          CausesHeader = $"{ReprescribeSettingsCausesHeader}.Act";
        }
        else if (hasOnlyExperienceLevelChanged)
        {
          CausesHeader = $"{ReprescribeSettingsCausesHeader}.ExperienceLevel";
        }
        else
        {
          CausesHeader = ReprescribeSettingsCausesHeader;
        }

        // The Yes description depends on the same flags, so it is recomputed together with the
        // causes header.
        ReprescribeSettingsCommand.DescriptionKey = GetRecalculateFrameHeaderKey();
      }

      void UpdateBanners()
      {
        // Banners are cleared first, so the ACT info banner returns only while the dialog is still
        // in the ACT-only state.
        MiniBanners.Clear();
        if (!hasOnlyActChanged)
        {
          return;
        }

        CausesHeader = $"{ReprescribeSettingsCausesHeader}.Act";
        MiniBanners.Add(
          new MiniBanner
          {
            Severity = Severity.Info, LabelKey = MessageKeyPrefix + ".ActInfo"
          });
      }
    }

    private bool EvaluateHasOnlyActChanged()
    {
      // True when the single distinct cause is NewAct or NewActv2.
      return HasOnlySpecificCause(ReprescriptionCause.NewAct) || HasOnlySpecificCause(ReprescriptionCause.NewActv2);
    }

    private void OnReprescriptionSuggested(ReprescriptionSuggestedEvent e)
    {
      // For AutoFit cases, Yes and No only remove the correction. This event then completes the
      // choice through HandleUsersReprescriptionSelection.
      if (config.Cases.Represcriptions.Any(x => x.Cause == ReprescriptionCause.AutoFit))
      {
        HandleUsersReprescriptionSelection();
      }
    }

    private bool OfferBcInclusion()
    {
      var isInSituAudiogram = EvaluateCondition("IsInSituAudiogramSelected", false);
      // Bone conduction is offered only when the session does not already use a BC audiogram and
      // the in-situ audiogram condition is not true.
      return !clinicalDataManager.Value.IsBCAudiogramUsed(ActiveFittingSessionId) && !isInSituAudiogram;
    }

    private void MergeCases(ReprescriptionCase[] newReprescriptionCases)
    {
      // GroupBy keeps the order of first appearance and First keeps the earliest case per cause.
      // Example: existing [High, Mpo] plus new [Mpo, Tinnitus] gives [High, existing Mpo,
      // Tinnitus].
      var newCases = config.Cases.Represcriptions.Concat(newReprescriptionCases).GroupBy(x => x.Cause)
        .Select(x => x.First()).ToArray();
      config.Cases.Represcriptions = newCases;
    }

    private void RefreshCauses()
    {
      CausesList.Reset(MapCases());
    }

    private IEnumerable<UIDataItem> MapCases()
    {
      // Custom message keys replace the whole cause-based list, with no filtering or merging.
      if (config.CustomCauseMessageKeys is not null && config.CustomCauseMessageKeys.Any())
      {
        return MapCustomMessages();
      }

      var represcriptionCases = config.Cases.Represcriptions.Where(r => IsCauseListable(r.Cause)).ToArray();

      // Merge combi causes with equivalent non-combi causes.
      // Doesn't affect which setting needs to be updated during represcribe.
      (ReprescriptionCause combiCause, ReprescriptionCause nonCombiCause)[] mergeableCauses =
      {
        (ReprescriptionCause.MpoWithTinnitus, ReprescriptionCause.Mpo),
        (ReprescriptionCause.StandardActWithTinnitus, ReprescriptionCause.StandardAct),
        (ReprescriptionCause.HighWithTinnitus, ReprescriptionCause.High), 
        (ReprescriptionCause.ACTGenderWithTinnitus, ReprescriptionCause.ACTGender)
      };

      for (var i = 0; i < mergeableCauses.Length; i++)
      {
        var mergeableCause = mergeableCauses[i];
        var combiCauseExists = represcriptionCases.Any(c => c.Cause == mergeableCause.combiCause);
        var nonCombiCauseExists = represcriptionCases.Any(c => c.Cause == mergeableCause.nonCombiCause);

        if (combiCauseExists && nonCombiCauseExists)
        {
          represcriptionCases = represcriptionCases.Where(c => c.Cause != mergeableCause.nonCombiCause).ToArray();
        }
      }

      // Each remaining case becomes one label built from its enum name.
      return represcriptionCases.Select(r => new UIDataItem { LabelKey = $"{MessageForCauseKeyPrefix}.{r.Cause}" });
    }

    private bool IsCauseListable(ReprescriptionCause cause)
    {
      return listableCauses.Contains(cause);
    }

    private IEnumerable<UIDataItem> MapCustomMessages()
    {
      return
        config.CustomCauseMessageKeys.Select(r => new UIDataItem { LabelKey = MessageForCauseKeyPrefix + "." + r });
    }

    private void ExecuteReprescribeSettings()
    {
      // Recorded before branching, so all commands become disabled straight away.
      userSelectedOption = ReprescribeSettingsSelectedOption.Represcribe;

      if (config.Cases.Represcriptions.Any(x => x.Cause == ReprescriptionCause.AutoFit))
      {
        OnAutoFitOK();
      }
      else
      {
        HandleUsersReprescriptionSelection();
      }
    }

    private void ExecuteKeepSettings()
    {
      // Same routing as Yes, but records KeepSettings.
      userSelectedOption = ReprescribeSettingsSelectedOption.KeepSettings;

      if (config.Cases.Represcriptions.Any(x => x.Cause == ReprescriptionCause.AutoFit))
      {
        OnAutoFitOK();
      }
      else
      {
        HandleUsersReprescriptionSelection();
      }
    }

    private void OnAutoFitOK()
    {
      // Only the correction is removed here. The dialog stays open until OnReprescriptionSuggested
      // calls HandleUsersReprescriptionSelection.
      autoFitManager.Value.RemoveCorrection(ActiveFittingSessionId);
    }

    private void HandleUsersReprescriptionSelection()
    {
      // When the event arrives with no choice recorded, the choice is treated as KeepSettings.
      // This also ensures Value is non-null for logging below.
      userSelectedOption ??= ReprescribeSettingsSelectedOption.KeepSettings;

      // NewAct takes precedence: if it is present, only the latest audiogram is applied, and the
      // predicted RECD step is skipped.
      if (config.Cases.Represcriptions.Any(x => x.Cause == ReprescriptionCause.NewAct))
      {
        sessionManager.Value.UseLatestAudiogram(ActiveFittingSessionId);
      }
      else if (config.Cases.Represcriptions.Any(x =>
                 new[] { ReprescriptionCause.NewActv2, ReprescriptionCause.ChangeAdaptChannelsForAct }.Contains(
                   x.Cause)))
      {
        sessionManager.Value.UseLatestPredictedRecd(ActiveFittingSessionId);
      }

      // Recomputation happens only for Represcribe. Keeping settings still applies the mandatory
      // tinnitus adjustment when tinnitus is on.
      if (userSelectedOption == ReprescribeSettingsSelectedOption.Represcribe)
      {
        ReprescribeSettings();
      }
      else if (userSelectedOption == ReprescribeSettingsSelectedOption.KeepSettings
               && tinnitusSupport.Value.IsTinnitusOn(ActiveFittingSessionId))
      {
        tinnitusSupport.Value.PerformMandatoryTinnitusAdjustment(ActiveFittingSessionId);
      }

      usageLogger.Value.LogReprescribeSettingsSelectedOption(userSelectedOption.Value);

      // The dialog closes as confirmed only after the session updates and logging are done.
      DialogResult = true;
    }

    private void ExecuteCancel()
    {
      userSelectedOption = ReprescribeSettingsSelectedOption.Cancel;

      // The dialog result is set before the Cancel choice is logged.
      DialogResult = false;

      usageLogger.Value.LogReprescribeSettingsSelectedOption(userSelectedOption.Value);
    }

    private void ReprescribeSettings()
    {
      // Subcommand checkbox states become the options. A subcommand that was never added counts as
      // unchecked, for example IncludeBC when BC inclusion was not offered.
      var yesCommand = (HierarchicalUICommand)Commands.Single(c => c.Id == "Yes");
      var options = new ReprescriptionOptions
      {
        ReprescribeTinnitus = yesCommand.Subcommands.FirstOrDefault(c => c.Id == "SubYesTinnitus")?.IsChecked ?? false,
        ReprescribeFrequencyLowering =
          yesCommand.Subcommands.FirstOrDefault(c => c.Id == "SubYesFrequencyLowering")?.IsChecked ?? false,
        IncludeBC = yesCommand.Subcommands.FirstOrDefault(c => c.Id == "SubYesIncludeBc")?.IsChecked ?? false
      };

      // Receives config.Cases, including any cases merged or removed by refresh events.
      DefaultReprescriptionHelper.Represcribe(ActiveFittingSessionId, config.Cases, false, options);

      // BC inclusion is logged as a change only when its checkbox was ticked.
      if (options.IncludeBC)
      {
        usageLogger.Value.BcInclusionChanged(
          bcInclusionValue: true, BcInclusionSource.ReprescriptionDialog);
      }
    }

    private string GetRecalculateFrameHeaderKey()
    {
      // Priority order: ACT-only, then experience-level-only, then remote in-situ, then the
      // default key.
      if (hasOnlyActChanged)
      {
        return ReprescribeSettingsHeader + ".Act";
      }

      if (hasOnlyExperienceLevelChanged)
      {
        return ReprescribeSettingsHeader + ".ExperienceLevel";
      }

      return IsRemoteInSituAudiometry() ? ReprescribeSettingsHeader + ".RemoteInSitu" : ReprescribeSettingsHeader;
    }

    private bool HasOnlySpecificCause(ReprescriptionCause cause)
    {
      // A null config, Cases or Represcriptions gives an empty sequence. Repeated cases with the
      // same cause count as one.
      var represcriptedCauses = config?.Cases?.Represcriptions?
        .Select(x => x.Cause)
        .Distinct()
      ?? Enumerable.Empty<ReprescriptionCause>();
      
      // Example: causes [NewAct, NewAct] reduce to one distinct value, so the check returns true
      // for NewAct; [NewAct, High] returns false.
      return represcriptedCauses.Count() == 1 && represcriptedCauses.Single() == cause;
    }

    private string GetKeepSettingsFrameHeaderKey()
    {
      return IsRemoteInSituAudiometry()
        ? MessageKeyPrefix + ".KeepSettingsFrameHeader.RemoteInSitu"
        : MessageKeyPrefix + ".KeepSettingsFrameHeader";
    }

    private bool IsRemoteInSituAudiometry()
    {
      // RA is on for a remote InSituAudiometry
      if (remoteAssistanceStatus.Value.IsOff || config == null || config.Cases == null)
      {
        return false;
      }

      // True only when remote assistance is on, a NewAct case exists, and the current navigation
      // task is "InSituAudiometry".
      return config.Cases.Represcriptions.Any(x => x.Cause == ReprescriptionCause.NewAct)
             && navigationControl.Value.Task == "InSituAudiometry";
    }

    private void AddReprescribeSettingsSubCommands()
    {
      if (OfferBcInclusion())
      {
        // Its action does nothing; only IsChecked matters, and ReprescribeSettings reads it. It
        // starts unchecked, while the tinnitus and frequency lowering options start checked.
        var bcCommand = new UICommand(() => { }, () => userSelectedOption == null)
        {
          Id = "SubYesIncludeBc", LabelKey = "String.ReprescribeSettings.Command.IncludeBc.Label", IsChecked = false
        };
        ReprescribeSettingsCommand.Subcommands.Add(bcCommand);
      }

      if (showTinnitusSetting)
      {
        var tinnitusCommand = new UICommand(() => { }, () => userSelectedOption == null)
        {
          Id = "SubYesTinnitus",
          LabelKey = "String.ReprescribeSettings.Command.IncludeTinnitus.Label",
          DescriptionKey = "String.ReprescribeSettings.Command.No.Description",
          IsChecked = true
        };
        ReprescribeSettingsCommand.Subcommands.Add(tinnitusCommand);
      }

      // Like the tinnitus option, frequency lowering is not offered when any case has the AutoFit
      // cause.
      var frequencyLoweringOn =
        frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(ActiveFittingSessionId, trimmerManager.Value)
        && config.Cases.Represcriptions.All(x => x.Cause != ReprescriptionCause.AutoFit);

      if (frequencyLoweringOn)
      {
        var frequencyLoweringCommand = new UICommand(() => { }, () => userSelectedOption == null)
        {
          Id = "SubYesFrequencyLowering",
          LabelKey = "String.ReprescribeSettings.Command.IncludeFrequencyLowering.Label",
          IsChecked = true
        };
        ReprescribeSettingsCommand.Subcommands.Add(frequencyLoweringCommand);
      }
    }
  }
}
