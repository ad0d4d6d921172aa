/*
 * Declares a visitor with one Visit overload per operation class, so code can act per type when an
 * operation accepts the visitor.
 */
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.Ninjago.Protocol
{
    public interface IOperationVisitor
    {
        void Visit(OperationReadRamDma operation);

        void Visit(OperationReadRawNvram operation);

        void Visit(OperationReadNvramFile operation);

        void Visit(OperationReadNvramFileAndCheckCrc operation);

        void Visit(OperationWriteRamDma operation);

        void Visit(OperationWriteRawNvram operation);

        void Visit(OperationWriteNvramFile operation);

        void Visit(OperationWriteNvramFileAndUpdateCrc operation);

        void Visit(OperationTargetParams operation);

        void Visit(OperationGetFileSystemInfo operation);

        /// <summary>
        /// Overloads are chosen by the argument's static type. A subclass instance typed as
        /// OperationAurora reaches this overload, not its more specific one.
        /// </summary>
        void Visit(OperationAurora operation);

        void Visit(OperationCustom operation);

        void Visit(UtlOperation operation);
    }
}
