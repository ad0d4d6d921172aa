namespace Syrora.SoundStudio.Data.Package
{
#pragma warning disable SA1300 // Element must begin with upper-case letter
    /// <summary>
    /// Kinds of package parts for compar
    /// </summary>
    internal enum PackagePartKind
    {
        /// <summary>
        /// Any file that is part of the content repository.
        /// </summary>
        Content,

        /// <summary>
        /// Package part corresponding to HCP configuration data.
        /// </summary>
        HcpData,

        /// <summary>
        /// Package part corresponding to customer metadata.
        /// </summary>
        CustomerData,

        /// <summary>
        /// Package part corresponding to audio interface configuration data.
        /// </summary>
        AudioData,
    }
#pragma warning restore SA1300 // Element must begin with upper-case letter
}
