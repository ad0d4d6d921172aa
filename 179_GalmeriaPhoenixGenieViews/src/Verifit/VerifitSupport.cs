/*
 * Serves as a single shared helper for the Verifit steps. It defines the preference paths that
 * steps read and builds picture keys for the measurement instructions. It closes floating graphs
 * for each side by looking up commands in the command catalog, and it reports the measuring,
 * connecting, connected and simulation states by evaluating named conditions from the condition
 * catalog. Both catalogs and the logger are lazy, so they are resolved only on first use.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.Composition;

using MeasurementMethod = Galmeria.Phoenix.BusinessLogic.MeasurementMethod;

namespace Galmeria.Phoenix.GenieViews.Verifit;

/// <summary>
/// The service is exported as a singleton, so every step shares one instance; it keeps no per-step
/// state apart from the lazy catalog references.
/// </summary>
[Export(typeof(IVerifitSupport), IsSingleton = true)]
public sealed class VerifitSupport : IVerifitSupport, ILoggable
{
  private readonly Lazy<IConditionCatalog> conditionCatalog;
  private readonly Lazy<ICommandCatalog> commandCatalog;

  private readonly Lazy<ILogging<VerifitSupport>> logging;

  /// <summary>
  /// The logger import is optional; when it is absent, the null-conditional gives null instead of
  /// throwing.
  /// </summary>
  public ILogging Logging => logging?.Value;

  /// <summary>
  /// Enables or disables the VerifitStepMeasurementOptions and VerifitStepMeasurementStart.
  /// </summary>
  public static PreferencePath SelectedMeasurementModulePreferencePath
  {
    get;
  } = new PreferencePath
  {
    Category = "MeasurementModules",
    Element = "AutoFitModules"
  };

  public static PreferencePath VerifitInputLevelsPreferencePath
  {
    get;
  } = new PreferencePath
  {
    Category = "Graph",
    Context = "Clfs",
    Element = "InputLevels"
  };

  public static PreferencePath VerifitIpAddressPreferencePath
  {
    get;
  } = new PreferencePath
  {
    Category = "Clfs",
    Element = "DeviceAddress"
  };

  public static PreferencePath VerifitHostnamePreferencePath
  {
    get;
  } = new PreferencePath
  {
    Category = "Clfs",
    Element = "DeviceHostname"
  };

  public static PreferencePath VerifitAddressTypePreferencePath
  {
    get;
  } = new()
  {
    Category = "MeasurementModules",
    Element = "VerifitAddressType"
  };

  public static PreferencePath MaxSPLPreferencePath
  {
    get;
  } = new()
  {
    Category = "MeasurementModules",
    Element = "MaxSPL"
  };

  /// <summary>
  /// Initializes a new instance of the <see cref="VerifitSupport"/> class.
  /// </summary>
  [ImportingConstructor]
  public VerifitSupport(
    Lazy<IConditionCatalog> conditionCatalog,
    Lazy<ICommandCatalog> commandCatalog,
    [Instance(IsOptional = true)] Lazy<ILogging<VerifitSupport>> logging = null)
  {
    this.logging = logging;
    this.conditionCatalog = conditionCatalog;
    this.commandCatalog = commandCatalog;
  }

  public bool IsVerifitSelectedInPreferences(IPreferenceManager preferenceManager)
  {
    // Any other value gives false, and so does a null string.
    return preferenceManager.GetPreference<string>(SelectedMeasurementModulePreferencePath) == "VerifitLink";
  }

  public string MeasurementGraphicKey(
    DeviceInfo deviceInfo, MeasurementMethod method)
  {
    // Falls back to Unknown when no device info is given, so a key is still built; for example,
    // null info with AutoFit gives "Instructions.Unknown.AutoFit".
    var model = DeviceModel.Unknown;

    if (deviceInfo is not null)
    {
      model = deviceInfo.Model;
    }

    var graphicDefinitionKey = $"Instructions.{model}.{method}";
    this.Log().Debug($"Verifit picture key: {graphicDefinitionKey}");

    return graphicDefinitionKey;
  }

  public bool CanRunBothMeasurement(DeviceInfo deviceInfo, MeasurementMethod method)
  {
    // With a null deviceInfo the lifted comparison is false, so the method returns false without
    // throwing.
    return deviceInfo?.Model == DeviceModel.HA2 && method == MeasurementMethod.AutoFit;
  }

  public void CloseFloatingGraphs(string floatingGraphName)
  {
    // A null name closes nothing.
    if (floatingGraphName is not null)
    {
      // Walks every StrictSide value but always uses program slot One; a command whose CanExecute
      // is false is skipped rather than executed.
      foreach (StrictSide strictSide in Enum.GetValues(typeof(StrictSide)))
      {
        var graphName = new GraphName(floatingGraphName, strictSide, ProgramSlot.One);
        var command = commandCatalog.Value.GetCommand(graphName.CloseFloatingGraphCommandId);
        if (command.CanExecute(null))
        {
          command.Execute(null);
        }
      }
    }
  }

  /// <summary>
  /// Ids under which the condition catalog is queried by the state properties below.
  /// </summary>
  public const string MeasuringConditionId = "Verifit.IsMeasuring";
  public const string ConnectingConditionId = "Verifit.IsConnecting";
  public const string ConnectedConditionId = "Verifit.IsConnected";

  public const string CanConfigureVerifitId = "Verifit.CanConfigureVerifit";
  public const string IsMuteHiStopPendingId = "Verifit.IsMuteHiStopPending";
  public const string IsInSimulationModeId = "Verifit.IsInSimulationMode";

  public bool IsMeasuringOrConnecting
  {
    get
    {
      var isMeasuring = conditionCatalog.Value.GetCondition(MeasuringConditionId);
      // A condition that is not registered counts as false; registered conditions are invoked with
      // a null argument.
      var measuring = isMeasuring != null && isMeasuring(null);

      var isConnecting = conditionCatalog.Value.GetCondition(ConnectingConditionId);
      var connecting = isConnecting != null && isConnecting(null);

      // True while either a measurement or a connection attempt is in progress, which is what
      // VerifitStepViewModelBase uses to block step changes.
      return measuring || connecting;
    }
  }

  public bool IsConnected
  {
    get
    {
      var condition = conditionCatalog.Value.GetCondition(ConnectedConditionId);
      return condition != null && condition(null);
    }
  }

  public bool IsInSimulationMode()
  {
    var condition = conditionCatalog.Value.GetCondition(IsInSimulationModeId);
    return condition != null && condition(null);
  }
}
