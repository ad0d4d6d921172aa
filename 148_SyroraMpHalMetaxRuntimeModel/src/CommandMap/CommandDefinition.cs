/*
 * Extends the shared definition fields with command settings: an operation code byte, an encoder,
 * an optional check, limits on concatenation, transaction and region flags, and the list of status
 * codes.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal class CommandDefinition : BaseDefinition
    {
        internal byte OperationCode { get; set; }
        internal bool Concatenable { get; set; }
        internal IEncoder Encoder { get; set; }
        internal bool ActivateRegion { get; set; }
        internal CommandCheckDefinition Check { get; set; }
        internal bool Combinable { get; set; }
        internal bool CombinedStatus { get; set; }
        internal int MaxConcatenations { get; set; }
        internal bool RequireTransaction { get; set; }
        /// <summary>
        /// Starts as an empty list, so reading it without setting it gives no entries instead of
        /// null.
        /// </summary>
        internal IEnumerable<CommandStatusCode> StatusCodes { get; set; }= new List<CommandStatusCode>();
    }
}
