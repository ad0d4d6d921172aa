using System;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Raised when a document has been updated in the backend.
/// </summary>
/// <param name="documentId">The ID of the updated document.</param>
/// <param name="documentVersion">The version of the updated document.</param>
/// <param name="document">The contents of the updated document.</param>
public delegate void DocumentUpdatedEventHandler(string documentId, Version documentVersion, XElement document);
