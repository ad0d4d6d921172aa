using System.Collections.Generic;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI.Support;
/// <summary>Provides the file path of external resources. The default implementation utilizes the <see cref="ExternalResourceLocaleDictionary" /></summary>
public interface IExternalResourceFilePathResolver
{
    /// <summary>
    /// Culture and family are optional and default to null, so callers may leave either out.
    /// </summary>
    string GetFileName(string logicalFileId, CultureInfo cultureInfo = null, string family = null);

    /// <summary>
    /// Same parameters as GetFileName; by its name this one falls back to a default file.
    /// </summary>
    string GetFileNameOrDefault(string logicalFileId, CultureInfo cultureInfo = null, string family = null);

    IList<ExternalResourceLogicalFile> Files { get; }
}
