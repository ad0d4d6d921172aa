using Syrora.SoundStudio.Localization;

namespace Syrora.SoundStudio.Data.Models
{
    /// <summary>
    /// Interface for parts of the model
    /// that have to do with titles.
    /// </summary>
    public interface ITitleModel
    {
        /// <summary>
        /// Title of a data repository object.
        /// </summary>
        IEditableLocalized<string> Title { get; set; }
    }
}
