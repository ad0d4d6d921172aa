namespace Syrora.OneApp.Lib.UI.Core.Navigation;

/// <summary>
/// The screens shown, as their page types, from the moment of subscription.
/// </summary>
public interface IScreenChangeTracker : IObservable<Type>
{
}
