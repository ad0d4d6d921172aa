/*
 * Adds refreshing an existing observable in place from a model.
 */
namespace Syrora.SoundStudio.Data.Adapters
{
    internal interface IReloadingAdapter<TModel, TObservable> : IAdapter<TModel, TObservable>
    {
        void ReloadObservableFromModel(TObservable observable, TModel model);
    }
}
