namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine
{
    /// <summary>
    /// Base type for composed constants; Name is the lookup key, and several definitions may share
    /// it.
    /// </summary>
    public class ConstantDefinition
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }
    }
}
