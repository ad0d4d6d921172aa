/*
 * Declares marker interfaces that add no members, so each has exactly the members of the interface
 * it extends and differs from the others only by its type.
 */
namespace Syrora.SoundStudio.Integration.Integrators
{
    // One interface per integration mode, so each integrator can be told apart and resolved on its own.

    public interface IAffinityIntegrator : IIntegrator
    {
    }

    public interface IDummyIntegrator : IIntegrator
    {
    }

    public interface IEvrovexAffinityIntegrator : IIntegrator
    {
    }

    public interface IEvrovexCallistoIntegrator : IIntegrator
    {
    }

    public interface IEvrovexDiagnosticIntegrator : IIntegrator
    {
    }

    public interface IExpressFitPhoenixIntegrator : IIntegrator
    {
    }

    public interface IExpressFitSapphireIntegrator : IIntegrator
    {
    }

    public interface IGenericIntegrator : IIntegrator
    {
    }

    public interface IGenieMedicalPhoenixIntegrator : IIntegrator
    {
    }

    public interface IGeniePhoenixIntegrator : IIntegrator
    {
    }

    public interface IGeniePhoenixOemIntegrator : IIntegrator
    {
    }

    public interface ILanmeRixPhoenixIntegrator : IIntegrator
    {
    }

    public interface IOasisPhoenixIntegrator : IIntegrator
    {
    }

    public interface IOasisPlIntegrator : IIntegrator
    {
    }

    public interface IOasisSapphireIntegrator : IIntegrator
    {
    }

    /// <summary>
    /// These last two extend a separate base interface instead of IIntegrator directly, so their
    /// members come from that interface.
    /// </summary>
    public interface IGenieGenesisIntegrator : ILegacyGenieInterfaceIntegrator
    {
    }

    public interface IGenieOemIntegrator : ILegacyGenieInterfaceIntegrator
    {
    }
}
