namespace Galmeria.Phoenix.Composition;

/// <summary>
/// The generic form of <see cref="ExportAttribute"/>: exports the target class as the service
/// <typeparamref name="TService"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class ExportAttribute<TService> : ExportAttribute
{
    public ExportAttribute() : base(typeof(TService))
    {
    }
}
