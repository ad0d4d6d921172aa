/*
 * Wraps an OfficeClientData record in the editable ClientData fields, tracks whether the edited
 * values differ from the record, and writes them back on save. The constructor without a record
 * starts from an empty one whose birth date is DateConstants.Unspecified, which the required-field
 * checks treat as missing. SaveClient copies every edited field into OfficeClientData, then
 * updates an existing client or adds a new one depending on whether Summary.ClientId is set.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
	public class EditableClientData : ClientData
	{
		public EditableClientData(OfficeConnectionKey connection, 
      Lazy<IOfficeClientManager> officeClientManager, 
      Lazy<IOfficeSessionManager> officeSessionManager, 
      Lazy<ISessionManager> sessionManager, 
      Lazy<ISortingService> sortingService) : this (
          new OfficeClientData {Summary = new OfficeClientSummary {BirthDate = DateConstants.Unspecified}},
          connection, 
          officeClientManager,
          officeSessionManager,
          sessionManager,
          sortingService)
		{
		}

		public EditableClientData(OfficeClientData originalClientData, OfficeConnectionKey connection, Lazy<IOfficeClientManager> officeClientManager, Lazy<IOfficeSessionManager> officeSessionManager, Lazy<ISessionManager> sessionManager, Lazy<ISortingService> sortingService) :
			base (originalClientData, connection, officeClientManager, officeSessionManager, sessionManager, sortingService)
		{
		}

		/// <summary>
		/// Saving needs both a change against the record and a first name, last name and birth
		/// date.
		/// </summary>
		public bool CanBeSaved => IsDataChanged && HasRequiredProperties;

		public override void RequiredPropertyChanged(string property)
		{
			// Any required-property change reports MissingFields as changed so that it is read
			// again.
			RaisePropertyChanged(nameof(MissingFields), "RequiredPropertyChanged");
		}

		public IEnumerable<string> MissingFields
		{
			get
			{
				// MissingFields tests IsNullOrEmpty while HasRequiredProperties tests
				// IsNullOrWhiteSpace, so a name of only spaces is not listed as missing yet still
				// blocks CanBeSaved.
				List<string> missingFields = new List<string>();
				if (string.IsNullOrEmpty(FirstName))
				{
					missingFields.Add(nameof(FirstName));
				}

				if (string.IsNullOrEmpty(LastName))
				{
					missingFields.Add(nameof(LastName));
				}

				if (Birthdate.Equals(DateConstants.Unspecified))
				{
					missingFields.Add("BirthDate");
				}

				return missingFields;
			}
		}

		/// <summary>
		/// Text fields go through IsChanged, so null and empty count as equal; birth date and
		/// gender are compared directly.
		/// </summary>
		public bool IsDataChanged 
				=> IsChanged(FirstName, OfficeClientData.Summary.FirstName) ||
					 IsChanged(LastName, OfficeClientData.Summary.LastName) ||
					 Birthdate != OfficeClientData.Summary.BirthDate ||
					 IsChanged(Title, OfficeClientData.Title) ||
					 IsChanged(Address1, OfficeClientData.Address1) ||
					 IsChanged(Address2, OfficeClientData.Address2) ||
					 IsChanged(Address3, OfficeClientData.Address3) ||
					 IsChanged(State, OfficeClientData.State) ||
					 IsChanged(ZipCode, OfficeClientData.ZipCode) ||
					 IsChanged(City, OfficeClientData.City) ||
					 IsChanged(HomePhone, OfficeClientData.HomePhone) ||
					 IsChanged(CellPhone, OfficeClientData.CellPhone) ||
					 IsChanged(WorkPhone, OfficeClientData.WorkPhone) ||
					 IsChanged(Fax, OfficeClientData.Fax) ||
					 Gender != OfficeClientData.Gender ||
					 IsChanged(SocialSecurity, OfficeClientData.SocialSecurity) ||
					 IsChanged(Email, OfficeClientData.Email) ||
					 IsChanged(Referral, OfficeClientData.Referral) ||
					 IsChanged(Physician, OfficeClientData.Physician) ||
					 IsChanged(Insurance1, OfficeClientData.Insurance1) ||
					 IsChanged(Insurance1Number, OfficeClientData.Insurance1Number) ||
					 IsChanged(Insurance2, OfficeClientData.Insurance2) ||
					 IsChanged(Insurance2Number, OfficeClientData.Insurance2Number) ||
					 IsChanged(Comment, OfficeClientData.Comment);

    public OfficeClientData SaveClient()
		{
			// Nothing is written and null is returned when the data is unchanged or a required
			// field is missing.
			if (!CanBeSaved)
			{
				return null;
			}

			OfficeClientData.Summary.FirstName = FirstName;
			OfficeClientData.Summary.LastName = LastName;
			OfficeClientData.Summary.BirthDate = Birthdate;
			OfficeClientData.Title = Title;
			OfficeClientData.Address1 = Address1;
			OfficeClientData.Address2 = Address2;
			OfficeClientData.Address3 = Address3;
			OfficeClientData.State = State;
			OfficeClientData.ZipCode = ZipCode;
			OfficeClientData.City = City;
			OfficeClientData.HomePhone = HomePhone;
			OfficeClientData.CellPhone = CellPhone;
			OfficeClientData.WorkPhone = WorkPhone;
			OfficeClientData.Fax = Fax;
			OfficeClientData.Gender = Gender;
			OfficeClientData.SocialSecurity = SocialSecurity;
			OfficeClientData.Email = Email;
			OfficeClientData.Referral = Referral;
			OfficeClientData.Physician = Physician;
			OfficeClientData.Insurance1 = Insurance1;
			OfficeClientData.Insurance1Number = Insurance1Number;
			OfficeClientData.Insurance2 = Insurance2;
			OfficeClientData.Insurance2Number = Insurance2Number;
			OfficeClientData.Comment = Comment;

			// A null ClientId marks a record not yet stored; AddClient's result replaces
			// OfficeClientData, so a later save with the returned record goes to UpdateClient if
			// that record carries a ClientId.
			if (OfficeClientData.Summary.ClientId != null)
			{
				OfficeClientManager.Value.UpdateClient(OfficeClientData);
			}
			else
			{
				OfficeClientData = OfficeClientManager.Value.AddClient(Connection, OfficeClientData);
			}

      return OfficeClientData;
		}

		#region Private Members

		private bool HasRequiredProperties
		{
			get => (!string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(LastName) && !Birthdate.Equals(DateConstants.Unspecified));
		}

		/// <summary>
		/// For example (null, "") is unchanged and ("a", null) is changed; other comparisons are
		/// ordinal and case-sensitive, so "Smith" and "smith" differ.
		/// </summary>
		private static bool IsChanged(string str1, string str2)
		{
			if (string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2))
			{
				return false;
			}

			return !string.Equals(str1, str2);
		}
		#endregion

	}
}
