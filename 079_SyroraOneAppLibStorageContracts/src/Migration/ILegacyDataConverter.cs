/*
 * Declares a string-to-string conversion applied to legacy data.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.Migration
{
    public interface ILegacyDataConverter
    {
        string Convert(string input);
    }
}
