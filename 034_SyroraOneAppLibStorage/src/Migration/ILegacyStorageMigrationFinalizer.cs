/*
 * Lets code inside this assembly mark legacy storage migration as completed.
 */
namespace Syrora.OneApp.Lib.Storage.Migration;

public interface ILegacyStorageMigrationFinalizer
{
    internal void MarkCompleted();
}
