using System.Collections.Generic;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Identifies a Noah database by the aliases it is known under.
    /// </summary>
    public class NoahMobileAliases : IClientDatabaseId
    {
        public NoahMobileAliases(IReadOnlyList<string> aliases)
        {
            Aliases = aliases;
        }

        public IReadOnlyList<string> Aliases { get; }
    }
}
