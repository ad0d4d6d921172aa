/*
 * Parses a tab-separated stream into a map from the second field to the integer in the third,
 * ignoring the first field. For example, "x\tpage.html\t17" maps "page.html" to 17. Lines without
 * exactly three fields, or with a non-integer third field, are skipped. A later duplicate key
 * overwrites an earlier one, and the reader disposes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Galmeria.Phoenix.CommonUI.Support.Help
{
	public static class HelpMappingReader
	{
		public static IReadOnlyDictionary<string, int> FromStream(Stream headerStream)
		{
			if (headerStream == null)
			{
				throw new ArgumentNullException(nameof(headerStream));
			}

			var helpMapping = new Dictionary<string, int>();
			using (var reader = new StreamReader(headerStream))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string[] values = line.Split('\t');
					if (values.Length != 3)
					{
						continue;
					}

					string htmlFileName = values[1];
					if (int.TryParse(values[2], out int headerId))
					{
						helpMapping[htmlFileName] = headerId;
					}
				}
			}

			return helpMapping;
		}
	}
}
