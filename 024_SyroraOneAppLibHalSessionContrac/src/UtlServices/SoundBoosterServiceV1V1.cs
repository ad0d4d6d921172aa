using System;
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Specifies the device command prefix for contract and describes the functionalities.
/// </summary>
public sealed class SoundBoosterServiceV1V1: UtlService
{
    /// <inheritdoc />
    public override string Name => "mcesystemcontrol";

    /// <inheritdoc />
    public override Version Version => new Version(1, 1);

    /// <inheritdoc />
    public override bool Required => false;

    /// <summary>
    /// Gets the 'value' key.
    /// </summary>
    public string Value => "value";

    /// <summary>
    /// Gets the 'max' key.
    /// </summary>
    public string Max => "max";

    /// <summary>
    /// Command name for resetting all adjustments to 0.
    /// </summary>
    public string Reset => GetContractPath(".reset");

    /// <summary>
    /// Command name for querying the current noise reduction value.
    /// </summary>
    public string GetNoiseReduction => GetContractPath(".get_noise_reduction_adjustment");

    /// <summary>
    /// Command name for setting the noise reduction value.
    /// </summary>
    public string SetNoiseReduction => GetContractPath(".set_noise_reduction_adjustment");

    /// <summary>
    /// Command name for querying the current directionality value.
    /// </summary>
    public string GetDirectionality => GetContractPath(".get_directionality_adjustment");

    /// <summary>
    /// Command for setting the Directionality setting.
    /// </summary>
    public string SetDirectionality => GetContractPath(".set_directionality_adjustment");

    /// <summary>
    /// Command name for querying the current target loss compensation value.
    /// </summary>
    public string GetTargetLoss => GetContractPath(".get_target_loss_compensation_adjustment");

    /// <summary>
    /// Command name for setting the target loss compensation value.
    /// </summary>
    public string SetTargetLoss => GetContractPath(".set_target_loss_compensation_adjustment");

    /// <summary>
    /// Command name for tracking noise reduction adjustment changes.
    /// </summary>
    public string NoiseReductionChanged => GetContractPath(".noise_reduction_adjustment_changed");

    /// <summary>
    /// Command name for tracking directionality adjustment changes.
    /// </summary>
    public string DirectionalityChanged => GetContractPath(".directionality_adjustment_changed");

    /// <summary>
    /// Command name for tracking target loss compensation adjustment changes.
    /// </summary>
    public string TargetLossChanged => GetContractPath(".target_loss_compensation_adjustment_changed");

    /// <inheritdoc />
    public override IReadOnlyList<string> Events => new[] { DirectionalityChanged, TargetLossChanged, NoiseReductionChanged };
}
