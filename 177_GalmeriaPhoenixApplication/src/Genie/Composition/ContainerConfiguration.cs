/*
 * Gives the partial container configuration class an empty public parameterless constructor.
 */
namespace Galmeria.Phoenix.Application.Genie.Composition
{
    public sealed partial class ContainerConfiguration
    {
        #region Constructors

        public ContainerConfiguration()
        {
            
        }

        #endregion
    }
}
