/*
 * Read-only IPatient view over a module-API Patient. Each property reads the wrapped patient's
 * value on every access, with no copying, caching or conversion. A null patient therefore throws
 * on the first property read, not at construction.
 */
using System;
using Himsa.Noah.Modules;

namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public sealed class PatientWrapper : IPatient
    {
        private readonly Patient patient;

        public PatientWrapper(Patient patient)
        {
            this.patient = patient;
        }

        public string Address1 => patient.Address1;
        public string Address2 => patient.Address2;
        public string Address3 => patient.Address3;
        public DateTime BirthDate => patient.BirthDate;
        public string City => patient.City;
        public string Country => patient.Country;
        public DateTime CreateDate => patient.CreateDate;
        public string Email => patient.Email;
        public string FirstName => patient.FirstName;
        /// <summary>
        /// Gender stays the raw short code taken from the underlying patient.
        /// </summary>
        public short Gender => patient.Gender;
        public string HomeTelephone => patient.HomeTelephone;
        public int Id => patient.Id;
        public string Insurance1 => patient.Insurance1;
        public string Insurance2 => patient.Insurance2;
        public string LastName => patient.LastName;
        public string MobileTelephone => patient.MobileTelephone;
        public string Number => patient.Number;
        public string Physician => patient.Physician;
        public string PostalCode => patient.PostalCode;
        public string Referral => patient.Referral;
        public string SSNumber => patient.SSNumber;
        public string Title => patient.Title;
        public string WorkTelephone => patient.WorkTelephone;
    }
}
