namespace Syrora.OneApp.Lib.UI.Automation;

/// <summary>
/// Automation ids of the remote control's views (Area_Screen_Element_Type, as in AutomationId).
/// </summary>
public static class RemoteControl
{
    public const string GoToPairingFlowView_Title_Label = "RemoteControl_GoToPairingFlowView_Title_Label";
    public const string GoToPairingFlowView_PairingIllustration_Image = "RemoteControl_GoToPairingFlowView_PairingIllustration_Image";
    public const string GoToPairingFlowView_Description_Label = "RemoteControl_GoToPairingFlowView_Description_Label";
    public const string GoToPairingFlowView_PairNow_Button = "RemoteControl_GoToPairingFlowView_PairNow_Button";
}
