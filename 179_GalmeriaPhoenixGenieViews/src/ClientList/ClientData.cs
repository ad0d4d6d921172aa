/*
 * Wraps one client for a hierarchical client list and builds its summary, detail and session
 * values lazily from office data the first time they are read. Summary, Details and Sessions each
 * cache into a field. CreateSummary copies from officeSummary, CreateDetails copies from
 * OfficeClientData, which loads the client through the office client manager, and CreateSessions
 * asks the session manager. Refresh clears all three caches and raises change notices for
 * properties marked with RequireRefreshAttribute, so bound views read them again. Contains filters
 * the list by matching search terms against name pieces and the latest session's instrument names,
 * and once IsRemoved is set, no further loads are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    public class ClientData : HierarchicalItem, IClientData, IAutomationIdSupport
    {
        /// <summary>
        /// Separator sets used by Split: the null entry makes String.Split break on whitespace and
        /// the second breaks on hyphens, so both "Mary Ann" and "Mary-Ann" yield "Ann" as a
        /// searchable piece.
        /// </summary>
        private static readonly char[][] LegalNameSeparators =
        {
            null,
            new[]
            {
                '-'
            }
        };

        /// <summary>
        /// Caches filled on first access by Summary, Details and Sessions; Refresh sets them back
        /// to null to force a rebuild.
        /// </summary>
        private ClientSummary summary;
        private ClientDetails details;
        private UICollection<ISessionData> sessions;
        private readonly EnumHierarchicalUIData<GenderId> genders;

        /// <summary>
        /// Source records for the lazy caches: Refresh replaces officeSummary, and the
        /// OfficeClientData property loads officeClientData on demand.
        /// </summary>
        private OfficeClientSummary officeSummary;
        private readonly Lazy<IOfficeSessionManager> officeSessionManager;
        private readonly Lazy<ISessionManager> sessionManager;
        private OfficeClientData officeClientData;

        protected OfficeConnectionKey Connection { get; }

        protected Lazy<IOfficeClientManager> OfficeClientManager { get; }

        /// <summary>
        /// Builds from a list summary only; details and sessions load later through the managers
        /// when first read.
        /// </summary>
        public ClientData(OfficeClientSummary officeSummary, OfficeConnectionKey connection, Lazy<IOfficeClientManager> officeClientManager, Lazy<IOfficeSessionManager> officeSessionManager, Lazy<ISessionManager> sessionManager, Lazy<ISortingService> sortingService)
        {
            genders = new EnumHierarchicalUIData<GenderId>(
                sortingService,
                g => new UIDataItem());
            this.officeSummary = officeSummary;
            Connection = connection;
            OfficeClientManager = officeClientManager;
            this.officeSessionManager = officeSessionManager;
            this.sessionManager = sessionManager;
        }

        /// <summary>
        /// Takes full client data, so the summary comes from it and OfficeClientData needs no load.
        /// </summary>
        public ClientData(OfficeClientData officeClientData, OfficeConnectionKey connection, Lazy<IOfficeClientManager> officeClientManager, Lazy<IOfficeSessionManager> officeSessionManager, Lazy<ISessionManager> sessionManager, Lazy<ISortingService> sortingService)
        {
            genders = new EnumHierarchicalUIData<GenderId>(
                sortingService,
                g => new UIDataItem());
            this.officeClientData = officeClientData;
            officeSummary = officeClientData.Summary;
            Connection = connection;
            OfficeClientManager = officeClientManager;
            this.officeSessionManager = officeSessionManager;
            this.sessionManager = sessionManager;
        }

        /// <summary>
        /// Builds from ready-made values with no office managers or connection; the given sessions
        /// get this instance as their parent, and the gender list has no sorting service.
        /// </summary>
        public ClientData(ClientSummary summary, ClientDetails details, UICollection<ISessionData> sessions)
        {
            genders = new EnumHierarchicalUIData<GenderId>(
                null,
                g => new UIDataItem());
            this.summary = summary;
            this.details = details;
            this.sessions = sessions;

            this.sessions.ForEach(session => { session.Parent = this; });
        }

        public ClientSummary Summary
        {
            get
            {
                if (summary == null)
                {
                    CreateSummary();
                }

                return summary;
            }
        }

        public ClientDetails Details
        {
            get
            {
                if (details == null)
                {
                    CreateDetails();
                }

                return details;
            }
        }

        /// <summary>
        /// Reading the children goes through Sessions, so enumerating the tree loads this client's
        /// sessions on demand.
        /// </summary>
        public override IEnumerable<IHierarchicalItem> Children => Sessions;

        /// <summary>
        /// Every term must match for the client to pass. A term passes if it is a case-insensitive
        /// prefix of a first-name piece, a last-name piece, or a whitespace-separated word of the
        /// latest session's left or right instrument. A null or empty term array matches every
        /// client. For example, terms {"mar", "pro"} match Mary Lee with instrument "Pro 3", but
        /// not Mary Lee with no latest session.
        /// </summary>
        public override bool Contains(string[] predicate)
        {
            bool matchInstruments = false;

            if (predicate.IsNullOrEmpty())
            {
                return true;
            }

            foreach (var s in predicate)
            {
                if (!string.IsNullOrEmpty(Summary.FirstName) && Split(Summary.FirstName).Any(piece => piece.StartsWith(s, StringComparison.CurrentCultureIgnoreCase)))
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(Summary.LastName) && Split(Summary.LastName).Any(piece => piece.StartsWith(s, StringComparison.CurrentCultureIgnoreCase)))
                {
                    continue;
                }

                // A term that missed both names can only still match an instrument, so with no
                // latest session or no instruments the client is rejected.
                if (Summary.LatestSessionSummary == null || Summary.LatestSessionSummary.SelectedInstruments == null)
                {
                    return false;
                }

                var instruments = Summary.LatestSessionSummary.SelectedInstruments;

                if (matchInstruments || MatchInstrument(instruments.Left, s) || MatchInstrument(instruments.Right, s))
                {
                    continue;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Splits once per separator set and unions the pieces, which drops duplicates and empty
        /// entries. "Mary-Ann Lee" gives "Mary-Ann", "Lee", "Mary" and "Ann Lee", so a search for
        /// "ann" finds it through "Ann Lee".
        /// </summary>
        private static string[] Split(string input)
        {
            var result = Enumerable.Empty<string>();
            foreach (var separators in LegalNameSeparators)
            {
                var split = input.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                result = result.Union(split);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Uses the field rather than Sessions, so only sessions already loaded are updated and no
        /// load is triggered; CreateSessions copies IsSelected to sessions that load later.
        /// </summary>
        protected override void SetIsParentSelectedForLoadedChildren(bool isSelected)
        {
            // Set Sessions
            if (sessions != null)
            {
                foreach (var session in sessions)
                {
                    session.IsParentSelected = isSelected;
                }
            }
        }

        /// <summary>
        /// Read from officeSummary rather than Summary, so it reflects the latest data taken in by
        /// Refresh.
        /// </summary>
        [RequireRefreshAttribute]
        public bool HasSessions => officeSummary.HasFittingSessions;

        public ICollection<IUIDataItem> AvailableGenders => genders.Items.ToArray();

        /// <summary>
        /// The getter first pushes Details.Gender into the gender list, so the selection follows
        /// edits made through Gender; the setter writes the chosen item's value back to
        /// Details.Gender.
        /// </summary>
        public IUIDataItem SelectedGender
        {
            get
            {
                genders.SelectedValue = (GenderId) Details.Gender;
                return genders.SelectedItem;
            }

            set
            {
                genders.SelectedItem = value as UIDataItem;
                Details.Gender = (int) genders.SelectedValue;
            }
        }

        public OfficeClientId ClientId => Summary.ClientId;

        public string ClientNumber
        {
            get => Summary.ClientNumber;
            set => Summary.ClientNumber = value;
        }

        /// <summary>
        /// FirstName, LastName and Birthdate write through to the cached Summary and then call
        /// RequiredPropertyChanged, so a subclass can react to changes of these fields.
        /// </summary>
        public string FirstName
        {
            get => Summary.FirstName;
            set
            {
                Summary.FirstName = value;
                RequiredPropertyChanged(nameof(FirstName));
            }
        }

        public string LastName
        {
            get => Summary.LastName;
            set
            {
                Summary.LastName = value;
                RequiredPropertyChanged(nameof(LastName));
            }
        }

        public DateTime Birthdate
        {
            get => Summary.Birthdate;
            set
            {
                Summary.Birthdate = value;
                RequiredPropertyChanged(nameof(Birthdate));
            }
        }

        /// <summary>
        /// Hook with no behaviour here; overrides receive the name of the changed property.
        /// </summary>
        public virtual void RequiredPropertyChanged(string propertyName)
        {
        }

        /// <summary>
        /// These read through Summary.LatestSessionSummary, and Refresh renotifies them through
        /// RequireRefreshAttribute.
        /// </summary>
        [RequireRefreshAttribute]
        public DateTime LatestSessionCreationDate => Summary.LatestSessionSummary.CreationDate;

        [RequireRefreshAttribute]
        public string LatestSessionLeftInstrument => Summary.LatestSessionSummary.SelectedInstruments.Left;

        [RequireRefreshAttribute]
        public string LatestSessionRightInstrument => Summary.LatestSessionSummary.SelectedInstruments.Right;

        /// <summary>
        /// Each detail property reads and writes the cached Details, so the first access builds it
        /// and may load the full client record.
        /// </summary>
        public string Title
        {
            get => Details.Title;
            set => Details.Title = value;
        }

        public string Address1
        {
            get => Details.Address1;
            set => Details.Address1 = value;
        }

        public string Address2
        {
            get => Details.Address2;
            set => Details.Address2 = value;
        }

        public string Address3
        {
            get => Details.Address3;
            set => Details.Address3 = value;
        }

        public string State
        {
            get => Details.State;
            set => Details.State = value;
        }

        public string ZipCode
        {
            get => Details.ZipCode;
            set => Details.ZipCode = value;
        }

        public string City
        {
            get => Details.City;
            set => Details.City = value;
        }

        public string HomePhone
        {
            get => Details.HomePhone;
            set => Details.HomePhone = value;
        }

        public string CellPhone
        {
            get => Details.CellPhone;
            set => Details.CellPhone = value;
        }

        public string WorkPhone
        {
            get => Details.WorkPhone;
            set => Details.WorkPhone = value;
        }

        public string Fax
        {
            get => Details.Fax;
            set => Details.Fax = value;
        }

        public int Gender
        {
            get => Details.Gender;
            set => Details.Gender = value;
        }

        public string SocialSecurity
        {
            get => Details.SocialSecurity;
            set => Details.SocialSecurity = value;
        }

        public string Email
        {
            get => Details.Email;
            set => Details.Email = value;
        }

        public string Referral
        {
            get => Details.Referral;
            set => Details.Referral = value;
        }

        public string Physician
        {
            get => Details.Physician;
            set => Details.Physician = value;
        }

        public string Insurance1
        {
            get => Details.Insurance1;
            set => Details.Insurance1 = value;
        }

        public string Insurance1Number
        {
            get => Details.Insurance1Number;
            set => Details.Insurance1Number = value;
        }

        public string Insurance2
        {
            get => Details.Insurance2;
            set => Details.Insurance2 = value;
        }

        public string Insurance2Number
        {
            get => Details.Insurance2Number;
            set => Details.Insurance2Number = value;
        }

        public string Comment
        {
            get => Details.Comment;
            set => Details.Comment = value;
        }

        public DateTime CreationDate
        {
            get => Details.CreationDate;
            set => Details.CreationDate = value;
        }

        /// <summary>
        /// Loads the full client record by id once and caches it; a removed client gets an empty
        /// record instead of a load. The protected setter hands data to Refresh, which takes the
        /// summary from it without loading again.
        /// </summary>
        public OfficeClientData OfficeClientData
        {
            get
            {
                if (officeClientData == null)
                {
                    officeClientData = (IsRemoved ? new OfficeClientData() : this.officeClientData = OfficeClientManager.Value.LoadClient(officeSummary.ClientId));
                }

                return officeClientData;
            }

            protected set => Refresh(value);
        }

        public UICollection<ISessionData> Sessions
        {
            get
            {
                if (sessions == null)
                {
                    CreateSessions();
                }

                return sessions;
            }
        }

        /// <summary>
        /// Joins the names with a dot, so Mary and Lee give "Mary.Lee"; a null name adds nothing.
        /// </summary>
        public string AutomationId => FirstName + "." + LastName;

        public void Refresh()
        {
            Refresh(null);
        }

        // In case we already have a OfficeClientData we didn't need to load again to avoid round trip to database 
        private void Refresh(OfficeClientData value)
        {
            // A removed client keeps its current values and raises no notices.
            if (IsRemoved)
            {
                return;
            }

            // Replacing or clearing officeClientData must come before reading
            // OfficeClientData.Summary. With a null value the getter then reloads the record,
            // while a supplied value is used as it is.
            officeClientData = value;
            officeSummary = value != null ? value.Summary : OfficeClientData.Summary;

            // Dropping the caches makes Summary, Details and Sessions rebuild from the new data on
            // the next read; RefreshProperties then tells bound views to read the marked
            // properties again.
            sessions = null;
            summary = null;
            details = null;

            RefreshProperties();
        }

        /// <summary>
        /// Marker for properties whose values depend on refreshed data; RefreshProperties passes
        /// this type to the base class to raise change notices for them.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
        private sealed class RequireRefreshAttribute : Attribute
        {
        }

        /// <summary>
        /// Returns true when any whitespace-separated word of the instrument name starts with the
        /// term, ignoring case; a blank or null name never matches. For example, "Pro 3" matches
        /// "pr" and "3".
        /// </summary>
        private static bool MatchInstrument(string instrumentName, string s)
        {
            if (string.IsNullOrWhiteSpace(instrumentName))
            {
                return false;
            }

            if (instrumentName.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries).Any(piece => piece.StartsWith(s, StringComparison.CurrentCultureIgnoreCase)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the identity and name fields, then the latest session's id and date, then
        /// instrument names only for the sides that are set. It stops early when there is no latest
        /// session or no instruments.
        /// </summary>
        private void CreateSummary()
        {
            summary = new ClientSummary
            {
                ClientId = officeSummary.ClientId,
                ClientNumber = officeSummary.ClientNumber,
                FirstName = officeSummary.FirstName,
                LastName = officeSummary.LastName,
                Birthdate = officeSummary.BirthDate
            };

            var latestSessionSummary = officeSummary.LatestSessionSummary;
            if (latestSessionSummary == null)
            {
                return;
            }

            summary.LatestSessionSummary.SessionId = latestSessionSummary.SessionId.Id;
            summary.LatestSessionSummary.CreationDate = latestSessionSummary.CreationDate;

            var instruments = latestSessionSummary.SelectedInstruments;

            if (instruments == null)
            {
                return;
            }

            var left = instruments.Left;
            if (left != null)
            {
                summary.LatestSessionSummary.SelectedInstruments.Left = left.Name;
            }

            var right = instruments.Right;
            if (right != null)
            {
                summary.LatestSessionSummary.SelectedInstruments.Right = right.Name;
            }
        }

        /// <summary>
        /// A removed client gets details holding only the summary; otherwise reading
        /// OfficeClientData may load the full record before its fields are copied.
        /// </summary>
        private void CreateDetails()
        {
            if (IsRemoved)
            {
                details = new ClientDetails(Summary);
                return;
            }
            var data = OfficeClientData;

            details = new ClientDetails(Summary)
            {
                Title = data.Title,
                Address1 = data.Address1,
                Address2 = data.Address2,
                Address3 = data.Address3,
                State = data.State,
                ZipCode = data.ZipCode,
                City = data.City,
                HomePhone = data.HomePhone,
                CellPhone = data.CellPhone,
                WorkPhone = data.WorkPhone,
                Fax = data.Fax,
                Gender = data.Gender,
                SocialSecurity = data.SocialSecurity,
                Email = data.Email,
                Referral = data.Referral,
                Physician = data.Physician,
                Insurance1 = data.Insurance1,
                Insurance1Number = data.Insurance1Number,
                Insurance2 = data.Insurance2,
                Insurance2Number = data.Insurance2Number,
                Comment = data.Comment,
                CreationDate = data.CreationDate
            };
        }

        /// <summary>
        /// A removed client gets an empty collection without calling the session manager.
        /// </summary>
        private void CreateSessions()
        {
            if (IsRemoved)
            {
                sessions = new UICollection<ISessionData>();
                return;
            }

            // The module id falls back to 0 when there is no connection and is passed to each
            // SessionData.
            var moduleId = 0;
            if (Connection != null)
            {
                moduleId = Connection.ModuleId;
            }

            var loadValidatedOfficeSessionsWithInstruments = sessionManager.Value.LoadValidatedOfficeSessionsWithInstruments(officeSummary.ClientId.ToString());

            var sessionList = loadValidatedOfficeSessionsWithInstruments.Select(officeSessionSummary => new SessionData(this, officeSessionSummary, moduleId));

            // Reverses the loaded order before storing it; the default pick below takes the first
            // non-legacy entry of this reversed list.
            sessions = new UICollection<ISessionData>(sessionList.Reverse());

            // The field is already set here, so this Sessions read returns it without loading
            // again.
            if (!Sessions.Any())
            {
                return;
            }

            // Set IsDefault for first legacy=false session (will be latest)
            var defaultSessionData = sessions.FirstOrDefault(s => !s.IsLegacy);
            if (defaultSessionData != null) defaultSessionData.IsDefault = true;

            // New sessions take the parent's current selection, matching what
            // SetIsParentSelectedForLoadedChildren does for sessions that are already loaded.
            foreach (var session in sessions)
            {
                session.IsParentSelected = IsSelected;
            }
        }

        /// <summary>
        /// Raises change notices for the members tagged with RequireRefreshAttribute.
        /// </summary>
        private void RefreshProperties()
        {
            RaisePropertyChangedOnDecoratedMembers(typeof(RequireRefreshAttribute));
        }
    }
}
