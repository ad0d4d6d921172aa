namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ConnectDetectStatusType
    {
        None,
        MedicalRisk,
        BlockingWarning,
        Warning,
        ImportantNotBlocking
    }
}
