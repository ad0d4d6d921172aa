/*
 * Lets an implementer register its exports on a registrator of type T.
 */
namespace Galmeria.Phoenix.Application.Composition
{
    public interface IRegisterExports<T>
    {
        void RegisterExports(T registrator);
    }
}
