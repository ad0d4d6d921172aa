namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces.Preservers
{
    /// <summary>
    /// Keeps the source's autophone program link across the program transfer.
    /// </summary>
    public interface IAutophonePreserver
    {
        Sideable<AutophoneState> PreserveState(SessionData sessionData);

        void ApplyPreservedState(SessionData sessionData, Sideable<AutophoneState> preservedState);
    }
}
