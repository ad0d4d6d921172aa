/*
 * Holds one fitting session in memory: a summary, an optional audiogram, a list of common data
 * items and per-side item lists, each list keeping at most one item per DataId. Ids for unsaved
 * sessions come from a shared static counter that counts down from -1, so IsNew is true for them.
 * Changing Id, ActionId, ActionGuid or ConnectionHandle rebuilds the summary's SessionId from all
 * four. DeepCopy produces an independent copy, including its baseline, and the HasUpdated members
 * compare current items against BaseSessionData to report what changed.
 */
namespace Galmeria.Office.DataProvider
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic.OasDataProvider;

    public class SessionData : ISessionData, IPersistentData
    {
        #region Attributes

        #region Private Attributes

        /// <summary>
        /// Shared by all instances; each allocation takes the current value and decrements it, so
        /// new ids go -1, -2, -3.
        /// </summary>
        private static int newInstanceCounter = -1;

        private IList<IDataProviderItem> commonData = new List<IDataProviderItem>();

        private ISideable<IEnumerable<IDataProviderItem>> data;

        private DataProviderSessionSummary sessionSummary;

        private int actionId;

        private Guid actionGuid;

        private int id;

        private ConnectionHandle connectionHandle;
        #endregion Attributes

        #endregion Private Attributes 

        #region public static Properties

        /// <summary>
        /// The value the counter will hand out next, read without consuming it.
        /// </summary>
        public static int NextSessionId
        {
            get { return newInstanceCounter; }
        }

        #endregion public static Properties 

        #region Constructors and Destructors

        #region Public Constructors and Destructors 

        public SessionData(ConnectionHandle connectionHandle, DataProviderSessionSummary initialSessionSummary)
        : this(connectionHandle, initialSessionSummary, newInstanceCounter--)
        {
            this.Id = newInstanceCounter--;
        }

        #endregion Public Constructors and Destructors 

        /// <summary>
        /// The summary must be stored before Id and ConnectionHandle are assigned, because their
        /// setters write a new SessionId into it. A null summary is rejected with an
        /// ArgumentException.
        /// </summary>
        public SessionData(
            ConnectionHandle connectionHandle,
            DataProviderSessionSummary initialSessionSummary,
            int id)
        {
            if (initialSessionSummary == null)
            {
                throw new ArgumentException("Session summary is not allowed to be null");
            }
            this.sessionSummary = initialSessionSummary;
            this.Id = id;
            this.ConnectionHandle = connectionHandle;

            this.commonData = new List<IDataProviderItem>();
            this.data = new Sideable<IEnumerable<IDataProviderItem>>();
        }

        #endregion Constructors and Destructors

        #region Public Methods and Operators

        /// <summary>
        /// Takes a new id from the shared counter, which also rebuilds the summary's SessionId
        /// through the Id setter.
        /// </summary>
        public void MarkAsNew()
        {
            this.Id = newInstanceCounter--;
        }
        #endregion Public Methods and Operators 

        public IPersistentDataKey Key
        {
            get { return null; }
        }

        public DateTime CreationDate
        {
            get { return this.sessionSummary.CreationDate; }

            set { this.sessionSummary.CreationDate = value; }
        }

        public int ModuleId
        {
            set { this.sessionSummary.ModuleId = value; }
        }

        public ISessionData BaseSessionData { get; set; }

        /// <summary>
        /// With no baseline this is true whenever an audiogram is present, since the audiogram is
        /// then compared against null.
        /// </summary>
        public bool HasUpdatedAudiogram
        {
            get
            {
                return !Equals(AudiogramData, BaseSessionData?.AudiogramData);                
            }
        }

        /// <summary>
        /// Compares the item for this DataId with the baseline's. An item missing from both counts
        /// as unchanged; an item missing from only one counts as changed.
        /// </summary>
        public bool HasUpdatedData(DataItemId dataId)
        {
            IDataProviderItem updatedItem = GetItem(dataId);
            IDataProviderItem baselineItem = BaseSessionData?.GetItem(dataId);
            return !Equals(updatedItem, baselineItem);
        }

        public bool HasUpdatedData(StrictSide side, DataItemId dataId)
        {
            IDataProviderItem updatedItem = GetItem(side, dataId);
            IDataProviderItem baselineItem = BaseSessionData?.GetItem(side, dataId);
            return !Equals(updatedItem, baselineItem);
        }

        public IDataProviderSessionSummary SessionSummary
        {
            get
            {
                return this.sessionSummary;
            }
            internal set
            {
                this.sessionSummary = (DataProviderSessionSummary)value;
            }
        }

        public IAudiogramData AudiogramData { get; set; }

        public IEnumerable<IDataProviderItem> CommonData
        {
            get
            {
                return this.commonData;
            }
        }

        public ISideableReadOnly<IEnumerable<IDataProviderItem>> Data
        {
            get
            {
                return this.data;
            }
        }

        public IOasFastViewData FastView { get; set; }

        public void SetItem(IDataProviderItem newDataItem)
        {
            // Removing any existing item first keeps one item per DataId, which GetItem relies on
            // because SingleOrDefault throws when two items match.
            this.RemoveItem(newDataItem.DataId);
            this.commonData.Add(newDataItem);
        }

        public void SetItem(StrictSide side, IDataProviderItem newDataItem)
        {
            this.RemoveItem(side, newDataItem.DataId);

            // Creates the side's list on first use; the cast below relies on each side list having
            // been created here as a List.
            if (!this.data.HasSide(side))
            {
                this.data[side] = new List<IDataProviderItem>();
            }
            ((List<IDataProviderItem>)this.data[side]).Add(newDataItem);
        }

        public void RemoveItem(DataItemId dataItemId)
        {
            var remove = this.GetItem(dataItemId);
            if (remove != null)
            {
                this.commonData.Remove(remove);
            }
        }

        public void RemoveItem(StrictSide side, DataItemId dataItemId)
        {
            if (this.data.HasSide(side))
            {
                var remove = this.GetItem(side, dataItemId);
                if (remove != null)
                {
                    ((List<IDataProviderItem>)this.data[side]).Remove(remove);
                }
                // An emptied side is reset to null, the same state ClearData leaves it in.
                if (!this.data[side].Any())
                {
                    this.data[side] = null;
                }
            }
        }

        public bool IsItemSaved(DataItemId dataId)
        {
            // An item counts as saved only if it implements IPersistentData and is not new; a
            // missing item or one of another type counts as not saved.
            var persistentData = this.GetItem(dataId) as IPersistentData;
            return persistentData != null && !(persistentData.IsNew);
        }

        public bool IsItemSaved(StrictSide side, DataItemId dataId)
        {
            var persistentData = this.GetItem(side, dataId) as IPersistentData;
            return persistentData != null && !(persistentData.IsNew);
        }

        public bool HasBeenModifiedToBeValid { get; set; }

        public IDataProviderItem GetItem(DataItemId dataId)
        {
            return this.CommonData.SingleOrDefault(i => i.DataId == dataId);
        }

        public IDataProviderItem GetItem(StrictSide side, DataItemId dataId)
        {
            if (!this.Data.HasSide(side))
            {
                return null;
            }
            
            return this.Data[side].SingleOrDefault(i => i.DataId == dataId);            
        }
        public ISessionData Clone()
        {
            return this.DeepCopy();
        }

        public void ClearAllData()
        {
            this.AudiogramData = null;
            this.ClearCommonData();

            this.ClearData(StrictSide.Left);
            this.ClearData(StrictSide.Right);
            // Also clears the selected instruments on the summary; the summary itself, the ids and
            // the baseline are kept.
            this.SessionSummary.SelectedInstruments.Clear();
        }

        public void ClearCommonData()
        {
            this.commonData.Clear();
        }

        public void ClearData(StrictSide side)
        {
            this.data[side] = null;
        }

        public SessionData DeepCopy()
        {
            // MemberwiseClone copies every field by reference. The lines below replace the handle,
            // audiogram, summary, item lists and baseline with copies, so edits to one object do
            // not show in the other.
            SessionData newSessionData = (SessionData)this.MemberwiseClone();
            newSessionData.ConnectionHandle = this.ConnectionHandle != null
                                                  ? this.ConnectionHandle.DeepCopy()
                                                  : null;
            newSessionData.AudiogramData = this.AudiogramData != null
                                               ? ((AudiogramData)this.AudiogramData).DeepCopy()
                                               : null;
            newSessionData.SessionSummary = SessionSummary != null
                                                ? newSessionData.SessionSummary.Clone()
                                                : null;
            // Fresh lists are filled through SetItem with cloned items, so the one-item-per-DataId
            // rule holds in the copy too.
            newSessionData.commonData = new List<IDataProviderItem>();
            foreach (IDataProviderItem clientDataItem in CommonData)
            {
                newSessionData.SetItem(clientDataItem.Clone());
            }
            newSessionData.data = new Sideable<IEnumerable<IDataProviderItem>>();
            foreach (StrictSide side in this.Data.StrictSides)
            {
                foreach (IDataProviderItem clientDataItem in this.Data[side])
                {
                    newSessionData.SetItem(side, clientDataItem.Clone());
                }
            }
            // The baseline is cloned recursively, so a session with a chain of baselines copies
            // the whole chain.
            newSessionData.BaseSessionData = BaseSessionData != null ? BaseSessionData.Clone() : null;
            return newSessionData;
        }

        #region Equality 
        public bool Equals(IPersistentData other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Only the exact SessionData type can be equal; an instance of a subclass compares
            // unequal.
            if (other.GetType() != typeof(SessionData))
            {
                return false;
            }
            return this.Equals((SessionData)other);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != typeof(SessionData))
            {
                return false;
            }
            return this.Equals((SessionData)obj);
        }

        public bool Equals(SessionData other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Item lists are compared by content through DataToolbox.ContainSameElements.
            // BaseSessionData takes no part, so two sessions with different baselines can still be
            // equal.
            return
                Equals(other.ConnectionHandle, ConnectionHandle)
                && Equals(other.AudiogramData, AudiogramData)
                && Equals(other.SessionSummary, this.SessionSummary)
                && DataToolbox.ContainSameElements(other.commonData, commonData)
                && DataToolbox.ContainSameElements(other.Data, Data)
                && Equals(other.ActionId, ActionId)
                && Equals(other.Id, Id);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor with 397 wrap on overflow instead of throwing.
            unchecked
            {
                int hashCode = (ConnectionHandle != null ? ConnectionHandle.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (SessionSummary != null ? SessionSummary.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (AudiogramData != null ? AudiogramData.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ DataToolbox.HashCode(commonData);
                hashCode = (hashCode * 397) ^ DataToolbox.HashCode(Data);
                hashCode = (hashCode * 397) ^ Id;
                hashCode = (hashCode * 397) ^ ActionId;
                hashCode = (hashCode * 397) ^ ActionGuid.GetHashCode();
                return hashCode;
            }
        }
        #endregion Equality

        #region Hidden Api

        public int ActionId
        {
            get { return this.actionId; }
            set
            {
                // Setting the same value returns early. A change rebuilds the summary's SessionId
                // from Id, ActionId, ActionGuid and ConnectionHandle.
                if (this.actionId == value)
                {
                    return;
                }
                this.actionId = value;
                this.sessionSummary.SessionId = new SessionId(Id, ActionId, ActionGuid, ConnectionHandle);
            }
        }

        public Guid ActionGuid
        {
            get { return this.actionGuid; }
            set
            {
                if (this.actionGuid == value)
                {
                    return;
                }
                this.actionGuid = value;
                this.sessionSummary.SessionId = new SessionId(Id, ActionId, ActionGuid, ConnectionHandle);
            }
        }

        public int Id
        {
            get { return this.id; }
            set
            {
                if (this.id == value)
                {
                    return;
                }
                this.id = value;
                this.sessionSummary.SessionId = new SessionId(Id, ActionId, ActionGuid, ConnectionHandle);
            }
        }

        public bool IsNew
        {
            // Negative ids come from the counter and mark a session not yet saved.
            get { return this.Id < 0; }
        }

        public object AdditionalData { get; set; }

        public ConnectionHandle ConnectionHandle
        {
            get { return this.connectionHandle; }
            set
            {
                // Compares by reference unless ConnectionHandle defines its own == operator; only
                // a change rebuilds the SessionId.
                if (this.connectionHandle == value)
                {
                    return;
                }
                this.connectionHandle = value;
                this.sessionSummary.SessionId = new SessionId(Id, ActionId, ActionGuid, ConnectionHandle);
            }
        }
        #endregion Hidden Api
    }
}
