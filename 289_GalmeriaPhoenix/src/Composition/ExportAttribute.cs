namespace Galmeria.Phoenix.Composition;

/// <summary>
/// The Export attribute marks the target class to be exported as a specific service as well as
/// publish the services it require to function again to be satisfied.
/// </summary>
/// <remarks>
/// <para>
/// The target class must have exactly one constructor marked with the <see cref="ImportingConstructorAttribute"/>
/// unless it has no construction param requirements.
/// </para>
/// For each additional service to export the target class must be marked with a new instanced of this attribute.
/// For each service exported the <seealso cref="ImportingConstructorAttribute"/> need to be updated.
/// </remarks>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class ExportAttribute : Attribute
{
    /// <summary>
    /// Gets the instance name under which the service type is registered
    /// </summary>
    public string? ServiceName { get; }

    /// <summary>
    /// Gets the services types, the target service will be exported as.
    /// </summary>
    public Type[] ServiceTypes { get; private set; }

    /// <summary>
    /// Gets or sets the service types the target class is exported as (the named-argument form).
    /// </summary>
    public Type[] Implements { get => ServiceTypes; set => ServiceTypes = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the service type is a singleton service.
    /// If <see cref="IsSingleton"/> is false, the service instance is transient.
    /// </summary>
    public bool IsSingleton { get; set; } = false;

    /// <summary>
    /// Create an instance whose service types are given by <see cref="Implements"/>; without them the class is
    /// exported as itself only.
    /// </summary>
    public ExportAttribute()
    {
        ServiceTypes = Array.Empty<Type>();
    }

    /// <summary>
    /// Create an instance of the <see cref="ExportAttribute"/> class with the <paramref name="serviceTypes"/> param.
    /// </summary>
    /// <param name="serviceTypes">The service types the target class will be exported as</param>
    public ExportAttribute(params Type[] serviceTypes)
    {
        // The parameterless form must name at least one service type; an attribute with nothing to
        // export is rejected when the attribute is read.
        if (serviceTypes is null || serviceTypes.Length == 0)
        {
            throw new ArgumentException($"The {nameof(serviceTypes)} param list cannot be null or empty.");
        }

        // Each entry is checked separately, because params allows a call such as Export(typeof(A),
        // null).
        if (serviceTypes.Any(x => x is null))
        {
            throw new ArgumentException("The serviceType cannot be null.");
        }

        // The array is stored as passed, without a copy, so ServiceName stays null and the default
        // instance is registered.
        ServiceTypes = serviceTypes;
    }

    /// <summary>
    /// One service type named as the callers name it (<c>[Export(type: typeof(IX))]</c>).
    /// </summary>
    public ExportAttribute(Type type)
        : this(new[] { type })
    {
    }

    /// <summary>
    /// The form with the lifetime given positionally (<c>[Export(new[] { typeof(X) }, false)]</c>, as 179's view
    /// models write it): <paramref name="isSingleton"/> sets <see cref="IsSingleton"/>.
    /// </summary>
    public ExportAttribute(Type[] serviceTypes, bool isSingleton)
        : this(serviceTypes)
    {
        IsSingleton = isSingleton;
    }

    /// <summary>
    /// Create an instance of the <see cref="ExportAttribute"/> class with the <paramref name="serviceName"/>
    /// and <paramref name="serviceTypes"/> params..
    /// </summary>
    /// <param name="serviceName">The name of the named service instance</param>
    /// <param name="serviceTypes">The service types the target class will be exported as</param>
    public ExportAttribute(string serviceName, params Type[] serviceTypes)
    {
        // Whitespace-only names are rejected as well, so a named export always carries a usable
        // name.
        if (string.IsNullOrWhiteSpace(serviceName))
        {
            throw new ArgumentException("The name of the named instance need to be set.");
        }

        // Unlike the unnamed constructor, an empty type list is accepted here, so a named export
        // may declare no service types.
        if (serviceTypes.Any(x => x is null))
        {
            throw new ArgumentException("The serviceType cannot be null.");
        }

        ServiceName = serviceName;
        ServiceTypes = serviceTypes;
    }
}
