/*
 * Reads and sets, for each coupling context, whether the two sides are coupled.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface ISideCouplingManager
{
    bool IsSideCoupled(SideCouplingContext context);

    void SetSideCoupling(SideCouplingContext context, bool value);
}
