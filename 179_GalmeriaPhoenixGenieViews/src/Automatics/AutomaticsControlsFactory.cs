/*
 * Hands out the six automatics controls through IAutomaticsControlsFactory, and is exported as a
 * single shared instance. The container passes one creation delegate per control type to the
 * constructor, which stores them. Each Get method calls its delegate and returns the result as
 * IAutomaticsControl. Nothing is cached here, and the six control classes are exported with
 * IsSingleton = false. The factory never calls Initialize on what it returns.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Automatics;

[Export(typeof(IAutomaticsControlsFactory), IsSingleton = true)]
public class AutomaticsControlsFactory : IAutomaticsControlsFactory
{
    /// <summary>
    /// Creation delegates from the container; they are assigned only in the constructor and never
    /// replaced.
    /// </summary>
    private BinauralNoiseManagement.Factory binauralNoiseManagementFactory;
    private TransientNoiseReduction.Factory transientNoiseReductionFactory;
    private NewWindNoiseReduction.Factory newWindNoiseReductionFactory;
    private BinauralBroadband.Factory binauralBroadbandFactory;
    private SilencerControl.Factory silencerControlFactory;
    private FeedbackShieldBinaural.Factory feedbackShieldBinauralFactory;

    [ImportingConstructor]
    public AutomaticsControlsFactory(
        BinauralNoiseManagement.Factory binauralNoiseManagementFactory,
        TransientNoiseReduction.Factory transientNoiseReductionFactory,
        NewWindNoiseReduction.Factory newWindNoiseReductionFactory,
        BinauralBroadband.Factory binauralBroadbandFactory,
        SilencerControl.Factory silencerControlFactory,
        FeedbackShieldBinaural.Factory feedbackShieldBinauralFactory)
    {
        this.binauralNoiseManagementFactory = binauralNoiseManagementFactory;
        this.transientNoiseReductionFactory = transientNoiseReductionFactory;
        this.newWindNoiseReductionFactory = newWindNoiseReductionFactory;
        this.binauralBroadbandFactory = binauralBroadbandFactory;
        this.silencerControlFactory = silencerControlFactory;
        this.feedbackShieldBinauralFactory = feedbackShieldBinauralFactory;
    }

    /// <summary>
    /// The delegate runs on every call, so two calls do not share a result through this class, and
    /// the caller still has to initialize the control.
    /// </summary>
    public IAutomaticsControl GetBinauralNoiseManagement()
    {
        return binauralNoiseManagementFactory.Invoke();
    }

    public IAutomaticsControl GetTransientNoiseReduction()
    {
        return transientNoiseReductionFactory.Invoke();
    }

    public IAutomaticsControl GetNewWindNoiseReduction()
    {
        return newWindNoiseReductionFactory.Invoke();
    }

    public IAutomaticsControl GetBinauralBroadband()
    {
        return binauralBroadbandFactory.Invoke();
    }

    public IAutomaticsControl GetSilencerControl()
    {
        return silencerControlFactory.Invoke();
    }

    public IAutomaticsControl GetFeedbackShieldBinaural()
    {
        return feedbackShieldBinauralFactory.Invoke();
    }
}
