// Stand-in for Prism (Prism.Ioc): only the members the project calls.
namespace Prism.Ioc
{
    /// <summary>The application's container as Prism's services see it.</summary>
    public interface IContainerExtension
    {
    }
}
