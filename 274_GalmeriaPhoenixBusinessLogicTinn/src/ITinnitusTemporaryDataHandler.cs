/*
 * Declares how a shaping-level array is saved to and loaded from generic system data, keyed by
 * program, side and noise type, while Clear is keyed only by program and side.
 */
namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine;

public interface ITinnitusTemporaryDataHandler
{
    void Save(GenericSystemData data, double[] shapingLevel, ProgramId program, StrictSide side, string noiseType);
    double[] Load(GenericSystemData data, ProgramId program, StrictSide side, string noiseType);
    void Clear(GenericSystemData data, ProgramId program, StrictSide side);
}
