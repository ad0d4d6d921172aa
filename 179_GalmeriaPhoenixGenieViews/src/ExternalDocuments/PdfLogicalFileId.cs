/*
 * Names the logical identifiers of external PDF documents. Every identifier begins with IS_, and
 * the string value, not the constant name, is what identifies the file.
 */
namespace Galmeria.Phoenix.GenieViews.ExternalDocuments
{
    public static class PdfLogicalFileId
    {
        public const string CableGuide = "IS_CABLE_GUIDE";
        public const string TinnitusChecklist = "IS_TINNITUSCHECKLIST";
        public const string BimodalInfo = "IS_BIMODALINFO";
        public const string CrosInfo = "IS_CROSINFO";
        public const string TechnicalMeasurementGuide = "IS_TECHNICAL_MEASUREMENT_GUIDE";
        public const string EarlyListeningFunction = "IS_EARLYLISTENINGFUNCTION";
        public const string ChildrenHomeInventory = "IS_CHILDRENHOMEINVENTORY";
        /// <summary>
        /// Acronyms stay in capitals in these constant names; the values are all upper case, such
        /// as IS_CHILDFAMILYMEMBER.
        /// </summary>
        public const string CHILDFamilyMember = "IS_CHILDFAMILYMEMBER";
        public const string PEACHRatingScale = "IS_PEACHRATINGSCALE";
        public const string PEACHScoreSheet = "IS_PEACHSCORESHEET";
    }
}
