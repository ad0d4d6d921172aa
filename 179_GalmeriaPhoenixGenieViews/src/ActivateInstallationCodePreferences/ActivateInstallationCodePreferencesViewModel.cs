/*
 * This view model takes an installation code from the user and passes it to the instrument
 * selection support when the apply command runs. It then turns the returned result into a
 * localized header and a list of messages. The result property drives the display, because
 * assigning it rebuilds the header and messages. After an apply, an activation event is published
 * unless the result is null or asks for a silicon firmware update.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ActivateInstallationCodePreferences
{
  [Export(
    new Type[]
    {
      typeof(ActivateInstallationCodePreferencesViewModel)
    }, 
    IsSingleton = false)]
  public class ActivateInstallationCodePreferencesViewModel : PhoenixViewModelBase
  {
    // The support is resolved lazily, on the first apply rather than at construction.
    readonly Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport;

    public UICollection<string> CodeResultMessages { get;  } = new UICollection<string>();

    [ImportingConstructor]
    public ActivateInstallationCodePreferencesViewModel(
      Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
      IViewModelSupport viewModelSupport)
      : base(viewModelSupport)
    {
      this.instrumentSelectionSupport = instrumentSelectionSupport;
    }

    public string Code { get => this.GetBackingValue<string>(); set => SetBackingValue(value); }

    public IUICommand ApplyCodeCommand { get; private set; }

    public string CodeResultHeader { get => this.GetBackingValue<string>(); set => this.SetBackingValue(value); }
    // Every assignment, including null, stores the value and then rebuilds the header and
    // messages.
    private ActivateInstrumentsResult? CodeResult { get => this.GetBackingValue<ActivateInstrumentsResult?>(); set { SetBackingValue(value); UpdateMessages(); } }

    protected override void AddCommands()
    {
      base.AddCommands();
      this.ApplyCodeCommand = new UICommand(this.ExecuteApplyCode, this.CanExecuteApplyCode) { LabelKey = "String.Preferences.ActivateInstallationCode.Command.Apply.Label" };
      // Starting with a null result clears the header and messages through the setter.
      CodeResult = null;
    }

    public override string HelpId => "Help.36A_MenuPreferences_CustomizeSoftware_AddRemInstr";

    [LanguageChangeAware]
    private void UpdateMessages()
    {
      this.CodeResultMessages.Clear();

      if (CodeResult == null)
      {
        this.CodeResultHeader = null;
        return;
      }

      // Resource keys are built from the result's enum name, so SiliconFirmwareUpdateRequired
      // reads the key
      // String.Preferences.ActivateInstallationCode.SiliconFirmwareUpdateRequired.Header.
      this.CodeResultHeader = this.GetLocalizedString("String.Preferences.ActivateInstallationCode." + CodeResult.Value.ToString() + ".Header");
      this.CodeResultMessages.Add(this.GetLocalizedString("String.Preferences.ActivateInstallationCode." + CodeResult.Value.ToString() + ".Message1"));
      var message2 = this.GetLocalizedString("String.Preferences.ActivateInstallationCode." + CodeResult.Value.ToString() + ".Message2");
      // The second message is optional and is added only when its lookup returns a non-empty
      // string.
      if (!string.IsNullOrEmpty(message2)) 
        this.CodeResultMessages.Add(message2);
    }

    private void ExecuteApplyCode()
    {
      this.CodeResult = this.instrumentSelectionSupport.Value.ActivateDeactivateInstruments(this.Code);

      // Results that are null or request a firmware update are shown to the user but not announced
      // to other listeners.
      if (CodeResult != null && CodeResult != ActivateInstrumentsResult.SiliconFirmwareUpdateRequired)
      {
        PublishEvent(new InstrumentActivationEvent { ActivationResult = CodeResult.Value });
      }
    }

    private bool CanExecuteApplyCode()
    {
      // The apply command stays disabled while the code is null or empty.
      return !string.IsNullOrEmpty(this.Code);
    }
  }
}
