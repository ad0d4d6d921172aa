/*
 * A two-way conversion contract between a model type and its observable counterpart.
 */
namespace Syrora.SoundStudio.Data.Adapters
{
    public interface IAdapter<TModel, TObservable>
    {
        TObservable ModelToObservable(TModel model);
        TModel ObservableToModel(TObservable observable);
    }
}
