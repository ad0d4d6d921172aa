/*
 * Holds the UI state for a client's basic personal profile (gender, experience per side, and an
 * age group with an optional month) and writes each choice back to the clinical data manager for
 * the current session. Initialize must run before UpdateData or any selection, because it creates
 * Genders, SideData and the age lists that the other methods dereference. UpdateOfficeSpecificData
 * uses stored office client data to decide whether gender may be chosen and whether the age lists
 * are enabled. Each selection reloads the stored profile, overlays the current UI choices through
 * GetSelectedBasicData, changes one field and saves the whole profile. UpdateData goes the other
 * way and pushes stored values into the UI.
 */
using System;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.ClientProfileAgeGroup;

namespace Galmeria.Phoenix.GenieViews.PersonalProfile
{
    public class PersonalizationClientDataViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// The dependencies are lazy and are only resolved when a method reads Value.
        /// </summary>
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IOfficeClientManager> officeClientManager;

        /// <summary>
        /// Has one entry per StrictSide; both are created in InitializeSideData.
        /// </summary>
        public ObservableSideable<PersonalProfileSideData> SideData { get; } = new ObservableSideable<PersonalProfileSideData>();

        /// <summary>
        /// Only stores its dependencies; Genders, SideData entries and the age lists stay unset
        /// until Initialize runs.
        /// </summary>
        public PersonalizationClientDataViewModel(Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IFittingSupport> fittingSupport, Lazy<ISortingService> sortingService, Lazy<IOfficeClientManager> officeClientManager, ListeningPreferencesQuestionnaire listeningPreferencesQuestionnaire)
        {
            this.clinicalDataManager = clinicalDataManager;
            this.fittingSupport = fittingSupport;
            this.sortingService = sortingService;
            this.officeClientManager = officeClientManager;
            this.Language = listeningPreferencesQuestionnaire;
        }

        /// <summary>
        /// Read by every gender command to decide whether it can run; set by
        /// UpdateOfficeSpecificData.
        /// </summary>
        public bool OkToSelectGender
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        public EnumHierarchicalUIData<GenderId> Genders { get; private set; }

        public HierarchicalUIData AgeGroupMonths { get; private set; }

        public HierarchicalUIData AgeGroupYears { get; private set; }

        public ListeningPreferencesQuestionnaire Language
        {
            get { return GetBackingValue<ListeningPreferencesQuestionnaire>(); }
            set { SetBackingValue(value); }
        }

        private void InitializeGenders(Lazy<ISortingService> sortingService)
        {
            // Each GenderId value gets a command that stores that gender, and the command's second
            // delegate reads OkToSelectGender each time it is evaluated.
            this.Genders = new EnumHierarchicalUIData<GenderId>(sortingService,
                g => new UICommand(() => this.SelectGender(g), () => this.OkToSelectGender),
                null, null, null, x => null);
        }

        private void InitializeSideData(Lazy<ISortingService> sortingService)
        {
            // Both sides share SelectExperience, so a choice on one side is saved together with
            // the other side's current selection.
            this.SideData[StrictSide.Left] = new PersonalProfileSideData(StrictSide.Left, sortingService, this.SelectExperience);
            this.SideData[StrictSide.Right] = new PersonalProfileSideData(StrictSide.Right, sortingService, this.SelectExperience);
        }

        private void InitializeAgeGroups()
        {
            // The lists are disabled when a birthdate is known, and the months list starts hidden
            // until a MonthAgeGroup is chosen.
            this.AgeGroupYears = new HierarchicalUIData() { IsEnabled = !this.IsBirthdateSet };
            this.AgeGroupMonths = new HierarchicalUIData() { IsEnabled = !this.IsBirthdateSet, IsAvailable = false };

            foreach (AgeGroup group in PersonalProfileAgeGroupDefinition.AgeGroups)
            {
                // A year entry selects its group with month 0; its Id equals the group Id, which
                // SelectMonth and GetSelectedAgeInMonths use to find the group again.
                this.AgeGroupYears.Items.Add(
                    new UICommand(() => this.SelectAgeGroup(group, 0)) { LabelKey = "String.PersonalProfile.AgeGroup.Group." + group.Id, Id = group.Id });
            }

            for (int i = 0; i < 12; i++)
            {
                // Copying the loop variable gives each lambda its own month; capturing i directly
                // would make every command see the final loop value.
                int month = i;
                string id = month.ToString(CultureInfo.InvariantCulture);
                this.AgeGroupMonths.Items.Add(new UICommand(() => this.SelectMonth(month)) { LabelKey = "String.PersonalProfile.AgeGroup.Months." + id, Id = id });
            }
        }

