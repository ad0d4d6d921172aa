/*
 * Holds the state for editing and saving an audible contrast threshold (ACT) score for the current
 * fitting session. Text typed into ActInput is trimmed and parsed through ActValueHelper. That
 * sets ActValue, ActInputState and the localized ActError, and ActValue in turn drives the
 * severity title and the floating label. Initialize must run before any refresh, because it
 * creates the commands that UpdateIsActMeasured touches and it records the starting value for
 * IsCurrentActValueDifferentThanInitial. Saving writes the value with the current time for the
 * session; clearing it outside standalone mode restores the latest audiogram's value instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI.Support.Personalization
{
  public class ActData : PhoenixLanguageAwareBase, IPersonalizationMethodDetails
  {
    #region fields

    private readonly Lazy<IClinicalDataManager> clinicalDataManager;
    private readonly Lazy<IFittingSupport> fittingSupport;
    private readonly Lazy<IPhoenixStringResolver> stringResolver;
    private readonly Lazy<IDateTimeProvider> dateTimeProvider;
    private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
    private readonly Lazy<IConditionCatalog> conditionCatalog;
    private readonly Lazy<IOfficeClientManager> officeClientManager;
    private readonly Lazy<ICommandCatalog> commandCatalog;
    private readonly Lazy<IUiResourceManager> uiResourceManager;

    /// <summary>
    /// Modification time read from the session. DateTime.MinValue means there is no date, and the
    /// last-edit label is then hidden.
    /// </summary>
    private DateTime actModificationDate;
    /// <summary>
    /// ActValue as captured by Initialize, used as the baseline for the 0.01-tolerance comparison.
    /// </summary>
    private double? initialActValue;
    private string actInput;

    /// <summary>
    /// Resource key of the current validation message, kept so that a language change can
    /// re-resolve it. An empty key means there is no error.
    /// </summary>
    private string errorStringKey = string.Empty;

    #endregion

    #region constructors

    public ActData(
      Lazy<IClinicalDataManager> clinicalDataManager,
      Lazy<IFittingSupport> fittingSupport,
      Lazy<IPhoenixStringResolver> stringResolver,
      Lazy<IDateTimeProvider> dateTimeProvider,
      Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
      Lazy<IConditionCatalog> conditionCatalog,
      Lazy<IOfficeClientManager> officeClientManager,
      Lazy<ICommandCatalog> commandCatalog,
      Lazy<IUiResourceManager> uiResourceManager)
    {
      this.clinicalDataManager = clinicalDataManager;
      this.fittingSupport = fittingSupport;
      this.stringResolver = stringResolver;
      this.dateTimeProvider = dateTimeProvider;
      this.displayDateTimeProvider = displayDateTimeProvider;
      this.conditionCatalog = conditionCatalog;
      this.officeClientManager = officeClientManager;
      this.commandCatalog = commandCatalog;
      this.uiResourceManager = uiResourceManager;

      ActInput = string.Empty;
      ActError = string.Empty;
    }

    #endregion

    #region properties

    public PersonalizationMethods PersonalizationMethod => PersonalizationMethods.AudibleContrastThreshold;

    public string ActInput
    {
      get { return actInput; }
      set
      {
        // Null is ignored rather than treated as clearing, so the previous text stays.
        if (value == null)
        {
          return;
        }

        value = value.Trim();
        // Only a real change after trimming re-parses; typing " 5" over "5" does nothing.
        if (!string.Equals(value, actInput))
        {
          actInput = value;
          RaisePropertyChanged("ActInput");

          double? inputAsNumber;
          // ActValue follows any parseable text even when it is invalid. For example, "20" sets
          // ActValue to 20 with state OutOfRange, while unparseable text sets it to null.
          ActInputState = ActValueHelper.ParseAndValidate(value, out inputAsNumber);
          ActValue = inputAsNumber;

          // An empty box is not flagged while typing; SaveActValue decides later whether emptiness
          // is allowed.
          if (ActInputState == ActInputState.EmptyScore)
          {
            ActInputState = ActInputState.Valid;
          }

          ShowState(ActInputState);
        }
      }
    }

    public double? ActValue
    {
      get
      {
        return GetBackingValue<double?>();
      }
      private set
      {
        // An unchanged value skips both the store and the floating-label refresh. Stored values
        // pass through EnsureNonNegativeZero.
        if (value != ActValue)
        {
          SetBackingValue(value.EnsureNonNegativeZero());
          UpdateFloatingLabelText();
        }
      }
    }

    public string ActTitle
    {
      get
      {
        return GetBackingValue<string>();
      }
      private set
      {
        SetBackingValue(value);
      }
    }

    public string ActError
    {
      get
      {
        return GetBackingValue<string>();
      }
      private set
      {
        SetBackingValue(value);
      }
    }

    public bool IsActMeasured
    {
      get
      {
        return GetBackingValue<bool>();
      }
      private set
      {
        SetBackingValue(value);
      }
    }

    public bool IsEditValueModeOn
    {
      get
      {
        return GetBackingValue<bool>();
      }
      private set
      {
        // Title and floating label both depend on edit mode, so every set rebuilds them, even when
        // the value is unchanged.
        SetBackingValue(value);
        UpdateActTitle();
        UpdateFloatingLabelText();
      }
    }

    public ActInputState ActInputState
    {
      get
      {
        return GetBackingValue<ActInputState>();
      }
      private set
      {
        SetBackingValue(value);
      }
    }

    public string[] RangeLabels
    {
      get { return GetBackingValue<string[]>(); }
      private set { SetBackingValue(value); }
    }

    public string LastModificationDateLabel
    {
      get { return GetBackingValue<string>(); }
      private set { SetBackingValue(value); }
    }

    public string FloatingLabelText
    {
      get { return GetBackingValue<string>(); }
      private set { SetBackingValue(value); }
    }

    public UICommand SaveActValueCommand { get; private set; }

    public UICommand SaveInitialActValueCommand { get; private set; }

    public UICommand EnterEditModeCommand { get; private set; }

    public UICommand CancelEditModeCommand { get; private set; }

    public UICommand ActWebsiteCommand { get; private set; }

    #endregion

    #region methods

    /// <summary>
    /// Only a valid entry can be unsaved, and empty text counts only when removal is allowed.
    /// Otherwise the parsed ActValue is compared exactly with the value currently stored for the
    /// session.
    /// </summary>
    public bool HasUnsavedData()
    {
      if (ActInputState != ActInputState.Valid)
      {
        return false;
      }

      if (string.IsNullOrEmpty(ActInput) && !CanRemoveAct())
      {
        return false;
      }

      var currentActValue = clinicalDataManager.Value.GetAudibleContrastThresholdValue(fittingSupport.Value.SessionId);
      return ActValue != currentActValue;
    }

    /// <summary>
    /// Order matters: the commands must exist before ForceUpdate, because UpdateIsActMeasured
    /// refreshes EnterEditModeCommand. The baseline is captured only after ForceUpdate has loaded
    /// the session value.
    /// </summary>
    public void Initialize()
    {
      InitializeCommands();
      InitializeRangeLabels();
      ForceUpdate();
      SetCurrentActValueAsInitial();
    }

    public void ForceUpdate()
    {
      var actValue = clinicalDataManager.Value.GetAudibleContrastThresholdValue(fittingSupport.Value.SessionId);
      RefreshAct(actValue);
    }

    public void ForceUpdateAndSaveValueToSession(double? actValue)
    {
      // The flag is read before RefreshAct changes it, so the save path reflects the state before
      // this value arrived.
      bool wasActMeasured = IsActMeasured;
      RefreshAct(actValue);

      if (wasActMeasured)
      {
        SaveActValue();
      }
      else
      {
        SaveInitialActValue();
      }
    }

    /// <summary>
    /// The text is replaced only when its formatted form differs, which avoids re-validating.
    /// ActValue is then assigned the exact number, because the text keeps at most one decimal.
    /// Finally the flags and the date label are reloaded.
    /// </summary>
    private void RefreshAct(double? actValue)
    {
      var newActInput = ConvertActDoubleToString(actValue);
      if (!newActInput.Equals(actInput))
      {
        ActInput = newActInput;
      }

      ActValue = actValue;

      FixActInputFormatting();
      UpdateIsActMeasured(actValue);
      ReadAndUpdateModificationDate();
    }

    public UICommand GetActiveSaveCommand()
    {
      // Before anything is measured, the initial-save command applies; after that, the regular
      // save applies.
      if (!IsActMeasured)
      {
        return SaveInitialActValueCommand;
      }

      return SaveActValueCommand;
    }

    public bool IsCurrentActValueDifferentThanInitial()
    {
      return !initialActValue.EqualsWithTolerance(ActValue, 0.01);
    }

    private void SetCurrentActValueAsInitial()
    {
      initialActValue = ActValue;
    }

    private void InitializeCommands()
    {
      SaveInitialActValueCommand = new UICommand(SaveInitialActValue)
      {
        LabelKey = "String.Common.Command.Save.Label",
        IsPreferred = true
      };

      SaveActValueCommand = new UICommand(SaveActValue)
      {
        LabelKey = "String.Common.Command.Save.Label",
        IsPreferred = true
      };

      // Enter is executable only outside edit mode, and cancel only inside it.
      EnterEditModeCommand = new UICommand(EnterEditMode,
        () => !IsEditValueModeOn)
      {
        LabelKey = "String.PersonalProfile.PersonalizationMethod.Act.EnterEditMode.Label"
      };

      CancelEditModeCommand = new UICommand(CancelEditMode,
        () => IsEditValueModeOn)
      {
        LabelKey = "String.Common.Command.Cancel.Label"
      };

      ActWebsiteCommand = new UICommand(() =>
      {
        commandCatalog.Value.GetCommand("OpenWebsite").Execute(GetActWebPageLink());
      });
    }

    /// <summary>
    /// Chooses the error key for a state and writes non-valid states back so that bindings see
    /// them; Valid only clears the key. The message text is resolved in
    /// LanguageChangeAwareUpdateError.
    /// </summary>
    private void ShowState(ActInputState actInputState)
    {
      switch (actInputState)
      {
        case ActInputState.Valid:
          errorStringKey = string.Empty;
          break;
        case ActInputState.EmptyScore:
          errorStringKey = "String.PersonalProfile.PersonalizationMethod.Act.InvalidInput.EmptyScore";
          ActInputState = actInputState;
          break;
        case ActInputState.WrongFormat:
        case ActInputState.OutOfRange:
          errorStringKey = "String.PersonalProfile.PersonalizationMethod.Act.InvalidInput.WrongValue";
          ActInputState = actInputState;
          break;
        case ActInputState.TooManyDecimals:
          errorStringKey = "String.PersonalProfile.PersonalizationMethod.Act.InvalidInput.TooManyDecimals";
          ActInputState = actInputState;
          break;
      }

      LanguageChangeAwareUpdateError();
    }

    [LanguageChangeAware]
    private void LanguageChangeAwareUpdateError()
    {
      if (!string.IsNullOrWhiteSpace(errorStringKey))
      {
        ActError = stringResolver.Value.GetString(errorStringKey);
      }
      else
      {
        ActError = string.Empty;
      }
    }

    [LanguageChangeAware]
    private void InitializeRangeLabels()
    {
      // The labels are in ascending order, matching the Normal, Mild, Moderate and Severe
      // thresholds in PersonalizationActSeverityConverter.
      var ranges = new[]
      {
        stringResolver.Value.GetString("String.PersonalProfile.Act.Normal"),
        stringResolver.Value.GetString("String.PersonalProfile.Act.Mild"),
        stringResolver.Value.GetString("String.PersonalProfile.Act.Moderate"),
        stringResolver.Value.GetString("String.PersonalProfile.Act.Severe")
      };

      RangeLabels = ranges;
    }

    private void SaveInitialActValue()
    {
      // The state lands in actFromInput and the number in parsingResult. Unlike SaveActValue,
      // empty text is never accepted here and shows the EmptyScore message.
      var actFromInput = ActValueHelper.ParseAndValidate(ActInput, out var parsingResult);
      StoreActOrShowError(actFromInput, parsingResult);
    }

    private void StoreActOrShowError(ActInputState actInputState, double? act)
    {
      if (actInputState == ActInputState.Valid)
      {
        StoreActDetailsInSession(act);
        // On success the text is re-formatted from the number; for example, "07" becomes "7".
        FixActInputFormatting(act);
      }
      else
      {
        ShowState(actInputState);
      }
    }

    private void SaveActValue()
    {
      // Empty text counts as a removal only when CanRemoveAct allows it. ShowState runs either
      // way, so a successful save clears the error.
      var actState = ActValueHelper.ParseAndValidate(actInput, out var parsedAct);

      if (actState == ActInputState.EmptyScore && CanRemoveAct())
      {
        actState = ActInputState.Valid;
      }

      if (actState == ActInputState.Valid)
      {
        StoreActAndFixInput(parsedAct);
      }

      ShowState(actState);
    }

    private void StoreActDetailsInSession(double? actValue)
    {
      // Outside standalone mode, null means removal, and the session falls back to the latest
      // audiogram's value rather than being cleared. In standalone mode, null is written directly
      // with the current time.
      if (!actValue.HasValue && !IsStandalone()) // remove Act value
      {
        RestoreActFromNoah();
      }
      else
      {
        clinicalDataManager.Value.SetAudibleContrastThresholdValue(fittingSupport.Value.SessionId, actValue, dateTimeProvider.Value.GetNow());
      }

      UpdateIsActMeasured(actValue);
    }

    private void RestoreActFromNoah()
    {
      var noahAudiogram = officeClientManager.Value.LoadLatestAudiogram(fittingSupport.Value.ClientId);

      if (noahAudiogram != null)
      {
        var actValue = noahAudiogram.AudibleContrastThreshold;
        // DateTime.MinValue marks that there is no date, which hides the last-edit label.
        var creationTime = actValue.HasValue ? noahAudiogram.CreationDate : DateTime.MinValue;

        clinicalDataManager.Value.SetAudibleContrastThresholdValue(fittingSupport.Value.SessionId, noahAudiogram.AudibleContrastThreshold, creationTime);
      }
      else
      {
        // With no audiogram, the session value is cleared with the same no-date marker.
        clinicalDataManager.Value.SetAudibleContrastThresholdValue(fittingSupport.Value.SessionId, null, DateTime.MinValue);
      }
    }

    private void EnterEditMode()
    {
      if (IsEditValueModeOn == false)
      {
        ActInputState = ActInputState.Valid;
        IsEditValueModeOn = true;
      }
    }

    private void CancelEditMode()
    {
      if (IsEditValueModeOn)
      {
        // Reloads the stored session value, discarding the typed text, before errors are cleared
        // and edit mode is left.
        ForceUpdate();
        ActInputState = ActInputState.Valid;
        ShowState(ActInputState);
        IsEditValueModeOn = false;
      }
    }

    /// <summary>
    /// Standalone mode always allows removal. Otherwise removal is refused only when the session
    /// value and its date both equal the latest audiogram's, because removing would just restore
    /// that same value.
    /// </summary>
    private bool CanRemoveAct()
    {
      if (IsStandalone())
      {
        return true;
      }

      var audiogram = officeClientManager.Value.LoadLatestAudiogram(fittingSupport.Value.ClientId);
      var clinicalActValue = clinicalDataManager.Value.GetAudibleContrastThresholdValue(fittingSupport.Value.SessionId);
      var clinicalActTime = clinicalDataManager.Value.GetActModificationDate(fittingSupport.Value.SessionId);

      if (audiogram != null && audiogram.AudibleContrastThreshold != null && audiogram.AudibleContrastThreshold.Value == clinicalActValue && audiogram.CreationDate == clinicalActTime)
      {
        return false;
      }

      return true;
    }

    private bool IsStandalone()
    {
      // The catalog condition is evaluated with a null argument.
      return conditionCatalog.Value.GetCondition("IsStandalone")(null);
    }

    private void StoreActAndFixInput(double? act)
    {
      StoreActDetailsInSession(act);
      FixActInputFormatting();
    }

    private void FixActInputFormatting()
    {
      FixActInputFormatting(ActValue);
    }

    private void FixActInputFormatting(double? act)
    {
      ActInput = ConvertActDoubleToString(act);
    }

    private string ConvertActDoubleToString(double? act)
    {
      if (!act.HasValue)
      {
        return string.Empty;
      }

      // Keeps at most one decimal using the current culture's separator; for example, 5.0 gives
      // "5" and 3.5 gives "3.5". A comma separator still re-parses, because ParseAndValidate
      // accepts both separators.
      return act.Value.ToString("0.#");
    }

    private void UpdateIsActMeasured(double? act)
    {
      IsActMeasured = act.HasValue;
      // A missing value forces edit mode on so that one can be entered; a present value turns edit
      // mode off.
      IsEditValueModeOn = !IsActMeasured;
      EnterEditModeCommand.Refresh();
      UpdateActTitle();
    }

    [LanguageChangeAware]
    private void UpdateActTitle()
    {
      // The key is built by suffix. A shown value appends the severity enum name, so 8 gives
      // "...Title.Moderate". Edit mode appends "EditAct.Label" or "EnterAct.Label", depending on
      // whether a value was measured.
      var translationKey = "String.PersonalProfile.PersonalizationMethod.Act.Title.";
      if (ActValue.HasValue && IsEditValueModeOn == false)
      {
        var tuple = GetSeverity(ActValue.Value);
        var severity = tuple.Value;
        translationKey += severity.ToString();
        ActTitle = stringResolver.Value.GetString(translationKey);
      }
      else
      {
        if (IsEditValueModeOn)
        {
          if (IsActMeasured)
          {
            translationKey += "EditAct.Label";
          }
          else
          {
            translationKey += "EnterAct.Label";
          }
        }

        ActTitle = stringResolver.Value.GetString(translationKey);
      }
    }

    [LanguageChangeAware]
    private void UpdateFloatingLabelText()
    {
      var act = ActValue;
      // No floating label is shown while the value is missing or being edited.
      if (act == null || IsEditValueModeOn)
      {
        FloatingLabelText = null;
        return;
      }

      var labelFormat = stringResolver.Value.GetString("String.PersonalProfile.Act.SliderFloatingLabel.Format(Severity.Value)");
      var severity = GetSeverity(act.Value).Key;

      // The format receives the localized severity label and the raw value, for example "Mild" and
      // 5.5.
      FloatingLabelText = string.Format(labelFormat, severity, act.Value);
    }

    private void ReadAndUpdateModificationDate()
    {
      actModificationDate = clinicalDataManager.Value.GetActModificationDate(fittingSupport.Value.SessionId);
      UpdateLastModificationDateLabel();
    }

    private bool IsLastModificationDateValid(DateTime date)
    {
      return date != DateTime.MinValue;
    }

    [LanguageChangeAware]
    private void UpdateLastModificationDateLabel()
    {
      var template = stringResolver.Value.GetString("String.PersonalProfile.PersonalizationMethod.Act.LastEditDate.Format(Date)");
      var date = displayDateTimeProvider.Value.ToShortDateString(actModificationDate);

      // The label stays empty without a valid date.
      LastModificationDateLabel = IsLastModificationDateValid(actModificationDate) ? string.Format(template, date) : string.Empty;
    }

    private KeyValuePair<string, PersonalizationActSeverity> GetSeverity(double act)
    {
      // Returns the localized label as Key and the severity enum as Value.
      var severity = PersonalizationActSeverityConverter.FromValue(act);
      var severityStringKey = PersonalizationActSeverityConverter.ToPersonalProfileLabelKey(severity);
      return new KeyValuePair<string, PersonalizationActSeverity>(stringResolver.Value.GetString(severityStringKey), severity);
    }

    private string GetActWebPageLink()
    {
      // A missing resource manager or market falls back to the general link; only the market id
      // "US" uses its own key.
      var marketId = uiResourceManager.Value?.CurrentMarket?.Id;
      var linkKey = marketId == "US" ? "String.PersonalProfile.PersonalizationMethod.Act.AboutAct.Url.Market.US" : "String.PersonalProfile.PersonalizationMethod.Act.AboutAct.Url";
      return stringResolver.Value.GetBrandedString(linkKey);
    }

    #endregion
  }
}
