using System;
using Syrora.SoundStudio.Localization;

namespace Syrora.SoundStudio.Data.Observables
{
    /// <summary>
    /// Data repository-aware object.
    /// </summary>
    public interface IDataRepositoryObject
    {
        /// <summary>
        /// Id of a data repository object.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Title of a data repository object.
        /// </summary>
        IEditableLocalized<string> Title { get; set; }
    }
}
