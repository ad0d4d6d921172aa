namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// External Id provider
    /// </summary>
    public interface IIdProvider
    {
        /// <summary>
        /// String equal to the Id
        /// </summary>
        string Id { get; }
    }
}
