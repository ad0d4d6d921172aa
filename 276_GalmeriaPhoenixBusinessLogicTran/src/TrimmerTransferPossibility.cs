using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    /// <summary>
    /// Defines the possibility of transferring a specific trimmer-value from one instrument to another.
    /// This is not necessarily an issue to users. For this, the TrimmerTransferStatus is used.
    /// </summary>
    public enum TrimmerTransferPossibility
    {
        /// <summary>
        /// Order of members follows decreasing transfer possibility; keep it if values are compared
        /// or stored numerically.
        /// </summary>
        AlwaysPossible,
        NotAlwaysPossible,
        NeverPossible,

        // Names the transformers (275) use for the same values.
        TransferPossible = AlwaysPossible,
        Transferable = AlwaysPossible,
        Transferrable = AlwaysPossible,
        Possible = AlwaysPossible,
        CanTransfer = AlwaysPossible,
        TransferPossibleBetweenVariabilities = NotAlwaysPossible,
        NotPossible = NeverPossible,
        TransferIsNotPossible = NeverPossible,
        NotAvailable = NeverPossible,
        NotFoundInSource = NeverPossible,
        ProgramNotActive = NeverPossible
    }
}
