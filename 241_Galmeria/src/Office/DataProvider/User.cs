/*
 * Represents a user record, with a name, free-form data, a module id and a creation time, and a
 * negative id from a shared counter while unsaved. The UserId is built lazily from Id and
 * ConnectionHandle and cached, and both setters discard the cache so the next read rebuilds it.
 * Equality compares UserId, name, module id and data. DeepCopy gives the copy its own connection
 * handle.
 */
namespace Galmeria.Office.DataProvider
{
    using System;

    public class User : IUser
    {
        #region Private Attributes
        /// <summary>
        /// Counts down from -1; each constructor call and each MarkAsNew takes the current value
        /// and decrements it.
        /// </summary>
        private static int newInstanceCounter = -1;
        private UserId userId;
        private ConnectionHandle connectionHandle;
        private int id;
        #endregion Private Attributes

        #region Constructors and Destructors

        #region Public Constructors and Destructors 

        public User(ConnectionHandle connectionHandle, string name, string data, int moduleId)
        {
            // The creation date is the local time of construction, and the id is the next negative
            // value from the counter.
            this.CreationDate = DateTime.Now;
            this.ConnectionHandle = connectionHandle;
            this.Name = name;
            this.Data = data;
            this.Id = newInstanceCounter--;
            this.ModuleId = moduleId;
        }

        #endregion Public Constructors and Destructors 

        #endregion Constructors and Destructors

        #region Public Methods and Operators

        #endregion Public Methods and Operators 

        public void MarkAsNew()
        {
            this.Id = newInstanceCounter--;
        }

        public IUserId UserId
        {
            get
            {
                // Built on first read and reused until Id or ConnectionHandle changes.
                return userId ?? (userId = new UserId(Id, connectionHandle));
            }
        }

        public string Data { get; set; }

        public string Name { get; private set; }

        public int ModuleId { get; private set; }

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
            // The id and connection are compared first; only a User is then compared field by
            // field, any other IPersistentData is not equal.
            return other.Id == Id & other.ConnectionHandle == ConnectionHandle && other is User && Equals((User)other);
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
            // Any User, including a subclass, goes on to the field comparison; other types are
            // unequal.
            var other = obj as User;
            return other != null && Equals(other);
        }

        public bool Equals(User other)
        {
            return Equals((IUser) other);
        }

        public bool Equals(IUser other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // ConnectionHandle and Id take part only through UserId, which is built from them.
            return Equals(other.UserId, UserId)
                   && Equals(other.Name, Name)
                   && Equals(other.ModuleId, ModuleId)
                   && Equals(other.Data, Data);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // UserId needs no null check here because the getter builds it on demand.
                int hashCode = UserId.GetHashCode();
                hashCode = (hashCode * 397) ^ (connectionHandle != null ? connectionHandle.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ModuleId.GetHashCode();
                hashCode = (hashCode * 397) ^ (Data != null ? Data.GetHashCode() : 0);
                return hashCode;
            }
        }
        #endregion Equality

        #region IPersistentData members
        public ConnectionHandle ConnectionHandle
        {
            get { return connectionHandle; }
            set
            {
                connectionHandle = value;
                // Clears the cached UserId so it is rebuilt with the new handle.
                userId = null;
            }
        }
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                userId = null;
            }
        }

        /// <summary>
        /// Negative ids mark an unsaved user.
        /// </summary>
        public bool IsNew
        {
            get { return Id < 0; }
        }

        public IPersistentDataKey Key
        {
            get { return null; }
        }

        public DateTime CreationDate { get; set; }
        #endregion IPersistentData members

        public object AdditionalData { get; set; }

        public User DeepCopy()
        {
            User copy = (User)MemberwiseClone();
            // Assigning through the setter also clears the copy's cached UserId, so the copy
            // rebuilds it with its own handle.
            copy.ConnectionHandle = this.ConnectionHandle != null
                ? this.ConnectionHandle.DeepCopy()
                : null;
            copy.CreationDate = CreationDate;
            copy.Data = Data;
            copy.Name = Name;
            copy.ModuleId = ModuleId;
            return copy;
        }
    }
}
