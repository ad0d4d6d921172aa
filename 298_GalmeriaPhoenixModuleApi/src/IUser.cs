namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Represents a user.
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        string Name { get; }
    }
}
