/*
 * Plain data holder with two settable string properties, a description key and a file-extension
 * key.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class FileFilterData
    {
        public string DescriptionKey { get; set; }
        public string FileExtensionKey { get; set; }
    }
}
