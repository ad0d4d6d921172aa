/*
 * Keeps the basic personal profile of a fitting session in line with the office client record.
 * Both public methods load the office client and the session's basic profile. They then run
 * GenderOrAgeChanged, which copies gender and age from the office record into the profile object
 * and reports which fields differed. UpdatePersonalProfile writes the profile back to the clinical
 * data store only when something differed. GetProfileChanges returns the report without storing
 * anything, although the profile object it loaded has been changed in memory.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(IClientHelper), IsSingleton = true)]
    public class ClientHelper : IClientHelper
    {
        private readonly IOfficeClientManager officeClientManager;

        private readonly IClinicalDataManager clinicalDataManager;
        private readonly IAgeHelper ageHelper;

        [ImportingConstructor]
        public ClientHelper(IOfficeClientManager officeClientManager,  IClinicalDataManager clinicalDataManager,  IAgeHelper ageHelper)
        {
            this.officeClientManager = officeClientManager;
            this.clinicalDataManager = clinicalDataManager;
            this.ageHelper = ageHelper;
        }

        public BasicPersonalProfile UpdatePersonalProfile(OfficeClientId clientId, string sessionId)
        {
            var officeClient = officeClientManager.LoadClient(clientId);
            var personalProfile = clinicalDataManager.GetBasicPersonalProfile(sessionId);
            // GenderOrAgeChanged has already copied the office values into personalProfile, so the
            // save below persists them. The returned profile carries the updated values whether or
            // not it was saved.
            var genderOrAgeChanged = GenderOrAgeChanged(officeClient, personalProfile).Changes;

            if (genderOrAgeChanged != PersonalProfileChangesEnum.None)
            {
                clinicalDataManager.SetBasicPersonalProfile(sessionId, personalProfile);
            }

            return personalProfile;
        }

        public PersonalProfileChanges GetProfileChanges(OfficeClientId clientId, string sessionId)
        {
            var officeClient = officeClientManager.LoadClient(clientId);
            var personalProfile = clinicalDataManager.GetBasicPersonalProfile(sessionId);
            return GenderOrAgeChanged(officeClient, personalProfile);
        }

        /// <summary>
        /// Returns None with both ages null when either input is null. Gender is copied only when
        /// the office value is a defined GenderId other than None, so an office gender of None
        /// never overwrites the profile's gender.
        /// </summary>
        private PersonalProfileChanges GenderOrAgeChanged(OfficeClientData officeClient, BasicPersonalProfile personalProfile)
        {
            PersonalProfileChangesEnum changes = PersonalProfileChangesEnum.None;
            int? oldAge = null;
            int? newAge = null;

            if (personalProfile != null && officeClient != null)
            {
                if (System.Enum.IsDefined(typeof(GenderId), officeClient.Gender))
                {
                    var gender = (GenderId)officeClient.Gender;
                    if (personalProfile.Gender != gender && gender != GenderId.None)
                    {
                        personalProfile.Gender = gender;
                        changes |= PersonalProfileChangesEnum.Gender;
                    }
                }

                var officeBirthDate = officeClient.Summary.BirthDate;
                // Example: the profile holds 480 months and the office birth date converts to 486.
                // The result has the Age flag, oldAge 480 and newAge 486, and the profile's age
                // becomes 486.
                if (!officeBirthDate.Equals(ageHelper.UnspecifiedBirthDate))
                {
                    var officeAge = ageHelper.ToAgeInMonths(officeBirthDate);
                    if (personalProfile.AgeInMonths != officeAge)
                    {
                        changes |= PersonalProfileChangesEnum.Age;
                        oldAge = personalProfile.AgeInMonths;
                        newAge = officeAge;
                        personalProfile.AgeInMonths = officeAge;
                    }
                }
                else if (personalProfile.AgeInMonths == -1)
                {
                    // With no office birth date, a stored -1 is treated as unset and replaced by
                    // the helper's default, and oldAge stays null. Any other stored age is kept
                    // unchanged.
                    changes |= PersonalProfileChangesEnum.Age;
                    newAge = ageHelper.DefaultAgeInMonths;
                    personalProfile.AgeInMonths = ageHelper.DefaultAgeInMonths;
                }
            }

            return new PersonalProfileChanges(changes, oldAge, newAge);
        }
    }
}
