namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// The brand workflows' name for unloading the current session.
    /// </summary>
    internal class BrandsUnloadCurrentSessionCommand : UnloadCurrentSessionCommand
    {
        public override string Id { get { return "BrandsUnloadCurrentSessionCommand"; } }
    }
}
