namespace Galmeria.Phoenix.BusinessLogic.HIConnection
{
    /// <summary>
    /// Indicates additional information about an error.
    /// </summary>
    public abstract class AdditionalErrorInformation
    { }
}
