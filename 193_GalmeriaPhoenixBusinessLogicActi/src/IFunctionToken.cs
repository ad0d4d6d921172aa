namespace Galmeria.Phoenix.BusinessLogic.ActionQueue {
    /// <summary>
    /// Covariant in T, so a token of a derived result type can be used as a token of its base type.
    /// </summary>
    public interface IFunctionToken<out T> : IActionToken {
        /// <summary>
        /// Returns the result of the operation, or blocks for it to complete.
        /// </summary>
        T Result { get; }
    }
}
