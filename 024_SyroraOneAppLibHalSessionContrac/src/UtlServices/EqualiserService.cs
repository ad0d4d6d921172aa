using System.Collections.Generic;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Contract (version 1.0) defining the equalizer service.
/// </summary>
[Open]
public class EqualiserServiceV1V0 : UtlService
{
    /// <inheritdoc />
    public override string Name => "equalizer";
        
    /// <inheritdoc />
    public override Version Version => new Version(1, 0);
        
    /// <inheritdoc/>
    public override bool Required => false;
    
    /// <value>
    /// The key used for the level in the dictionary containing the result from <see cref="GetInfo"/>.
    /// </value>
    public string Level => "level";
        
    /// <value>
    /// Prefixed path of streaming equalizer getter method.
    /// </value>
    public string GetStreamingBandGains => GetContractPath(".get_streaming_equalizer");
        
    /// <value>
    /// Prefixed path of streaming equalizer setter method.
    /// </value>
    public string SetStreamingBandGains => GetContractPath(".set_streaming_equalizer");

    /// <value>
    /// Prefixed path of information getter method.
    /// </value>
    public string GetInfo => GetContractPath(".get_info");
        
    /// <value>
    /// Prefixed path of streaming equalizer changed notification event.
    /// </value>
    public string StreamingBandGainsChanged => GetContractPath(".equalizer_streaming_changed");    
    
    /// <inheritdoc />
    public override IReadOnlyList<string> Events => [StreamingBandGainsChanged];
}

/// <summary>
/// Contract (version 1.1) defining the equalizer service.
/// </summary>
public sealed class EqualiserServiceV1V1 : EqualiserServiceV1V0
{
    /// <inheritdoc />
    public override Version Version => new Version(1, 1); // version bump

    /// <value>
    /// Prefixed path of microphone equalizer getter method.
    /// </value>
    public string GetMicrophoneBandGains => GetContractPath(".get_microphone_equalizer");
        
    /// <value>
    /// Prefixed path of microphone equalizer setter method.
    /// </value>
    public string SetMicrophoneBandGains => GetContractPath(".set_microphone_equalizer");
        
    /// <value>
    /// Prefixed path of microphone equalizer changed notification event.
    /// </value>
    public string MicrophoneBandGainsChanged => GetContractPath(".equalizer_microphone_changed");
    
    /// <inheritdoc />
    public override IReadOnlyList<string> Events => [StreamingBandGainsChanged, MicrophoneBandGainsChanged];
}
