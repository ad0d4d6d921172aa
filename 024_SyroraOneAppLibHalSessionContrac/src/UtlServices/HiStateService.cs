namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices
{
    /// <summary>
    /// Defines the hi state service.
    /// </summary>
    public abstract class HiStateService : UtlService
    {
        /// <inheritdoc />
        public override string Name => "hi_state";

        /// <inheritdoc />
        public override bool Required => true;
    }
}
