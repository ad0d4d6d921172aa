using ReactiveUI;

namespace Syrora.SoundStudio.Data.Utils
{
	public static class ReactiveListExtensions
	{
		/// <summary>
		/// This extension method returns an <typeref name="IReactiveList"/> that will NEVER fire the ItemChanged events, but will always fire the original
		/// collection changed event. This is appropriate when we are setting entirely new items in the same index, and the ItemChanged event doesn't apply,
		/// or would break the app by causing unwanted events. Note that we should not create the proxy everywhere as it would create its own event handlers
		/// preventing some instances from properly being garbage collected. Use it fast and release it right after to ensure it is collected.
		/// </summary>
		/// <typeparam name="T">The type of items in the list</typeparam>
		/// <param name="list">The list itself</param>
		/// <returns>A proxy of the list that blocks the ItemChanged events</returns>
		public static IReactiveList<T> BlockItemChangedEvents<T>(this IReactiveList<T> list)
		{
			return new ReactiveListItemChangedBlocker<T>(list);
		}
	}
}
