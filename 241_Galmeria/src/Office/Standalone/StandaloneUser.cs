/*
 * Settable record of a standalone user; DataFormatVersion is nullable, so it may stay unset.
 */
namespace Galmeria.Office.Standalone
{
    public class StandaloneUser : IStandaloneUser
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Preference { get; set; }

        public int FittingModuleId { get; set; }

        public int? DataFormatVersion { get; set; }
    }
}
