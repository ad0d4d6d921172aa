namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Defines the different definition types there are in the Metax schema.
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// Zero marks content whose kind was not set.
        /// </summary>
        Undefined = 0,
        BuildTime = 1,
        Runtime = 2,
        // The chip service's name of the build-time content (118 builds its build-time variables from it).
        Data = BuildTime,
    }
}