        private void UpdateExperience(StrictSide side, ClientExperience experience)
        {
            this.SideData[side].Experiences.SelectedValue = experience;
        }

        private bool IsBirthdateSet
        {
            get { return GetBackingValue<bool>(); }
            set
            {
                // The null checks let this be set before InitializeAgeGroups has created the
                // lists.
                SetBackingValue(value);
                if (this.AgeGroupYears != null)
                {
                    this.AgeGroupYears.IsEnabled = !value;
                }
                if (this.AgeGroupMonths != null)
                {
                    this.AgeGroupMonths.IsEnabled = !value;
                }
            }
        }

        private void SelectAgeGroup(AgeGroup ageGroup, int month)
        {
            this.UpdateAvailableMonths(ageGroup, month);
            this.ApplyAgeGroupToBusinessLogic(ageGroup, month);
        }

        private void SelectMonth(int month)
        {
            // Assumes a year entry is selected; the month is then combined with that entry's
            // group.
            AgeGroup ageGroup = PersonalProfileAgeGroupDefinition.AgeGroups.Single(i => i.Id == this.AgeGroupYears.SelectedItem.Id);
            this.SelectAgeGroup(ageGroup, month);
        }

        private void UpdateGender(GenderId newGender)
        {
            this.Genders.SelectedValue = newGender;
        }

        // Receives the age in months from the business logic and updates
        // the UI values.
        private void UpdateAgeGroup(int ageInMonths)
        {
            // Single requires exactly one group to contain the age, so the group definitions must
            // cover ages without overlap or this throws.
            AgeGroup ageGroup = PersonalProfileAgeGroupDefinition.AgeGroups.Single(g => g.Contains(ageInMonths));

            this.AgeGroupYears.SelectedItem = this.AgeGroupYears.Items.Single(i => i.Id == ageGroup.Id);

            // The remainder gives the month within the year, for example 30 months gives 30 % 12 =
            // 6.
            this.UpdateAvailableMonths(ageGroup, ageInMonths % 12);
        }

        // Depending on the selected age group updates the available months and
        // the selected value.
        // For "months" groups the matching month is selected - or none if not applicable.
        private void UpdateAvailableMonths(AgeGroup selectedAgeGroup, int selectedMonth)
        {
            // age group with fixed months?
            if (selectedAgeGroup is MonthAgeGroup)
            {
                // First throws unless the month is between 0 and 11, the only Ids created in
                // InitializeAgeGroups.
                this.AgeGroupMonths.SelectedItem = this.AgeGroupMonths.Items.First(item => item.Id == selectedMonth.ToString(CultureInfo.InvariantCulture));
                this.AgeGroupMonths.IsAvailable = true;
            }
            else
            {
                // Groups without fixed months clear and hide the month choice.
                this.AgeGroupMonths.SelectedItem = null;
                this.AgeGroupMonths.IsAvailable = false;
            }
        }

