namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>Represents the protocol information. Protocols are how the module defines what actions it manages... for example a VNG module would have a
    /// protocol for electronystagmography and one for videooculograpy.</summary>
    public interface IProtocol
    {
        /// <summary>Gets the protocol number.</summary>
        short Number { get; }
    }
}
