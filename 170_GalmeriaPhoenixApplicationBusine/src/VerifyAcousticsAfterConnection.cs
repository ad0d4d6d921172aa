namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Asks to verify the acoustics once the instruments are connected (VerifyAcousticsLogic).
    /// </summary>
    internal class VerifyAcousticsAfterConnection : VerifyAcousticsCommand
    {
        public override string Id { get { return "VerifyAcousticsAfterConnection"; } }

        public override void Execute(object parameter)
        {
            CreateLogic().VerifyAcousticsAfterConnection();
        }
    }
}