        private BasicPersonalProfile GetSelectedBasicData()
        {
            // Starting from the stored profile keeps fields this view does not edit; a new profile
            // is used when none is stored.
            BasicPersonalProfile data = this.clinicalDataManager.Value.GetBasicPersonalProfile(this.fittingSupport.Value.SessionId) ?? new BasicPersonalProfile();
            data.Gender = this.Genders.SelectedValue;

            data.Experience = new Sideable<ClientExperience>
            {
                Left = this.SideData[StrictSide.Left].Experiences.SelectedValue,
                Right = this.SideData[StrictSide.Right].Experiences.SelectedValue
            };

            // The age is taken from the UI only when no birthdate is known and a year is selected;
            // otherwise the stored AgeInMonths is kept.
            if (!this.IsBirthdateSet && this.AgeGroupYears.SelectedItem != null)
            {
                data.AgeInMonths = this.GetSelectedAgeInMonths();
            }
            return data;
        }

        private void SelectExperience(StrictSide side, ClientExperience experience)
        {
            BasicPersonalProfile data = this.GetSelectedBasicData();
            // Assign replaces only the given side, leaving the other side as read from the UI.
            data.Experience.Assign(side, experience);
            this.clinicalDataManager.Value.SetBasicPersonalProfile(this.fittingSupport.Value.SessionId, data);
        }

        // Update business logic state
        private void ApplyAgeGroupToBusinessLogic(AgeGroup ageGroup, int month)
        {
            BasicPersonalProfile data = this.GetSelectedBasicData();
            // The mapping from group and month overrides any age that GetSelectedBasicData derived
            // from the UI.
            int newValue = ageGroup.GetMapping(month);
            data.AgeInMonths = newValue;
            this.clinicalDataManager.Value.SetBasicPersonalProfile(this.fittingSupport.Value.SessionId, data);
        }

        public void UpdateOfficeSpecificData()
        {
            // LoadClient may return null, and both checks below treat that as no office data.
            OfficeClientData data = this.officeClientManager.Value.LoadClient(this.fittingSupport.Value.ClientId);

            // gender cannot be set if a gender has been set previously
            this.OkToSelectGender = data == null || data.Gender == (int)GenderId.None;

            // only fitit clients can set the expected age
            this.IsBirthdateSet = data?.Summary != null && data.Summary.BirthDate != DateConstants.Unspecified;
        }

        public void UpdateData()
        {
            BasicPersonalProfile data = this.clinicalDataManager.Value.GetBasicPersonalProfile(this.fittingSupport.Value.SessionId);
            // With no stored profile the UI keeps its current selections.
            if (data != null)
            {
                this.UpdateGender(data.Gender);
                this.UpdateExperience(StrictSide.Left, data.Experience.Left);
                this.UpdateExperience(StrictSide.Right, data.Experience.Right);
                // Selects the year entry and month from the stored age even when a birthdate is
                // set, so the disabled lists still show the value.
                this.UpdateAgeGroup(data.AgeInMonths);
            }
        }

        public void Initialize()
        {
            // Has to run before UpdateData or any command, since those methods use the lists and
            // SideData entries created here.
            this.InitializeAgeGroups();
            this.InitializeGenders(this.sortingService);
            this.InitializeSideData(this.sortingService);
        }

        private void SelectGender(GenderId newGender)
        {
            // The chosen gender replaces whatever the Genders list currently has selected before
            // the profile is saved.
            BasicPersonalProfile data = this.GetSelectedBasicData();
            data.Gender = newGender;

            this.clinicalDataManager.Value.SetBasicPersonalProfile(this.fittingSupport.Value.SessionId, data);
        }

        public int GetSelectedAgeInMonths()
        {
            // Requires a selected year entry, or dereferencing SelectedItem fails.
            AgeGroup ageGroup = PersonalProfileAgeGroupDefinition.AgeGroups.Single(g => g.Id == this.AgeGroupYears.SelectedItem.Id);

            if (ageGroup is MonthAgeGroup)
            {
                // The month Id is parsed back to a number, for example "5" becomes 5; with no
                // month selected, 0 is used.
                int month = this.AgeGroupMonths.SelectedItem != null ? int.Parse(this.AgeGroupMonths.SelectedItem.Id, CultureInfo.InvariantCulture) : 0;
                return ageGroup.GetMapping(month);
            }
            else
            {
                // ignore month (should not be set)
                return ageGroup.GetMapping(0);
            }
        }
    }
}
