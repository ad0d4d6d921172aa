/*
 * Holds factory delegates supplied by composition and hands out tinnitus controls through the
 * ITinnitusControlFactory interface. It is exported as a singleton, but each Get method calls its
 * delegate, so the controls it returns come from non-singleton exports and are new instances. Only
 * the max-wearing-time control needs an argument, the side, which is passed straight through to
 * that control's constructor.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Tinnitus;

[Export(typeof(ITinnitusControlFactory), IsSingleton = true)]
internal class TinnitusControlFactory : ITinnitusControlFactory
{
    /// <summary>
    /// Composition fills these four delegates. Calling one builds a new control with its remaining
    /// dependencies resolved.
    /// </summary>
    private readonly TinnitusMaxWearingTime.Factory tinnitusMaxWearingTimeFactory;
    private readonly TinnitusOnOff.Factory tinnitusOnOffFactory;
    private readonly MuteMicrophone.Factory muteMicrophoneFactory;
    private readonly TinnitusLevelSteering.Factory tinnitusLevelSteeringFactory;
    [ImportingConstructor]
    public TinnitusControlFactory(TinnitusMaxWearingTime.Factory tinnitusMaxWearingTimeFactory,
                                  TinnitusOnOff.Factory tinnitusOnOffFactory,
                                  MuteMicrophone.Factory muteMicrophoneFactory,
                                  TinnitusLevelSteering.Factory tinnitusLevelSteeringFactory
                                  )
    {
        this.tinnitusMaxWearingTimeFactory = tinnitusMaxWearingTimeFactory;
        this.tinnitusOnOffFactory = tinnitusOnOffFactory;
        this.muteMicrophoneFactory = muteMicrophoneFactory;
        this.tinnitusLevelSteeringFactory = tinnitusLevelSteeringFactory;
    }

    public ITinnitusControl GetMuteMicrophoneControl()
    {
        return muteMicrophoneFactory();
    }

    public ITinnitusControl GetTinnitusLevelSteeringControl()
    {
        return tinnitusLevelSteeringFactory();
    }

    public ITinnitusControl GetTinnitusMaxWearingTimeControl(StrictSide side)
    {
        // The side becomes the first constructor argument of TinnitusMaxWearingTime.
        return tinnitusMaxWearingTimeFactory(side);
    }

    public ITinnitusControl GetTinnitusOnOffControl()
    {
        return tinnitusOnOffFactory();
    }
}
