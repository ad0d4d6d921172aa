/*
 * Drives the dialog for the binaural sound field assist step, and its buttons depend on the
 * measurement mode read at Initialize. In on-ear mode it offers Skip and Stop. Skip asks the Clfs
 * manager to skip the assist and leaves the dialog open. Stop stops the measurement and closes the
 * dialog. The dialog also closes when an assist-performed or device-error event arrives for the
 * current fitting session. In test-box mode it stops the measurement at once and offers only Ok,
 * which closes the dialog.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

[Export(new Type[] { typeof(VerifitBinauralSoundFieldAssistViewModel)}, IsSingleton = false)]
public class VerifitBinauralSoundFieldAssistViewModel : ConfirmationDialogViewModelBase
{
    private readonly Lazy<IVerifitConfigurationFlow> verifitConfigurator;
    private readonly Lazy<IClfsManager> clfsManager;
    private readonly Lazy<IFittingSupport> fittingSupport;
    // Snapshot of the configured mode, taken in Initialize; it decides which commands are added
    // and which message keys are used.
    protected MeasurementMethod Mode;

    public string Message { get; protected set; }
    // Evaluated on every read, so the title is localized again each time it is read; it is empty
    // until UpdateMessages sets TitleResolver.
    public override string Title => TitleResolver == null ? string.Empty : TitleResolver.Invoke();
    protected override string CancelCommandId => CancelCommandResolver();
    // Subclasses override this to mark Skip as the preferred on-ear command.
    protected virtual bool IsSkipPreferred => false;

    [ImportingConstructor]
    public VerifitBinauralSoundFieldAssistViewModel(IViewModelSupport viewModelSupport, Lazy<IVerifitConfigurationFlow> verifitConfigurator, Lazy<IClfsManager> clfsManager, Lazy<IFittingSupport> fittingSupport)
        : base(viewModelSupport)
    {
        this.verifitConfigurator = verifitConfigurator;
        this.clfsManager = clfsManager;
        this.fittingSupport = fittingSupport;
    }

    public override void Initialize()
    {
        // AddCommands and UpdateMessages both branch on Mode, so it is assigned before
        // base.Initialize and UpdateMessages run.
        Mode = verifitConfigurator.Value.CurrentMode;
        base.Initialize();
        UpdateMessages();
        // In test-box mode the measurement is stopped as soon as the dialog initializes; in on-ear
        // mode this call does nothing.
        StopTestBoxMeasurement();
    }

    protected override void AddCommands()
    {
        base.AddCommands();

        if (Mode == MeasurementMethod.OnEar)
        {
            AddOnEarCommands();
        }
        else
        {
            AddTestBoxCommands();
        }
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        SubscribeToEvent<BinauralSoundFieldAssistPerformedEvent>(OnBinauralSoundFieldAssistPerformed);
        SubscribeToEvent<DeviceErrorOccurredEvent>(OnDeviceErrorOccured);
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();

        UnsubscribeFromEvent<BinauralSoundFieldAssistPerformedEvent>(OnBinauralSoundFieldAssistPerformed);
        UnsubscribeFromEvent<DeviceErrorOccurredEvent>(OnDeviceErrorOccured);
    }

    protected virtual void UpdateMessages()
    {
        // For Mode OnEar the key becomes String.VerifitBinauralSoundFieldAssist.OnEar.Message.
        Message = GetLocalizedString($"String.VerifitBinauralSoundFieldAssist.{Mode}.Message");
        TitleResolver = () => GetLocalizedString($"String.VerifitBinauralSoundFieldAssist.{Mode}.Title");
    }

    private void StopAction()
    {
        // Reads the live mode rather than the Mode snapshot; only on-ear needs stopping here,
        // because a test-box measurement was already stopped in Initialize.
        if (verifitConfigurator.Value.CurrentMode == MeasurementMethod.OnEar)
        {
            string fittingSessionId = fittingSupport.Value.SessionId;

            clfsManager.Value.StopMeasurement(fittingSessionId);
        }

        DialogResult = true;
    }

    private void SkipAction()
    {
        // Does not set DialogResult; the dialog stays open until the matching performed or error
        // event closes it.
        clfsManager.Value.SkipBinauralSoundFieldAssist(fittingSupport.Value.SessionId);
    }

    private void StopTestBoxMeasurement()
    {
        if (verifitConfigurator.Value.CurrentMode == MeasurementMethod.TestBox)
        {
            string fittingSessionId = fittingSupport.Value.SessionId;
            clfsManager.Value.StopMeasurement(fittingSessionId);
        }
    }

    private void AddTestBoxCommands()
    {
        Commands.Add(
            new UICommand(StopAction, () => true)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label"
            });
    }

    private void AddOnEarCommands()
    {
        Commands.Add(new UICommand(SkipAction, () => true)
        {
            Id = "Skip",
            LabelKey = "String.VerifitBinauralSoundFieldAssist.Command.Skip.Label",
            IsPreferred = IsSkipPreferred
        });

        Commands.Add(new UICommand(StopAction, () => true)
        {
            Id = "Stop",
            LabelKey = "String.VerifitBinauralSoundFieldAssist.Command.Stop.Label",
        });
    }

    private void OnBinauralSoundFieldAssistPerformed(BinauralSoundFieldAssistPerformedEvent e)
    {
        // Events from other fitting sessions are ignored, so they cannot close this dialog.
        if (e.FittingSessionId == fittingSupport.Value.SessionId)
        {
            DialogResult = true;
        }
    }

    private void OnDeviceErrorOccured(DeviceErrorOccurredEvent e)
    {
        if (e.FittingSessionId == fittingSupport.Value.SessionId)
        {
            DialogResult = true;
        }
    }

    private string CancelCommandResolver()
    {
        // Maps cancel to the id of a command added for the mode: Ok for test-box and Stop
        // otherwise.
        return verifitConfigurator.Value.CurrentMode == MeasurementMethod.TestBox ? "Ok" : "Stop";
    }
}
