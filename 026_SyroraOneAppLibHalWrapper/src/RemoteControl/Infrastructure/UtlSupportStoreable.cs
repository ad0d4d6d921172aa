namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

/// <summary>
/// A Representation-Model object for the persistence of Utl-Support.
/// </summary>
public sealed class UtlSupportStoreable : Storage.Contracts.Database.IStoreable
{
    /// <summary>
    /// Ctor.
    /// </summary>
    /// <param name="id">Unique Key</param>
    /// <param name="utlServices">Services</param>
    [System.Text.Json.Serialization.JsonConstructor]
    public UtlSupportStoreable(Guid id, Dictionary<string, Version> utlServices)
    {
        Id = id;
        // The dictionary is kept by reference; changing it afterwards changes what a later
        // PutAsync writes.
        UtlServices = utlServices;
    }

    /// <inheritdoc/>
    public Guid Id { get; }

    /// <summary>
    /// Collection of the services with version.
    /// </summary>
    public Dictionary<string, Version> UtlServices { get; }
}
