using System;
using System.Net;
using System.Text.Json.Serialization;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Result from a PCS query with given result type.
/// </summary>
/// <typeparam name="T">The type of the <see cref="Data"/>.</typeparam>
[Serializable]
public class PcsQueryResult<T>
{
    /// <summary>
    /// JsonInclude makes System.Text.Json serialize these properties. Exception, HttpStatusCode and
    /// Result carry no such attribute.
    /// </summary>
    [JsonInclude]
    public T Data { get; set; }
    [JsonInclude]
    public string ErrorMessage { get; set; }
    
    /// <summary>
    /// If an error occured, this will contain the exception that PCS experienced.
    /// </summary>
    public Exception Exception { get; set; }

    /// <summary>
    /// The HTTP status code returned by the query.
    /// </summary>
    public HttpStatusCode HttpStatusCode { get; set; }

    /// <summary>
    /// Indicates whether the query succeeded or failed.
    /// </summary>
    public PcsResult Result { get; set; }
}
