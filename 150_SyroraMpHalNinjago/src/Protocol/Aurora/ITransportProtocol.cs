using System.Threading.Tasks;
using System.Collections.Generic;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// A set or rules that must be conformed to in order to establish tranportation 
    /// of operations to/from the instrument.
    /// </summary>
    public interface ITransportProtocol
    {
        /// <summary>
        /// Additional overhead added to outgoing data set (read operations)
        /// </summary>
        int IngoingOverhead { get; }

        /// <summary>
        /// Additional overhead added to outgoing data set (write operations)
        /// </summary>
        int OutgoingOverhead { get; } 

        /// <summary>
        /// Transport implementation responsible for executing the operations payload accorfing to physical layer.
        /// </summary>
        /// <param name="operations">A set of sequences each containing a sub set of operations that adhers to the Operation Sequence Composite.</param>
        /// <returns>List of sequences with execution results and the payload with sender from operation if no error occurs</returns>
        Task<IOperationSequence[]> ExecuteAsync(params IOperationSequence[] operations);

        /// <summary>
        /// Executes identification and respons with a chipId and HW plat id
        /// </summary>
        Task<Dictionary<string, int>> IdentifyAsync();

        /// <summary>
        /// This method checks if the IP address has returned a valid "Extended Identification" message from a previous call to IdentifyAsync. 
        /// When sending "Extended Identification" on a Site Server version which does not support this, the Site Server responds with NACK and "Additional Information" key is missing.
        /// Other key value parameters included in the "Extended Identification" response message are returned and verified.
        /// </summary>
        /// <param name="identification">list of parameters from the previous call to IndentifyAsync</param>
        /// <returns>true if all mandatory keys for an "Extended Identikfication" message are found and the expected values are returned</returns>
        bool IsExtendedIdentificationAvailable(Dictionary<string, int> identification);

        /// <summary>
        /// The name of the protocol for debugging purpose.
        /// </summary>
        public string Name { get; }
    }
}
