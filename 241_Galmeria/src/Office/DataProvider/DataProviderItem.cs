/*
 * Stored data item: a string payload with a DataItemId, description and format version, plus the
 * id, connection handle and creation date shared by persistent records. New items draw descending
 * negative ids from a class-wide counter and count as new while the id stays negative. The nested
 * key adds DataId to the base key comparison, and DeepCopy copies the item shallowly except for a
 * fresh connection handle.
 */
using System;
using System.Globalization;

using Galmeria.Phoenix.BusinessLogic.OasDataProvider;

namespace Galmeria.Office.DataProvider
{
    public sealed class DataProviderItem : IEquatable<DataProviderItem>, IDataProviderItem, IPersistentData, IEquatable<IPersistentData>, ICopiableData<DataProviderItem>
    {
        private sealed class DataItemKey : BasePersistentDataKey
        {
            public DataItemKey(DataProviderItem dataItem) : base(dataItem)
            {
                DataId = dataItem.DataId;
            }

            private DataItemId DataId { get; }

            public override bool Equals(IPersistentDataKey other)
            {
                var dataKey = other as DataItemKey;
                if (dataKey == null)
                {
                    return false;
                }

                // The type test above makes keys of other record kinds unequal before the base and
                // DataId comparisons run.
                return base.Equals(other) && Equals(DataId, dataKey.DataId);
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as IPersistentDataKey);
            }

            public override int GetHashCode()
            {
                // Operator precedence makes this the base hash times 397, XORed with the DataId
                // hash.
                return (base.GetHashCode() * 397 ^ DataId.GetHashCode());
            }
        }

        private static int newInstanceCounter = -1;
        private DateTime creationDate;

        public DataProviderItem()
        {
            // Data and DataId keep their defaults, while Description starts as an empty string and
            // the format version as 0.
            Id = newInstanceCounter--;
            Description = String.Empty;
            DataFormatVersion = 0;
            CreationDate = System.DateTime.Now;
        }

        public void MarkAsNew()
        {
            Id = newInstanceCounter--;
        }

        #region IDataProviderItem Members

        public string Data { get; set; }
        public DataItemId DataId { get; set; }
        public string Description { get; set; }
        public int DataFormatVersion { get; set; }

        #endregion

        #region IDataObject Members
        public IPersistentDataKey Key { get { return new DataItemKey(this); } }

        public DateTime CreationDate { get => (creationDate);
            // Every assigned date passes through DataToolbox.TruncateMilliseconds, including the
            // constructor's DateTime.Now; unlike the client dates, DateTime.MinValue is not
            // remapped.
            set => creationDate = DataToolbox.TruncateMilliseconds(value);
        }

        #endregion

        #region ICopiableData<PhoenixModulesInterface.DataProviderItem> Members

        public IDataProviderItem Clone()
        {
            return DeepCopy();
        }

        #endregion

        #region IEquatable<DataProviderItem> Members

        public bool Equals(DataProviderItem other)
        {
            if (other == null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }

            // AdditionalData is not compared, and CreationDate goes through DataToolbox.Equals
            // rather than plain equality.
            return other.Id == Id && other.ConnectionHandle == ConnectionHandle &&
                   other.DataId == DataId && other.Data == Data &&
                   other.Description == Description && other.DataFormatVersion == DataFormatVersion &&
                   DataToolbox.Equals(other.CreationDate, CreationDate);
        }

        #endregion

        #region IEquatable<IPersistentData> Members

        public bool Equals(IPersistentData other)
        {
            return Equals(other as DataProviderItem);
        }
        #endregion

        #region IPersistentData Members

        public ConnectionHandle ConnectionHandle { get; set; }
        public int Id { get; set; }
        public bool IsNew { get { return Id < 0; } }
        public object AdditionalData { get; set; }

        #endregion

        public DataProviderItem DeepCopy()
        {
            // Id is copied too, so the copy equals its source until MarkAsNew gives it a new
            // negative id; every member other than the handle is copied as it is.
            var copy = (DataProviderItem)MemberwiseClone();
            copy.ConnectionHandle = ConnectionHandle == null ? null : ConnectionHandle.DeepCopy();
            return copy;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Every field that Equals checks feeds in except CreationDate, combined by
                // multiplying by 397 and XORing, so equal items hash alike.
                int result = DataId.GetHashCode();
                result = (result * 397) ^ (Data != null ? Data.GetHashCode() : 0);
                result = (result * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                result = (result * 397) ^ (ConnectionHandle != null ? ConnectionHandle.GetHashCode() : 0);
                result = (result * 397) ^ DataFormatVersion;
                result = (result * 397) ^ Id;
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DataProviderItem);
        }

        public override string ToString()
        {
            // Invariant culture keeps numbers and dates formatted the same on every machine; a
            // null Data prints as an empty quoted string, for example Data:"".
            return string.Format(CultureInfo.InvariantCulture, "Id:{0}, DataId:{1}, Data:\"{2}\", DataFormatVersion:{3}, CreationDate:{4}", 
                         Id, DataId, Data ?? "", DataFormatVersion, CreationDate);
        }
    }
}
