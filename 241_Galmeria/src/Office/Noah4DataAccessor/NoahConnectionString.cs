namespace Galmeria.Office.Noah4DataAccessor
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// The connection string of the Noah 4 data provider, written as Key="value" pairs like the
    /// Noah file connection string; an empty string keeps every default.
    /// </summary>
    public class NoahConnectionString
    {
        private static readonly Regex Pair = new Regex("(\\w+)=\"([^\"]*)\"");

        /// <summary>
        /// True when the module is started by Noah only to print.
        /// </summary>
        public bool RegisterAsNoahPrint { get; set; }

        public static NoahConnectionString DeserializeFrom(string connectionString)
        {
            var result = new NoahConnectionString();
            foreach (Match match in Pair.Matches(connectionString ?? string.Empty))
            {
                if (match.Groups[1].Value == "RegisterAsNoahPrint")
                {
                    result.RegisterAsNoahPrint = bool.Parse(match.Groups[2].Value);
                }
            }

            return result;
        }
    }
}
