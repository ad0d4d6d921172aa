using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// The directory row of one patient in a Noah file, pointing to the patient's client section.
    /// </summary>
    public interface IClientDirectoryEntry
    {
        string ClientNo { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string Guid { get; set; }
        DateTime Birthday { get; set; }
        long ClientSectionOffset { get; set; }
        IClientSection ClientSection { get; }

        void Deserialize(XmlElement xmlElement, Stream stream, IList<INoahFileImportError> errors);
    }
}
