/*
 * Wizard steps numbered from 1: GetReady is 1, Update is 2 and Finish is 3.
 */
namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    public enum DemoFlexWizardStep
    {
        GetReady = 1,
        Update,
        Finish,
    }
}
