using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
  /// <summary>
  /// The auto phone view model.
  /// </summary>
  [Export(typeof(AutoPhoneData), IsSingleton = false)]
  public class AutoPhoneData : NotifyPropertyChanged
  {
    [ImportingConstructor]
    public AutoPhoneData(AutoPhoneSideData.Factory autoPhoneSideDataFactory)
    {
      // Each ear gets its own side data instance, created through the factory with the side fixed
      // for its lifetime.
      this.Left = autoPhoneSideDataFactory(StrictSide.Left);
      this.Right = autoPhoneSideDataFactory(StrictSide.Right);
    }

    /// <summary>
    /// Factory for auto phone view models.
    /// </summary>
    [ImportingFactory]
    public delegate AutoPhoneData Factory();

    /// <summary>
    /// Left side <see cref="AutoPhoneSideData"/>.
    /// </summary>
    public AutoPhoneSideData Left { get; }

    /// <summary>
    /// Right side <see cref="AutoPhoneSideData"/>.
    /// </summary>
    public AutoPhoneSideData Right { get; }

    /// <summary>
    ///   Obtain/prepare all necessary data to allow presentation.
    /// </summary>
    public void Initialize()
    {
      // Both ears are always handled together, left before right; the same holds for subscribing
      // and unsubscribing.
      this.Left.Initialize();
      this.Right.Initialize();
    }

    /// <summary>
    /// Subscribes to configuration events.
    /// </summary>
    public void SubscribeToEvents()
    {
      this.Left.SubscribeToEvents();
      this.Right.SubscribeToEvents();
    }

    /// <summary>
    /// Unsubscribe from configuration events.
    /// </summary>
    public void UnsubscribeFromEvents()
    {
      this.Left.UnsubscribeFromEvents();
      this.Right.UnsubscribeFromEvents();
    }
  }
}
