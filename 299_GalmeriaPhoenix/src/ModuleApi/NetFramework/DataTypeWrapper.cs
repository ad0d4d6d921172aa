/*
 * Read-only IDataType view over a module-API DataType that forwards Code, Format and FormatExt on
 * every read.
 */
using Himsa.Noah.Modules;

namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public sealed class DataTypeWrapper : IDataType
    {
        private readonly DataType dataType;

        public DataTypeWrapper(DataType dataType)
        {
            this.dataType = dataType;
        }

        public short Code => dataType.Code;
        public short Format => dataType.Format;
        public short FormatExt => dataType.FormatExt;
    }
}
