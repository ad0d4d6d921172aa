namespace Syrora.OneApp.Module.HearingFitness.Core.Bindings;

/// <summary>
/// A bound value that is either still loading or loaded.
/// </summary>
public abstract record LoadProperty<T>
{
    public abstract bool IsLoading { get; }
}

public sealed record LoadingProperty<T> : LoadProperty<T>
{
    public override bool IsLoading => true;
}

public sealed record LoadedProperty<T>(T Value) : LoadProperty<T>
{
    public override bool IsLoading => false;
}
