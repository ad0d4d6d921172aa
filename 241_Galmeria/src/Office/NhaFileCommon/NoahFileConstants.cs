namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Constants used when reading / writing a session.
    /// </summary>
    public static class NoahFileConstants
    {
        /// <summary>
        /// Defines the size of one entry in the ClientDirectory section of StorageFile.
        /// </summary>
        public const int ClientEntryLength = 96;

        /// <summary>
        /// Mask to determine if a section is compressed or not.
        /// </summary>
        public const uint CompressedSectionMask = 0x80000000;

        /// <summary>
        /// Error constants.
        /// </summary>
        public static class Errors
        {
            /// <summary>
            /// Error string when creating a NoahAction failed.
            /// </summary>
            public const string ImportErrorNoahAction = "ImportError_NoahAction";

            /// <summary>
            /// Error string when creating a NoahSession failed.
            /// </summary>
            public const string ImportErrorNoahSession = "ImportError_NoahSession";
        } // NoahFileConstants.Errors
    } // NoahFileConstants

    /// <summary>
    /// Defines the types of sections used in the Storage file.
    /// </summary>
    /// <remarks>
    /// They've got to reside both here in the NhaFileCommon assembly and also in the Blob class
    /// in the DataAccessLayerFile namespace. A change in one place must lead to a change in the other place.
    /// </remarks>
    public enum SectionType : uint
    {
        /// <summary>
        /// Root section
        /// </summary>
        Root = 1,

        /// <summary>
        /// Client directory section
        /// </summary>
        ClientDirectory = 2,

        /// <summary>
        /// User section
        /// </summary>
        User = 3,

        /// <summary>
        /// Miscellaneous section
        /// </summary>
        Misc = 4,

        /// <summary>
        /// Client section
        /// </summary>
        Client = 5
    } // SectionType
}
