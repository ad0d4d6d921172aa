namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// The item an adapter converts; AdapterInArgs when it is read from a Noah file, AdapterOutArgs
    /// when it is written to one.
    /// </summary>
    internal abstract class AdapterArgs
    {
        protected AdapterArgs(IntermediateDataItem intermediateDataItem)
        {
            IntermediateDataItem = intermediateDataItem;
        }

        public IntermediateDataItem IntermediateDataItem { get; private set; }
    }

    internal class AdapterInArgs : AdapterArgs
    {
        public AdapterInArgs(IntermediateDataItem intermediateDataItem) : base(intermediateDataItem)
        {
        }
    }

    internal class AdapterOutArgs : AdapterArgs
    {
        public AdapterOutArgs(IntermediateDataItem intermediateDataItem) : base(intermediateDataItem)
        {
        }
    }
}
