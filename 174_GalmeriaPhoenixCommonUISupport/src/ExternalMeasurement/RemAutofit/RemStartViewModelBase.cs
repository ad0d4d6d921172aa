using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.CommonUI;

#pragma warning disable CA1303

namespace Galmeria.Phoenix.CommonUI.Support.ExternalMeasurement.RemAutofit;

/// <summary>
/// Base class for view models that start a REM procedure.
/// </summary>
public abstract class RemStartViewModelBase : PhoenixViewModelBase
{
    /// <summary>
    /// These ids connect subcommands to the selected protocol; GetSelectedProtocol has to return
    /// exactly one of them for the selection to be found.
    /// </summary>
    private const string InsertionGainProtocolId = "InsertionGain";
    private const string SpeechMappingProtocolId = "SpeechMapping";
    /// <summary>
    /// Preference Manager.
    /// </summary>
    protected readonly Lazy<IPreferenceManager> preferenceManager;
    /// <summary>
    /// TinnitusSupport implementation.
    /// </summary>
    protected readonly Lazy<ITinnitusSupport> tinnitusSupport;
    /// <summary>
    /// View controller.
    /// </summary>
    protected readonly Lazy<IViewController> viewController;
    /// <summary>
    /// REM AutoFit preference manager.
    /// </summary>
    protected readonly Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager;
    /// <summary>
    /// Key of the insertion gain protocol label.
    /// </summary>
    protected string InsertionGainProtocolLabelKey;
    /// <summary>
    /// Key of the speech mapping protocol label.
    /// </summary>
    protected string SpeechMappingProtocolLabelKey;

    /// <summary>
    /// Initializes a new instance of the <see cref="RemStartViewModelBase"/> class.
    /// </summary>
    /// <param name="preferenceManager">Preference manager.</param>
    /// <param name="tinnitusSupport">TinnitusSupport implementation.</param>
    /// <param name="viewController">View controller.</param>
    /// <param name="viewModelSupport">An instance of the ViewModelSupport class.</param>
    /// <param name="autoFitPreferenceManager">An instance of AutoFit preference manager.</param>
    protected RemStartViewModelBase(
        Lazy<IPreferenceManager> preferenceManager,
        Lazy<ITinnitusSupport> tinnitusSupport,
        Lazy<IViewController> viewController,
        IViewModelSupport viewModelSupport,
        Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager)
        : base(viewModelSupport)
    {
        this.preferenceManager = preferenceManager;
        this.tinnitusSupport = tinnitusSupport;
        this.viewController = viewController;
        this.autoFitPreferenceManager = autoFitPreferenceManager;
    }

    /// <summary>
    /// Gets the flag indicates whether the REM procedure can be started.
    /// </summary>
    protected bool IsRemAvailable { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether CLFS REM procedure can be operated.
    /// </summary>
    public bool IsClfsAvailable
    {
        get
        {
            return this.GetBackingValue<bool>(nameof(IsClfsAvailable));
        }

        protected set
        {
            this.SetBackingValue(value, nameof(IsClfsAvailable));
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the protocol command.
    /// </summary>
    public HierarchicalUICommand ProtocolCommand { get; set; }

    /// <summary>
    /// Adds command to the command list.
    /// </summary>
    protected override void AddCommands()
    {
        // The main command is also disabled while the VerifitView is open, but the protocol
        // subcommands check only IsRemAvailable.
        this.ProtocolCommand = new HierarchicalUICommand(
            this.StartMeasurement,
            () => this.IsRemAvailable && !this.viewController.Value.IsInActiveViews("VerifitView"));

        this.ProtocolCommand.Subcommands.Add(new UICommand(this.SelectInsertionGainProtocol, () => this.IsRemAvailable)
        {
            Id = InsertionGainProtocolId,
            LabelKey = this.InsertionGainProtocolLabelKey,
        });

        this.ProtocolCommand.Subcommands.Add(new UICommand(this.SelectSpeechMappingProtocol, () => this.IsRemAvailable)
        {
            Id = SpeechMappingProtocolId,
            LabelKey = this.SpeechMappingProtocolLabelKey,
        });

        // Derived classes must set the two label keys and IsClfsAvailable before this runs,
        // because the labels and the initial selection are captured here.
        this.ProtocolCommand.SelectedSubcommand = this.ProtocolCommand.Subcommands.FirstOrDefault(c => c.Id == this.GetSelectedProtocol());
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        this.SubscribeToEvent<PreferenceChangedEvent>(this.OnPreferenceChanged);
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        this.UnsubscribeFromEvent<PreferenceChangedEvent>(this.OnPreferenceChanged);
    }

    /// <summary>
    /// Empty hook; derived classes override it to react to preference changes.
    /// </summary>
    protected virtual void OnPreferenceChanged(PreferenceChangedEvent e)
    {
    }

    protected void SelectInsertionGainProtocol()
    {
        this.autoFitPreferenceManager.Value.SetRemProcedure(RemProcedure.InsertionGain);
    }

    protected void SelectSpeechMappingProtocol()
    {
        this.autoFitPreferenceManager.Value.SetRemProcedure(RemProcedure.SpeechMapping);
    }

    /// <summary>
    /// Opens the measurement and performs the measurement.
    /// </summary>
    protected virtual void OpenClfs()
    {
    }

    /// <summary>
    /// Opens the measurement and performs the measurement.
    /// </summary>
    protected virtual void OpenAutofit()
    {
    }

    private string GetSelectedProtocol()
    {
        // When CLFS is available, speech mapping is always chosen, whatever protocol is stored in
        // preferences.
        return this.autoFitPreferenceManager.Value.GetRemProcedure() == RemProcedure.SpeechMapping || this.IsClfsAvailable ?
            SpeechMappingProtocolId : InsertionGainProtocolId;
    }

    private void StartMeasurement()
    {
        // CLFS takes precedence; AutoFit is opened only when CLFS is not available.
        if (this.IsClfsAvailable)
        {
            this.OpenClfs();
        }
        else
        {
            this.OpenAutofit();
        }
    }
}
