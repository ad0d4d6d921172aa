namespace Galmeria.Phoenix.Composition;

/// <summary>
/// Declares that the constructor param must only include an instance of the target <see cref="Type"/>.
/// </summary>
/// <remarks>
/// <para>
/// If <see cref="ServiceName"/> is null or empty the default instance will be set as a parameter when creating the instance,
/// otherwise the named instance will be used.
/// </para>
/// If <see cref="IsOptional"/> is false or not specified, the container will raise an exception
/// if the service reference in <see cref="ServiceName"/> is not found, otherwise the param will be null.
/// </remarks>
[System.AttributeUsage(System.AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
public class InstanceAttribute : Attribute
{
    /// <summary>
    /// Gets the instance name the constructor param refers to
    /// </summary>
    public string? ServiceName { get; }

    /// <summary>
    /// Gets or sets a value indicating whether or not the instance is optional.
    /// </summary>
    public bool IsOptional { get; set; } = false;

    /// <summary>
    /// Leaves ServiceName null, which selects the default instance of the parameter type.
    /// </summary>
    public InstanceAttribute()
    { }

    /// <summary>
    /// Blank or whitespace names throw, so a null ServiceName always means the default instance.
    /// </summary>
    public InstanceAttribute(string serviceName)
    {
        if (string.IsNullOrWhiteSpace(serviceName))
        {
            throw new System.ArgumentException("The name of the named instance need to be set");
        }

        // IsOptional is still set separately, in the attribute's named-argument syntax.
        ServiceName = serviceName;
    }
}
