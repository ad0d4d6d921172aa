/*
 * Generic contract for types that return a copy of themselves typed as T.
 */
namespace Galmeria.Office.DataProvider
{
    public interface ICopiableData<T>
    {
        T DeepCopy();
    }
}
