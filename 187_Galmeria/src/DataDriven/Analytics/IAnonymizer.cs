/*
 * Declares a single-method contract for anonymizing data passed as an untyped object.
 */
namespace Galmeria.DataDriven.Analytics
{
    public interface IAnonymizer
    {
        void Anonymize(object data);
    }
}
