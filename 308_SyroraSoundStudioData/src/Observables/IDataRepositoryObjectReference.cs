using System;

namespace Syrora.SoundStudio.Data.Observables
{
    /// <summary>
    /// Data repository-aware reference to an object.
    /// </summary>
    public interface IDataRepositoryObjectReference
    {
        /// <summary>
        /// Id of a referenced data repository object.
        /// </summary>
        Guid RefId { get; }

        /// <summary>
        /// Title of a referenced data repository object.
        /// </summary>
        string RefTitle { get; }
    }
}
