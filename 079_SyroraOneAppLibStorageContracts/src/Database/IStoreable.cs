/*
 * Gives stored items a Guid Id; JsonStoreable pairs one with serialized text.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.Database
{
    public interface IStoreable
    {
        Guid Id { get; }
    }

    public sealed record JsonStoreable<T>(Guid Id, string SerializedData) : IStoreable;
}
