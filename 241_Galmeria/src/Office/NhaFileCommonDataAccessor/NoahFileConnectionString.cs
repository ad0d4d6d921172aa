using System;
using System.Text.RegularExpressions;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// The connection string of a Noah file data provider: the file and how it is opened, written
    /// as FilePath="..." AccessMode="..." (the form the UI's office connection helper builds).
    /// </summary>
    public class NoahFileConnectionString
    {
        private static readonly Regex Pair = new Regex("(\\w+)=\"([^\"]*)\"");

        public string FilePath { get; set; }

        public NoahFileAccessMode AccessMode { get; set; }

        /// <summary>
        /// A missing AccessMode keeps the default mode; an unknown mode name throws.
        /// </summary>
        public static NoahFileConnectionString DeserializeFrom(string connectionString)
        {
            var result = new NoahFileConnectionString();
            foreach (Match match in Pair.Matches(connectionString ?? string.Empty))
            {
                string value = match.Groups[2].Value;
                switch (match.Groups[1].Value)
                {
                    case "FilePath":
                        result.FilePath = value;
                        break;
                    case "AccessMode":
                        result.AccessMode = (NoahFileAccessMode)Enum.Parse(typeof(NoahFileAccessMode), value);
                        break;
                }
            }

            return result;
        }
    }
}
