/*
 * Troubleshooting cases for the wizard, running from NoScenario at 0 to Unknown at 5.
 */
namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    public enum DemoFlexWizardTroubleshootScenario
    {
        NoScenario,
        CommunicationMediumIsNotAvailable,
        InstrumentLowBattery,
        InstrumentIsNotAvailable,
        ReconnectFailed,
        Unknown
    }
}
