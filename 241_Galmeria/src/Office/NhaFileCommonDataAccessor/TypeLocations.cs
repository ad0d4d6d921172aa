using System;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// Where an office data item lives: its module, data item type and side.
    /// </summary>
    internal class OasTypeLocation
    {
        public OasTypeLocation(ModuleId moduleId, DataItemId dataItemId, Side side)
        {
            ModuleId = moduleId;
            DataItemId = dataItemId;
            Side = side;
        }

        public ModuleId ModuleId { get; private set; }

        public DataItemId DataItemId { get; private set; }

        public Side Side { get; private set; }
    }

    /// <summary>
    /// Where the item lives in a Noah file: the module's action type, the storage of its data and
    /// of its additional data, and the adapter converting the data on the way in and out.
    /// </summary>
    internal class NoahTypeLocation
    {
        private readonly Action<AdapterArgs> adapterAction;

        public NoahTypeLocation(ModuleId moduleId, short noahType, NoahStorage noahStorage, NoahStorage additionalNoahStorage, Action<AdapterArgs> adapterAction)
        {
            ModuleId = moduleId;
            NoahType = noahType;
            NoahStorage = noahStorage;
            AdditionalNoahStorage = additionalNoahStorage;
            this.adapterAction = adapterAction;
        }

        public ModuleId ModuleId { get; private set; }

        public short NoahType { get; private set; }

        public NoahStorage NoahStorage { get; private set; }

        public NoahStorage AdditionalNoahStorage { get; private set; }

        public void OnAdapterAction(AdapterArgs adapterArgs)
        {
            if (adapterAction != null)
            {
                adapterAction(adapterArgs);
            }
        }
    }
}
