/*
 * Writes an XML element to a file at the given path.
 */
using System.Xml.Linq;

namespace Syrora.MpHal.ChipService;

public interface IDump
{
    void DumpToFile(XElement xml, string filePath);
}
