namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Interface of ClientSection
    /// </summary>
    public interface IClientSection
    {
        /// <summary>
        /// Client related data.
        /// </summary>
        INoahClient Client { get; }

        /// <summary>
        /// Release cache immediately
        /// </summary>
        /// <returns>Success or failure of releasing cache.</returns>
        bool ReleaseCache();
    }
}
