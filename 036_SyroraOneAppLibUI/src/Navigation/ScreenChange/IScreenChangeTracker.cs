namespace Syrora.OneApp.Lib.UI.Navigation.ScreenChange;

/// <summary>
/// The screens shown, as their page types, from the moment of subscription.
/// </summary>
public interface IScreenChangeTracker : IObservable<Type>
{
}
