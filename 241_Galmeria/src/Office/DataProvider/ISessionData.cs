/*
 * Contents of one fitting session: summary, FastView, audiogram data, and data items held as a
 * common list or per StrictSide, looked up by DataItemId. Each of SetItem, RemoveItem, GetItem and
 * IsItemSaved comes as one overload without a side and one taking a StrictSide.
 */
using System.Collections.Generic;

namespace Galmeria.Office.DataProvider
{
    public interface ISessionData
    {
        IOasFastViewData FastView { get; set; }
        IDataProviderSessionSummary SessionSummary { get; }

        IAudiogramData AudiogramData { get; set; }
        IEnumerable<IDataProviderItem> CommonData { get; }
        /// <summary>
        /// Exposed as ISideableReadOnly, so the per-side lists can't be replaced through this
        /// property.
        /// </summary>
        ISideableReadOnly<IEnumerable<IDataProviderItem>> Data { get; }

        ISessionData Clone();
        void ClearAllData();
        void ClearCommonData();
        void ClearData(StrictSide side);

        void SetItem(IDataProviderItem newDataItem);
        void SetItem(StrictSide side, IDataProviderItem newDataItem);
        void RemoveItem(DataItemId dataItemId);
        void RemoveItem(StrictSide side, DataItemId dataItemId);
        IDataProviderItem GetItem(DataItemId dataId);
        IDataProviderItem GetItem(StrictSide side, DataItemId dataId);
        bool IsItemSaved(DataItemId dataId);
        bool IsItemSaved(StrictSide side, DataItemId dataId);
        bool HasBeenModifiedToBeValid { get; set; }
    }
}
