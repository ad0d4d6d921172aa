#nullable enable

namespace Syrora.OneApp.Lib.InternalFramework.Nullable;

/// <summary>
/// The two Execute overloads are told apart by their struct and class constraints, covering both
/// Nullable&lt;T&gt; and nullable references.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Executes an action if the nullable type has a value.
    /// </summary>
    public static void Execute<T>(this T? nullable, Action<T> action) where T : struct
    {
        if (nullable.HasValue)
        {
            action(nullable.Value);
        }
    }

    /// <summary>
    /// Executes an action if the reference type is not null.
    /// </summary>
    public static void Execute<T>(this T? nullable, Action<T> action) where T : class
    {
        if (nullable != null)
        {
            action(nullable);
        }
    }

    /// <summary>
    /// Returns a completed task when func is null or returns null, so callers can always await the
    /// result.
    /// </summary>
    public static Task SafeInvoke(this Func<Task>? func)
    {
        if (func is not null)
        {
            Task task = func();
            return task ?? Task.CompletedTask;
        }

        return Task.CompletedTask;
    }
}
